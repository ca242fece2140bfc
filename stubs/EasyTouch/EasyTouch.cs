// Stand-in for EasyTouch (HedgehogTeam.EasyTouch.EasyTouch, Gesture): the touch manager component
// with its enable switch and its static touch-start event; the host raises touches through
// RaiseTouchStart, since no device feeds them here.
using UnityEngine;

namespace HedgehogTeam.EasyTouch
{
    public class Gesture
    {
        public Vector2 position;
        public GameObject pickedObject;
    }

    public class EasyTouch : MonoBehaviour
    {
        public delegate void TouchStartHandler(Gesture gesture);

        public static event TouchStartHandler On_TouchStart;

        /// <summary>EasyTouch's own switch: while false no gesture events are raised.</summary>
        public bool enable = true;

        private static EasyTouch instance;

        static EasyTouch() { EngineHost.Resetting += () => { On_TouchStart = null; instance = null; }; }

        /// <summary>The scene's EasyTouch; like EasyTouch's own accessor it creates one when the scene has none.</summary>
        private static EasyTouch Instance
        {
            get
            {
                if (instance == null) instance = FindObjectOfType<EasyTouch>();
                if (instance == null) instance = new GameObject("Easytouch").AddComponent<EasyTouch>();
                return instance;
            }
        }

        public static void SetEnabled(bool enable) { Instance.enable = enable; }

        /// <summary>Host side: a finger touched down. Raised only when an active, enabled EasyTouch is in the scene, as its Update is what raises gestures.</summary>
        public static void RaiseTouchStart(Gesture gesture)
        {
            EasyTouch et = instance != null ? instance : FindObjectOfType<EasyTouch>();
            if (et == null || !et.enable || !et.isActiveAndEnabled) return;
            if (On_TouchStart != null) On_TouchStart(gesture);
        }
    }
}
