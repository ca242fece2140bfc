// Stand-in for the Utage plug-in (namespace Utage): src/ imports the namespace but uses nothing of
// it, so it only needs to exist.
namespace Utage
{
    internal static class UtagePlaceholder { }
}
