/*
 * Builds and plays the particle effects of a boss battle: hit flashes, buff and debuff effects per
 * unit, a pull lightning effect and a logo effect on the sub canvas. At Awake it sets up the logo
 * effect, then loads the battle object field and creates one hidden copy of every effect under
 * each character and enemy slot. The play methods find the copy for a unit and action or buff,
 * show it, wait in a coroutine until its ParticleSystem stops, and hide it again. Units share one
 * index space: characters take 0 to maxCharaCnt-1 and enemies follow, so slot children are named
 * "Index:" plus that combined number.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BattleEffectControl : MonoBehaviour
{
    private GameObject PullEffectPrefab;
    private GameObject drataniaEffectLogoObjectPrefab;
    [System.NonSerialized]
    public GameObject battleObjectField;
    [System.NonSerialized]
    public GameObject characterField;
    [System.NonSerialized]
    public GameObject enemyField;
    [System.NonSerialized]
    public GameObject diceField;
    [System.NonSerialized]
    public GameObject otherField;
    [System.NonSerialized]
    public GameObject pullEffectObject;

    private BattleControl battleControl;
    /// <summary>
    /// Set from BattleControl's status arrays in SetUpEffect; used to offset enemy indices into the
    /// combined unit index space.
    /// </summary>
    private int maxCharaCnt;
    private int maxEnemyCnt;

    /// <summary>
    /// Local position on the SubCanvas where the logo effect appears.
    /// </summary>
    private readonly Vector3 diceEffectPosition = new Vector3(0, 200, 0);
    /// <summary>
    /// Effects for character slots; damageEffectList and each instanceList are indexed by character
    /// index.
    /// </summary>
    public effectList charaList;
    /// <summary>
    /// Effects for enemy slots, indexed by enemy index starting at 0 (without the maxCharaCnt
    /// offset).
    /// </summary>
    public effectList enemyList;
    private GameObject diceGameObjectInstance;

    // instance local value
    #region instance local value
    private effectList tmpEffList;
    private GameObject tmpParentField;
    private int tmpWorkCnt;
    private string tmpFindName;
    #endregion

    /// <summary>
    /// Logo effect object, created hidden in InitDrataniaEffect and shown by
    /// StartDrataniaLogoEffect.
    /// </summary>
    private GameObject poolDrataniaEffectObject;
    private GameObject poolDrataniaEffectParticleObject;

    public enum eEffectSoundType { buff, debuff, none };

    /// <summary>
    /// charaIndex and enemyIndex count from 0 within their own side; any other value is treated as
    /// the combined index where enemies come after all characters.
    /// </summary>
    public enum eIndexType { charaIndex, enemyIndex, unitIndex };

    /// <summary>
    /// Set true when an effect coroutine starts and back to false only after a matched effect's
    /// particles finish.
    /// </summary>
    public bool IsAnimetion { get; set; }

    private void Awake()
    {
        // Runs before SetUpEffect, so a GameObject tagged SubCanvas must already exist when this
        // component wakes.
        InitDrataniaEffect();
        SetUpEffect();
    }

    public void SetUpEffect()
    {
        // Needs a BattleControl on the same GameObject whose charaStatuses and enemyStatuses are
        // already filled, since their lengths size every loop below.
        battleControl = gameObject.GetComponent<BattleControl>();

        // エフェクト格納コンテナ初期化
        battleObjectField = SingletonMonoBehaviour<ResourceManager>.Instance.GetPrefab("Prefabs/BattleObjectField");
        // GetPrefab's result is used directly as the scene container; its children CharacterField,
        // DiceField, OtherField and EnemyField must exist or Find returns null and the .gameObject
        // access throws.
        battleObjectField.name = "BattleObjectField";
        characterField = battleObjectField.transform.Find("CharacterField").gameObject;
        diceField = battleObjectField.transform.Find("DiceField").gameObject;
        otherField = battleObjectField.transform.Find("OtherField").gameObject;
        maxCharaCnt = battleControl.charaStatuses.Length;
        maxEnemyCnt = battleControl.enemyStatuses.Length;
        charaList = new effectList();
        enemyList = new effectList();


        // 作業用エネミーポジション格納
        Vector3[] enemyPos = new Vector3[ConstantValue.BossPhase.EnemyBuffMax];

        int i = 0;
        for (i = 0; i < ConstantValue.BossPhase.EnemyBuffMax; i++)
        {
            // Default position for enemy slots beyond the current enemy count, placing them below
            // the visible area.
            enemyPos[i] = new Vector3(0f, -5f, 0f);
        }

        // 基準点補正
        switch (maxEnemyCnt)
        {
            case 1:
                enemyPos[0] = new Vector3(0f, 1f, 0f);
                break;
            case 2:
                enemyPos[0] = new Vector3(-0.75f, 1f, 0f);
                enemyPos[1] = new Vector3(0.75f, 1f, 0f);
                break;
            case 3:
                enemyPos[0] = new Vector3(-0.85f, 1f, 0f);
                enemyPos[1] = new Vector3(0f, 1f, 0f);
                enemyPos[2] = new Vector3(0.85f, 1f, 0f);
                break;
            default:
                break;
        }

        enemyField = battleObjectField.transform.Find("EnemyField").gameObject;
        // Every enemy slot up to EnemyMaxNum is positioned, so enemyPos needs at least EnemyMaxNum
        // entries. Slot names use the combined index: with 4 characters, enemy 0 is the child
        // "Index:4".
        for (i = 0; i < ConstantValue.BossPhase.EnemyMaxNum; i++)
        {
            string tmpFindName = (maxCharaCnt + i).ToString();
            enemyField.transform.Find("Index:" + tmpFindName).transform.localPosition = enemyPos[i];
        }

        // エフェクト情報を格納
        int workCnt = 0;

        // The effect list must be filled before SettingEffect, which looks up each action type in
        // it.
        createEffectListContena(charaList);
        // SettingEffect is called with workCnt 0, 1, 2 in order, which keeps each appended
        // instance at the list position equal to its slot index.
        for (workCnt = 0; workCnt < maxCharaCnt; workCnt++)
        {
            SettingEffect(charaList, workCnt, eIndexType.charaIndex);
        }

        createEffectListContena(enemyList);
        for (workCnt = 0; workCnt < maxEnemyCnt; workCnt++)
        {
            SettingEffect(enemyList, workCnt, eIndexType.enemyIndex);
        }

        // Called only after every effect copy has been parented under the field.
        battleObjectField.transform.GetComponent<AutoDestroyMaterials>().kickStartProc();

        // Pull
        pullEffectObject = SingletonMonoBehaviour<ResourceManager>.Instance.GetPrefab("Bossphase/Pull/PullLightning");
        // Parented with worldPositionStays false so the effect keeps its prefab local transform;
        // as a child of the field it is also destroyed with it.
        pullEffectObject.transform.SetParent(battleObjectField.transform, false);
        pullEffectObject.SetActive(false);
    }
    /// <summary>
    /// Registers one entry per effect kind: action type, buff type, sound type and prefab template.
    /// GetPrefabOnlyData's result is kept only as a template for Instantiate in
    /// InstantiateEffectContena. Entries are looked up by List.Find, which returns the first match,
    /// so order decides ties: the three recovery entries all use buffType None, and a buffType None
    /// lookup resolves to the RecoveryPoison entry.
    /// </summary>
    private void createEffectListContena(effectList targetList)
    {
        EffectListContena workContena;

        // 攻撃UP
        workContena = new EffectListContena();
        workContena.actionType = BattleControl.eActionType.AttackUpSelf;
        workContena.buffType = BattleControl.eBuffType.AttackUp;
        workContena.soundType = eEffectSoundType.buff;
        workContena.effectPrefab = SingletonMonoBehaviour<ResourceManager>.Instance.GetPrefabOnlyData("Bossphase/Buff/Prefabs/Buff_AttackUp");
        targetList.effectListCtn.Add(workContena);

        // 防御UP
        workContena = new EffectListContena();
        workContena.actionType = BattleControl.eActionType.DefenseUpSelf;
        workContena.buffType = BattleControl.eBuffType.DefenseUp;
        workContena.soundType = eEffectSoundType.buff;
        workContena.effectPrefab = SingletonMonoBehaviour<ResourceManager>.Instance.GetPrefabOnlyData("Bossphase/Buff/Prefabs/Buff_DefenseUp");
        targetList.effectListCtn.Add(workContena);
        // 敏捷UP
        workContena = new EffectListContena();
        workContena.actionType = BattleControl.eActionType.AgilityUpSelf;
        workContena.buffType = BattleControl.eBuffType.AgilityUp;
        workContena.soundType = eEffectSoundType.buff;
        workContena.effectPrefab = SingletonMonoBehaviour<ResourceManager>.Instance.GetPrefabOnlyData("Bossphase/Buff/Prefabs/Buff_AgilityUp");
        targetList.effectListCtn.Add(workContena);
        // 回復UP
        workContena = new EffectListContena();
        workContena.actionType = BattleControl.eActionType.HealUpSelf;
        workContena.buffType = BattleControl.eBuffType.HealUp;
        workContena.soundType = eEffectSoundType.buff;
        workContena.effectPrefab = SingletonMonoBehaviour<ResourceManager>.Instance.GetPrefabOnlyData("Bossphase/Buff/Prefabs/Buff_Regenerate");
        targetList.effectListCtn.Add(workContena);
        // HP上げ単体
        workContena = new EffectListContena();
        workContena.actionType = BattleControl.eActionType.HpUpSelf;
        workContena.buffType = BattleControl.eBuffType.HitpointUp;
        workContena.soundType = eEffectSoundType.buff;
        workContena.effectPrefab = SingletonMonoBehaviour<ResourceManager>.Instance.GetPrefabOnlyData("Bossphase/Buff/Prefabs/Buff_HPMaxUp");
        targetList.effectListCtn.Add(workContena);
        // 毒除去単体
        workContena = new EffectListContena();
        workContena.actionType = BattleControl.eActionType.RecoveryPoison;
        workContena.buffType = BattleControl.eBuffType.None;
        workContena.soundType = eEffectSoundType.none;
        workContena.effectPrefab = SingletonMonoBehaviour<ResourceManager>.Instance.GetPrefabOnlyData("Bossphase/Battle/Prefabs/recoverPoison");
        targetList.effectListCtn.Add(workContena);
        // 麻痺回復単体
        workContena = new EffectListContena();
        workContena.actionType = BattleControl.eActionType.RecoveryPalsy;
        workContena.buffType = BattleControl.eBuffType.None;
        workContena.soundType = eEffectSoundType.none;
        workContena.effectPrefab = SingletonMonoBehaviour<ResourceManager>.Instance.GetPrefabOnlyData("Bossphase/Battle/Prefabs/recoverPoison");
        targetList.effectListCtn.Add(workContena);
        // 状態異常回復単体
        workContena = new EffectListContena();
        workContena.actionType = BattleControl.eActionType.RecoveryAll;
        workContena.buffType = BattleControl.eBuffType.None;
        workContena.soundType = eEffectSoundType.none;
        workContena.effectPrefab = SingletonMonoBehaviour<ResourceManager>.Instance.GetPrefabOnlyData("Bossphase/Battle/Prefabs/recoverAllEff");
        targetList.effectListCtn.Add(workContena);
        // 毒状態付与単体
        workContena = new EffectListContena();
        workContena.actionType = BattleControl.eActionType.Poison;
        workContena.buffType = BattleControl.eBuffType.Poison;
        workContena.soundType = eEffectSoundType.debuff;
        workContena.effectPrefab = SingletonMonoBehaviour<ResourceManager>.Instance.GetPrefabOnlyData("Bossphase/Buff/Prefabs/Debuff_Poison");
        targetList.effectListCtn.Add(workContena);
        // 麻痺状態付与単体
        workContena = new EffectListContena();
        workContena.actionType = BattleControl.eActionType.Palsy;
        workContena.buffType = BattleControl.eBuffType.Paralysis;
        workContena.soundType = eEffectSoundType.debuff;
        workContena.effectPrefab = SingletonMonoBehaviour<ResourceManager>.Instance.GetPrefabOnlyData("Bossphase/Buff/Prefabs/Debuff_paralysis");
        targetList.effectListCtn.Add(workContena);
        // 道連れ
        workContena = new EffectListContena();
        // soundType is not assigned here, so this entry keeps the enum default, buff.
        workContena.actionType = BattleControl.eActionType.SelfDestract;
        workContena.buffType = BattleControl.eBuffType.SelfDestract;
        workContena.effectPrefab = SingletonMonoBehaviour<ResourceManager>.Instance.GetPrefabOnlyData("Bossphase/Battle/Prefabs/selfDestructEffect");
        targetList.effectListCtn.Add(workContena);
        // 再生強化
        workContena = new EffectListContena();
        workContena.actionType = BattleControl.eActionType.Regeneration;
        workContena.buffType = BattleControl.eBuffType.Regeneration;
        workContena.soundType = eEffectSoundType.buff;
        workContena.effectPrefab = SingletonMonoBehaviour<ResourceManager>.Instance.GetPrefabOnlyData("Bossphase/Buff/Prefabs/Buff_Regenerate");
        targetList.effectListCtn.Add(workContena);
        // 強制防御強化
        workContena = new EffectListContena();
        workContena.actionType = BattleControl.eActionType.ForceGaurd;
        workContena.buffType = BattleControl.eBuffType.ForceGaurd;
        workContena.soundType = eEffectSoundType.buff;
        workContena.effectPrefab = SingletonMonoBehaviour<ResourceManager>.Instance.GetPrefabOnlyData("Bossphase/Battle/Prefabs/recoverPoison");
        targetList.effectListCtn.Add(workContena);
    }
    /// <summary>
    /// Creates the hidden hit effect and one hidden copy of every registered effect under one slot.
    /// Characters get the orange hit and parent "Index:workCnt"; enemies get the yellow hit and
    /// parent "Index:" plus workCnt + maxCharaCnt. The Find on the slot name returns null if the
    /// child is missing, and SetParent with null would leave the object at the root.
    /// </summary>
    private void SettingEffect(effectList targetList, int workCnt, eIndexType indexType)
    {
        GameObject parentField = null;

        // ダメージエフェクトを格納
        if (indexType == eIndexType.charaIndex)
        {
            parentField = characterField;
            targetList.damageEffectList.Add(SingletonMonoBehaviour<ResourceManager>.Instance.GetPrefab("Bossphase/Battle/Prefabs/hit-orange-2"));
            // Indexing with workCnt relies on one Add per call, in ascending order starting from
            // 0.
            targetList.damageEffectList[workCnt].transform.SetParent(parentField.transform.Find("Index:" + workCnt.ToString()), false);
            targetList.damageEffectList[workCnt].SetActive(false);
        }
        else
        {
            parentField = enemyField;
            int index = workCnt + maxCharaCnt;
            targetList.damageEffectList.Add(SingletonMonoBehaviour<ResourceManager>.Instance.GetPrefab("Bossphase/Battle/Prefabs/hit-yellow-2"));
            targetList.damageEffectList[workCnt].transform.SetParent(parentField.transform.Find("Index:" + index.ToString()), false);
            targetList.damageEffectList[workCnt].SetActive(false);
        }

        // コンテナ情報セット（重複する内容をまとめたメソッド）
        string findName = "Index:" + (workCnt + (indexType != eIndexType.charaIndex ? maxCharaCnt : 0)).ToString();
        // Stores the list, field, slot index and slot name in the shared tmp fields for the calls
        // below.
        SetDefaultEffectContenaValues(ref targetList, ref parentField, workCnt, findName);

        // 以下、エフェクトの生成コメントは生成位置と生成エフェクトコンテナに保持されている名前とをリンクさせるために付けた。

        // エフェクトを「攻撃UP」
        InstantiateEffectContena(BattleControl.eActionType.AttackUpSelf);

        // エフェクトを「防御UP」
        InstantiateEffectContena(BattleControl.eActionType.DefenseUpSelf);

        // エフェクトを「敏捷UP」
        InstantiateEffectContena(BattleControl.eActionType.AgilityUpSelf);

        // エフェクトを「回復UP」
        InstantiateEffectContena(BattleControl.eActionType.HealUpSelf);

        // エフェクトを「HP上げ」
        InstantiateEffectContena(BattleControl.eActionType.HpUpSelf);

        // エフェクトを「毒除去」
        InstantiateEffectContena(BattleControl.eActionType.RecoveryPoison);

        // エフェクトを「麻痺回復」
        InstantiateEffectContena(BattleControl.eActionType.RecoveryPalsy);

        // エフェクトを「状態異常回復」
        InstantiateEffectContena(BattleControl.eActionType.RecoveryAll);

        // エフェクトを「毒状態付与」
        InstantiateEffectContena(BattleControl.eActionType.Poison);

        // エフェクトを「麻痺状態付与」
        InstantiateEffectContena(BattleControl.eActionType.Palsy);

        // エフェクトを「道連れ」
        InstantiateEffectContena(BattleControl.eActionType.SelfDestract);

        // エフェクトを「再生強化」
        InstantiateEffectContena(BattleControl.eActionType.Regeneration);

        // エフェクトを「強制防御強化」
        InstantiateEffectContena(BattleControl.eActionType.ForceGaurd);

    }

    /// <summary>
    /// The ref parameters are only read; the values are copied into the shared tmp fields.
    /// </summary>
    private void SetDefaultEffectContenaValues(ref effectList prvEffList, ref GameObject prvParentField, int workCnt, string findName)
    {
        tmpEffList = prvEffList;
        tmpParentField = prvParentField;
        tmpWorkCnt = workCnt;
        tmpFindName = findName;
    }

    /// <summary>
    /// Instantiates a copy of the entry's template, parents it under the current slot keeping its
    /// local transform, and hides it.
    /// </summary>
    private void InstantiateEffectContena(BattleControl.eActionType eActionT)
    {
        EffectListContena workContena = tmpEffList.effectListCtn.Find(x => x.actionType == eActionT);
        workContena.instanceList.Add(Instantiate(workContena.effectPrefab));
        // tmpWorkCnt indexes the copy just added, which holds only while slots are processed in
        // order from 0.
        workContena.instanceList[tmpWorkCnt].transform.SetParent(tmpParentField.transform.Find(tmpFindName), false);
        workContena.instanceList[tmpWorkCnt].SetActive(false);
    }


    /// <summary>
    /// Destroys every grandchild of the battle field, then the field itself and the logo effect
    /// object.
    /// </summary>
    public void DestoryExistObjects()
    {
        // characterField is set only by SetUpEffect, so this skips the per-child loop if setup
        // never ran.
        if (null != characterField)
        {
            for (int i = 0; i < battleObjectField.transform.childCount; i++)
            {
                for (int x = 0; x < battleObjectField.transform.GetChild(i).childCount; x++)
                {
                    if (null != battleObjectField.transform.GetChild(i).GetChild(x))
                    {
                        // Unity's Destroy takes effect at the end of the frame, so childCount
                        // stays the same while this loop runs.
                        Destroy(battleObjectField.transform.GetChild(i).GetChild(x).gameObject);
                    }
                }
            }
        }

        Destroy(battleObjectField);
        // The logo effect lives under the SubCanvas, not under the battle field, so it needs its
        // own Destroy.
        Destroy(poolDrataniaEffectObject);
    }

    // PullEffectを消す
    public void DeletePullEffect()
    {
        Destroy(pullEffectObject.gameObject);
    }

    // PullEffectを表示/非表示する
    public void EnablePullEffect(bool enable)
    {
        pullEffectObject.SetActive(enable);
    }

    /// <summary>
    /// キャラ攻撃のエフェクト表示
    /// </summary>
    /// <param name="targetIndex"></param>
    public void PlayCharaAttackEffect(int targetIndex)
    {
        // targetIndex is the enemy's index within enemyList (0-based, no character offset), since
        // a character attack shows the hit on an enemy.
        StartCoroutine(PlayEffectCharaAttack(targetIndex));
    }

    /// <summary>
    /// エネミー攻撃のエフェクト表示
    /// </summary>
    /// <param name="targetIndex"></param>
    public void PlayEnemyAttackEffect(int targetIndex)
    {
        // targetIndex is the character's index in charaList, since an enemy attack shows the hit
        // on a character.
        StartCoroutine(PlayEffectEnemyAttack(targetIndex));
    }

    /// <summary>
    /// いろいろ
    /// </summary>
    /// <param name="actionT"></param>
    /// <param name="indexType"></param>
    /// <param name="argsIndex"></param>
    public void playEffectIndexPositionActionType(BattleControl.eActionType actionT, eIndexType indexType, int argsIndex)
    {
        // 味方ゲストでなければエフェクト表示
        if (!battleControl.IsRemovedUnit(ConvertCharaIndex(indexType, argsIndex)))
        {
            IsAnimetion = true;
            // This overload looks the effect up by action type and plays no sound.
            StartCoroutine(playEffectAnimetion(actionT, indexType, argsIndex));
        }
    }
    /// <summary>
    /// いろいろ
    /// </summary>
    /// <param name="buffT"></param>
    /// <param name="indexType"></param>
    /// <param name="argsIndex"></param>
    public void playEffectIndexPosition(BattleControl.eBuffType buffT, eIndexType indexType, int argsIndex)
    {
        // 味方ゲストでなければエフェクト表示
        if (!battleControl.IsRemovedUnit(ConvertCharaIndex(indexType, argsIndex)))
        {
            IsAnimetion = true;
            // This overload looks the effect up by buff type and plays the entry's buff or debuff
            // sound.
            StartCoroutine(playEffectAnimetion(buffT, indexType, argsIndex));
        }
    }

    /// <summary>
    /// 味方ゲストかを判断する用のindexに整形
    /// </summary>
    /// <param name="indexType">インデックスタイプ</param>
    /// <param name="argsIndex">インデックス</param>
    /// <returns>味方(ゲストかどうかを判断するIndex)</returns>
    private int ConvertCharaIndex(eIndexType indexType, int argsIndex)
    {
        // Only enemyIndex is shifted; with 4 characters, enemy 1 becomes 5. charaIndex and
        // unitIndex already use combined numbering.
        switch (indexType)
        {
            case eIndexType.enemyIndex:
                return argsIndex + maxCharaCnt;

            default:
                return argsIndex;
        }
    }

    private IEnumerator PlayEffectCharaAttack(int enemyIndex)
    {
        // A destroyed Unity object compares equal to null, so a hit effect removed by
        // DestoryExistObjects is skipped here.
        if (null != enemyList.damageEffectList[enemyIndex])
        {
                enemyList.damageEffectList[enemyIndex].SetActive(true);

            ParticleSystem ps = enemyList.damageEffectList[enemyIndex].GetComponent<ParticleSystem>();
            ps.Play();

            while (ps.isPlaying) yield return null;

            enemyList.damageEffectList[enemyIndex].SetActive(false);
        }
    }

    /// <summary>
    /// Plays the shared buff or debuff sound effect at volume 1 with no loop; none is silent.
    /// </summary>
    private void playEffectSound(eEffectSoundType argsSoundType)
    {
        switch (argsSoundType)
        {
            case eEffectSoundType.buff:
                SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("SE/BossPhase/BossPhase_33_Buff", 1f, false);
                break;

            case eEffectSoundType.debuff:
                SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("SE/BossPhase/BossPhase_32_Debuff", 1f, false);
                break;

            case eEffectSoundType.none:
                break;
        }
    }

    private IEnumerator PlayEffectEnemyAttack(int enemyIndex)
    {
        // Same wait-then-hide sequence as PlayEffectCharaAttack, using the character side's hit
        // effect.
        if (null != charaList.damageEffectList[enemyIndex])
        {
            charaList.damageEffectList[enemyIndex].SetActive(true);

            ParticleSystem ps = charaList.damageEffectList[enemyIndex].GetComponent<ParticleSystem>();
            ps.Play();

            while (ps.isPlaying) yield return null;

            charaList.damageEffectList[enemyIndex].SetActive(false);
        }
    }

    /// <summary>
    /// Resolves which list and which position hold the effect, then shows it until its particles
    /// finish.
    /// </summary>
    private IEnumerator playEffectAnimetion(BattleControl.eActionType actionT, eIndexType indexType, int argsIndex)
    {
        GameObject workObl = null;
        EffectListContena tmpContena = null;
        int index = argsIndex;

        effectList targetList = null;
        if (indexType != eIndexType.enemyIndex)
        {
            // A non-enemy index at or past maxCharaCnt is a combined index for an enemy: with 4
            // characters, unit index 5 maps to enemyList position 1.
            if (index < maxCharaCnt)
            {
                targetList = charaList;
                tmpContena = targetList.effectListCtn.Find(x => x.actionType == actionT);
            }
            else
            {
                targetList = enemyList;
                index -= maxCharaCnt;
                tmpContena = targetList.effectListCtn.Find(x => x.actionType == actionT);
            }
        }
        else
        {
            targetList = enemyList;
            tmpContena = targetList.effectListCtn.Find(x => x.actionType == actionT);
        }

        // If no entry has this action type, nothing is shown and IsAnimetion stays true.
        if (tmpContena != null)
        {
            // The index must be within the slot count of the chosen list, or the List indexer
            // throws.
            workObl = tmpContena.instanceList[index];
            workObl.SetActive(true);
            ParticleSystem ps = workObl.GetComponent<ParticleSystem>();
            ps.Play();

            while (ps.isPlaying) yield return null;

            workObl.SetActive(false);
            IsAnimetion = false;
        }
    }

    /// <summary>
    /// Same index mapping as the action type overload, but matching on buffType, so a shared buff
    /// type plays the first registered entry with it.
    /// </summary>
    private IEnumerator playEffectAnimetion(BattleControl.eBuffType buffT, eIndexType indexType, int argsIndex)
    {
        GameObject workObl = null;
        EffectListContena tmpContena = null;
        int index = argsIndex;
        Debug.Log("BattleEffectControl::playEffectAnimetion eBuffType=" + buffT + " eIndexType=" + indexType +" argsIndex="+argsIndex);

        effectList targetList = null;
        if (indexType != eIndexType.enemyIndex)
        {
            if (index < maxCharaCnt)
            {
                targetList = charaList;
                tmpContena = targetList.effectListCtn.Find(x => x.buffType == buffT);
            }
            else
            {
                targetList = enemyList;
                index -= maxCharaCnt;
                tmpContena = targetList.effectListCtn.Find(x => x.buffType == buffT);
            }
        }
        else
        {
            targetList = enemyList;
            tmpContena = targetList.effectListCtn.Find(x => x.buffType == buffT);
        }

        if (tmpContena != null)
        {
            workObl = tmpContena.instanceList[index];
            // A copy destroyed along with the battle field compares equal to null, and the
            // coroutine ends here without resetting IsAnimetion.
            if (workObl == null)
            {
                yield break;
            }

            workObl.SetActive(true);
            ParticleSystem ps = workObl.GetComponent<ParticleSystem>();
            ps.Play();
            // The sound starts together with the particles, not after them.
            playEffectSound(tmpContena.soundType);

            while (ps.isPlaying) yield return null;

            workObl.SetActive(false);
            IsAnimetion = false;
        }
    }

    private void InitDrataniaEffect()
    {
        poolDrataniaEffectObject = SingletonMonoBehaviour<ResourceManager>.Instance.GetPrefab("Bossphase/DrataniaEffect/Prefabs/drataniaLogoEffectBase");
        // Assigning transform.parent keeps the world position, so the local position and scale are
        // set right after to place it on the canvas.
        poolDrataniaEffectObject.transform.parent = GameObject.FindGameObjectWithTag("SubCanvas").transform;
        poolDrataniaEffectObject.transform.localPosition = diceEffectPosition;
        poolDrataniaEffectObject.transform.localScale = Vector3.one;
        poolDrataniaEffectObject.SetActive(false);
    }

    /// <summary>
    /// The object is reused rather than recreated; missFlag is only ever set to true here, never
    /// cleared.
    /// </summary>
    public void StartDrataniaLogoEffect(bool argDrataniaMissFlag)
    {
        poolDrataniaEffectObject.SetActive(true);
        if (argDrataniaMissFlag)
        {
            poolDrataniaEffectObject.GetComponent<LogoDRATANIAEffectControl>().missFlag = true;
        }
    }

    /// <summary>
    /// Holds one side's effects: the entry per effect kind and one hit effect per slot.
    /// </summary>
    public class effectList
    {
        public List<EffectListContena> effectListCtn;
        public List<GameObject> damageEffectList;

        public effectList()
        {
            effectListCtn = new List<EffectListContena>();
            damageEffectList = new List<GameObject>();
        }
    }

    /// <summary>
    /// One effect kind and its hidden copies, one per slot, in slot order.
    /// </summary>
    public class EffectListContena
    {
        public BattleControl.eActionType actionType;
        public BattleControl.eBuffType buffType;
        public eEffectSoundType soundType;
        public List<GameObject> instanceList;
        public GameObject effectPrefab;

        public EffectListContena()
        {
            instanceList = new List<GameObject>();
        }
    }
}
