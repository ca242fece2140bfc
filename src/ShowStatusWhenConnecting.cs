/*
 * Draws a centred connecting box with animated dots and Photon's detailed connection state every
 * GUI pass, then disables itself once a room has been joined.
 */
using UnityEngine;

public class ShowStatusWhenConnecting : MonoBehaviour
{
    public GUISkin Skin;

    void OnGUI()
    {
        if (this.Skin != null)
        {
            GUI.skin = this.Skin;
        }

        float splashWidth = 400;
        float splashHeight = 100;
        
        Rect splashBox = new Rect(
            (Screen.width - splashWidth) / 2,
            (Screen.height - splashHeight) / 2,
            splashWidth,
            splashHeight
        );

        GUILayout.BeginArea(splashBox, GUI.skin.box);
        // The active skin must define at least one custom style, since element 0 is read.
        GUILayout.Label("Connecting" + GetConnectingDots(), GUI.skin.customStyles[0]);
        GUILayout.Label("Status: " + PhotonNetwork.connectionStateDetailed);
        GUILayout.EndArea();

        if (PhotonNetwork.inRoom)
        {
            // Disabling the component stops OnGUI calls, so the box disappears once in a room.
            this.enabled = false;
        }
    }

    string GetConnectingDots()
    {
        string resultDots = string.Empty;
        // The count cycles 0 to 3 every 4/3 seconds. For example, at 1.0 s it is floor(3 % 4) = 3,
        // giving " . . .".
        int dotCount = Mathf.FloorToInt((Time.timeSinceLevelLoad*3)%4);

        for (int i=0; i<dotCount; ++i)
        {
            resultDots += " .";
        }

        return resultDots;
    }
}
