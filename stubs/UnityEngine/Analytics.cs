// Stand-in for the Unity engine (UnityEngine.Analytics): src/ only imports the namespace and
// sends nothing through it, so it holds just its main class, empty.
namespace UnityEngine.Analytics
{
    public static class Analytics { }
}
