/*
 * Enumerations shared by the controls. Several fix explicit numeric values, and some give two
 * names to the same value.
 */
namespace DataControls
{
	using System;
	using System.Windows.Forms;

    /// <summary>
    /// Backed by short, matching MonthlyDOW.WhichWeek, so a cast between them needs no conversion.
    /// Values start at 1, not 0.
    /// </summary>
    public enum fcWhichWeek : short
    {
        FirstWeek = 1,
        SecondWeek = 2,
        ThirdWeek = 3,
        FourthWeek = 4,
        LastWeek = 5
    };

	/// <summary>
	/// Values are explicit and non-consecutive, so casting to int gives the fixed code rather than
	/// the member's position.
	/// </summary>
	public enum CompressionMethod
	{
		Stored = 0,
		Deflated = 8,
		Deflate64 = 9,
		BZip2=11,
		WinZipAES = 99,
	}
	
	public enum DeflateStrategy
	{
		Default = 0,
		Filtered = 1,
		HuffmanOnly = 2,
	}



	public enum fcDependencyType
	{
		StartsAfterBaseStarts,
		StartsAfterBaseEnds,
		EndsAfterBaseStarts,
		EndsAfterBaseEnds,
	}

	public enum ExcelHorizontalAlignment
	{
		None = 0,
		/// <summary>
		/// Automatic and None are both 0, so converting 0 back to a name may give either one.
		/// </summary>
		Automatic = None,
		Left = 1,
		Center = 2,
		Right = 3,
		Justify = 4
	}

	public enum ExcelVerticalAlignment
	{
		None = 0,
		Automatic = None,
		Top = 1,
		Center = 2,
		Bottom = 3
	}
	
	public enum fcPropertyCellTypes
	{
		NoValue = 0,
		Alphanumeric = 1,
		/// <summary>
		/// Text is an alias of Alphanumeric; both are 1.
		/// </summary>
		Text = Alphanumeric,
		Multiline = 2,
		Numeric = 3,
		Date = 4,
		Time = 5,
		DateTime = 6,
		YesNo = 7,
		List = 8,
		URL = 9
    }

    /// <summary>
    /// The values form one block from 0x00041300 to 0x00041308, but the declaration order differs
    /// from numeric order. For example, NeverRun (…303) is listed before Disabled (…302).
    /// Comparisons follow the numbers.
    /// </summary>
    public enum fcScheduledTaskStatus
    {
        Ready = 0x00041300,
        Running = 0x00041301,
        NotScheduled = 0x00041305,
        NeverRun = 0x00041303,
        Disabled = 0x00041302,
        NoMoreRuns = 0x00041304,
        Terminated = 0x00041306,
        NoTriggers = 0x00041307,
        NoTriggerTime = 0x00041308
    }

	/// <summary>
	/// No explicit values, so members are numbered 0 to 11 in declared order. Inserting a member
	/// renumbers every member after it.
	/// </summary>
	internal enum fcGanttZoneType
	{
        yearHeading,
        quarterHeading,
        monthHeading,
        weekHeading,
        dayHeading,
		treeNodeBox,
		treeNodeLabel,
        taskPlanned,
        taskActual,
		taskOther,
		dependency,
		manualBackground
    }
}
