/*
 * Declares a dialog type that adds only a public parameterless constructor to BaseMetroDialog.
 */
using System.Windows;
using System.Windows.Controls;
using System.Runtime.CompilerServices;

namespace MahApps.Metro.Controls.Dialogs
{
    public class CustomDialog : BaseMetroDialog
    {
        /// <summary>
        /// The JIT never inlines this constructor into its callers.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public CustomDialog()
        {
        }
    }
}
