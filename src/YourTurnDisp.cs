/*
 * Parents the banner under the sub panel, blocks buttons, plays its animation and a slide sound,
 * then clears IsPlaying once the animation ends; DestoryObject unblocks buttons and destroys it,
 * relying on Start having set buttonBlocker.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class YourTurnDisp : MonoBehaviour
{
    [SerializeField]
    private Animation anim;
    private ButtonBlocker buttonBlocker;
    /// <summary>
    /// Starts true, so code polling IsPlaying before Start runs sees the banner as still showing.
    /// </summary>
    private bool isPlaying = true;

    public bool IsPlaying
    {
        get { return isPlaying; }
    }

    void Start()
    {
        // サブパネルの直下に親を指定
        transform.SetParent(GameObject.FindWithTag("SubCanvas").transform.Find("SubPanelRoot").transform, false);
        buttonBlocker = GameObject.Find("ButtonBlocker").GetComponent<ButtonBlocker>();
        isPlaying = true;
        anim.Play();
        buttonBlocker.ButtonBlock(true);

        StartCoroutine(CheckAnimaState());
    }

    public void DestoryObject()
    {
        buttonBlocker.ButtonBlock(false);
        Destroy(gameObject);
    }

    private IEnumerator CheckAnimaState()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("SE/Common/Common_64_Slide", 1f, false);
        
        // Checked once per frame with no time limit, so IsPlaying stays true for as long as the
        // animation reports playing.
        while (anim.isPlaying)
        {
            yield return null;
        }

        isPlaying = false;
    }
}
