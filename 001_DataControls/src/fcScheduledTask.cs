/*
 * Wraps Task Scheduler triggers of several kinds. Each public constructor fills the inherited
 * taskTrigger fields and sets its Type. Each internal constructor hands an existing ITaskTrigger
 * to the base class. Each property setter writes the Data fields that belong to its trigger kind
 * and then calls SyncTrigger.
 */
using System;
using TaskSchedulerInterop;

namespace DataControls
{
    /// <summary>
    /// Fires once on the given date; only the year, month, day, hour and minute are used, so
    /// seconds are dropped.
    /// </summary>
    public class fcRunOnceTrigger : fcStartableTrigger
    {
        public fcRunOnceTrigger(DateTime runDateTime)
            : base()
        {
            taskTrigger.BeginYear = (short)runDateTime.Year;
            taskTrigger.BeginMonth = (short)runDateTime.Month;
            taskTrigger.BeginDay = (short)runDateTime.Day;
            SetStartTime((short)runDateTime.Hour, (short)runDateTime.Minute);
            taskTrigger.Type = TaskSchedulerInterop.TaskTriggerType.TIME_TRIGGER_ONCE;
        }

        /// <summary>
        /// Wraps a trigger that already exists and leaves its fields as they are.
        /// </summary>
        internal fcRunOnceTrigger(TaskSchedulerInterop.ITaskTrigger iTrigger)
            : base(iTrigger)
        {
        }

    }

    public class fcDailyTrigger : fcStartableTrigger
    {
        /// <summary>
        /// A daysInterval of 2 runs the task every other day; the shorter overload passes 1,
        /// meaning every day.
        /// </summary>
        public fcDailyTrigger(short hour, short minutes, short daysInterval)
            : base()
        {
            SetStartTime(hour, minutes);
            taskTrigger.Type = TaskTriggerType.TIME_TRIGGER_DAILY;
            taskTrigger.Data.daily.DaysInterval = daysInterval;
        }
        public fcDailyTrigger(short hour, short minutes)
            : this(hour, minutes, 1)
        {
        }

        internal fcDailyTrigger(TaskSchedulerInterop.ITaskTrigger iTrigger)
            : base(iTrigger)
        {
        }

        /// <summary>
        /// Reads and writes only the daily data, which matches the daily Type set by the
        /// constructor.
        /// </summary>
        public short DaysInterval
        {
            get
            {
                return this.taskTrigger.Data.daily.DaysInterval;
            }

            set
            {
                this.taskTrigger.Data.daily.DaysInterval = value;
                this.SyncTrigger();
            }
        }
    }

    public class fcWeeklyTrigger : fcStartableTrigger
    {
        /// <summary>
        /// daysOfTheWeek is cast to a short, so several days combined in the enum are stored in one
        /// field; the shorter overload uses a weeksInterval of 1.
        /// </summary>
        public fcWeeklyTrigger(short hour, short minutes, fcDaysOfTheWeek daysOfTheWeek, short weeksInterval)
            : base()
        {
            SetStartTime(hour, minutes);
            taskTrigger.Type = TaskTriggerType.TIME_TRIGGER_WEEKLY;
            taskTrigger.Data.weekly.WeeksInterval = weeksInterval;
            taskTrigger.Data.weekly.DaysOfTheWeek = (short)daysOfTheWeek;
        }

        public fcWeeklyTrigger(short hour, short minutes, fcDaysOfTheWeek daysOfTheWeek)
            : this(hour, minutes, daysOfTheWeek, 1)
        {
        }

        internal fcWeeklyTrigger(TaskSchedulerInterop.ITaskTrigger iTrigger)
            : base(iTrigger)
        {
        }

        public short WeeksInterval
        {
            get
            {
                return this.taskTrigger.Data.weekly.WeeksInterval;
            }
            set
            {
                this.taskTrigger.Data.weekly.WeeksInterval = value;
                this.SyncTrigger();
            }
        }

        /// <summary>
        /// Casts the stored short back to the enum, so combined days come back as they were set.
        /// </summary>
        public fcDaysOfTheWeek WeekDays
        {
            get
            {
                return (fcDaysOfTheWeek)this.taskTrigger.Data.weekly.DaysOfTheWeek;
            }
            set
            {
                this.taskTrigger.Data.weekly.DaysOfTheWeek = (short)value;
                this.SyncTrigger();
            }
        }
    }

    public class fcMonthlyDOWTrigger : fcStartableTrigger
    {
        /// <summary>
        /// Runs on the chosen weeks and weekdays of the chosen months; the shorter overload passes
        /// fcMonthsOfTheYear.All.
        /// </summary>
        public fcMonthlyDOWTrigger(short hour, short minutes, fcDaysOfTheWeek daysOfTheWeek, fcWhichWeek whichWeeks, fcMonthsOfTheYear months)
            : base()
        {
            SetStartTime(hour, minutes);
            taskTrigger.Type = TaskTriggerType.TIME_TRIGGER_MONTHLYDOW;
            taskTrigger.Data.monthlyDOW.WhichWeek = (short)whichWeeks;
            taskTrigger.Data.monthlyDOW.DaysOfTheWeek = (short)daysOfTheWeek;
            taskTrigger.Data.monthlyDOW.Months = (short)months;
        }

        public fcMonthlyDOWTrigger(short hour, short minutes, fcDaysOfTheWeek daysOfTheWeek, fcWhichWeek whichWeeks)
            : this(hour, minutes, daysOfTheWeek, whichWeeks, fcMonthsOfTheYear.All)
        {
        }
        internal fcMonthlyDOWTrigger(TaskSchedulerInterop.ITaskTrigger iTrigger)
            : base(iTrigger)
        {
        }

        /// <summary>
        /// Returns the raw short, while the constructor takes an fcWhichWeek, so callers must cast.
        /// </summary>
        public short WhichWeeks
        {
            get
            {
                return this.taskTrigger.Data.monthlyDOW.WhichWeek;
            }
            set
            {
                this.taskTrigger.Data.monthlyDOW.WhichWeek = value;
                this.SyncTrigger();
            }
        }

        public fcDaysOfTheWeek WeekDays
        {
            get
            {
                return (fcDaysOfTheWeek)this.taskTrigger.Data.monthlyDOW.DaysOfTheWeek;
            }
            set
            {
                this.taskTrigger.Data.monthlyDOW.DaysOfTheWeek = (short)value;
                this.SyncTrigger();
            }
        }

        /// <summary>
        /// Like WeekDays, this stores the flags enum as a short and casts it back when read.
        /// </summary>
        public fcMonthsOfTheYear Months
        {
            get
            {
                return (fcMonthsOfTheYear)this.taskTrigger.Data.monthlyDOW.Months;
            }
            set
            {
                this.taskTrigger.Data.monthlyDOW.Months = (short)value;
                this.SyncTrigger();
            }
        }
    }

    /// <summary>
    /// Event triggers derive from fcTaskTrigger, not fcStartableTrigger, so they set no start time
    /// and only choose their Type.
    /// </summary>
    public class fcIdleTrigger : fcTaskTrigger
    {
        public fcIdleTrigger()
            : base()
        {
            taskTrigger.Type = TaskTriggerType.EVENT_TRIGGER_ON_IDLE;
        }

        internal fcIdleTrigger(TaskSchedulerInterop.ITaskTrigger iTrigger)
            : base(iTrigger)
        {
        }

    }

    /// <summary>
    /// Fires when the system starts and sets no date or time.
    /// </summary>
    public class fcSystemStartTrigger : fcTaskTrigger
    {
        public fcSystemStartTrigger()
            : base()
        {
            taskTrigger.Type = TaskTriggerType.EVENT_TRIGGER_AT_SYSTEMSTART;
        }

        internal fcSystemStartTrigger(TaskSchedulerInterop.ITaskTrigger iTrigger)
            : base(iTrigger)
        {
        }
    }

    /// <summary>
    /// Fires at user logon and, like the other event triggers, needs no time fields.
    /// </summary>
    public class fcLogonTrigger : fcTaskTrigger
    {
        public fcLogonTrigger()
            : base()
        {
            taskTrigger.Type = TaskTriggerType.EVENT_TRIGGER_AT_LOGON;
        }

        internal fcLogonTrigger(TaskSchedulerInterop.ITaskTrigger iTrigger)
            : base(iTrigger)
        {
        }
    }
}
