// Stand-in for the Utage plug-in (namespace AdvDefine): src/ imports the namespace but uses nothing
// of it, so it only needs to exist.
namespace AdvDefine
{
    internal static class AdvDefinePlaceholder { }
}
