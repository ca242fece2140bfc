using UnityEngine;
using System;


/// <summary>Shows the offset between Photon server time and local time and lets it be fetched again.</summary>
public class ServerTime : MonoBehaviour
{
    /// <summary>
    /// Debug overlay in a 200-pixel-wide strip centred at the top of the screen.
    /// </summary>
    private void OnGUI()
    {
        GUILayout.BeginArea(new Rect(Screen.width/2-100, 0, 200, 30));

        // Both values are int milliseconds. For example, server 5000 and local tick 3000 give an
        // offset of 2000.
        GUILayout.Label(string.Format("Time Offset: {0}", PhotonNetwork.ServerTimestamp - Environment.TickCount));
        // The offset shown changes only after the new server timestamp has arrived.
        if (GUILayout.Button("fetch"))
            PhotonNetwork.FetchServerTimestamp();

        GUILayout.EndArea();
    }
}
