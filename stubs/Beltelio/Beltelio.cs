// Stand-in for the Beltelio library (namespace Beltelio): src/ imports the namespace but uses
// nothing of it, so it only needs to exist.
namespace Beltelio
{
    internal static class BeltelioPlaceholder { }
}
