using System;
using System.Runtime.InteropServices;

namespace TaskSchedulerInterop
{
	/// <summary>
	/// The kind of a trigger, as the native TASK_TRIGGER_TYPE (4 bytes).
	/// </summary>
	internal enum TaskTriggerType : int
	{
		TIME_TRIGGER_ONCE = 0,
		TIME_TRIGGER_DAILY = 1,
		TIME_TRIGGER_WEEKLY = 2,
		TIME_TRIGGER_MONTHLYDATE = 3,
		TIME_TRIGGER_MONTHLYDOW = 4,
		EVENT_TRIGGER_ON_IDLE = 5,
		EVENT_TRIGGER_AT_SYSTEMSTART = 6,
		EVENT_TRIGGER_AT_LOGON = 7
	}

	/// <summary>
	/// COM interface of one trigger of a scheduled task: member order must match the native
	/// vtable.
	/// </summary>
	[ComImport(), Guid("148BD52B-A2AB-11CE-B11F-00AA00530503"), InterfaceTypeAttribute(ComInterfaceType.InterfaceIsIUnknown)]
	internal interface ITaskTrigger
	{
		void SetTrigger([In, Out, MarshalAs(UnmanagedType.Struct)] ref TaskTrigger Trigger);
		void GetTrigger([In, Out, MarshalAs(UnmanagedType.Struct)] ref TaskTrigger Trigger);
		void GetTriggerString(out IntPtr TriggerString);
	}
}
