/*
 * Links two Gantt tasks so that one task's date follows the other's at a fixed offset in days.
 * Assigning either task adds the link to that task's Bases or Dependants list, then works out the
 * offset again from the current planned dates through the type setter. Setting daysBetween moves
 * the dependent's actual date, not its planned one. Cascade carries a planned-date change either
 * way: forward from base to dependent by adding the offset, and backward from dependent to base by
 * subtracting it.
 */
using System;
namespace DataControls
{
	public class fcGanttDependency
	{
		public fcGanttDependency()
		{
		}
		/// <summary>
		/// Clearing both links through the setters removes this dependency from the tasks' Bases
		/// and Dependants lists.
		/// </summary>
		~fcGanttDependency()
		{
			baseTask = null;
			dependantTask = null;
		}
		private fcGanttTask myBase;
		private fcGanttTask myDependent;
		private fcDependencyType myType;
		/// <summary>
		/// Signed whole-day offset from the base date to the dependent date, where myType chooses
		/// which dates.
		/// </summary>
		private int myDays;
		public fcDependencyType type
		{
			// Once both tasks are set, the offset is worked out from planned dates. TimeSpan.Days
			// drops partial days toward zero, so 2.5 days gives 2 and -2.5 gives -2. Until both
			// tasks are set, only the type is stored.
			set
			{
				myType = value;
				if ( null == myBase || null == myDependent )
					return;
                switch (myType)
                {
                    case fcDependencyType.EndsAfterBaseEnds:
                        myDays = myDependent.plannedEnd.Subtract(myBase.plannedEnd).Days;
                        break;
                    case fcDependencyType.EndsAfterBaseStarts:
                        myDays = myDependent.plannedEnd.Subtract(myBase.plannedStart).Days;
                        break;
                    case fcDependencyType.StartsAfterBaseEnds:
                        myDays = myDependent.plannedStart.Subtract(myBase.plannedEnd).Days;
                        break;
                    case fcDependencyType.StartsAfterBaseStarts:
                        myDays = myDependent.plannedStart.Subtract(myBase.plannedStart).Days;
                        break;
                    default:
                        myDays = 0;
                        break;
                } //switch()
			} //set
			get{return myType;}
		}
		public fcGanttTask baseTask
		{
			set
			{
				if ( null != myBase )
					myBase.Dependants.Remove(this);
				myBase = value;
				if ( null == myBase)
					return;
				myBase.Dependants.Add(this);
				// Running the type setter again refreshes myDays now that the new base is
				// attached; a null base returns earlier and keeps the old offset.
				type = myType;
			}//set;
			get{return myBase;}
		}
		public fcGanttTask dependantTask
		{
			set
			{
				if ( null != myDependent )
					myDependent.Bases.Remove(this);
				myDependent = value;
				if ( null == myDependent)
					return;
				myDependent.Bases.Add(this);
				type = myType;
			}
			get{return myDependent;}
		} //dependantTask
		public int daysBetween
		{
			// Both tasks must be set for the four listed types. For StartsAfterBaseEnds, with a
			// base ending on day 10 and a value of 3, the dependent's actual start becomes day 13.
			set
			{
				if ( value == myDays )
					return;
				myDays = value;
                switch (myType)
                {
                    case fcDependencyType.EndsAfterBaseEnds:
                        myDependent.actualEnd = myBase.plannedEnd.AddDays(myDays);
                        break;
                    case fcDependencyType.EndsAfterBaseStarts:
                        myDependent.actualEnd = myBase.plannedStart.AddDays(myDays);
                        break;
                    case fcDependencyType.StartsAfterBaseEnds:
                        myDependent.actualStart = myBase.plannedEnd.AddDays(myDays);
                        break;
                    case fcDependencyType.StartsAfterBaseStarts:
                        myDependent.actualStart = myBase.plannedStart.AddDays(myDays);
                        break;
                } //switch()

			}//set
			get{return myDays;}
		}//daysBetween
		/// <summary>
		/// Counts nested Cascade calls on this dependency; the finally block undoes each increment,
		/// so only re-entry while a call is still running raises it.
		/// </summary>
		private volatile int myInCascade;
		internal void Cascade(fcGanttTask task, bool hasStartDateChanged, bool hasEndDateChanged)
		{
			// Allows up to 11 nested entries and throws on the 12th, which stops a cycle of tasks
			// updating each other without end.
			if ( myInCascade > 10)
				throw new System.Exception ("Circular dependecy cannot be resolved");
			myInCascade++;
			try
			{
			if ( task == myBase )
			{

				// Forward direction: only the flag for the base date that this type reads causes
				// an update.
				switch (myType)
				{
					case fcDependencyType.EndsAfterBaseEnds:
						if ( hasEndDateChanged )
							myDependent.plannedEnd = myBase.plannedEnd.AddDays(myDays);
						break; 
					case fcDependencyType.EndsAfterBaseStarts:
						if ( hasStartDateChanged )
							myDependent.plannedEnd = myBase.plannedStart.AddDays(myDays);
						break; 
					case fcDependencyType.StartsAfterBaseEnds:
						if ( hasEndDateChanged )
							myDependent.plannedStart = myBase.plannedEnd.AddDays(myDays);
						break; 
					case fcDependencyType.StartsAfterBaseStarts:
						if ( hasStartDateChanged )
							myDependent.plannedStart = myBase.plannedStart.AddDays(myDays);
						break;
				} //switch()

			}
			if ( task == myDependent )
			{
				// Backward direction subtracts the offset, so the gap stays as it was; for
				// EndsAfterBaseStarts, a change to the dependent's end moves the base's start.
				switch (myType)
				{
					case fcDependencyType.EndsAfterBaseEnds:
						if ( hasEndDateChanged )
							myBase.plannedEnd = myDependent.plannedEnd.AddDays(-myDays);
						break; 
					case fcDependencyType.EndsAfterBaseStarts:
						if ( hasEndDateChanged )
							myBase.plannedStart = myDependent.plannedEnd.AddDays(-myDays);
						break; 
					case fcDependencyType.StartsAfterBaseEnds:
						if ( hasStartDateChanged )
							myBase.plannedEnd = myDependent.plannedStart.AddDays(-myDays);
						break; 
					case fcDependencyType.StartsAfterBaseStarts:
						if ( hasStartDateChanged )
							myBase.plannedStart = myDependent.plannedStart.AddDays(-myDays);
						break;
				} //switch()
			}
			}
			finally
			{
				myInCascade--;
			}
		}
	} //fcGanttDependency()
}
