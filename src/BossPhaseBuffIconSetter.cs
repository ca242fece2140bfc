/*
 * Caches the boss-phase buff icon sprites and puts them into UI Image slots. SetIcon creates the
 * single static instance on first use, and its constructor loads every sprite in the table at
 * once. EraseCash drops that instance, so the next SetIcon loads the sprites again. For each
 * distinct buff type in the list, the buff values are summed, the sum picks the up, neutral or
 * down icon, and that sprite goes into the first empty slot. EraseIcon empties every slot; slots
 * that are already filled are kept by SetIcon, so callers clear them first to show a fresh set.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using static BattleControl;

/// <summary>
/// ボスフェイズってデータ残しすぎてメモリ大量消費してそう
/// ボスフェイズだけこのクラス呼び出す形に変更する
/// </summary>

public class BossPhaseBuffIconSetter
{
    /// <summary>
    /// One table entry: grade 1 is chosen when the summed value is positive, -1 when negative, 0
    /// when zero, and a returnUnique entry is used whatever the sum.
    /// </summary>
    public class IconInfo
    {
        public Sprite icon;
        public string path;
        public int grade;
        public bool returnUnique;
        public eBuffType type;

        public IconInfo(string argsStr, int argsGrade, eBuffType argsType, bool unique = false)
        {
            path = argsStr;
            grade = argsGrade;
            // The sprite is loaded here, so every entry keeps its sprite until EraseCash releases
            // the list.
            icon = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite("UI_Bossphase", path);
            type = argsType;
            returnUnique = unique;
        }
    }

    /// <summary>
    /// Shared instance, created lazily by SetIcon and released by EraseCash.
    /// </summary>
    static BossPhaseBuffIconSetter thisStaticInstance = null;

    List<IconInfo> buffIconSpriteCash;

    public BossPhaseBuffIconSetter()
    {
        buffIconSpriteCash = getBuffIconSprite();
    }

    public static void EraseCash()
    {
        if (thisStaticInstance != null)
        {
            thisStaticInstance.buffIconSpriteCash = null;
            thisStaticInstance = null;
        }
    }

    public static void SetIcon(List<FieldData.UnitState.BuffsInfo> argsBuffL, ref Image[] argsbuffImageField)
    {
        if (thisStaticInstance == null)
        {
            thisStaticInstance = new BossPhaseBuffIconSetter();
        }

        // Distinct gives each buff type one icon even when several entries share it; their values
        // are summed later.
        IEnumerable<eBuffType> targetBuffNames = argsBuffL.Select(x => x.buffType).Distinct();
        foreach (var typeName in targetBuffNames)
        {
            thisStaticInstance.SetTargetIcon(argsBuffL, ref argsbuffImageField, typeName);
        }
    }

    public static void EraseIcon(ref Image[] argsbuffImage)
    {
        foreach (Image image in argsbuffImage)
        {
            image.sprite = null;
            image.color = Color.clear;
        }
    }

    /// <summary>
    /// Walks the slots in order and stops at the first slot already showing a sprite with the same
    /// name, or else fills the first empty slot. If every slot holds other sprites, this type gets
    /// no icon.
    /// </summary>
    void SetTargetIcon(List<FieldData.UnitState.BuffsInfo> argsBuffList, ref Image[] argsbuffImageField, eBuffType argsBuffT)
    {
        Sprite tempSP = thisStaticInstance.GetCashBuffIcon(argsBuffList, argsBuffT);

        if(tempSP == null)
        {
            return;
        }

        foreach (Image icon in argsbuffImageField)
        {
            // Comparing names keeps one icon per sprite when SetIcon runs again without EraseIcon.
            if (icon.sprite != null && icon.sprite.name == tempSP.name)
            {
                return;
            }

            if (icon.sprite == null)
            {
                icon.sprite = tempSP;
                icon.color = Color.white;
                return;
            }
        }
    }

    /// <summary>
    /// Example: AttackUp entries of +10 and -15 sum to -5, so the grade -1 entry "07_kougeki_down"
    /// is returned. A sum of 0 looks for grade 0, which the table has none of, so null is returned
    /// and no icon is set. For a type with no entries, a warning is logged and Find on the empty
    /// list gives null.
    /// </summary>
    Sprite GetCashBuffIcon(List<FieldData.UnitState.BuffsInfo> argsBuff, eBuffType buffType)
    {
        List<IconInfo> find = buffIconSpriteCash.FindAll(x => x.type == buffType);

        if (find.Count == 0)
        {
            Debug.LogWarning("GetCashBuffIcon :: Not Found BuffType Icon :: BuffType is " + buffType.ToString());
        }

        // Types such as Poison have one unique entry and are returned without summing values.
        if (find.Count == 1 && find[0].returnUnique)
        {
            return find[0].icon;
        }

        var sumBuffValue = argsBuff.Where(x => x.buffType == buffType).Sum(x => x.buffValue);
        IconInfo returnI;
        if (sumBuffValue > 0)
        {
            returnI = find.Find(x => x.grade == 1);
        }
        else if (sumBuffValue == 0)
        {
            returnI = find.Find(x => x.grade == 0);
        }
        else
        {
            returnI = find.Find(x => x.grade == -1);
        }

        if(returnI == null)
        {
            return null;
        }

        return returnI.icon;
    }

    /// <summary>
    /// Paired up and down icons share a buff type and differ only by grade, so GetCashBuffIcon
    /// tells them apart by the sign of the sum.
    /// </summary>
    List<IconInfo> getBuffIconSprite()
    {
        List<IconInfo> returnInfo = new List<IconInfo>();
        returnInfo.Add(new IconInfo("00_kougeki", 1, eBuffType.AttackUp));
        returnInfo.Add(new IconInfo("01_bougyo", 1, eBuffType.DefenseUp));
        returnInfo.Add(new IconInfo("02_subayasa", 1, eBuffType.AgilityUp));
        returnInfo.Add(new IconInfo("03_kaifuku", 1, eBuffType.HealUp));

        returnInfo.Add(new IconInfo("04_doku", 1, eBuffType.Poison, true));
        returnInfo.Add(new IconInfo("05_mahi", 1, eBuffType.Paralysis, true));
        returnInfo.Add(new IconInfo("06_mukou", 1, eBuffType.ForceGaurd, true));

        returnInfo.Add(new IconInfo("07_kougeki_down", -1, eBuffType.AttackUp));
        returnInfo.Add(new IconInfo("08_bougyo_down", -1, eBuffType.DefenseUp));
        returnInfo.Add(new IconInfo("09_subayasa_down", -1, eBuffType.AgilityUp));
        returnInfo.Add(new IconInfo("10_kaifuku_down", -1, eBuffType.HealUp));

        returnInfo.Add(new IconInfo("11_turn_kaifuku", 1, eBuffType.Regeneration, true));
        returnInfo.Add(new IconInfo("12_migawari", 1, eBuffType.Decoy, true));
        returnInfo.Add(new IconInfo("13_zorome", 1, eBuffType.ForceDratania, true));

        returnInfo.Add(new IconInfo("14_HPMaxUp", 1, eBuffType.HitpointUp));
        returnInfo.Add(new IconInfo("15_HPMaxDown", -1, eBuffType.HitpointUp));

        return returnInfo;
    }
}
