/*
 * Shows the end-of-boss-phase message through a StringPerform object built from a prefab in Start
 * and parented to this object. Win plays a wave message and starts a coroutine of fireworks. Lose
 * plays a drop-in message and the game-over sound. Reset destroys the performer and builds a new
 * one, so the next message starts on a fresh object. SetBossPhaseMessage needs Start to have run,
 * since it uses stringPerform.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class BossPhaseGameOver : MonoBehaviour
{
    public enum eEndType
    {
        Win,
        Lose,
        Reset,
    }

    [SerializeField] List<Sprite> winMessage;
    [SerializeField] List<Sprite> loseMessage;
    [SerializeField] List<GameObject> fireworkList;
    [SerializeField] float fireworkInterval;

    [SerializeField] BattleEffectControl battleEffectControl;
    GameObject stringPerformObjec;
    private StringPerform stringPerform;

    // Start is called before the first frame update
    void Start()
    {
        stringPerformObjec = SingletonMonoBehaviour<ResourceManager>.Instance.GetPrefab("Prefabs/StringPerform");
        // With worldPositionStays false, the prefab keeps its own local layout under this object.
        stringPerformObjec.transform.SetParent(transform, false);
        stringPerform = stringPerformObjec.GetComponent<StringPerform>();
    }

    public void SetBossPhaseMessage(eEndType type)
    {
        switch (type)
        {
            case eEndType.Win:
                stringPerform.SetStringPerform(winMessage, StringPerform.eStringPerformType.Wave);
                StartCoroutine(PlayFireworkEffect());
                break;
            case eEndType.Lose:
                stringPerform.SetStringPerform(loseMessage, StringPerform.eStringPerformType.DropIn);
                SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("SE/BossPhase/BossPhase_45_GameOver", 1f, false);
                break;
            case eEndType.Reset:
                Destroy(stringPerformObjec);

                stringPerformObjec = SingletonMonoBehaviour<ResourceManager>.Instance.GetPrefab("Prefabs/StringPerform");
                stringPerformObjec.transform.SetParent(transform, false);
                stringPerform = stringPerformObjec.GetComponent<StringPerform>();
                break;
        }
    }
    /// <summary>
    /// Spawns three fireworks, each a random prefab at a random local position, with
    /// fireworkInterval seconds between them.
    /// </summary>
    IEnumerator PlayFireworkEffect()
    {
        int fireworkNum = 0;
        float verticalPos = 0;
        float horizonPos = 0;
        GameObject fireworkObject = null;

        for (int i = 0; i < 3; i++)
        {
            // The int overload of Random.Range excludes its maximum, so the index is valid for a
            // non-empty list.
            fireworkNum = Random.Range(0, fireworkList.Count);
            // The float overload of Random.Range includes both ends, so each coordinate falls
            // between -3 and 4.
            verticalPos = Random.Range(-3f, 4f);
            horizonPos = Random.Range(-3f, 4f);

            // インスタンスを作る
            fireworkObject = Instantiate(fireworkList[fireworkNum]);
            // シーン上のオブジェクトを、指定したゲームオブジェクトの子オブジェクトにする
            fireworkObject.transform.SetParent(battleEffectControl.otherField.transform, false);
            fireworkObject.transform.localPosition = new Vector3(horizonPos, verticalPos, 0f);
            if (CheckResultDisp())
            {
                yield break;
            }
            // Each firework runs in its own coroutine, so spawning goes on while earlier ones
            // still play.
            StartCoroutine(PlayFirework(fireworkObject));
            yield return new WaitForSeconds(fireworkInterval);
        }
    }
    bool CheckResultDisp()
    {
        bool returnB = false;
        return returnB;
    }

    /// <summary>
    /// Plays the particle system and destroys its object once the main duration has passed.
    /// </summary>
    IEnumerator PlayFirework(GameObject firework)
    {
        ParticleSystem ps = firework.GetComponent<ParticleSystem>();
        ps.Play();
        yield return new WaitForSeconds(ps.main.duration);
        Destroy(firework);
    }
}
