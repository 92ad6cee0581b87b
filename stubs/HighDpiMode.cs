// Stand-in: Application.SetHighDpiMode and HighDpiMode are in neither net48's nor Mono's Windows
// Forms. Mono on X11 has no DPI mode to set, so this sets nothing and returns false.
namespace System.Windows.Forms;

internal enum HighDpiMode
{
    SystemAware,
}

internal static class HighDpiModeStub
{
    extension(Application)
    {
        internal static bool SetHighDpiMode(HighDpiMode highDpiMode) => false;
    }
}
