/*
 * Declares the comctl32 PropertySheet call, which shows a native property sheet described by a
 * PropSheetHeader passed by reference.
 */
using System.Runtime.InteropServices;

namespace TaskSchedulerInterop
{
	//+---------------------------------------------------------------------------
	//
	//  PropertySheetDisplay
	//
	//----------------------------------------------------------------------------
	internal class PropertySheetDisplay
	{
		[DllImport("comctl32.dll")]
		public static extern int PropertySheet([In, MarshalAs(UnmanagedType.Struct)] ref PropSheetHeader psh);
	}
}
