using System;
using System.Runtime.InteropServices;
using TaskSchedulerInterop;

namespace DataControls
{
	/// <summary>
	/// Days of the week a trigger runs on, as the native TASK_SUNDAY ... TASK_SATURDAY bits.
	/// </summary>
	[Flags]
	public enum fcDaysOfTheWeek : short
	{
		Sunday = 0x1,
		Monday = 0x2,
		Tuesday = 0x4,
		Wednesday = 0x8,
		Thursday = 0x10,
		Friday = 0x20,
		Saturday = 0x40
	}

	/// <summary>
	/// Months a trigger runs in, as the native TASK_JANUARY ... TASK_DECEMBER bits.
	/// </summary>
	[Flags]
	public enum fcMonthsOfTheYear : short
	{
		January = 0x1,
		February = 0x2,
		March = 0x4,
		April = 0x8,
		May = 0x10,
		June = 0x20,
		July = 0x40,
		August = 0x80,
		September = 0x100,
		October = 0x200,
		November = 0x400,
		December = 0x800,
		All = 0xFFF
	}

	/// <summary>
	/// A trigger of a scheduled task. A new trigger starts today; one read from a task keeps its
	/// ITaskTrigger and writes every change back to it.
	/// </summary>
	public abstract class fcTaskTrigger
	{
		private protected TaskTrigger taskTrigger;
		private ITaskTrigger iTaskTrigger;

		protected fcTaskTrigger()
		{
			DateTime today = DateTime.Today;
			taskTrigger.TriggerSize = (short)Marshal.SizeOf(typeof(TaskTrigger));
			taskTrigger.BeginYear = (short)today.Year;
			taskTrigger.BeginMonth = (short)today.Month;
			taskTrigger.BeginDay = (short)today.Day;
		}

		internal fcTaskTrigger(ITaskTrigger iTrigger)
		{
			iTaskTrigger = iTrigger;
			taskTrigger.TriggerSize = (short)Marshal.SizeOf(typeof(TaskTrigger));
			iTrigger.GetTrigger(ref taskTrigger);
		}

		protected void SyncTrigger()
		{
			if (iTaskTrigger != null)
				iTaskTrigger.SetTrigger(ref taskTrigger);
		}
	}

	/// <summary>
	/// A trigger that fires at a time of day.
	/// </summary>
	public abstract class fcStartableTrigger : fcTaskTrigger
	{
		protected fcStartableTrigger()
			: base()
		{
		}

		internal fcStartableTrigger(ITaskTrigger iTrigger)
			: base(iTrigger)
		{
		}

		protected void SetStartTime(short hour, short minute)
		{
			taskTrigger.StartHour = hour;
			taskTrigger.StartMinute = minute;
			SyncTrigger();
		}
	}
}
