/*
 * Event data for dialog state changes; the internal constructor runs a static initialization call
 * first, then passes the new instance to InitializeBase.
 */
using cH8IXcwQY4Peh2qpAn;
using System;
using System.Runtime.CompilerServices;

namespace MahApps.Metro.Controls.Dialogs
{
	public partial class DialogStateChangedEventArgs : EventArgs
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal DialogStateChangedEventArgs()
		{
			EnsureRuntimeInitialized();
			InitializeBase(this);
		}

		/// <summary>
		/// NoInlining keeps this a separate method call instead of merging it into its callers.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void EnsureRuntimeInitialized()
		{
			xrUtBVoaXtCT6B0w6a.zwLOo2nzDS36B();
		}
	}
}
