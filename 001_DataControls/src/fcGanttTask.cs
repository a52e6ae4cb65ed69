/*
 * Models the tasks of a Gantt chart and turns them into fcGanttZone rectangles that the owning
 * fcGantt control can draw. fcGanttTask keeps planned and actual dates, its place in a task tree,
 * dependency lists and free-form cells. Its date setters push changes up to parent tasks and, for
 * planned dates, across dependencies, then ask the site to refresh. ComputeLayout walks the tree
 * depth first with one shared fcGanttTaskLayout whose rcExtents moves down one row per visible
 * task, filling the tree and chart zone lists. ComputeDependencies must run afterwards because it
 * routes arrows between the bar zones cached by ComputeLayout; fcGanttZone.Paint draws each zone
 * using fcGanttFormat's fonts, brushes and pens.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;

namespace DataControls
{
	#region Event Args' Classes

	/// <summary>
	/// Event data that carries the newly selected task.
	/// </summary>
	public class fcGanttSelectionChangedEventArgs:EventArgs
	{
		public fcGanttTask newTask;
	}

	#endregion

	#region Internal Classes


	/// <summary>
	/// One drawable, hit-testable region of the chart or tree, such as a heading, a label, a tree
	/// box, a task bar or a dependency arrow; source holds the task or dependency it was built
	/// from.
	/// </summary>
	class fcGanttZone
	{
		/// <summary>
		/// Preferred caption; Paint falls back to textMedium and then textShort when the caption is
		/// wider than bounds.
		/// </summary>
		public string text;
		public string textMedium;
		public string textShort;
		public string tooltip;
		public Cursor cursor;
		public Rectangle bounds;
		public Font font;
		public Brush foreground;
		public Brush background;
		public Pen border;
		public fcGanttZoneType type;
		public object source;
		/// <summary>
		/// When set, the border is drawn as a polyline through these points instead of around
		/// bounds.
		/// </summary>
		public Point[] path;
		public fcRawBitmap image;
		public bool extendDown;

		/// <summary>
		/// Draws the zone in a fixed order: background, then image or border, then text. An image
		/// is centred and ends the paint, so such a zone never shows a border or text.
		/// </summary>
		public void Paint(Graphics g)
		{	
			Rectangle bounds = this.bounds;
			bool bCenterVert = false;
			bool bCenterHorz = true;
			
			switch(this.type)
			{
			// Heading zones are centred vertically and are cut from the left when too long; tree
			// labels are left aligned with a 3 pixel margin.
			case fcGanttZoneType.yearHeading:
			case fcGanttZoneType.quarterHeading:
			case fcGanttZoneType.weekHeading:
			case fcGanttZoneType.dayHeading:
				bCenterVert = true;
				break;
			case fcGanttZoneType.treeNodeLabel:
				bCenterHorz = false;
				break;
			default:
				break;
			}
			if(this.background != null)
				g.FillRectangle(this.background, bounds);

			if(image != null)
			{
				image.Paint(g, bounds.Left + (bounds.Width - image.Bitmap.Width) / 2, bounds.Top + (bounds.Height - image.Bitmap.Height) / 2);
				return;
			}
			
			if(this.border != null)
			{
				if(path == null)
					g.DrawRectangle(this.border, bounds);
				else
					g.DrawLines(border, path);
			}

			if(this.text != null)
			{
				// A tree box draws its text as a glyph made of lines: a cross for "+" and a single
				// bar for anything else, using the border pen. The text is never drawn as a
				// string.
				if(this.type == fcGanttZoneType.treeNodeBox)
				{
					if(text == "+")
					{
						g.DrawLine(border, bounds.Left + bounds.Width / 2, bounds.Top + 2,
							bounds.Left + bounds.Width / 2, bounds.Bottom - 2);
						g.DrawLine(border,  bounds.Left + 2, bounds.Top + bounds.Height / 2,
							bounds.Right - 2, bounds.Top + bounds.Height / 2);
					}
					else
						g.DrawLine(border,  bounds.Left + 2, bounds.Top + bounds.Height / 2,
							bounds.Right - 2, bounds.Top + bounds.Height / 2);
					return;
				}


				string label = text;
				SizeF size = g.MeasureString(label, font);
				
				// Picks the first of text, textMedium and textShort that fits the width. A missing
				// shorter form stops the fallback at the last one tried.
				if(size.Width > bounds.Width)
				{
					if(textMedium != null)
					{
						label = textMedium;
						size = g.MeasureString(label, font);
						if(size.Width > bounds.Width)
						{
							if(textShort != null)
							{
								label = textShort;
								size = g.MeasureString(label, font);
							}
						}
					}
				}

				// If the label still does not fit, an ellipsis is added and one real character is
				// removed per pass until it fits. For example, "Wednesday" becomes "Wednesday…",
				// then "Wednesda…", "Wednesd…" and so on; headings lose characters from the front
				// instead ("…ednesday"). The loop stops once only the ellipsis remains.
				if(size.Width > bounds.Width && label.Length > 2)
				{
					if(bCenterVert)
						label = "…" + label;
					else
						label += "…";

					size = g.MeasureString(label, font);
					while(size.Width > bounds.Width)
					{
						if(bCenterVert)
							label = "…" + label.Substring(2);
						else
							label = label.Substring(0, label.Length - 2) + "…";
						size = g.MeasureString(label, font);			
						if(label.Length == 1)
							break;
					}
				}

				// The text is always centred vertically inside bounds.
				float y = bounds.Y + (bounds.Height - size.Height) / 2;
				float x;
				
				if(bCenterHorz)
					x = bounds.X + (bounds.Width - size.Width) / 2;
				else
					x = bounds.X + 3;
				g.DrawString(label, font, foreground, x, y);
			}
		}
	}
	#endregion

	#region Format trackers for fcGantt

	/// <summary>
	/// Groups the appearance settings the chart uses for headings, tree labels, task bars, grid
	/// lines and dependency arrows.
	/// </summary>
	[Browsable(true)]
	public class fcGanttFormat
	{

		#region  High level formats

		[Browsable(true)]
		public Font yearFont;
		[Browsable(true)]
		public Font quarterFont;
		[Browsable(true)]
		public Font monthFont;
		[Browsable(true)]
		public Font weekFont;
		[Browsable(true)]
		public Font dayFont;
		[Browsable(true)]
		public Font labelFont;

		[Browsable(true)]
		public Brush yearBrush = System.Drawing.Brushes.Black;
		[Browsable(true)]
		public Brush quarterBrush = System.Drawing.Brushes.Black;
		[Browsable(true)]
		public Brush monthBrush = System.Drawing.Brushes.Black;
		[Browsable(true)]
		public Brush weekBrush = System.Drawing.Brushes.Black;
		[Browsable(true)]
		public Brush dayBrush = System.Drawing.Brushes.Black;
		[Browsable(true)]
		public Brush weekendDayBrush = System.Drawing.Brushes.Red;
		[Browsable(true)]
		public Brush labelBrush = System.Drawing.Brushes.Black;
		[Browsable(true)]
		public Brush labelSelected = System.Drawing.Brushes.LightGoldenrodYellow;
		[Browsable(true)]
		public Brush plannedBrush = System.Drawing.Brushes.Magenta;
		[Browsable(true)]
		public Brush actualBrush = System.Drawing.Brushes.Cyan;

		[Browsable(true)]
		public Pen dependencyPen = System.Drawing.Pens.Green;
		[Browsable(true)]
		public Pen todayPen = new Pen(Color.FromArgb(255, 200, 200), 1.0f);
		
		[Browsable(true)]
		public Pen gridPen = new Pen(Color.FromArgb(255, 235, 215), 1.0f);

		[Browsable(true)]
		public Pen treePen = System.Drawing.Pens.LightGray;
		[Browsable(true)]
		public Pen yearPen = System.Drawing.Pens.Gold;
		[Browsable(true)]
		public Pen quarterPen = System.Drawing.Pens.Gold;
		[Browsable(true)]
		public Pen monthPen = System.Drawing.Pens.Gold;
		[Browsable(true)]
		public Pen weekPen = System.Drawing.Pens.Gold;
		[Browsable(true)]
		public Pen dayPen = System.Drawing.Pens.Gold;
		[Browsable(true)]
		public Pen labelPen = System.Drawing.Pens.LightGray;

		/// <summary>
		/// Minimum height of a task in pixels
		/// </summary>
		[Browsable(true)]
		public int rowHeight = 20;

		#endregion

		/// <summary>
		/// The stock green pen cannot be modified, so a copy is customised with an arrow end cap
		/// and a round start anchor for dependency lines.
		/// </summary>
		public fcGanttFormat()
		{
			this.dependencyPen = (Pen)this.dependencyPen.Clone();			
			dependencyPen.CustomEndCap = new AdjustableArrowCap(4, 4, false);
			dependencyPen.StartCap = LineCap.RoundAnchor;
			dependencyPen.LineJoin = LineJoin.Round;
			dependencyPen.Alignment = PenAlignment.Center;
			dependencyPen.Width = 1;
		}
	}
						
	#endregion

	#region Encapsulation of a task for fcGantt
									
	/// <summary>
	/// A node in the task tree. Only root tasks sit in the site's tasks list; child tasks are
	/// reached through their parent's Children list.
	/// </summary>
	public class fcGanttTask
	{
		fcGantt mySite;
		fcRowGuid myTaskID  = fcRowGuid.Empty;
		string myName;
		string myComment;
		System.DateTime myPlannedStart = System.DateTime.MinValue;
		System.DateTime myPlannedEnd = System.DateTime.MinValue;
		System.DateTime myActualStart = System.DateTime.MinValue;
		System.DateTime myActualEnd = System.DateTime.MinValue;
		bool myShowChildren = true;
		fcGanttTask myParentTask;
		/// <summary>
		/// Dependencies in which this task is the base. ComputeDependencies draws an arrow from
		/// this task to each dependant task.
		/// </summary>
		internal fcDependencyList Dependants = new fcDependencyList();
		internal fcGanttZone myLabelZone;
		fcGanttZone myTreeBoxZone;
		fcGanttZone myPlannedZone;
		fcGanttZone myActualZone;
		Color myForeground = Color.Empty;
		/// <summary>
		/// The row rectangle this task occupied during the last ComputeLayout; children read it to
		/// start their tree connector line.
		/// </summary>
		internal Rectangle bounds = new Rectangle();
		object[] myCells;

		/// <summary>
		/// Index into the site's task icon list; a negative or out-of-range value means no icon is
		/// shown.
		/// </summary>
		public int IconIndex = -1;

		#region Javascript Interfaces

		public fcRowGuid taskID 
		{
			get	{return myTaskID; }
			set {myTaskID = value; }
		}

		[NotifyParentProperty(true)]
		public string name
		{
			get {return this.myName; }
			set
			{
				myName = value;
				if(this.mySite == null) return;
				this.mySite.Refresh(false, true , false, false, true, false);
			}
		}

		public string comment
		{
			get {return this.myComment; }
			set
			{
				myComment = value;
				if(this.mySite == null) return;
				this.mySite.Refresh(false, false, false, false, true, false);
			}
		}

		[NotifyParentProperty(true)]
		public bool showChildren
		{
			get {return myShowChildren;}
			set
			{
				// Unchanged values return early so no refresh is requested; toggling re-lays the
				// tree and chart because hidden children no longer take rows.
				if(this.myShowChildren == value) return;
				myShowChildren = value;
				if(this.mySite == null) return;
				mySite.Refresh(false, true, true, false, true, true);
			}
		}

		[NotifyParentProperty(true)]
		public System.DateTime plannedStart
		{
			get {return myPlannedStart; }
			set
			{
				// A parent's planned start is kept at the earliest child start. An earlier value,
				// or an unset parent, is pushed up through the parent's own setter, which repeats
				// the rule recursively. If this task set the parent's start, the new value is
				// stored first so FindMinMaxDates can recompute the parent from all children.
				// After that, dependencies are cascaded and the site refreshes.
				if(value == myPlannedStart)
					return;
				if(parentTask != null)
				{
					if(value < parentTask.myPlannedStart || parentTask.myPlannedStart == DateTime.MinValue)
						parentTask.plannedStart = value;
					else if(parentTask.myPlannedStart == this.myPlannedStart)
					{
						myPlannedStart = value;
						parentTask.FindMinMaxDates();
					}
				}
				myPlannedStart = value;
				Cascade(true, false);
				if(mySite == null) return;
				mySite.Refresh(false, false, true, false, false, true);
			}
		}

		[NotifyParentProperty(true)]
		public System.DateTime plannedEnd
		{
			get {return this.myPlannedEnd; }
			set
			{
				// Mirror of plannedStart: a parent's planned end is kept at the latest child end,
				// by pushing up a later value or recomputing when this task set the parent's end.
				if(value == myPlannedEnd)
					return;
				if(parentTask != null)
				{
					if(value > parentTask.myPlannedEnd || parentTask.myPlannedEnd == DateTime.MinValue)
						parentTask.plannedEnd = value;
					else if(parentTask.myPlannedEnd == this.myPlannedEnd)
					{
						myPlannedEnd = value;
						parentTask.FindMinMaxDates();
					}
				}
				myPlannedEnd = value;
				Cascade(false, true);
				if(mySite == null) return;
				mySite.Refresh(false, false, true, false, false, true);
			}
		}

		[NotifyParentProperty(true)]
		public System.DateTime actualStart
		{
			get {return this.myActualStart; }
			set
			{
				// Same parent rule as plannedStart, but there is no early return on an equal value
				// and no dependency cascade for actual dates.
				if(parentTask != null)
				{
					if(value < parentTask.myActualStart || parentTask.myActualStart == DateTime.MinValue)
						parentTask.actualStart = value;
					else if(parentTask.myActualStart == this.myActualStart)
					{
						myActualStart = value;
						parentTask.FindMinMaxDates();
					}
				}
				myActualStart = value;
				if(mySite == null) return;
				mySite.Refresh(false, false, true, false, false, true);
			}
		}

		[NotifyParentProperty(true)]
		public System.DateTime actualEnd
		{
			get {return this.myActualEnd; }
			set
			{
				// Keeps the parent's actual end at or after this value, using the same scheme as
				// actualStart.
				if(parentTask != null)
				{
					if(value > parentTask.myActualEnd || parentTask.myActualEnd == DateTime.MinValue)
						parentTask.actualEnd = value;
					else if(parentTask.myActualEnd == this.myActualEnd)
					{
						myActualEnd = value;
						parentTask.FindMinMaxDates();
					}
				}
				myActualEnd = value;
				if(mySite == null) return;
				mySite.Refresh(false, false, true, false, false, true);
			}
		}

		/// <summary>
		/// Earliest date in this subtree, treating DateTime.MinValue as unset. For example, with no
		/// actual start, a planned start of 3 March and a child starting 1 March, the result is 1
		/// March; if every date is unset the result is MinValue.
		/// </summary>
		public System.DateTime minDate
		{
			get 
			{ 
				System.DateTime result = myActualStart;

				if(myPlannedStart != DateTime.MinValue)
				{
					if(result == DateTime.MinValue || result > myPlannedStart)
						result = myPlannedStart;
				}

				for(int i = 0; i < Children.Count; i++)
				{
					System.DateTime minChildDate = Children[i].minDate;
					if(minChildDate == DateTime.MinValue)
						continue;
					if(result == DateTime.MinValue || result > minChildDate)
						result = minChildDate;
				}

				return result;
			}
		}

		/// <summary>
		/// Latest date in this subtree. MinValue is the smallest DateTime, so unset dates can never
		/// win the comparison and need no special case.
		/// </summary>
		public System.DateTime maxDate
		{
			get 
			{
				System.DateTime result = myActualEnd;
				if(myPlannedEnd != DateTime.MinValue && result < myPlannedEnd)
					result = myPlannedEnd;
				for(int i = 0; i < Children.Count; i++)
				{
					System.DateTime maxChildDate = Children[i].maxDate;
					if(result < maxChildDate)
						result = maxChildDate;
				}
				return result;
			}
		}

		public fcGanttTask parentTask
		{
			get {return myParentTask; }
			set
			{
				// Keeps the site's list holding only root tasks: a root that gains a parent leaves
				// the list, and a child that loses its parent joins it.
				if(this.mySite != null && this.myParentTask == null && value != null)
					this.mySite.tasks.Remove(this);
				else if(this.mySite != null && this.myParentTask != null && value == null)
					this.mySite.tasks.Add(this);
				// Detaches from the old parent and recomputes its dates from the remaining
				// children, then attaches to the new parent and recomputes its dates from the
				// enlarged child list.
				if(this.myParentTask != null)
				{
					this.myParentTask.Children.Remove(this);
					myParentTask.FindMinMaxDates();
					if(this.mySite != null)
						mySite.Refresh(false, true, true, false, true, true);
				}
				this.myParentTask = value;
				if(this.myParentTask != null)
				{
					this.myParentTask.Children.Add(this);
					myParentTask.FindMinMaxDates();
					if(this.mySite != null)
						mySite.Refresh(false, true, true, false, true, true);
				}
			}
		}

		public fcGantt site
		{
			get {return this.mySite; }
			set
			{
				// Moving a task between sites adds or removes it from a site's list only when it
				// is a root task; child tasks stay reachable through their parent.
				if(this.mySite == value) return;
				if(this.mySite != null && this.parentTask == null)
				{
					this.mySite.tasks.Remove(this);
					this.mySite.Refresh(false, true, true, false, true, true);
				}
				this.mySite = value;
				if(this.mySite != null && this.myParentTask == null)
				{
					this.mySite.tasks.Add(this);
					this.mySite.Refresh(false, true, true, false, true, true);
				}
			}
		}

		public fcDependencyList Bases = new fcDependencyList();
		public fcGanttTaskList Children = new fcGanttTaskList();

		bool myCompleted = false;

		/// <summary>
		/// True only if this task's own flag is set and every descendant reports completed; a
		/// childless task simply returns its flag.
		/// </summary>
		public bool completed
		{
			get
			{
				bool bCompleted = true;
				foreach(fcGanttTask child in this.Children)
				{
					if(!child.completed)
						bCompleted =false;
				}
				if(myCompleted)
					return bCompleted;
				return false;
			}
			set { myCompleted = value;}
		}

		#endregion
	
		#region Constructors
		/// <summary>
		/// parentTask is assigned before site, so the site setter sees the parent and adds only
		/// root tasks to the site's list.
		/// </summary>
		public fcGanttTask(fcGantt parentSite, fcGanttTask parentTask, fcRowGuid taskID)
		{
			myTaskID = taskID;
			this.parentTask = parentTask;
			this.site = parentSite;
		}

		public fcGanttTask(fcGantt parentSite, fcRowGuid taskID)
		{
			myTaskID = taskID;
			this.parentTask = null;
			this.site = parentSite;
		}

		public fcGanttTask(fcGantt parentSite, fcGanttTask parentTask)
		{
			myTaskID = fcRowGuid.NewGuid();
			this.parentTask = parentTask;
			this.site = parentSite;
		}

		public fcGanttTask(fcGantt parentSite)
		{
			myTaskID = fcRowGuid.NewGuid();
			this.parentTask = null;
			this.site = parentSite;
		}
		#endregion

		/// <summary>
		/// Passes this task to every dependency in which it is either base or dependant, so a date
		/// change can be checked in both directions.
		/// </summary>
		private void Cascade(bool hasStartDateChanged, bool hasEndDateChanged)
		{
			for(int i = 0; i < Bases.Count; i++)
			{
				fcGanttDependency dependency = Bases[i];
				dependency.Cascade(this, hasStartDateChanged, hasEndDateChanged);
			}

			for(int i = 0; i < Dependants.Count; i++)
			{
				fcGanttDependency dependency = Dependants[i];
				dependency.Cascade(this, hasStartDateChanged, hasEndDateChanged);
			}
		}

		/// <summary>
		/// Clears the cached zones of this subtree so that ComputeDependencies does not route
		/// arrows to the bars of an earlier layout.
		/// </summary>
		public void ClearZones()
		{
			myPlannedZone = null;
			myTreeBoxZone = null;
			myLabelZone = null;
			myActualZone = null;
			for(int i = 0; i < this.Children.Count; i++)
				Children[i].ClearZones();
		}

		/// <summary>
		/// Builds one arrow zone per dependant task, then recurses into the children. It reads the
		/// bar zones cached by ComputeLayout, so it must run after it.
		/// </summary>
		internal void ComputeDependencies(fcGanttTaskLayout e)
		{
			Point[] dependencyPath = new Point[3];

			for(int i = 0; i < this.Dependants.Count; i++)
			{
				fcGanttDependency dependency = Dependants[i];
				fcGanttTask dependantTask = dependency.dependantTask;
				if(dependantTask == null)
					continue;
				// The planned bar is preferred as the arrow's anchor, with the actual bar used
				// only when no planned bar exists. Arrows are skipped if either task has no bar.
				Rectangle myZone = new Rectangle();
				if(myActualZone != null)
					myZone = myActualZone.bounds;
				if(myPlannedZone != null)
					myZone = myPlannedZone.bounds;
				if(myZone.IsEmpty)
					continue;
				Rectangle urZone = new Rectangle();
				if(dependantTask.myActualZone != null)
					urZone = dependantTask.myActualZone.bounds;
				if(dependantTask.myPlannedZone != null)
					urZone = dependantTask.myPlannedZone.bounds;
				if(urZone.IsEmpty)
					continue;
				dependencyPath = new Point[3];
				// Chooses which corner of each bar the arrow joins. Start types use a bar's left
				// edge and end types its right edge; top or bottom is picked by whether the
				// dependant row lies above this one. Unlisted types leave both points at the
				// origin.
				switch(dependency.type)
				{
				case fcDependencyType.EndsAfterBaseEnds:
					if(urZone.Top < myZone.Top)
					{
						dependencyPath[0] = myZone.Location;
						dependencyPath[0].Offset(myZone.Width, 0);
						dependencyPath[2] = urZone.Location;
						dependencyPath[2].Offset(urZone.Width, urZone.Height);
					}
					else
					{
						dependencyPath[0] = myZone.Location;
						dependencyPath[0].Offset(myZone.Width, myZone.Height);
						dependencyPath[2] = urZone.Location;
						dependencyPath[2].Offset(urZone.Width, 0);
					}
					break;
				case fcDependencyType.EndsAfterBaseStarts:
					if(urZone.Top < myZone.Top)
					{
						dependencyPath[0] = myZone.Location;
						dependencyPath[2] = urZone.Location;
						dependencyPath[2].Offset(urZone.Width, urZone.Height);
					}
					else
					{
						dependencyPath[0] = myZone.Location;
						dependencyPath[0].Offset(0, myZone.Height);
						dependencyPath[2] = urZone.Location;
						dependencyPath[2].Offset(urZone.Width, 0);
					}
					break;
				case fcDependencyType.StartsAfterBaseEnds:
					if(urZone.Top < myZone.Top)
					{
						dependencyPath[0] = myZone.Location;
						dependencyPath[0].Offset(myZone.Width, 0);
						dependencyPath[2] = urZone.Location;
						dependencyPath[2].Offset(0, urZone.Height);
					}
					else
					{
						dependencyPath[0] = myZone.Location;
						dependencyPath[0].Offset(myZone.Width, myZone.Height);
						dependencyPath[2] = urZone.Location;
					}
					break;
				case fcDependencyType.StartsAfterBaseStarts:
					if(urZone.Top < myZone.Top)
					{
						dependencyPath[0] = myZone.Location;
						dependencyPath[2] = urZone.Location;
						dependencyPath[2].Offset(0, urZone.Height);
					}
					else
					{
						dependencyPath[0] = myZone.Location;
						dependencyPath[0].Offset(0, myZone.Height);
						dependencyPath[2] = urZone.Location;
					}
					break;
				default:
					break;
				}
				// The middle point makes an elbow: a horizontal run from the base bar, then a
				// vertical drop into the dependant. For example, a base bar (100,40,50,12) with an
				// EndsAfterBaseEnds dependant at (180,60,30,12) gives (150,52), (210,52),
				// (210,60). The bounds are then (150,52,60,8).
				dependencyPath[1] = new Point(dependencyPath[2].X, dependencyPath[0].Y);
				fcGanttZone dependencyZone = new fcGanttZone();
				dependencyZone.path = dependencyPath;
				dependencyZone.type = fcGanttZoneType.dependency;
				dependencyZone.source = dependency;
				dependencyZone.tooltip = "Dependency";
			    dependencyZone.bounds = new Rectangle(
					Math.Min(dependencyPath[0].X, dependencyPath[2].X),
					Math.Min(dependencyPath[0].Y, dependencyPath[2].Y),
					Math.Abs(dependencyPath[2].X - dependencyPath[0].X),
					Math.Abs(dependencyPath[2].Y - dependencyPath[0].Y));
				dependencyZone.border = e.format.dependencyPen;
				e.chartZone.Add(dependencyZone);
			}

			for(int i = 0; i < this.Children.Count; i++)
				Children[i].ComputeDependencies(e);
		}

		/// <summary>
		/// Lays out this task's row, then those of its visible children. e.rcExtents acts as a
		/// shared row cursor that advances by one row height after each computed row. labelIndent
		/// grows by 12 pixels per tree level; a positive indent requires a parent, because the
		/// connector starts from the parent's row.
		/// </summary>
		internal void ComputeLayout(fcGanttTaskLayout e, int labelIndent)
		{
			System.Drawing.Rectangle cr;

			bounds = e.rcExtents;
			if(e.bComputeLabels)
			{
				// Tree connector: it runs from just below the middle of the parent's row (or from
				// x 0 for a root) down to this row's middle, then 20 pixels right to where the
				// label begins.
				Point [] path = new Point[3];
				if(labelIndent > 0)
				{
					cr = parentTask.bounds; 
					path[0] = new Point(labelIndent, cr.Top + cr.Height / 2 + 4);
				}
				else
					path[0] = new Point(0, e.yMiddle);
				path[1] = new Point(labelIndent, e.yMiddle);
				path[2] = path[1];
				path[2].Offset(20, 0);
				int left = path[2].X;
				fcGanttZone label = new fcGanttZone();
				if(IconIndex >= 0 && this.site != null && IconIndex < mySite.ilTaskIcons.Images.Count)
				{
					if(this == site.selectedTask)
						label.background = e.format.labelSelected;
					label.image = mySite.ilTaskIcons.Images[IconIndex];
					label.bounds = new Rectangle(left, e.rcExtents.Top, label.image.Bitmap.Width,
						e.rcExtents.Height);
					label.source = this;
					label.type = fcGanttZoneType.treeNodeLabel;
					e.treeZone.Add(label);
					left += label.image.Bitmap.Width;
					label = new fcGanttZone();
				}	
				else if(this.myCompleted || (this.myPlannedEnd != DateTime.MinValue && this.myPlannedEnd < DateTime.Today))
				{
					if(this == mySite.selectedTask)
						label.background = e.format.labelSelected;
					label.font = new Font("Wingdings", e.format.labelFont.Size);

					if(this.Children.Count > 0)				// if we have children, are they all complete?
					{
						this.myCompleted = true;
						foreach(fcGanttTask child in this.Children)
						{
							if(!child.myCompleted)
							{
								this.myCompleted = false;
								break;
							}
						}
					}
					if(this.myCompleted)
					{
						label.foreground = System.Drawing.Brushes.Green;
						label.text = "ü";
						label.tooltip = "This task has been completed";
					}
					else
					{
						label.foreground = System.Drawing.Brushes.Red;
						label.text = "û";
						label.tooltip = "This task is overdue";
					}
					label.bounds = new Rectangle(left, e.rcExtents.Top, 8,
						e.rcExtents.Height);
					label.source = this;
					label.type = fcGanttZoneType.treeNodeLabel;
					e.treeZone.Add(label);
					left += 16;
					label = new fcGanttZone();
				}	

				if(this == mySite.selectedTask)
					label.background = e.format.labelSelected;
				if(this.myForeground.IsEmpty)
					label.foreground = e.format.labelBrush;
				else
					label.foreground = new SolidBrush(this.myForeground);

				if(this.myFont == null)
				{
					if(Children.Count > 0)
						label.font = new Font(e.format.labelFont, FontStyle.Bold);
					else
						label.font = e.format.labelFont;
				}
				else
					label.font = myFont;

				label.border = e.format.labelPen;
				label.text = this.myName;
				// The label fills the space from the icon or mark to the left edge of rcExtents,
				// which separates the tree area from the chart.
				label.bounds = new Rectangle(left, e.rcExtents.Top,
					e.rcExtents.Left - left, e.rcExtents.Height);
				label.source = this;
				label.type = fcGanttZoneType.treeNodeLabel;
				label.path = path;
				label.tooltip = myComment;
				e.treeZone.Add(label);
				myLabelZone = label;

				if(Children.Count > 0)
				{
					fcGanttZone box = new fcGanttZone();
					box.background = System.Drawing.Brushes.White;
					box.border = e.format.treePen;
					box.foreground = e.format.labelBrush;
					box.font = e.format.labelFont;
					box.text = showChildren ? "-" : "+";
					// An 8 by 8 box centred on the row, 8 pixels right of the connector's elbow;
					// it appears only for tasks with children.
					box.bounds = new Rectangle(path[1].X + 8, e.yMiddle - 4, 8, 8);
					box.source = this;
					box.type = fcGanttZoneType.treeNodeBox;
					box.tooltip = Children.Count.ToString() + " tasks " + (showChildren ? "shown" : "hidden");
					box.cursor = Cursors.Hand;
					e.treeZone.Add(box);
					myTreeBoxZone = box;
				}
				else
					myTreeBoxZone = null;
			}

			if(e.computeDependencies || e.bComputeChart)
			{
				// Dates count as present when the end differs from the start or the end is set;
				// two MinValue dates mean no bar. With both kinds present, the planned bar takes
				// the upper half of the row and the actual bar the lower half.
				bool bActualDates = myActualEnd != myActualStart || myActualEnd != DateTime.MinValue;
				bool bPlannedDates = myPlannedEnd != myPlannedStart || myPlannedEnd != DateTime.MinValue;

				if(bActualDates || bPlannedDates)
				{
					fcGanttZone zone;
					
					if(bActualDates && myActualStart <= myActualEnd)
					{
						Point zoneLocation = new Point(e.xFromDate(myActualStart),
							bPlannedDates ? e.yMiddle : e.yTop);
						// End dates are inclusive through AddDays(1). For example, at 10 pixels
						// per day, a start 2 days and an end 4 days after leftMost give x 20 and
						// width 30, covering three days.
						Size zoneSize = new Size(e.xFromDate(myActualEnd.AddDays(1)) - zoneLocation.X,
							e.yBottom - zoneLocation.Y);
						zone = new fcGanttZone();
						zone.bounds = new Rectangle(zoneLocation, zoneSize);
						zone.type = fcGanttZoneType.taskActual;
						zone.source = this;
						zone.tooltip = "Actual Activity Dates\r\n"
							+ myActualStart.ToShortDateString() + " - " + myActualEnd.ToShortDateString();
						zone.background = e.format.actualBrush;
						if(e.bComputeChart)
						{
							// Expanded parents keep their bar zones for dependency routing but do
							// not draw them; only leaves and collapsed parents add bars to the
							// chart.
							if(Children.Count == 0 || !showChildren)
								e.chartZone.Add(zone);
						}
						myActualZone = zone;
					}
					else
						myActualZone = null;

					if(bPlannedDates && myPlannedStart <= myPlannedEnd)
					{
						Point zoneLocation = new Point(e.xFromDate(myPlannedStart), e.yTop);
						Size zoneSize = new Size(e.xFromDate(myPlannedEnd.AddDays(1)) - zoneLocation.X,
							(bActualDates ? e.yMiddle : e.yBottom) - zoneLocation.Y);
						zone = new fcGanttZone();
						zone.bounds = new Rectangle(zoneLocation, zoneSize);
						zone.type = fcGanttZoneType.taskPlanned;
						zone.source = this;
						zone.tooltip = "Planned Activity Dates\r\n" +
							myPlannedStart.ToShortDateString() + " - " +
							myPlannedEnd.ToShortDateString();
						zone.background = e.format.plannedBrush;
						if(e.bComputeChart)
						{
							if(Children.Count == 0 || !showChildren)
								e.chartZone.Add(zone);
						}
						myPlannedZone = zone;
					}
					else
						myPlannedZone = null;
				}
				// Hidden children are walked with a layout in which every compute flag is off, so
				// each one records this row as its bounds but gets no zones and moves no row.
				if(!showChildren)
				{
					fcGanttTaskLayout kidE = new fcGanttTaskLayout(e.leftMost, e.pixelsPerDay, e.rcExtents,
						e.format, e.parentExtents, e.chartZone, e.treeZone, false, false, false);
					kidE.computeDependencies = false;

					for(int i = 0; i < this.Children.Count; i++)
					{
						fcGanttTask task = Children[i];
						task.ComputeLayout(kidE, labelIndent + 12);
					}
				}
			}

			// Advances the shared cursor only when something was drawn, so a hidden subtree takes
			// no rows.
			if(e.bComputeChart || e.bComputeLabels)
				e.rcExtents.Offset(0, e.rcExtents.Height);
			if(showChildren)
			{
				for(int i = 0; i < this.Children.Count; i++)
					Children[i].ComputeLayout(e, labelIndent + 12);
			}
		}

		public fcGanttDependency DependsOn(fcGanttTask baseTask, fcDependencyType type)
		{
			fcGanttDependency dependency = new fcGanttDependency();
			dependency.baseTask = baseTask;
			dependency.dependantTask = this;
			dependency.type = type;
			return dependency;
		}

		/// <summary>
		/// Resets this task's four dates from its children: the latest ends, and the earliest
		/// starts with MinValue ignored. A side still unset afterwards copies the other side, so a
		/// bar with only one known date spans a single day.
		/// </summary>
		void FindMinMaxDates()
		{
			if(Children.Count == 0) return;
			fcGanttTask task = Children[0];
			this.myActualEnd = task.myActualEnd;
			this.myActualStart = task.myActualStart;
			this.myPlannedEnd = task.myPlannedEnd;
			this.myPlannedStart = task.myPlannedStart;
			for(int i = 1; i < Children.Count; i++)
			{
				task = Children[i];
				if(this.myActualEnd < task.myActualEnd)
					this.myActualEnd = task.myActualEnd;
				if(task.myActualStart != DateTime.MinValue)
				{
					if(this.myActualStart == DateTime.MinValue || this.myActualStart > task.myActualStart)
						this.myActualStart = task.myActualStart;
				}
				if(this.myPlannedEnd < task.myPlannedEnd)
					this.myPlannedEnd = task.myPlannedEnd;
				if(task.myPlannedStart != DateTime.MinValue)
				{
					if(this.myPlannedStart == DateTime.MinValue || this.myPlannedStart > task.myPlannedStart)
						this.myPlannedStart = task.myPlannedStart;
				}
			}
			if(this.myActualEnd == DateTime.MinValue)
				this.myActualEnd = this.myActualStart;
			if(this.myActualStart == DateTime.MinValue)
				this.myActualStart = this.myActualEnd;
			if(this.myPlannedEnd == DateTime.MinValue)
				this.myPlannedEnd = this.myPlannedStart;
			if(this.myPlannedStart == DateTime.MinValue)
				this.myPlannedStart = this.myPlannedEnd;
		}

		/// <summary>
		/// Sparse per-task cell values. Reads outside the stored range return null; writes grow the
		/// array to index + 1 and keep old values, so setting [5] on a 2-slot array leaves slots 2
		/// to 4 null. A negative index fails on write.
		/// </summary>
		public object this[int index]
		{
			get 
			{ 
				if(myCells == null || index < 0 || index >= myCells.Length)
					return null;
				return myCells[index];
			}
			set
			{
				if(myCells == null)
					myCells = new object[index + 1];
				if(index >= myCells.Length)
				{
					object[] temp = new object[index + 1];
					myCells.CopyTo(temp, 0);
					myCells = temp;
				}
				myCells[index] = value;
			}
		}
		
		/// <summary>
		/// Color.Empty means the label uses the format's labelBrush.
		/// </summary>
		public Color Foreground
		{
			get{ return myForeground; }
			set { myForeground = value;}
		}

		Font myFont = null;

		/// <summary>
		/// Null means the format's label font, shown in bold for tasks with children.
		/// </summary>
		public Font Font
		{
			get{ return myFont; }
			set { myFont = value;}
		}
	}

	/// <summary>
	/// Per-pass layout state shared by the whole ComputeLayout recursion. Because it is a reference
	/// type, moving rcExtents in one call moves it for every later call in the same pass.
	/// </summary>
	internal class fcGanttTaskLayout
	{
		public System.DateTime leftMost;
		public float pixelsPerDay;
		/// <summary>
		/// The current row rectangle. Its Left also marks the right edge of the tree labels.
		/// </summary>
		public Rectangle rcExtents;
		public fcGanttFormat format;
		public Rectangle parentExtents;
		public ArrayList chartZone;
		public ArrayList treeZone;
		public bool bComputeChart = false;
		public bool bComputeLabels = false;
		public bool computeDependencies = false;
		public bool bComputeCells = false;

		public fcGanttTaskLayout(System.DateTime leftMost, float pixelsPerDay, Rectangle rcExtents,
			fcGanttFormat format, Rectangle parentExtents, ArrayList chartZone, ArrayList treeZone, bool bComputeChart, 
			bool bComputeLabels, bool bComputeCells)
		{
			this.leftMost = leftMost;
			this.pixelsPerDay = pixelsPerDay;
			this.rcExtents = rcExtents;
			this.format = format;
			this.parentExtents = parentExtents;
			this.chartZone = chartZone;
			this.treeZone = treeZone;
			this.bComputeChart = bComputeChart;
			this.bComputeLabels = bComputeLabels;
			this.bComputeCells = bComputeCells;
		}

		/// <summary>
		/// Converts a date to a chart x offset from leftMost using whole days only. For example, 3
		/// days at 4.5 pixels per day gives 13.5, which is truncated to 13.
		/// </summary>
		public int xFromDate(DateTime date)
		{
			int dayOffset = date.Subtract(leftMost).Days;
			return (int)(this.pixelsPerDay * dayOffset);
		}

		/// <summary>
		/// The bar band keeps a fifth of the row height clear at the top and at the bottom. For
		/// example, a row at Top 100 with Height 20 gives yTop 104, yMiddle 110 and yBottom 116.
		/// The setter moves the whole row so its Top equals the value.
		/// </summary>
		public int yTop
		{
			get {return rcExtents.Top + rcExtents.Height/5;}
			set{rcExtents.Offset(0, value - rcExtents.Top);}
		}
		
		public int yMiddle {get {return (rcExtents.Top + rcExtents.Bottom) / 2;}}

		public int yBottom {get {return rcExtents.Bottom - rcExtents.Height / 5;}}
	}

	/// <summary>
	/// A task list whose indexer returns fcGanttTask; an item of any other type reads back as null
	/// because of the as cast.
	/// </summary>
	public class fcGanttTaskList:ArrayList
	{
		new public fcGanttTask this[int index]{ get{ return base[index] as fcGanttTask;} }
	}
	#endregion

}
