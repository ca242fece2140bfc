/*
 * Handles leaving the dice-change screen. Both button handlers mark that a button exit happened.
 * If Photon is connected they also mark a phase shift, then rewrite the back button's transition
 * path and fire it. OnDestroy reads these flags: it disconnects Photon unless a phase shift was
 * marked, and it clears the character-select popup flag in the shared DataContainer unless a
 * button exit happened.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Data;

public class ChangeDice : MonoBehaviour
{
    [SerializeField] private TransitionButton backButton;

    private PhotonController photonController;

    private Boolean isOnClickBackButton;

    /// <summary>
    /// Starts false in Start. When it is true at destroy time, the Photon disconnect in OnDestroy
    /// is skipped.
    /// </summary>
    [NonSerializedAttribute] public Boolean isPhaseShift;

    // Use this for initialization
    void Start()
    {
        Debug.Log("ChangeDice::Start() ");
        isPhaseShift = false;
        isOnClickBackButton = false;
        // Found by tag once in Start. OnDestroy and both click handlers dereference it, so the
        // tagged object must exist before any of them runs.
        photonController = GameObject.FindWithTag("PhotonController").GetComponent<PhotonController>();
    }

    /// <summary>
    /// Disconnect and reset the popup state when the scene changes.
    /// </summary>
    void OnDestroy()
    {
        Debug.Log("ChangeDice::OnDestroy() ");
        if (isPhaseShift == false) {
            photonController.Disconnect();
        }
        if (isOnClickBackButton == false) {
            SingletonMonoBehaviour<DataContainer>.Instance.listWindowData.isOpenCharaSelectPopup = false;
        }
    }

    public void OnClickBackButton()
    {
        Debug.Log("ChangeDice::OnClickBackButton() ");
        isOnClickBackButton = true;
        if (photonController.IsConnect) {
            isPhaseShift = true;
        }
        // ReplacePath runs before DoTransition so that the transition uses the replaced path.
        backButton.gameObject.GetComponent<ReplaceTransitionPath>().ReplacePath();
        backButton.DoTransition();
    }

    public void OnClickDoneButton()
    {
        Debug.Log("ChangeDice::OnClickBackButton() ");
        isOnClickBackButton = true;
        if (photonController.IsConnect) {
            isPhaseShift = true;
        }
        backButton.gameObject.GetComponent<ReplaceTransitionPath>().ReplacePath();
        // The Done exit also closes the popup named EquipmentDonePopup in the same transition.
        // GameObject.Find returns null if no active object has that name.
        backButton.ClosePopup = GameObject.Find("EquipmentDonePopup");
        backButton.TransitionMode = TransitionMode.ClosePopupAndTransition;
        backButton.DoTransition();
    }
}
