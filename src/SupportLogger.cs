using UnityEngine;

public class SupportLogger : MonoBehaviour
{
    public bool LogTrafficStats = true;

    /// <summary>Unity Start() method. Creates the support logger object once and keeps it across scene loads.</summary>
    public void Start()
    {
        // Looked up by name so that reloading a scene with this component does not create a second
        // logger.
        GameObject logger = GameObject.Find("PunSupportLogger");
        if (logger == null)
        {
            logger = new GameObject("PunSupportLogger");
            DontDestroyOnLoad(logger);
            SupportLogging log = logger.AddComponent<SupportLogging>();
            // The flag is copied only when the logger is first created. Later instances do not
            // change it.
            log.LogTrafficStats = this.LogTrafficStats;
        }
    }
}
