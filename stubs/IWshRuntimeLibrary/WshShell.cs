// Stand-in for the Windows Script Host's shell object (IWshRuntimeLibrary): CreateShortcut gives a
// shortcut read from an existing file at its path, or a blank one; no real .lnk is made.
namespace IWshRuntimeLibrary
{
    public interface IWshShell3
    {
        object CreateShortcut(string PathLink);
    }

    public class WshShellClass : IWshShell3
    {
        public object CreateShortcut(string PathLink)
        {
            return new WshShortcut(PathLink);
        }
    }

    /// <summary>In the interop library WshShell is the COM class's interface, created as a WshShellClass.</summary>
    public class WshShell : WshShellClass
    {
    }
}
