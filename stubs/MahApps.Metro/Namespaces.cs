// Stand-in for MahApps.Metro: src/ names the namespaces MahApps.Metro and MahApps.Metro.Controls.Dialogs
// in using directives without using a type of them; these empty types make the namespaces exist.
namespace MahApps.Metro
{
    internal static class NamespaceMarker
    {
    }
}

namespace MahApps.Metro.Controls.Dialogs
{
    internal static class NamespaceMarker
    {
    }
}
