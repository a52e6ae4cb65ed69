/*
 * COM interop declarations for scheduling work: an enumerator that returns batches of work item
 * names, an interface that hands out a property page handle, a property sheet header with its flag
 * set, and a trigger record. The trigger's Data field is a union whose daily, weekly, monthly-date
 * and monthly-day-of-week forms all share one block of memory. Its Type field says which of those
 * forms is valid.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Windows.Forms;

namespace TaskSchedulerInterop
{
	[ComImport(), Guid("148BD528-A2AB-11CE-B11F-00AA00530503"), InterfaceTypeAttribute(ComInterfaceType.InterfaceIsIUnknown)]
	internal interface IEnumWorkItems
	{
		/// <summary>
		/// PreserveSig makes Next return the raw HRESULT as an int instead of throwing. The caller
		/// must check that value and Fetched itself, and read the names through the returned
		/// pointer.
		/// </summary>
		[PreserveSig()]
		int Next([MarshalAs(UnmanagedType.U4), In()]
		int RequestCount, [Out()] out IntPtr Names, 
		[Out()] out int Fetched);
		
		
		void Skip([MarshalAs(UnmanagedType.U4), In()]
		int Count);
		
		void Reset();
		
		void Clone([MarshalAs(UnmanagedType.Interface)] 
		out IEnumWorkItems EnumWorkItems);
	}
	
	[ComImport(), Guid("4086658a-cbbb-11cf-b604-00c04fd8d565"), 
	InterfaceTypeAttribute(ComInterfaceType.InterfaceIsIUnknown)]
	internal interface IProvideTaskPage 
	{
		/// <summary>
		/// The page handle comes back in phPage. fPersistChanges is marshaled as a four-byte Win32
		/// BOOL.
		/// </summary>
		void GetPage([MarshalAs(UnmanagedType.U4), In()] 
		int tpType, [MarshalAs(UnmanagedType.Bool), In()]
		bool fPersistChanges, [Out()] out IntPtr phPage);
	}

	/// <summary>
	/// Combine these bits with bitwise OR. The result goes into PropSheetHeader.dwFlags, which is
	/// declared int, so a cast is needed.
	/// </summary>
	[Flags, SuppressMessage("Microsoft.Security", "CA2218:OverrideGetHashCodeOnOverridingEquals")]
    internal enum PropSheetFlags : int 
	{
		PSH_DEFAULT = 0x00000000,
		PSH_PROPTITLE = 0x00000001,
		PSH_USEHICON = 0x00000002,
		PSH_USEICONID = 0x00000004,
		PSH_PROPSHEETPAGE = 0x00000008,
		PSH_WIZARDHASFINISH = 0x00000010,
		PSH_WIZARD = 0x00000020,
		PSH_USEPSTARTPAGE = 0x00000040,
		PSH_NOAPPLYNOW = 0x00000080,
		PSH_USECALLBACK = 0x00000100,
		PSH_HASHELP = 0x00000200,
		PSH_MODELESS = 0x00000400,
		PSH_RTLREADING = 0x00000800,
		PSH_WIZARDCONTEXTHELP = 0x00001000,
		PSH_WIZARD97 = 0x01000000,
		PSH_WATERMARK = 0x00008000,
		PSH_USEHBMWATERMARK = 0x00010000,
		PSH_USEHPLWATERMARK = 0x00020000,
		PSH_STRETCHWATERMARK = 0x00040000,
		PSH_HEADER	= 0x00080000,
		PSH_USEHBMHEADER = 0x00100000,
		PSH_USEPAGELANG = 0x00200000
	}    
	
	/// <summary>
	/// Sequential layout keeps the fields in the native header's order, so reordering them corrupts
	/// the marshaled struct. No CharSet is given, so pszCaption marshals as an ANSI string, unlike
	/// the Unicode TaskTrigger.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	internal struct PropSheetHeader 
	{
		public int dwSize;
		public int dwFlags;
		public IntPtr hwndParent;
		public IntPtr hInstance;
		public IntPtr hIcon;
		public String pszCaption;
		public int nPages;
		public int nStartPage;
		public IntPtr phpage;
		public IntPtr pfnCallback;
		public IntPtr hbmWatermark;
		public IntPtr hplWatermark;
		public IntPtr hbmHeader;
	}
	
	/// <summary>
	/// Every member sits at offset zero, so writing one overwrites the others. The size is set by
	/// the widest member, MonthlyDate: an int plus a short, padded to 8 bytes, compared with 6 for
	/// MonthlyDOW, 4 for Weekly and 2 for Daily.
	/// </summary>
	[StructLayout(LayoutKind.Explicit)]
	internal struct TriggerTypeData 
	{
		[FieldOffset(0)]
		public Daily daily;
		[FieldOffset(0)]
		public Weekly weekly;
		[FieldOffset(0)]
		public MonthlyDate monthlyDate;
		[FieldOffset(0)]
		public MonthlyDOW monthlyDOW;
	}

	[StructLayout(LayoutKind.Sequential, CharSet=CharSet.Unicode)]
	internal struct TaskTrigger 
	{
		public short TriggerSize; 
		public short Reserved1;
		public short BeginYear;
		public short BeginMonth;
		public short BeginDay;
		public short EndYear;
		public short EndMonth;
		public short EndDay;
		public short StartHour;
		public short StartMinute;
		public int MinutesDuration;
		public int MinutesInterval;
		public int Flags;
		/// <summary>
		/// Decides which member of Data is meaningful. Read only the union member that matches it.
		/// </summary>
		public TaskTriggerType Type;
		public TriggerTypeData Data;
		public short Reserved2;
		public short RandomMinutesInterval;
 	}
   
	internal struct Daily 
	{
		public short DaysInterval;
	}

	internal struct Weekly
	{
		public short WeeksInterval;
		public short DaysOfTheWeek;
	}

	internal struct MonthlyDate 
	{
		public int Days;
		public short Months;
	}

	internal struct MonthlyDOW 
	{
		public short WhichWeek;
		public short DaysOfTheWeek;
		public short Months;
	}
}
