/*
 * A Windows Forms control that draws a Gantt chart: date heading rows across the top, a task label
 * tree on the left and task bars with dependencies in the chart area. ComputeLayout turns the date
 * range, the heading flags and the task list into three zone lists, rebuilding each one when its
 * bComputeX flag is set. OnPaint renders each list into a cached bitmap and copies the needed part
 * to the screen. Refresh sets those flags, recomputes once the control has painted, and drops
 * bitmaps so they are redrawn. Mouse hover picks an operation code in cScroll and a zone in
 * zMouseOver, and the mouse down, move and up handlers act on that choice to pan, scroll, resize,
 * move tasks or draw dependencies.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DataControls
{
	#region Design Delegates Enumerations and Events
	
	/// <summary>
	/// Summary description for fc Gantt and Timeline Control (GTC).
	/// </summary>
	[ToolboxItem(true), DesignTimeVisible(true), DefaultEvent("selectionChanged"), DefaultProperty("format")]
	public class fcGantt : System.Windows.Forms.UserControl
	{

		#region Designer Variables
		private System.Windows.Forms.ToolTip toolTip;
		private System.Windows.Forms.MenuItem miDays;
		private System.Windows.Forms.MenuItem miMonth;
		private System.Windows.Forms.MenuItem miMonths;
		private System.Windows.Forms.MenuItem miQuarter;
		private System.Windows.Forms.MenuItem miQuarters;
		private System.Windows.Forms.MenuItem miWeek;
		private System.Windows.Forms.MenuItem miWeeks;
		private System.Windows.Forms.MenuItem miYear;
		private System.Windows.Forms.MenuItem miYears;
		/// <summary>
		/// Assigned as the control's ContextMenu; its Popup handler syncs the heading check marks
		/// before the menu shows.
		/// </summary>
		private System.Windows.Forms.ContextMenu mnuContext;
		private System.Windows.Forms.MenuItem mnuHeadings;
		private System.Windows.Forms.MenuItem mnuZoom;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem miZoomIn;
		private System.Windows.Forms.MenuItem miZoomOut;
		/// <summary>
		/// Runs TimerTick every 10 ms while a pan cursor is held down; OnMouseUp disables it.
		/// </summary>
		private System.Windows.Forms.Timer timer;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		#endregion

		#region Events
		/// <summary>
		/// Occurs when the heading rows or the displayed date range change.
		/// </summary>
		public event EventHandler headingsChanged;
		/// <summary>Raises the headingsChanged event.</summary>
		private void OnHeadingsChanged()
		{
			// A null delegate means no handler is attached, so nothing is raised.
			if (headingsChanged != null)
				headingsChanged(this, new EventArgs());
		}
		/// <summary>
		/// Single-clicks, forwards to container
		/// </summary>
		public event fcSelectionChanged selectionChanged;
		/// <summary>Raises the selectionChanged event.</summary>
		private void OnSelectionChanged(fcGanttSelectionChangedEventArgs e)
		{
			if (selectionChanged != null)
				selectionChanged(this, e);
		}
		/// <summary>
		/// Double-clicks, not very useful right now
		/// </summary>
		public event fcSelectionChanged itemDoubleClicked;
		/// <summary>Raises the itemDoubleClicked event.</summary>
		private void OnItemDoubleClicked(fcGanttSelectionChangedEventArgs e)
		{
			if (itemDoubleClicked != null)
				itemDoubleClicked(this, e);
		}
		#endregion



		#region Development Variables
		/// <summary>The task currently selected by the user.</summary>
		internal fcGanttTask selectedTask;
		/// <summary>If true, the gantt chart will show a detailed table view</summary>
		private bool bDisplayTable;
		/// <summary>The right-hand limit to the date range displayed.</summary>
		private DateTime dtRightMost = DateTime.Today.AddDays(14);
		/// <summary>If true, the user can move tasks around using the mouse. Set false for viewing a task with an editor control that are altering the task itself and need to temporarily disable the functionality here.</summary>
		private bool bAllowMouse = true;
		/// <summary>If true, the control has been painted and layout will be recalculated</summary>
		private bool bVisible = false;
		/// <summary>The zone currently under the mouse.</summary>
		private fcGanttZone zMouseOver;
		/// <summary>If true, the headings zones will be recalculated</summary>
		private bool bComputeHeadings = true;
		/// <summary>If true, the label zones will be recalculated</summary>
		private bool bComputeLabels = true;
		/// <summary>If true, the task/dependency zones will be recalculated</summary>
		private bool bComputeChart = true;
		/// <summary>The heading zones displayed by this chart.</summary>
		private ArrayList aHeadingZone;
		/// <summary>The chart zones displayed by this chart.</summary>
		private ArrayList aChartZone;
		/// <summary>The label zones displayed by this chart.</summary>
		private ArrayList aTreeZone;
		/// <summary>Vertical Mouse Scroll, ' ' indicates none</summary>
		private char cScroll = ' ';
		/// <summary>Last mouse position from left button down, essential to calculations.</summary>
		private Point ptMouseDown = new Point(0,0);
		/// <summary>Last mouse position, can be used to get deltas.</summary>
		private Point ptLastMousePos = new Point(0,0);
		/// <summary>Initially one, grows while the chart keeps scrolling.</summary>
		private double dMouseSpeed = 1;
		/// <summary>Task end on mouse down, date on which to clicked task ends.</summary>
		private DateTime dtMouseDate = DateTime.Today;
		/// <summary>Saved from last move event.</summary>
		private double dPixelsPerDay = 1;
		/// <summary>Task to terminate with an arrow for an existing dependency.</summary>
		private fcGanttTask oMouseTask;
		/// <summary>Type of dependency that would be added if the dependency is created.</summary>
		private fcDependencyType oMouseDT = fcDependencyType.EndsAfterBaseEnds;
		/// <summary>The whole gantt chart zone in which we are working.</summary>
		private Rectangle rcExtents = new Rectangle(0,0,0,0);
		/// <summary>Label tree area from last computation.</summary>
		private Rectangle rcTree = new Rectangle(0,0,0,0);
		/// <summary>Headings area from last computation.</summary>
		private Rectangle rcHeadings = new Rectangle(0,0,0,0);
		/// <summary>Top row offset when the mouse was pressed.</summary>
		private int iMouseTopRow;
		/// <summary>Number of rows off screen in panel.</summary>
		private int iRows;
		/// <summary>Current vertical scroll offset.</summary>
		private int iTopRow;
		/// <summary>Cached chart image.</summary>
		private Bitmap bmpExtents;
		/// <summary>Cached label tree image.</summary>
		private Bitmap bmpTree;
		/// <summary>Cached headings image.</summary>
		private Bitmap bmpHeadings;
		/// <summary>View the chart or view the table.</summary>
		private MenuItem mnuView;
		/// <summary>
		/// The View submenu that holds these two items is created disabled in InitializeComponent.
		/// </summary>
		private MenuItem miChartView;
		private MenuItem miTableView;
		/// <summary>Hashtable with custom Cursors for designer control.</summary>
		private Hashtable htCursors;
		#endregion



		#region Design Properties
		/// <summary>The tasks to display</summary>
		[Browsable(true)]
		public fcGanttTaskList tasks = new fcGanttTaskList();

		/// <summary>All the presentation details</summary>
		[Browsable(true)]
		public fcGanttFormat format = new fcGanttFormat();

		/// <summary>The left-hand limit to the date range displayed.</summary>
		public DateTime dtLeftMost = DateTime.Today;

		/// <summary>Width of the label area</summary>
		public int iLabelWidth = 200;

		/// <summary>True to show years in the header.</summary>
		public bool bShowYear = true;

		/// <summary>True to show quarters in the header.</summary>
		public bool bShowQuarter;

		/// <summary>True to show months in the header.</summary>
		public bool bShowMonth = true;

		/// <summary>True to show weeks in the header.</summary>
		public bool bShowWeek;

		/// <summary>True to show days in the header.</summary>
		public bool bShowDay = true;

		/// <summary>The default first date of the year, year is ignored.</summary>
		public DateTime dtStartOfYear = new DateTime(2004,4,1);
	
		/// <summary>The default start day of the first week of the year, year is also ignored.</summary>
		public DateTime dtStartOfWeek1 = new DateTime(2004,3,29);

		/// <summary>The task icons (if any).</summary>
		public fcIcone ilTaskIcons = new fcIcone();
		#endregion



		#region Construction
		/// <summary>
		/// The default constructor to prepare everything for design.
		/// </summary>
		public fcGantt()
		{
			// -----------------------
			// initializing everything
			// -----------------------
			InitializeComponent();
			// GetCursor looks up keys of the form "VE_<NAME>.CUR" in this table, so it must be
			// loaded before the first hover sets a custom cursor.
			htCursors = fcTheme.AppResources(typeof(fcGantt));
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			// Only the designer container is disposed here; the base class then releases the
			// control itself.
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.mnuContext = new System.Windows.Forms.ContextMenu();
			this.mnuHeadings = new System.Windows.Forms.MenuItem();
			this.miYears = new System.Windows.Forms.MenuItem();
			this.miQuarters = new System.Windows.Forms.MenuItem();
			this.miMonths = new System.Windows.Forms.MenuItem();
			this.miWeeks = new System.Windows.Forms.MenuItem();
			this.miDays = new System.Windows.Forms.MenuItem();
			this.mnuView = new System.Windows.Forms.MenuItem();
			this.miChartView = new System.Windows.Forms.MenuItem();
			this.miTableView = new System.Windows.Forms.MenuItem();
			this.mnuZoom = new System.Windows.Forms.MenuItem();
			this.miYear = new System.Windows.Forms.MenuItem();
			this.miQuarter = new System.Windows.Forms.MenuItem();
			this.miMonth = new System.Windows.Forms.MenuItem();
			this.miWeek = new System.Windows.Forms.MenuItem();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.miZoomIn = new System.Windows.Forms.MenuItem();
			this.miZoomOut = new System.Windows.Forms.MenuItem();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.timer = new System.Windows.Forms.Timer(this.components);
			// 
			// mnuContext
			// 
			this.mnuContext.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					   this.mnuHeadings,
																					   this.mnuView,
																					   this.mnuZoom});
			this.mnuContext.Popup += new System.EventHandler(this.mnuScale_Popup);
			// 
			// mnuHeadings
			// 
			this.mnuHeadings.Index = 0;
			this.mnuHeadings.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						this.miYears,
																						this.miQuarters,
																						this.miMonths,
																						this.miWeeks,
																						this.miDays});
			this.mnuHeadings.Text = "&Headings...";
			// 
			// miYears
			// 
			this.miYears.Index = 0;
			this.miYears.Shortcut = System.Windows.Forms.Shortcut.CtrlY;
			this.miYears.Text = "&Year";
			this.miYears.Click += new System.EventHandler(this.miYears_Click);
			// 
			// miQuarters
			// 
			this.miQuarters.Index = 1;
			this.miQuarters.Shortcut = System.Windows.Forms.Shortcut.CtrlQ;
			this.miQuarters.Text = "&Quarter";
			this.miQuarters.Click += new System.EventHandler(this.miQuarters_Click);
			// 
			// miMonths
			// 
			this.miMonths.Index = 2;
			this.miMonths.Shortcut = System.Windows.Forms.Shortcut.CtrlM;
			this.miMonths.Text = "&Month";
			this.miMonths.Click += new System.EventHandler(this.miMonths_Click);
			// 
			// miWeeks
			// 
			this.miWeeks.Index = 3;
			this.miWeeks.Shortcut = System.Windows.Forms.Shortcut.CtrlW;
			this.miWeeks.Text = "&Week";
			this.miWeeks.Click += new System.EventHandler(this.miWeeks_Click);
			// 
			// miDays
			// 
			this.miDays.Index = 4;
			this.miDays.Shortcut = System.Windows.Forms.Shortcut.CtrlD;
			this.miDays.Text = "&Day";
			this.miDays.Click += new System.EventHandler(this.miDays_Click);
			// 
			// mnuView
			// 
			this.mnuView.Enabled = false;
			this.mnuView.Index = 1;
			this.mnuView.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					this.miChartView,
																					this.miTableView});
			this.mnuView.Text = "&View...";
			// 
			// miChartView
			// 
			this.miChartView.Checked = true;
			this.miChartView.Index = 0;
			this.miChartView.Text = "&Chart";
			this.miChartView.Click += new System.EventHandler(this.miChartView_Click);
			// 
			// miTableView
			// 
			this.miTableView.Index = 1;
			this.miTableView.Text = "&Tabular";
			this.miTableView.Click += new System.EventHandler(this.miTableView_Click);
			// 
			// mnuZoom
			// 
			this.mnuZoom.DefaultItem = true;
			this.mnuZoom.Index = 2;
			this.mnuZoom.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					this.miYear,
																					this.miQuarter,
																					this.miMonth,
																					this.miWeek,
																					this.menuItem1,
																					this.miZoomIn,
																					this.miZoomOut});
			this.mnuZoom.Text = "&Zoom...";
			// 
			// miYear
			// 
			this.miYear.Index = 0;
			this.miYear.Shortcut = System.Windows.Forms.Shortcut.CtrlShiftY;
			this.miYear.Text = "&Year";
			this.miYear.Click += new System.EventHandler(this.miYear_Click);
			// 
			// miQuarter
			// 
			this.miQuarter.Index = 1;
			this.miQuarter.Shortcut = System.Windows.Forms.Shortcut.CtrlShiftQ;
			this.miQuarter.Text = "&Quarter";
			this.miQuarter.Click += new System.EventHandler(this.miQuarter_Click);
			// 
			// miMonth
			// 
			this.miMonth.Index = 2;
			this.miMonth.Shortcut = System.Windows.Forms.Shortcut.CtrlShiftM;
			this.miMonth.Text = "&Month";
			this.miMonth.Click += new System.EventHandler(this.miMonth_Click);
			// 
			// miWeek
			// 
			this.miWeek.Index = 3;
			this.miWeek.Shortcut = System.Windows.Forms.Shortcut.CtrlShiftW;
			this.miWeek.Text = "&Week";
			this.miWeek.Click += new System.EventHandler(this.miWeek_Click);
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 4;
			this.menuItem1.Text = "-";
			// 
			// miZoomIn
			// 
			this.miZoomIn.Index = 5;
			this.miZoomIn.Shortcut = System.Windows.Forms.Shortcut.CtrlShiftI;
			this.miZoomIn.Text = "&In";
			this.miZoomIn.Click += new System.EventHandler(this.miZoomIn_Click);
			// 
			// miZoomOut
			// 
			this.miZoomOut.Index = 6;
			this.miZoomOut.Shortcut = System.Windows.Forms.Shortcut.CtrlShiftO;
			this.miZoomOut.Text = "&Out";
			this.miZoomOut.Click += new System.EventHandler(this.miZoomOut_Click);
			// 
			// timer
			// 
			this.timer.Tick += new System.EventHandler(this.TimerTick);
			// 
			// fcGantt
			// 
			this.BackColor = System.Drawing.SystemColors.Window;
			this.ContextMenu = this.mnuContext;
			this.ImeMode = System.Windows.Forms.ImeMode.Off;
			this.Name = "fcGantt";
			this.Size = new System.Drawing.Size(500, 324);
		}
		#endregion
		
		/// <summary>
		/// Set up correct size before displaying.
		/// </summary>
		protected override void OnLoad(System.EventArgs e)
		{
			// In the designer there is no host to supply tasks, so a small sample chart is built
			// to give the control something to show.
			if (this.DesignMode)
			{
				// Both dates are equal, so ZoomTo sees a zero-day range and widens it by four days
				// on each side, e.g. today 10 Mar gives 6 Mar to 14 Mar.
				ZoomTo(DateTime.Today, DateTime.Today);

				fcGanttTask T1 = new fcGanttTask(this);
				T1.name			= "Task 1";
				T1.comment		= "first one";
				T1.plannedStart	= DateTime.Today.AddDays(-1);
				T1.actualStart	= DateTime.Today.AddDays(10);
				T1.plannedEnd	= DateTime.Today.AddDays(5);
				T1.actualEnd	= DateTime.Today.AddDays(15);
				
				fcGanttTask T2 = new fcGanttTask(this);
				T2.name			= "Task 2";
				T2.comment		= "first two";
				T2.plannedStart	= DateTime.Today.AddDays(-2);
				T2.actualStart	= DateTime.Today.AddDays(2);
				T2.plannedEnd	= DateTime.Today.AddDays(30);
				T2.actualEnd	= DateTime.Today.AddDays(28);
				
				// T3 is built with T1 as its second constructor argument, unlike T1 and T2.
				fcGanttTask T3 = new fcGanttTask(this, T1);
				T3.name			= "Task 1.1";
				T3.comment		= "first one.one";
				T3.plannedStart	= DateTime.Today.AddDays(2);
				T3.actualStart	= DateTime.Today.AddDays(20);
				T3.plannedEnd	= DateTime.Today.AddDays(40);
				T3.actualEnd	= DateTime.Today.AddDays(45);

				// Adds one sample dependency between the first two tasks so the designer also
				// shows a dependency.
				T1.DependsOn(T2, fcDependencyType.EndsAfterBaseEnds);
			}
			base.OnLoad(e);
		}
		#endregion

		#region Event Handlers

		/// <summary>
		/// Keeps the two view items mutually exclusive; the DisplayTable setter then recomputes and
		/// repaints headings and chart.
		/// </summary>
		private void miChartView_Click(object sender, System.EventArgs e)
		{
			miTableView.Checked = false;
			miChartView.Checked = true;
			this.DisplayTable = false;
		}

		/// <summary>
		/// MenuItem does not toggle its own check mark, so the item still shows the old state here;
		/// when it matches the flag, the row is toggled and the setter updates the check mark.
		/// mnuScale_Popup syncs the two before the menu opens.
		/// </summary>
		private void miDays_Click(object sender, System.EventArgs e)
		{
			if (this.bShowDay == miDays.Checked)
				this.DisplayDaysRow = !miDays.Checked;
		}

		private void miMonths_Click(object sender, System.EventArgs e)
		{
			if (this.bShowMonth == miMonths.Checked)
				this.DisplayMonthsRow = !miMonths.Checked;
		}

		private void miQuarters_Click(object sender, System.EventArgs e)
		{
			if (this.bShowQuarter == miQuarters.Checked)
				this.DisplayQuartersRow = !miQuarters.Checked;
		}

		private void miWeeks_Click(object sender, System.EventArgs e)
		{
			if (this.bShowWeek == miWeeks.Checked)
				this.DisplayWeeksRow = !miWeeks.Checked;
		}

		private void miYears_Click(object sender, System.EventArgs e)
		{
			if (this.bShowYear == miYears.Checked)
				this.DisplayYearsRow = !miYears.Checked;
		}

		/// <summary>
		/// Turns the month row on and shows 30 days centred on the current middle, e.g. MidDate 15
		/// Jun gives 31 May to 30 Jun.
		/// </summary>
		private void miMonth_Click(object sender, System.EventArgs e)
		{
			this.bShowMonth = true;
			DateTime dtTarget = this.MidDate;
			this.ZoomTo(dtTarget.AddDays(-15), dtTarget.AddDays(+15));
		}

		/// <summary>
		/// Same as miMonth_Click but with the quarter row and 90 days, 45 on each side of the
		/// middle date.
		/// </summary>
		private void miQuarter_Click(object sender, System.EventArgs e)
		{
			this.bShowQuarter = true;
			DateTime dtTarget = this.MidDate;
			this.ZoomTo(dtTarget.AddDays(-45), dtTarget.AddDays(+45));
		}
		
		private void miTableView_Click(object sender, System.EventArgs e)
		{
			miTableView.Checked = true;
			miChartView.Checked = false;
			this.DisplayTable = true;
		}

		/// <summary>
		/// Passing the same date twice makes ZoomTo widen it to an eight-day window (four days each
		/// side), a scale dense enough for the day and week rows.
		/// </summary>
		private void miWeek_Click(object sender, System.EventArgs e)
		{
			this.bShowDay = true;
			this.bShowWeek = true;
			DateTime dtTarget = this.MidDate;
			this.ZoomTo(dtTarget, dtTarget);
		}

		/// <summary>
		/// Same pattern with the year row and 366 days, 183 on each side of the middle date.
		/// </summary>
		private void miYear_Click(object sender, System.EventArgs e)
		{
			this.bShowYear = true;
			DateTime dtTarget = this.MidDate;
			this.ZoomTo(dtTarget.AddDays(-183), dtTarget.AddDays(+183));
		}

		private void miZoomIn_Click(object sender, System.EventArgs e)
		{
			ZoomIn();
		}

		private void miZoomOut_Click(object sender, System.EventArgs e)
		{
			ZoomOut();
		}


		/// <summary>
		/// ComputeLayout can switch heading rows off on its own without touching the menu, so the
		/// check marks are refreshed from the flags each time the menu opens.
		/// </summary>
		private void mnuScale_Popup(object sender, System.EventArgs e)
		{
			miDays.Checked    = this.bShowDay;
			miWeeks.Checked   = this.bShowWeek;
			miYears.Checked   = this.bShowYear;
			miMonths.Checked  = this.bShowMonth;
			miQuarters.Checked= this.bShowQuarter;
		}
		#endregion

		#region Formatting and Painting events
		/// <summary>
		/// Background painting is suppressed; the whole area is drawn from cached bitmaps.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs e)
		{
		}

		/// <summary>
		/// Overridden to see if a table row was clicked and double clicked.
		/// </summary>
		protected override void OnDoubleClick(EventArgs e)
		{
			// zMouseOver holds the zone found by the last hover; only a tree label raises
			// itemDoubleClicked, and its source is cast to a task.
			if (zMouseOver == null) 
				return;

			if (zMouseOver.type == fcGanttZoneType.treeNodeLabel)
			{
				fcGanttSelectionChangedEventArgs args = new fcGanttSelectionChangedEventArgs();
				args.newTask = (fcGanttTask)zMouseOver.source;
				OnItemDoubleClicked(args);
			}
		}

		/// <summary>
		/// Overloaded to start the operation prepared while hovering: panning, selecting, scrolling, expanding or dragging a task.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			// only respond to left button
			if (e.Button != MouseButtons.Left)
				return;

			int iMouseX	= e.X;
			int iMouseY	= e.Y;
			// Capturing keeps mouse moves arriving while the button is held and the pointer leaves
			// the control; OnMouseUp releases it.
			this.Capture = true;
			ptMouseDown	= new Point(iMouseX, iMouseY);

			// cScroll was chosen by the last hover (MouseHover_Tree, MouseHover_Chart), so a press
			// starts whatever operation the cursor was showing.
			switch (cScroll)
			{
			// Empty chart area: remember the left date and top row as the pan anchor used by
			// OnMouseMove, then confine the pointer to the chart; Cursor.Clip uses screen
			// coordinates, hence the PointToScreen offset.
			case '?':
				dtMouseDate	= dtLeftMost;
				iMouseTopRow= iTopRow;
				Rectangle rect = rcExtents;
				rect.Offset(this.PointToScreen(new Point(0,0)));
				Cursor.Clip = rect;
				break;
			case 'f':
				{
					// (1) notify container that selected task has changed
					fcGanttSelectionChangedEventArgs args = new fcGanttSelectionChangedEventArgs();
					// The event is raised before selectedTask is assigned, so handlers still see
					// the previous selection in that field; the new task is in the event args.
					args.newTask = (fcGanttTask)zMouseOver.source;
					OnSelectionChanged(args);
					this.selectedTask = args.newTask;
					// Rebuilds only the label zones and repaints only the tree.
					this.Refresh(false,true,false,false,true,false);
					// (2) scroll display if needed
					DateTime dt1 = this.selectedTask.minDate;
					DateTime dt2 = this.selectedTask.maxDate;
					// When the task's dates reach outside the view, zoom to them with a week of
					// margin, e.g. task 1–20 Mar in a 5–25 Mar view gives 22 Feb to 27 Mar. A
					// MinValue date is passed through unchanged, and ZoomTo ignores any call that
					// carries one.
					if ((dt1 != DateTime.MinValue && dt1 < this.dtLeftMost) || (dt2 != DateTime.MinValue && dt2 > this.dtRightMost))
						this.ZoomTo(dt1 == DateTime.MinValue ? dt1 : dt1.AddDays(-7), dt2 == DateTime.MinValue ? dt2 : dt2.AddDays(+7));
				}
				// Cleared so that moves with the button still down go to the default branch of
				// OnMouseMove instead of repeating the selection.
				cScroll = ' ';
				break;
			case 'D':
			case 'L':
			case 'R':
			case 'U':
				// Pan cursors: reset the acceleration, scroll one step at once, then let the timer
				// repeat the step until the button is released.
				dMouseSpeed = 1;
				this.TimerTick(null,e);
				timer.Interval = 10;
				timer.Enabled = true;
				break;
			// Expand box in the tree: toggle the task's children, then recompute labels and chart,
			// since the rows below move.
			case '+':
				((fcGanttTask)zMouseOver.source).showChildren = !((fcGanttTask)zMouseOver.source).showChildren;
				Refresh(false,true,true,false,true,true);
				break;
			// On a task bar, record the date of the grabbed edge: the end date for the end regions
			// 'e' and 'E', otherwise the start date. MouseMove_Task moves a whole planned bar by
			// whole days measured from this start date.
			default:
				if (zMouseOver != null)
				{
					switch (zMouseOver.type)
					{
					case fcGanttZoneType.taskPlanned:
						if (cScroll == 'e' || cScroll == 'E')
							dtMouseDate = ((fcGanttTask)zMouseOver.source).plannedEnd;
						else
							dtMouseDate = ((fcGanttTask)zMouseOver.source).plannedStart;
						break;
					case fcGanttZoneType.taskActual:
						if (cScroll == 'e' || cScroll == 'E')
							dtMouseDate = ((fcGanttTask)zMouseOver.source).actualEnd;
						else
							dtMouseDate = ((fcGanttTask)zMouseOver.source).actualStart;
						break;
					}
				}
				break;
			}
		}

		/// <summary>
		/// Overloaded to execute an action when the tooltip opens.
		/// </summary>
		protected override void OnMouseHover(EventArgs e)
		{
			// The tooltip text itself is set on each mouse move; hovering only switches it on.
			base.OnMouseHover(e);
			toolTip.Active = true;
		}

		/// <summary>
		/// Tree zones are stored relative to the tree rectangle and to unscrolled rows, so the
		/// mouse Y is shifted by the scroll offset in pixels and each zone is shifted by rcTree
		/// before the test.
		/// </summary>
		private string MouseHover_Tree(int mouseX, int mouseY)
		{
			string tip = null;

			mouseY += iTopRow;
			// everything here is in tasks-window coordinates, so adjust if scrolled vertically
			cScroll = ' ';
			fcGanttZone zone = null;
			bool bFound = false;
			if (aTreeZone != null)
			{
				for (int iZone = 0; iZone<aTreeZone.Count; iZone++)
				{
					zone = (fcGanttZone)aTreeZone[iZone];
					Rectangle rcZone = new Rectangle(zone.bounds.Location, zone.bounds.Size);
					rcZone.Offset(rcTree.Left, rcTree.Top);

					// The first zone in list order that contains the point wins.
					if (rcZone.Contains(mouseX, mouseY))
					{
						bFound = true;
						break;
					}
				}
			}
			if (bFound)
			{
				if (zone.cursor != null)
					Cursor = zone.cursor;
				else
					Cursor = Cursors.Default;
				if( zone.tooltip != null )
					tip = zone.tooltip;
				else
					tip = "";
				zMouseOver = zone;
				// The expand box arms the '+' toggle for the next press; any other tree zone arms
				// 'f', which selects its task.
				if (zone.type == fcGanttZoneType.treeNodeBox)
					cScroll = '+';
				else
					cScroll = 'f';
			}
			else
			{
				Cursor = Cursors.Default;
				tip = "";
			}
			return tip;
		}
		/// <summary>
		/// Heading zones are laid out in control coordinates from the top-left corner, so no offset
		/// is applied. cScroll stays ' ', so pressing on a heading starts no operation.
		/// </summary>
		private string MouseHover_Headings(int mouseX, int mouseY)
		{
			string tip = null;

			cScroll = ' ';
			fcGanttZone zone = null;
			bool bFound = false;
			if (aHeadingZone != null && !bFound)
			{
				for (int iZone = 0; iZone<aHeadingZone.Count; iZone++)
				{
					zone = (fcGanttZone)aHeadingZone[iZone];
					Rectangle rcZone = zone.bounds;
					if (rcZone.Contains(mouseX, mouseY))
					{
						bFound = true;
						break;
					}
				}
			}
			if (bFound)
			{
				if (zone.cursor != null)
					Cursor = zone.cursor;
				else
					Cursor = Cursors.Default;
				if( zone.tooltip != null )
					tip = zone.tooltip;
				else
					tip = "";
				zMouseOver = zone;
			}
			else
			{
				Cursor = Cursors.Default;
				tip = "";
			}
			return tip;
		}


		private Point lastMouseHoverPos = new Point(-1,-1);

		/// <summary>
		/// Hit-tests the chart area in a fixed order of edge strips and then task bars, sets the
		/// cursor and the cScroll code, and returns the tooltip with the date under the mouse.
		/// </summary>
		private string MouseHover_Chart(int mouseX, int mouseY, DateTime dtMouseDate, Graphics g)
		{
			// OnMouseMove always passes null here, so a Graphics on the control is created.
			if (g == null) g = this.CreateGraphics();

			// ------------------
			// erase old line in headings
			// ------------------
			if (bmpHeadings != null)
			{
				// Erases the previous position marker by copying the matching part of the cached
				// headings bitmap back; that bitmap starts at the control origin, so source and
				// destination are the same rectangle.
				Rectangle copyRect = new Rectangle(ptLastMousePos.X-1, rcHeadings.Top+1, ptLastMousePos.X+1, rcHeadings.Bottom-2);
				g.DrawImage(bmpHeadings, copyRect, copyRect, GraphicsUnit.Pixel);
			}
			ptLastMousePos = new Point(mouseX, mouseY);
			// The marker is drawn straight onto the screen, not into the bitmap, so any repaint of
			// the headings removes it.
			g.DrawLine(Pens.Aquamarine, mouseX, rcHeadings.Top+1, mouseX, rcHeadings.Bottom-2);
			
			string tip = null;

			cScroll = ' ';
			// The order matters where strips overlap. With iLabelWidth 200, x 200–205 moves the
			// splitter, x 206–210 pans left, the last 5 pixels on the right pan right, the bottom
			// 20 pixels scroll down and the top 5 pixels of the chart scroll up.
			if (mouseX <= (this.iLabelWidth + 5) && mouseX >= this.iLabelWidth)
			{
				Cursor = Cursors.VSplit;
				tip = "Change the width of the task name area";
				cScroll = 's';
			}
			else if (mouseX <= (this.iLabelWidth + 10) && mouseX>this.iLabelWidth)
			{
				Cursor = GetCursor("PANL");
				tip = "Scroll Left";
				cScroll = 'L';
			}
			else if (mouseX >= this.ClientSize.Width - 5)
			{
				Cursor = GetCursor("PANR");
				tip = "Scroll Right";
				cScroll = 'R';
			}
			else if (mouseY >= this.ClientSize.Height-20)
			{
				Cursor = GetCursor("PAND");
				tip = "Scroll Down";
				cScroll = 'D';
			}
			else if (mouseY <= (rcExtents.Top + 5) && mouseY >= rcExtents.Top)
			{
				Cursor = GetCursor("PANU");
				tip = "Scroll Up";
				cScroll = 'U';
			}
			else
			{
				fcGanttZone zone = null;
				bool found = false;

				// everything here is in tasks-window coordinates, so adjust if scrolled vertically
				mouseY += iTopRow;
				zone = FindChartZone(mouseX, mouseY);
				if (zone != null)
				{
					switch (zone.type)
					{
					case fcGanttZoneType.taskActual:
						found = true;
						break;
					// A planned bar splits into five regions around its bounds shifted to the
					// chart origin; FindChartZone also accepts 10 pixels outside the bar. For a
					// bar drawn from x 300 to 360: 298 is 'b', link from start; 303 is 'B', move
					// start; 330 is '_', move both; 357 is 'E', move end; 362 is 'e', link from
					// end.
					case fcGanttZoneType.taskPlanned:
						if (bAllowMouse)
						{
							found = true;

							if (mouseX <= zone.bounds.Left + rcExtents.Left)
							{
								cScroll = 'b';
								// The chosen cursor is stored on the zone itself, so it is applied
								// below along with any zone-specific cursor handling.
								zone.cursor = GetCursor("LINKL");
								tip = "Create new dependency based on this Planned Start Date";
							}
							else if (mouseX <= zone.bounds.Left + 5 + rcExtents.Left)
							{
								zone.cursor = GetCursor("SIZEL");
								cScroll = 'B';
								tip = "Change the Planned Start date";
							}
							else if (mouseX >= zone.bounds.Right + rcExtents.Left)
							{
								cScroll = 'e';
								zone.cursor = GetCursor("LINKR");
								tip = "Create new dependency based on this Planned End Date";
							}
							else if (mouseX >= zone.bounds.Right - 5 + rcExtents.Left)
							{
								zone.cursor = GetCursor("SIZER");
								cScroll = 'E';
								tip = "Change the Planned End date";
							}
							else
							{
								cScroll = '_';
								zone.cursor = GetCursor("SIZEB");
								tip = "Change both the Planned Start and End dates";
							}
						}
						else
							found = true;
						break;
					}
				}
				if (found)
				{
					if (zone.cursor != null)
						Cursor = zone.cursor;
					else
						Cursor = Cursors.Default;
					if( zone.tooltip != null )
						if( tip != null )
							tip = tip + "\r\n" + zone.tooltip;
						else
							tip = zone.tooltip;
					zMouseOver = zone;
				}
				else
				{
					// Nothing under the mouse: arm a pan ('?') and clear zMouseOver, so
					// OnMouseDown takes the pan branch.
					cScroll = '?';
					Cursor = GetCursor("MOVE");
					tip = "";
					zMouseOver = null;
				}
				if (tip.Length > 0) tip += "\r\n";
				// The date under the mouse is appended as day/month/year on its own line.
				tip += dtMouseDate.ToString("dd/MM/yyyy");
			}
			return tip;
		}

		/// <summary>
		/// Overloaded to test for mouse location to place pan cursors, scroll or cursor while scrolling around, split point of tree and gantt, and others.
		/// </summary>
		protected override void OnMouseMove(MouseEventArgs e)
		{
			int iMouseX = e.X;
			int iMouseY = e.Y;
			// -------------------
			// Figure out the mouse point position converting from pixels
			// to days is really quite simple. Just keep in mind the local
			// resolution limits.
			dPixelsPerDay = rcExtents.Width / dtRightMost.Subtract(dtLeftMost).TotalDays;
			// A scale this small or negative would make the day arithmetic below meaningless, so
			// the move is ignored.
			if (dPixelsPerDay < 0.0001)
				return;
			
			// Converts x to a date, e.g. dtLeftMost 1 Jan, chart left at 200, 10 px/day and x 255
			// give 5.5 days, which is 6 Jan 12:00.
			DateTime dtMouseDate = dtLeftMost.AddDays(((double)(iMouseX-rcExtents.Left))/dPixelsPerDay);
			string tip = null;
			Graphics g = null;

			// ------------------
			// If left button is down, take note of scroll requested by operation started on mouse down
			// ------------------
			if (e.Button == MouseButtons.Left)
			{
				switch (cScroll)
				{
				// Pan drag: the horizontal move is turned into whole days opposite to the motion,
				// and the vertical move is added to the top row saved at the press. For example,
				// pressing at x 400 and dragging to 370 at 10 px/day gives +3 days from the anchor
				// date, keeping the same span.
				case '?':
					tip = "";
					TimeSpan dtSpan = dtRightMost.Subtract(dtLeftMost);
					int iCount = dtSpan.Days;
					int iDelta = (int)((ptMouseDown.X - iMouseX)/dPixelsPerDay);
					int iDelta2 = ptMouseDown.Y - iMouseY;
					if (iDelta2 != 0)
					{
						if( bDisplayTable )
							iTopRow = iMouseTopRow + iDelta2;
						else
							iTopRow = iMouseTopRow + iDelta2;
						// The top row stays between 0 and iRows, the number of pixels of rows that
						// do not fit.
						if (iTopRow > iRows) iTopRow = iRows;
						if (iTopRow < 0) iTopRow = 0;
					}
					if (iDelta == 0 && iDelta2 == 0) break;
					// Both ends are measured from the left date saved at the press, not the
					// current one, so repeated moves do not add up.
					this.ZoomTo(this.dtMouseDate.AddDays(+iDelta), this.dtMouseDate.AddDays(iCount+iDelta));
					break;
				case 's':
					tip = MouseMove_VerticalSplitter(iMouseX);
					break;
				case 'b':
				case 'e':
					tip = "";
					
					// Link drag from a bar edge, armed by hover as 'b' or 'e', drawn as a rubber
					// band on the screen.
					g = this.CreateGraphics();
					// ----------------------
					// erase old line by redrawing that part of the chart
					// ----------------------
					Rectangle copyRect = new Rectangle(Math.Min(ptLastMousePos.X,ptMouseDown.X)-5 , Math.Min(ptLastMousePos.Y,ptMouseDown.Y)-5, Math.Abs(ptMouseDown.X-ptLastMousePos.X)+10, Math.Abs(ptMouseDown.Y-ptLastMousePos.Y)+10);
					Rectangle copyBitmapRect = copyRect;
					// bmpExtents has its origin at the chart's top-left, so the screen rectangle
					// around the old line is shifted by the chart origin before copying it back.
					copyBitmapRect.Offset(-rcExtents.Left, -rcExtents.Top);
					g.DrawImage(bmpExtents, copyRect, copyBitmapRect, GraphicsUnit.Pixel);

					ptLastMousePos = new Point(iMouseX,iMouseY);

					Point[] pts = new Point[3];
					pts[0]		= ptMouseDown;
					pts[2]		= ptLastMousePos;
					// The middle point equals the first, so the polyline is a single straight
					// segment from the press point to the mouse.
					pts[1]		= pts[0];

					// ------------------
					// draw new line
					// ------------------
					g.DrawLines(format.dependencyPen, pts);
					
					oMouseTask = null;
					fcGanttZone zone = this.FindChartZone(iMouseX, iMouseY + iTopRow);
					fcGanttTask task = (zone == null) ? null : zone.source as fcGanttTask;
					// Comparing as object checks identity: dropping on the grabbed task itself
					// shows a refusal cursor and leaves no target.
					if ( (object)task == zMouseOver.source)
					{
						this.Cursor = this.GetCursor("linkX");
					}
					else if (task != null)
					{
						// The dependency type comes from where the date under the mouse falls on
						// the target's planned dates: at or after its end, or past its middle,
						// gives an Ends… type; before its start, or before its middle, gives a
						// Starts… type. The Base part follows the grabbed edge ('e' end, 'b'
						// start). E.g. target 10–20 Mar, middle 15 Mar, dragging from an end to 12
						// Mar gives StartsAfterBaseEnds.
						DateTime dtStart = task.plannedStart;
						DateTime dtMiddle = dtStart.AddDays(task.plannedEnd.Subtract(task.plannedStart).Days / 2);
						if (dtMouseDate >= task.plannedEnd)
						{
							this.Cursor = this.GetCursor("linkLR");
							oMouseTask = task;
							if (cScroll == 'e')
								oMouseDT = fcDependencyType.EndsAfterBaseEnds;
							else
								oMouseDT = fcDependencyType.EndsAfterBaseStarts;
						}
						else if (dtMouseDate < task.plannedStart)
						{
							this.Cursor = this.GetCursor("linkRL");
							oMouseTask = task;
							if (cScroll == 'e')
								oMouseDT = fcDependencyType.StartsAfterBaseEnds;
							else
								oMouseDT = fcDependencyType.StartsAfterBaseStarts;
						}
						else if (dtMouseDate > dtMiddle)
						{
							this.Cursor = this.GetCursor("linkRL");
							oMouseTask = task;
							if (cScroll == 'e')
								oMouseDT = fcDependencyType.EndsAfterBaseEnds;
							else
								oMouseDT = fcDependencyType.EndsAfterBaseStarts;
						}
						else if (dtMouseDate < dtMiddle)
						{
							this.Cursor = this.GetCursor("linkLR");
							oMouseTask = task;
							if (cScroll == 'e')
								oMouseDT = fcDependencyType.StartsAfterBaseEnds;
							else
								oMouseDT = fcDependencyType.StartsAfterBaseStarts;
						}
						else
							this.Cursor = this.GetCursor("linkQ");
					}
					else
					{
						this.Cursor = this.GetCursor("linkX");
					}
				break;
				default:
					// A drag that started on a zone goes to MouseMove_Task; a press on nothing
					// leaves zMouseOver null after a pan hover.
					if( zMouseOver != null && !ptMouseDown.IsEmpty)
					{
						tip = MouseMove_Task(iMouseX, iMouseY, dtMouseDate);
					}
					break;
				}
			}
			else
			{
				// No mouse buttons pressed
				if (rcTree.Contains(iMouseX,iMouseY))
					tip = this.MouseHover_Tree(iMouseX, iMouseY);
				else if (rcHeadings.Contains(iMouseX,iMouseY))
					tip = this.MouseHover_Headings(iMouseX, iMouseY);
				else if (rcExtents.Contains(iMouseX,iMouseY))
					tip = MouseHover_Chart(iMouseX, iMouseY, dtMouseDate, g);
			}
			// Without a specific tip the control shows a generic one, so the previous tip does not
			// linger.
			if (tip == null)
			{
				tip = "fcGantt Chart";
			}
			toolTip.SetToolTip(this,tip);
			toolTip.AutomaticDelay = 200;
		}

		/// <summary>
		/// Sets the label width to just left of the mouse, ignoring positions within 10 pixels of
		/// the left edge, then recomputes everything, since chart width, scale and headings all
		/// depend on that width.
		/// </summary>
		private string MouseMove_VerticalSplitter(int mouseX)
		{
			if (mouseX > 10)
			{
				iLabelWidth = mouseX - 2;
			}
			Refresh(true,true,true,true,true,true);
			return null;
		}

		/// <summary>
		/// Applies a drag to the grabbed zone once it spans at least one whole day, and returns the
		/// tooltip describing the result.
		/// </summary>
		private string MouseMove_Task(int mouseX, int mouseY, DateTime dtMouseDate)
		{
			string tip = null;

			if (zMouseOver.tooltip != null)
				tip = zMouseOver.tooltip;
			// The day delta is truncated toward zero, e.g. 25 pixels at 10 px/day gives 2.5, which
			// becomes 2, so nothing changes until a full day is crossed.
			double delta = ((double)(mouseX-ptMouseDown.X))/dPixelsPerDay;
			if (delta > 0)
				delta = Math.Floor(delta);
			else if (delta < 0)
				delta = Math.Ceiling(delta);
			if( delta != 0 )
			{
				fcGanttTask task;
				switch (zMouseOver.type)
				{
				// Actual bars only get tooltips here; their dates are not changed by dragging.
				case fcGanttZoneType.taskActual:
					task = zMouseOver.source as fcGanttTask;
					if( cScroll == 'E' )
						tip = "Actually ends on "   + dtMouseDate.ToString("dd/MM/yyyy");
					else if( cScroll == 'B' )
						tip = "Actually starts on " + dtMouseDate.ToString("dd/MM/yyyy");
					else if( cScroll == '^' )
						tip = "Actually starts on " + task.actualStart.ToString("dd/MM/yyyy") + "\r\nand ends on " + task.actualEnd.ToString("dd/MM/yyyy");
					break;
				case fcGanttZoneType.taskPlanned:
					task = zMouseOver.source as fcGanttTask;
					if (cScroll == 'E')
					{
						// Edge drags set the date under the mouse directly, fraction of a day
						// included, rather than applying the whole-day delta.
						task.plannedEnd		= dtMouseDate;
						tip = "Plan to end on " + dtMouseDate.ToString("dd/MM/yyyy");
					}
					else if (cScroll == 'B')
					{
						task.plannedStart	= dtMouseDate;
						tip = "Plan to start on " + dtMouseDate.ToString("dd/MM/yyyy");
					}
					else if( cScroll == 'b' )
					{
						tip = "";
					
						Graphics g = this.CreateGraphics();
						// ----------------------
						// erase old line by redrawing that part of the chart
						// ----------------------
						Rectangle copyRect = new Rectangle(Math.Min(ptLastMousePos.X,ptMouseDown.X)-5 , Math.Min(ptLastMousePos.Y,ptMouseDown.Y)-5, Math.Abs(ptMouseDown.X-ptLastMousePos.X)+10, Math.Abs(ptMouseDown.Y-ptLastMousePos.Y)+10);
						Rectangle copyBitmapRect = copyRect;

						copyBitmapRect.Offset(-rcExtents.Left, -rcExtents.Top);
						g.DrawImage(bmpExtents, copyRect, copyBitmapRect, GraphicsUnit.Pixel);

						ptLastMousePos = new Point(mouseX,mouseY);

						Point[] pts = new Point[3];
						pts[0]		= ptMouseDown;
						pts[2]		= ptLastMousePos;
						pts[1]		= pts[0];

						// ------------------
						// draw new line
						// ------------------
						g.DrawLines(format.dependencyPen, pts);
					
						oMouseTask = null;
						task = this.FindChartTask(mouseX, mouseY);
						if ( (object)task == zMouseOver.source)
						{
							this.Cursor = this.GetCursor("linkX");
						}
						else if (task != null)
						{
							// Snaps only within 5 pixels of a target edge, measured in days: just
							// after the target's planned end gives EndsAfterBaseStarts, just
							// before its planned start gives StartsAfterBaseStarts. At 10 px/day
							// the window is half a day.
							double dStart = (dtMouseDate.Subtract(task.plannedEnd)).TotalDays;
							double dFinish= -(dtMouseDate.Subtract(task.plannedStart)).TotalDays;
							if (dStart < ((double)5.0/this.dPixelsPerDay) && dStart >= 0)
							{
								this.Cursor = this.GetCursor("linkLR");
								oMouseTask = task;
								oMouseDT = fcDependencyType.EndsAfterBaseStarts;
							}
							else if (dFinish < ((double)5.0/this.dPixelsPerDay) && dFinish >= 0)
							{
								this.Cursor = this.GetCursor("linkRL");
								oMouseTask = task;
								oMouseDT = fcDependencyType.StartsAfterBaseStarts;
							}
							else
								this.Cursor = this.GetCursor("linkQ");
						}
						else
						{
							this.Cursor = this.GetCursor("linkX");
						}
					}
					else if (cScroll == '_')
					{
						// The local parameter dtMouseDate hides the field, so this.dtMouseDate is
						// the start date saved at the press. The end is computed first from the
						// unchanged start and duration, e.g. 1–5 Mar moved by 2 becomes 3–7 Mar.
						task.plannedEnd		= this.dtMouseDate.AddDays(task.plannedEnd.Subtract(task.plannedStart).TotalDays + delta);
						task.plannedStart	= this.dtMouseDate.AddDays(delta);
						tip = "Plan to start on " + task.plannedStart.ToString("dd/MM/yyyy") + "\r\nand to end on " + task.plannedEnd.ToString("dd/MM/yyyy");
					}
					break;
				}
			}
			return tip;
		}

		/// <summary>
		/// Overloaded to test for mouse location to place pan cursors and scroll if so.
		/// </summary>
		protected override void OnMouseUp(MouseEventArgs e)
		{
			// Any release stops auto-scrolling, releases capture and, by passing an empty
			// rectangle, releases the pointer clip set for panning.
			timer.Enabled = false;
			this.Capture = false;
			Cursor.Clip = new Rectangle(0,0,0,0);

			switch(cScroll)
			{
			case 'b':
			case 'e':
				// A link drag ends: a dependency is built from the grabbed task to the target
				// picked during the drag, with the type chosen there.
				if (oMouseTask != null)
				{
					fcGanttDependency dep = new fcGanttDependency();
					dep.type = this.oMouseDT;
					dep.baseTask = zMouseOver.source as fcGanttTask;
					dep.dependantTask = oMouseTask;
					oMouseTask = null;
				}
				// The chart zones are recomputed so the new dependency gets laid out, and all
				// three areas repaint to remove the rubber band.
				this.Refresh(true,true,true,false,false,true);
				cScroll = ' ';
				zMouseOver = null;
				break;
			}
		}

		/// <summary>
		/// Overloaded to zoom in or out with the mouse wheel.
		/// </summary>
		protected override void OnMouseWheel(MouseEventArgs e)
		{
			// One wheel notch is 120; smaller deltas are ignored, and only one zoom step is taken
			// per event whatever the size.
			if (e.Delta >= 120)		
				miZoomIn_Click(null, e);
			else if (e.Delta <= -120)		
				miZoomOut_Click(null, e);
		}
		
		/// <summary>
		/// Overloaded to perform the paint event, which is virtually everything here.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			try
			{
				// Consumes any pending compute flags so the zone lists and rectangles match the
				// current size before painting.
				ComputeLayout();
			
			
				// X of the middle of today's column inside the chart, e.g. left 10 Mar, today 12
				// Mar, 20 px/day gives 50. It is set to -1 when past the right edge; a date before
				// the left edge is negative too, and neither is drawn.
				int todayX = (int)(((DateTime.Today - this.dtLeftMost).TotalDays+0.5)*dPixelsPerDay);
				if (todayX > this.rcExtents.Width)
					todayX = -1;

				// ----------------
				// tree is now in its own bitmap, calculate once and use all the time.
				// ----------------
				if (e.ClipRectangle.IntersectsWith(rcTree) || bmpTree == null)
				{
					Rectangle bmTreeRect = rcTree;

					// The tree bitmap is built once after each Refresh that drops it: white fill,
					// shifted up by the scroll offset, then gridlines and label zones.
					if (bmpTree == null)
					{
						bmpTree = new Bitmap(rcTree.Width, rcTree.Height, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
						Graphics g = Graphics.FromImage(bmpTree);
						g.FillRectangle(Brushes.White, 0, 0, rcTree.Width, rcTree.Height);
						g.TranslateTransform(0, -iTopRow);
						PaintGridlines(g);
						for( int iZone = 0; iZone < aTreeZone.Count; iZone++ )
						{
							fcGanttZone zone = (fcGanttZone)aTreeZone[iZone];
							zone.Paint(g);
						}
						g.Dispose();
					}
					else	// limit the amount of copying
						bmTreeRect.Intersect(e.ClipRectangle);
					// ----------------
					// draw the image in one-go
					// ----------------
					Rectangle bmClip = bmTreeRect;
					// Bitmap row 0 corresponds to the tree's top, so the screen rectangle is moved
					// up by that amount to find the source pixels.
					bmClip.Offset(0, -rcTree.Top);
					e.Graphics.DrawImage(bmpTree, bmTreeRect, bmClip, GraphicsUnit.Pixel);
				}

				if (e.ClipRectangle.IntersectsWith(rcHeadings))
				{
					if (bmpHeadings == null)
					{
						bmpHeadings = new Bitmap(rcHeadings.Width, rcHeadings.Height, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
						Graphics g = Graphics.FromImage(bmpHeadings);
						g.FillRectangle(Brushes.White, 0, 0, rcHeadings.Width, rcHeadings.Height);
						g.DrawLine(format.gridPen, 0,rcHeadings.Height-1,rcHeadings.Width,rcHeadings.Height-1);
						if (todayX >= 0)
							g.DrawLine(format.todayPen, todayX+rcExtents.Left,0,todayX+rcExtents.Left,rcHeadings.Height);
						for( int iZone = 0; iZone < aHeadingZone.Count; iZone++ )
						{
							fcGanttZone zone = (fcGanttZone)aHeadingZone[iZone];
							zone.Paint(g);
						}
						g.Dispose();
					}
					// The headings bitmap starts at the control origin, so the same clipped
					// rectangle serves as both destination and source.
					Rectangle bmClip = rcHeadings;
					bmClip.Intersect(e.ClipRectangle);
					Rectangle bmDestRect = bmClip;

					e.Graphics.DrawImage(bmpHeadings, bmClip, bmDestRect, GraphicsUnit.Pixel);
				}
				if (e.ClipRectangle.IntersectsWith(rcExtents))
				{
					if (bmpExtents == null)
					{
						bmpExtents = new Bitmap(rcExtents.Width, rcExtents.Height, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
						Graphics g = Graphics.FromImage(bmpExtents);
						g.FillRectangle(Brushes.White, 0, 0, rcExtents.Width, rcExtents.Height);
						g.DrawLine(format.gridPen, 0,0,0,rcExtents.Height);
						if (todayX >= 0)
							g.DrawLine(format.todayPen, todayX,0,todayX,rcExtents.Height);
						// Heading zones marked extendDown get a vertical line at their right edge
						// through the whole chart; it is drawn before the scroll transform, so it
						// does not move when rows scroll.
						for( int iZone = 0; iZone < aHeadingZone.Count; iZone++ )
						{
							fcGanttZone zone = (fcGanttZone)aHeadingZone[iZone];
							if (zone.extendDown)
							{
								int x = zone.bounds.Right - rcExtents.Left;
								g.DrawLine(format.gridPen, x, 0, x, rcExtents.Height);
							}
						}
						g.TranslateTransform(0, -iTopRow);
						PaintGridlines(g);
						for( int iZone = 0; iZone < aChartZone.Count; iZone++ )
						{
							fcGanttZone zone = (fcGanttZone)aChartZone[iZone];
							zone.Paint(g);
						}
						g.Dispose();
					}
					Rectangle bmClip = rcExtents;
					bmClip.Intersect(e.ClipRectangle);
					Rectangle bmDestRect = bmClip;
					bmDestRect.Offset(-rcExtents.Left, -rcExtents.Top);

					e.Graphics.DrawImage(bmpExtents, bmClip, bmDestRect, GraphicsUnit.Pixel);
				}
				// From here on Refresh recomputes layout at once instead of only setting flags.
				bVisible = true;
			}
			catch( Exception ex )
			{
				// Paint errors are shown to the user instead of escaping the paint handler.
				MessageBox.Show(this,ex.Message);
			}
		}

		/// <summary>
		/// On resize, check if date range needs updating.
		/// </summary>
		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			Rectangle rect = this.ClientRectangle;
			// A width change alters the scale and every heading position, so everything is
			// recomputed; a height change only affects the labels and the chart.
			if (rect.Right != this.rcExtents.Right)
				Refresh(true,true,true, true,true,true);
			else if (this.ClientRectangle.Bottom != rcExtents.Bottom)
				Refresh(false,true,true, false,true,true);
		}

		private void TimerTick(object sender, System.EventArgs e)
		{
			// Scroll step in days is at least one and otherwise the whole number of days one pixel
			// covers, e.g. 0.5 px/day gives 2 days and 20 px/day gives 1, then scaled by the
			// growing speed.
			dPixelsPerDay = rcExtents.Width / dtRightMost.Subtract(dtLeftMost).TotalDays;
			
			double oneDay = 1.0/dPixelsPerDay;
			if (oneDay < 1) 
				oneDay = 1;
			else
				oneDay = Math.Floor(oneDay);

			oneDay *= dMouseSpeed;
			switch (cScroll)
			{
			case 'L':
				ZoomTo(this.dtLeftMost.AddDays(-oneDay), this.dtRightMost.AddDays(-oneDay));
				// Horizontal panning speeds up by 1% per tick until the factor reaches 10.
				if (dMouseSpeed < 10)
					dMouseSpeed *= 1.01;
				break;
			case 'R':
				ZoomTo(this.dtLeftMost.AddDays(+oneDay), this.dtRightMost.AddDays(+oneDay));
				if (dMouseSpeed < 10)
					dMouseSpeed *= 1.01;
				break;
			case 'U':
				if (this.iTopRow > 0)
				{
					// Vertical scrolling moves by the integer part of the speed in pixels, which
					// grows by 0.5 per tick, and stops at 0 or iRows.
					this.iTopRow -= (int)this.dMouseSpeed;
					if (iTopRow < 0) iTopRow = 0;
					dMouseSpeed += 0.5;
					Refresh(false,true,true,false,true,true);
				}
				break;
			case 'D':
				if (this.iTopRow < iRows)
				{
					this.iTopRow += (int)this.dMouseSpeed;
					if (iTopRow > iRows) iTopRow = iRows;
					dMouseSpeed += 0.5;
					Refresh(false,true,true,false,true,true);
				}
				break;
			}
		}
		#endregion

		#region Support

		/// <summary>
		/// Starting from this year's copy of dtStartOfYear, steps one day at a time until the
		/// weekday matches dtStartOfWeek1. It steps forward when dtStartOfWeek1 is the later of the
		/// two full dates and backward otherwise, so it ends within six steps.
		/// </summary>
		private DateTime ComputeWeek1(int year)
		{
			DateTime dtHere = new DateTime(year, dtStartOfYear.Month, dtStartOfYear.Day);
			bool bAfter = dtStartOfWeek1 > dtStartOfYear;
			while (dtHere.DayOfWeek != dtStartOfWeek1.DayOfWeek)
				dtHere = dtHere.AddDays(bAfter?1:-1);
			return dtHere;
		}

		private void PaintGridlines(Graphics g)
		{
			if (format.gridPen != null)
			{
				if (tasks.Count == 0) return;

				// The row height is taken from the first task's bounds; with no tasks or a zero
				// height no lines are drawn.
				int iRow = tasks[0].bounds.Height;
				if (iRow == 0) return;

				// The Graphics is already shifted by the scroll offset, so lines start at the row
				// boundary at or above the scrolled top. E.g. rows of 20 and offset 50 start at 40
				// and draw from 60 down past the visible bottom at height plus 50.
				int iSkipRows = this.iTopRow / iRow;
				
				iSkipRows *= iRow;
		
				while (iSkipRows < this.rcExtents.Height + iTopRow)
				{
					iSkipRows += iRow;
						
					g.DrawLine(format.gridPen,0,iSkipRows,rcExtents.Right,iSkipRows);
				}
			}
		}
		
		
		
		/// <summary>
		/// Coordinates are control coordinates with Y already shifted by the scroll offset. The
		/// first zone in list order wins, and planned bars also match 10 pixels beyond each side,
		/// which gives MouseHover_Chart room for its link regions outside the bar.
		/// </summary>
		private fcGanttZone FindChartZone(int MouseX, int MouseY)
		{
			if (aChartZone != null)
			{
				for (int iZone = 0; iZone<aChartZone.Count; iZone++)
				{
					fcGanttZone zone = (fcGanttZone)aChartZone[iZone];
					Rectangle rcZone = new Rectangle(zone.bounds.Location, zone.bounds.Size);
					rcZone.Offset(this.rcExtents.Left, this.rcExtents.Top);
					
					if (rcZone.Contains(MouseX, MouseY))
					{
						return zone;
					}
					else if (zone.type == fcGanttZoneType.taskPlanned)
					{
						rcZone.Inflate(10,0);
						if (rcZone.Contains(MouseX, MouseY))
						{
							return zone;
						}
					}
				}
			}
			return null;
		}

		private string Nth(int n)
		{
			// The suffix depends on the last digit, e.g. 22 gives "22nd", except in the teens ("11th").
			switch( n % 100 / 10 == 1 ? 0 : n % 10 )
			{
			case 1:
				return n.ToString() + "st";
			case 2:
				return n.ToString() + "nd";
			case 3:
				return n.ToString() + "rd";
			}
			// All other endings, the teens included, take "th", e.g. 13 gives "13th" and 111 gives
			// "111th".
			return n.ToString() + "th";

		}

		/// <summary>
		/// Compute zone positioning for all graphical elements.
		/// </summary>
		public void ComputeLayout()
		{
			// Only the flagged lists are replaced; the others keep the zones from the previous
			// run.
			if (this.bComputeChart) this.aChartZone = new ArrayList();
			if (this.bComputeHeadings) this.aHeadingZone = new ArrayList();
			if (this.bComputeLabels) this.aTreeZone = new ArrayList();

			double dTop = 0;
			double dLeft= iLabelWidth;
			
			
			// --------------------
			// calculate range--note date range must have at least one day. But pixels per day and resulting 
			// date resolution is limited and recaculated using the same resolution limits each zoomin/zoomout.
			double dDays;
			TimeSpan dtSpan = this.dtRightMost.Subtract(dtLeftMost);
			// Whole days only; a span of one day or less is treated as seven for the scale.
			dDays = Math.Floor(dtSpan.TotalDays);
			if (dDays <= 1) dDays = 7;
			
			// Provisional chart rectangle: Top keeps the heading height from the last run until
			// the headings are recomputed below.
			rcExtents.X			= (int)dLeft;
			rcExtents.Width		= this.Width - (int)dLeft;
			rcExtents.Height	= this.Height - rcExtents.Top;

			dPixelsPerDay = rcExtents.Width/dDays;
			
			int iHeadlines = 0;

			// =====================
			// Extract dates into strings
			// =====================
			if (this.bComputeHeadings)
			{
				// Marks where the newest heading row begins; each shown row resets it, so after
				// the loop it points at the lowest row, whose zones get extendDown.
				iHeadlines = this.aHeadingZone.Count;

				this.bComputeHeadings = false;
				Font font = new Font("Tahoma", 8.0f);

				dTop = 0;
				dLeft= this.iLabelWidth;
				int iTall = 0;

				// ----
				// year
				// ----
				if (bShowYear)
				{
					// Each row is switched off when its cells would be too narrow at this scale.
					// Doing so also forces the label tree to rebuild and drops its bitmap, since
					// the heading height changes.
					if (dPixelsPerDay < 0.0547945205479452)
					{
						bShowYear = false;
						bComputeLabels = true;
						aTreeZone = new ArrayList();
						bmpTree = null;
					}
					else
					{
						DateTime dtThis	= this.dtLeftMost;
						DateTime dtLast	= new DateTime(dtThis.Year,1,1);
						int iIndex		= 0;

						// The first year cell runs from dtLeftMost to the next 1 Jan, each later
						// cell spans a full year, and the last is clipped at the chart's right
						// edge. E.g. left 1 Nov 2023 at 0.5 px/day with the chart starting at 200
						// gives a first cell from 200 to 230.
						while(dLeft < rcExtents.Right)
						{
							DateTime dtNext = dtLast.AddYears(iIndex+1);
							double dDayCount = dtNext.Subtract(dtThis).TotalDays;
							double dRight = dLeft + (dPixelsPerDay*dDayCount);
							if (dRight > rcExtents.Right) dRight = rcExtents.Right;

							fcGanttZone zone		= new fcGanttZone();
							zone.type				= fcGanttZoneType.yearHeading;
							zone.text				= dtThis.Year.ToString();
							zone.textMedium			= (iIndex%100).ToString();
							zone.font				= this.format.yearFont == null ? font : this.format.yearFont;
							iTall					= 1 + (int)zone.font.GetHeight();
							zone.bounds				= new Rectangle((int)dLeft, (int)dTop, (int)dRight - (int)dLeft, iTall);
							zone.foreground			= this.format.yearBrush;
							zone.border				= this.format.yearPen;
							zone.tooltip			= "Year " + zone.text;
							aHeadingZone.Add(zone);

							iIndex++;
							dLeft = dRight;
							dtThis= dtNext;
						}
	
						// The next row goes below this one and starts again at the label width.
						dTop += iTall;	dLeft = iLabelWidth;
					}
				}
				
				// -------
				// quarter
				// -------
				if (bShowQuarter)
				{
					if (dPixelsPerDay < 0.17777777777777778)
					{
						bShowQuarter = false;
						bComputeLabels = true;
						aTreeZone = new ArrayList();
						bmpTree = null;
					}
					else
					{
						iHeadlines = this.aHeadingZone.Count;
						DateTime dtThis = this.dtLeftMost;
						// Finds the start of the business year that contains dtLeftMost, using
						// dtStartOfYear's month and day, and the quarter within it. With a 1 Apr
						// start and left 15 Aug 2023: start 1 Apr 2023, index (8+12-4)%12/3 = 1,
						// so Q2 ending 1 Oct.
						DateTime dtLast = new DateTime(dtThis.Year, dtStartOfYear.Month, dtStartOfYear.Day);
						if (dtLast > dtThis) dtLast = dtLast.AddYears(-1);
						int iIndex = (dtThis.Month+12-dtLast.Month)%12/3;

						while(dLeft < rcExtents.Right)
						{
							DateTime dtNext = dtLast.AddMonths(iIndex*3+3);
							double dDayCount = dtNext.Subtract(dtThis).TotalDays;
							double dRight = dLeft + (dPixelsPerDay*dDayCount);
							if (dRight > rcExtents.Right) dRight = rcExtents.Right;

							fcGanttZone zone		= new fcGanttZone();
							zone.type				= fcGanttZoneType.quarterHeading;
							zone.text				= "Q" + (1 + (iIndex%4)).ToString();
							zone.textMedium			= (1 + (iIndex%4)).ToString();
							zone.font				= this.format.quarterFont == null ? font : this.format.quarterFont;
							iTall					= 1 + (int)zone.font.GetHeight();
							zone.bounds				= new Rectangle((int)dLeft, (int)dTop, (int)dRight - (int)dLeft, iTall);
							zone.foreground			= this.format.quarterBrush;
							zone.border				= this.format.quarterPen;
							zone.tooltip			= Nth(iIndex%4+1) + " Quarter of " + dtThis.Year.ToString();
							aHeadingZone.Add(zone);

							iIndex++;
							// After the fourth quarter the numbering restarts and the year base
							// moves on by one year.
							if (iIndex > 3)
							{
								iIndex = 0;
								dtLast = dtLast.AddYears(1);
							}
							dLeft = dRight;
							dtThis= dtNext;
						}
						dTop += iTall;	dLeft = this.iLabelWidth;
					}
				}
				
				// -------
				// month
				// -------
				if (bShowMonth)
				{
					if (dPixelsPerDay < 0.6557377049180327)
					{
						bShowMonth = false;
						bComputeLabels = true;
						aTreeZone = new ArrayList();
						bmpTree = null;
					}
					else
					{
						iHeadlines = this.aHeadingZone.Count;
						DateTime dtThis = this.dtLeftMost;
						DateTime dtLast = new DateTime(dtThis.Year, 1, 1);
						// This reduces to the zero-based month of dtLeftMost, e.g. 15 Aug gives 7
						// and a first cell ending 1 Sep; the index keeps growing past 11, and
						// AddMonths carries it into later years.
						int iIndex = (dtThis.Month+12-dtLast.Month)%12;

						while(dLeft < rcExtents.Right)
						{
							DateTime dtNext = dtLast.AddMonths(iIndex+1);
							double dDayCount = dtNext.Subtract(dtThis).TotalDays;
							double dRight = dLeft + (dPixelsPerDay*dDayCount);
							if (dRight > rcExtents.Right) dRight = rcExtents.Right;

							fcGanttZone zone		= new fcGanttZone();
							zone.type				= fcGanttZoneType.monthHeading;
							zone.text				= dtThis.ToString("MMMM");
							zone.textMedium			= dtThis.ToString("MMM");
							zone.textShort			= dtThis.ToString("M");
							zone.font				= this.format.monthFont == null ? font : this.format.monthFont;
							iTall					= 1 + (int)zone.font.GetHeight();
							zone.bounds				= new Rectangle((int)dLeft, (int)dTop, (int)dRight - (int)dLeft, iTall);
							zone.foreground			= this.format.monthBrush;
							zone.border				= this.format.monthPen;
							zone.tooltip			= dtThis.ToString("MMMM yyyy");
							aHeadingZone.Add(zone);

							iIndex++;
							dLeft = dRight;
							dtThis= dtNext;
						}
						dTop += iTall;	dLeft = this.iLabelWidth;
					}
				}
				
				// ------
				// week
				// ------
				if (bShowWeek)
				{
					if (dPixelsPerDay < 2.2857142857142856 )
					{
						bShowWeek = false;
						bComputeLabels = true;
						aTreeZone = new ArrayList();
						bmpTree = null;
					}
					else
					{
						iHeadlines = this.aHeadingZone.Count;
						DateTime dtThis = this.dtLeftMost;
						DateTime dtLast = new DateTime(dtThis.Year, dtStartOfYear.Month, dtStartOfYear.Day);
						if (dtLast > dtThis) dtLast = dtLast.AddYears(-1);
						// A week year starts at ComputeWeek1 and spans 53 weeks, cut to 52 when
						// that would overshoot the next year's start by more than 3 days.
						DateTime dtWeek1Start = ComputeWeek1(dtLast.Year);
						DateTime dtEnds = dtWeek1Start.AddDays(53*7);
						dtLast = dtLast.AddYears(1);
						TimeSpan ts = dtEnds.Subtract(dtLast);
						if (ts.Days > 3)
							dtEnds = dtEnds.AddDays(-7);

						ts = dtThis.Subtract(dtWeek1Start);
						// Zero-based week number of dtLeftMost, counted in whole weeks from week
						// 1's start.
						int iIndex = ts.Days/7;
						
						while(dLeft < rcExtents.Right)
						{
							DateTime dtNext = dtWeek1Start.AddDays(iIndex*7 + 7);
							// The last week is clipped to the year's end. In a 52-week year the
							// 53rd slot is clipped to zero days, and the check below skips it.
							if (dtNext > dtEnds)
								dtNext = dtEnds;
							ts = dtNext.Subtract(dtThis);
							double dDayCount = ts.TotalDays;
							double dRight = dLeft + (dPixelsPerDay*dDayCount);
							if (dRight > rcExtents.Right) dRight = rcExtents.Right;
							if (dDayCount > 0)
							{
								fcGanttZone zone		= new fcGanttZone();
								zone.type				= fcGanttZoneType.weekHeading;
								zone.text				= "wk " + (iIndex+1).ToString();
								zone.textMedium			= "w" + (iIndex+1).ToString();
								zone.textShort			= (iIndex+1).ToString();
								zone.font				= this.format.weekFont == null ? font : this.format.weekFont;
								iTall					= 1 + (int)zone.font.GetHeight();
								zone.bounds				= new Rectangle((int)dLeft, (int)dTop, (int)dRight - (int)dLeft, iTall);
								zone.foreground			= this.format.weekBrush;
								zone.border				= this.format.weekPen;
								zone.tooltip			= Nth(iIndex+1) + " Week of " + dtThis.Year.ToString();
								aHeadingZone.Add(zone);
							}

							iIndex++;
							// After index 52 the numbering restarts, with the next year's week 1
							// starting where this one ended.
							if (iIndex > 52)
							{
								iIndex = 0;
								dtWeek1Start = dtEnds;
								dtEnds = dtWeek1Start.AddDays(53*7);
								dtLast = dtLast.AddYears(1);
								ts = dtEnds.Subtract(dtLast);
								if (ts.Days > 3)
									dtEnds = dtEnds.AddDays(-7);
							}
							dLeft = dRight;
							dtThis= dtNext;
						}
	
						dTop += iTall;	dLeft = iLabelWidth;
					}
				}
				
				// ------
				// day
				// ------
				if (bShowDay)
				{
					if (dPixelsPerDay < 16)
					{
						bShowDay = false;
						bComputeLabels = true;
						aTreeZone = new ArrayList();
						bmpTree = null;
					}
					else
					{
						iHeadlines = this.aHeadingZone.Count;
						DateTime dtThis = this.dtLeftMost;

						while(dLeft < rcExtents.Right)
						{
							DateTime dtNext = dtThis.AddDays(1);
							double dDayCount = dtNext.Subtract(dtThis).TotalDays;
							double dRight = dLeft + (dPixelsPerDay*dDayCount);
							if (dRight > rcExtents.Right) dRight = rcExtents.Right;

							fcGanttZone zone		= new fcGanttZone();
							zone.type				= fcGanttZoneType.dayHeading;
							zone.text				= dtThis.ToString("dd-dddd");
							// The first four characters of "dd-dddd" are the two-digit day, a dash
							// and the first letter of the day name.
							zone.textMedium			= zone.text.Substring(0, 4);
							zone.textShort			= dtThis.Day.ToString();
							zone.font				= this.format.dayFont == null ? font : this.format.dayFont;
							iTall					= 1 + (int)zone.font.GetHeight();
							zone.bounds				= new Rectangle((int)dLeft, (int)dTop, (int)(dRight - dLeft), iTall);
							zone.foreground			= this.format.dayBrush;
							if (dtThis.DayOfWeek == System.DayOfWeek.Saturday || dtThis.DayOfWeek == System.DayOfWeek.Sunday)
								zone.foreground = this.format.weekendDayBrush;
							zone.border				= this.format.dayPen;
							zone.tooltip			= dtThis.ToString("d MMMM yyyy");
							aHeadingZone.Add(zone);

							dLeft = dRight;
							dtThis= dtNext;
						}
						dTop += iTall;	dLeft = iLabelWidth;
					}
				}

				// One extra pixel below the headings holds the separator line drawn at the bottom
				// of the headings bitmap.
				if (dTop > 0)
				{
					dTop += 1;
				}

				// Only the lowest row's cells get vertical grid lines through the chart.
				for (int i = iHeadlines; i < aHeadingZone.Count; i++)
				{
					fcGanttZone zone	= aHeadingZone[i] as fcGanttZone;
					zone.extendDown		= true;
				}

				// Final areas: the chart sits right of the label width and below the headings, the
				// tree fills the left column below the headings, and the headings span the full
				// width.
				rcExtents = new Rectangle((int)dLeft, (int)dTop, this.Width - (int)dLeft, this.Height - (int)dTop);
				rcTree = new Rectangle(0, (int)dTop, (int)dLeft, this.Height - (int)dTop);
				rcHeadings = new Rectangle(0, 0, this.Width, (int)dTop);
			}
			
			if (bComputeChart || bComputeLabels)
			{
				if( format.labelFont == null )
					format.labelFont = new Font("Tahoma", 10.0f);
				int iTaskHeight = format.rowHeight;

				// The layout gets the start date, the scale, the first row's rectangle at top 0
				// and the target zone lists. Its flags ask for bars when the chart is recomputed
				// outside table view, labels when flagged, and a table when the chart is
				// recomputed in table view.
				fcGanttTaskLayout layout = new fcGanttTaskLayout(dtLeftMost, (float)dPixelsPerDay, new Rectangle(rcExtents.Left, 0, rcExtents.Width, iTaskHeight), format, rcExtents, this.aChartZone, this.aTreeZone, bComputeChart && !bDisplayTable, bComputeLabels, bComputeChart && bDisplayTable);
				if (bComputeChart)
				{
					for( int i = 0; i < tasks.Count; i++ )
					{
						tasks[i].ClearZones();
					}
				}

				for( int i = 0; i < tasks.Count; i++ )
				{
					// Each top-level task is laid out starting at level 0.
					tasks[i].ComputeLayout(layout, 0);
				}

				// Scroll range in pixels: rows that do not fit, rounded down to whole rows, e.g.
				// bottom 530, height 300 and rows of 20 give 220. It is negative when everything
				// fits, which the scroll clamps turn into 0.
				iRows = layout.yBottom - rcExtents.Height;
				iRows /= format.rowHeight;
				iRows *= format.rowHeight;
				
				if (bComputeChart)
				{
					for( int i = 0; i < tasks.Count; i++ )
					{
						// Dependencies are computed only after every task has its layout.
						tasks[i].ComputeDependencies(layout);
					}
				}
				bComputeChart = false;
				bComputeLabels= false;
			}
		}


		/// <summary>
		/// Return the taskx at the Mouse Position.
		/// </summary>
		/// <param name="MouseX">Mouse X Position.</param>
		/// <param name="MouseY">Mouse Y Position.</param>
		public fcGanttTask FindChartTask(int MouseX, int MouseY)
		{
			// Control coordinates are compared with each planned zone's task bounds shifted to the
			// chart origin; the first match is returned.
			if (rcExtents.Contains(MouseX, MouseY))
			{
				if (aChartZone != null)
				{
					for (int iZone = 0; iZone<aChartZone.Count; iZone++)
					{
						fcGanttZone zone = (fcGanttZone)aChartZone[iZone];

						if (zone.type == fcGanttZoneType.taskPlanned)
						{
							fcGanttTask task = (fcGanttTask)zone.source;
							Rectangle rcZone = task.bounds;
							rcZone.Offset(rcExtents.Left, rcExtents.Top);

							if (rcZone.Contains(MouseX, MouseY))
							{
								return task;
							}
						}
					}
				}
			}
			return null;

		}


		/// <summary>
		/// Fetch a resource that is a cursor.
		/// </summary>
		/// <param name="name">The name of a cursor resource within the Gantt assemblies, without the VE_ prefix and the .CUR ending.</param>
		/// <returns>A cursor for use in a cursor property.</returns>
		public Cursor GetCursor(string name)
		{
			// Keys are built as "VE_" plus the upper-cased name plus ".CUR", e.g. "linkLR" becomes
			// "VE_LINKLR.CUR"; a missing key or a non-cursor value gives null.
			return htCursors["VE_" + name.ToUpper() + ".CUR"] as Cursor;
		}

		/// <summary>
		/// Calculates whatever needs to be calculated.
		/// </summary>
		public void Refresh(bool paintHeadings, bool paintTree, bool paintChart, bool calcHeadings, bool calcTree, bool calcChart)
		{
			// Flags accumulate until ComputeLayout consumes them, so several calls before the
			// first paint are merged.
			if (calcHeadings)
				this.bComputeHeadings = true;
			if (calcTree)
				bComputeLabels = true;
			if (calcChart)
				bComputeChart = true;

			// Before the first paint only the flags are set; OnPaint's own ComputeLayout handles
			// them.
			if (this.bVisible)
			{
				ComputeLayout();
				// Dropping a bitmap and invalidating its area makes OnPaint rebuild that image
				// from the fresh zones.
				if (paintHeadings)
				{
					if (bmpHeadings != null) bmpHeadings.Dispose();
					bmpHeadings = null;
					this.Invalidate(rcHeadings);
				}
				if (paintTree)
				{
					if (bmpTree != null) bmpTree.Dispose();
					bmpTree = null;
					this.Invalidate(rcTree);
				}
				if (paintChart)
				{
					if (bmpExtents != null) bmpExtents.Dispose();
					bmpExtents = null;
					this.Invalidate(rcExtents);
				}
			}
		}
		#endregion


		#region Public Methods
		/// <summary>
		/// Zoom in by 1.5.
		/// </summary>
		public void ZoomIn()
		{
			// The new span is the old one divided by 1.5 and floored, at least 7 days, turning on
			// finer rows as it shrinks. E.g. 30 days becomes 20, enabling the week, month and
			// quarter rows, shown as MidDate ±10; ComputeLayout turns off any row still too dense.
			int rd = (int)Math.Floor(dtRightMost.Subtract(dtLeftMost).TotalDays / 1.5);
			if (rd <= 7)
			{
				rd = 7;
				bShowDay = true;
			}

			if (rd <= 31)
				bShowWeek = true;

			if (rd <= 91)
				bShowMonth = true;

			if (rd <= 366)
				bShowQuarter = true;
		
			DateTime dtTarget = this.MidDate;
			// Halving in whole days can trim a day, and a result of 7 becomes ±3, which ZoomTo
			// then widens by 4 days each side.
			rd /= 2;
			ZoomTo(dtTarget.AddDays(-rd), dtTarget.AddDays(rd));
		}
		
		/// <summary>
		/// Zoom out by 1.5.
		/// </summary>
		public void ZoomOut()
		{
			TimeSpan ts	   = dtRightMost.Subtract(dtLeftMost);
			// The new span is the old one times 1.5. Below the year row's limit it is capped at
			// 7300 days, and coarser rows are turned on as the scale drops. E.g. width 300 and 400
			// days gives 600 days at 0.5 px/day, enabling year, quarter and month; ComputeLayout
			// then drops month again, since 0.5 is under its limit.
			int rd		   = (int)Math.Floor(ts.TotalDays*1.5);
			dPixelsPerDay  = ((float)rcExtents.Width/(float)rd);
			if (dPixelsPerDay < 0.0547945205479452)
			{
				rd = 7300;
				dPixelsPerDay = ((float)rcExtents.Width/(float)rd);
			}

			if (dPixelsPerDay < 0.17777777777777778)
				bShowYear = true;

			if (dPixelsPerDay < 0.5245901639344263)
				bShowQuarter = true;

			if (dPixelsPerDay < 2.2857142857142856)
				bShowMonth = true;
		
			DateTime dtTarget = this.MidDate;
			rd /= 2;
			ZoomTo(dtTarget.AddDays(-rd), dtTarget.AddDays(rd));
		}

		/// <summary>
		/// Zoom to the specifies date limits.
		/// </summary>
		/// <param name="dateFrom">From a specified date to +N.</param>
		/// <param name="dateTo">To a specified date from -N.</param>
		public void ZoomTo(DateTime dateFrom, DateTime dateTo)
		{
			// MinValue marks an unset date, so such a request leaves the view alone.
			if (dateFrom == DateTime.MinValue || dateTo == DateTime.MinValue) return;

			int rd;
			TimeSpan ts;
			ts = dateTo.Subtract(dateFrom);
			rd = (int)ts.TotalDays;
			// A reversed range collapses to the single start date.
			if (rd < 0)
			{
				dateTo = dateFrom;
				rd = 0;
			}
			// Short ranges are widened by four days on each side, e.g. 3–5 Mar becomes 27 Feb–9
			// Mar, so the span used below is never zero.
			if (rd <= 7)
			{
				dtLeftMost = dateFrom.AddDays(-4);
				dtRightMost = dateTo.AddDays(4);
				ts = dtRightMost.Subtract(dtLeftMost);
				rd = (int)ts.TotalDays;
			}
			else
			{
				dtLeftMost = dateFrom;
				dtRightMost = dateTo;
			}
			// Integer division of width by whole days; ComputeLayout recomputes the scale in
			// floating point on the next run.
			dPixelsPerDay = rcExtents.Width/rd;
			this.Refresh(true,true,true,true,true,true);
			OnHeadingsChanged();
		}
		#endregion

		#region Public Propertie

		/// <summary>If true, the user can move tasks around using the mouse. Set false for viewing a task with an editor control that are altering the task itself and need to temporarily disable the functionality here.</summary>
		public bool AllowMouse {
			get { return bAllowMouse; }
			set {
				bAllowMouse = value;
			}
		}

		/// <summary>If true, the gantt chart will show a detailed table view</summary>
		public bool DisplayTable
		{
			get { return bDisplayTable; }
			// Recomputes and repaints headings and chart; ComputeLayout passes bDisplayTable to
			// the task layout to choose table or bars.
			set{ bDisplayTable = value; Refresh(true,false,true,true,false,true); }
		}

		/// <summary>The middle date in the date range displayed.</summary>
		public DateTime MidDate
		{
			get {
				int iDays = (int)dtRightMost.Subtract(dtLeftMost).TotalDays;
				// Half the whole-day span, floored, e.g. 1–11 Mar gives 6 Mar and a nine-day span
				// gives +4.
				return dtLeftMost.AddDays(Math.Floor(iDays/2.0));
			}
			set {
				// Moves the range to centre on the new date, keeping its whole-day length; it
				// neither refreshes nor raises headingsChanged.
				int iDays = (int)dtRightMost.Subtract(dtLeftMost).TotalDays;
				dtLeftMost = value.AddDays( - Math.Floor(iDays/2.0));
				dtRightMost = dtLeftMost.AddDays(iDays);
			}
		}

		/// <summary>The actual left-hand limit to the date range displayed.</summary>
		public DateTime LeftMost
		{
			get { return dtLeftMost; }
		}
		
		/// <summary>The actual right-hand limit to the date range displayed.</summary>
		public DateTime RightMost
		{
			get { return dtRightMost; }
		}

		/// <summary>Add days</summary>
		public bool DisplayDaysRow
		{
			get { return bShowDay; }
			set{
				// Does nothing when unchanged and keeps the menu check in step with the flag.
				if (bShowDay == value) return;
				
				bShowDay = value;
				if (miDays.Checked != bShowDay)
					miDays.Checked = bShowDay;
				
				// Under 20 px/day the view is narrowed to width/40 days on each side of the
				// centre, which gives 20 px/day, above the day row's limit of 16. E.g. width 800
				// shows 40 days. This also happens when the row is being turned off.
				if (this.dPixelsPerDay < 20)
				{
					int iCount = dtRightMost.Subtract(dtLeftMost).Days/2;
					int iShow = rcExtents.Width/40;
					DateTime dtf = dtLeftMost.AddDays(iCount-iShow);
					DateTime dtt = dtLeftMost.AddDays(iCount+iShow);
					ZoomTo(dtf, dtt);
				}
				else
				{
					// Only the headings are recomputed; their height may change, while task zones
					// stay in chart coordinates.
					Refresh(true,true,true, true,false,false);
				}
				OnHeadingsChanged();
			}
		}

		/// <summary>Add optional week heading row.</summary>
		public bool DisplayWeeksRow
		{
			get { return bShowWeek; }
			set{
				if (bShowWeek == value) return;
				
				bShowWeek = value;
				if (miWeeks.Checked != bShowWeek)
					miWeeks.Checked = bShowWeek;
				
				// Under 4 px/day the view is narrowed to width/8 days on each side, giving 4
				// px/day, e.g. width 800 shows 200 days; the week row needs at least about 2.29.
				if (this.dPixelsPerDay < 4)
				{
					int iCount = dtRightMost.Subtract(dtLeftMost).Days/2;
					int iShow = rcExtents.Width/8;
					DateTime dtf = dtLeftMost.AddDays(iCount-iShow);
					DateTime dtt = dtLeftMost.AddDays(iCount+iShow);
					ZoomTo(dtf, dtt);
				}
				else
				{
					Refresh(true,true,true, true,false,false);
				}
				OnHeadingsChanged();
			}
		}
		/// <summary>Add optional quarter heading row.</summary>
		public bool DisplayQuartersRow
		{
			get { return bShowQuarter; }
			set{
				if (bShowQuarter == value) return;
				
				bShowQuarter = value;
				if (miQuarters.Checked != bShowQuarter)
					miQuarters.Checked = bShowQuarter;
				
				// No zoom here; if the scale is too dense, ComputeLayout switches the row back
				// off.
				Refresh(true,true,true, true,false,false);
				OnHeadingsChanged();
			}
		}

		/// <summary>Add optional month heading row.</summary>
		public bool DisplayMonthsRow
		{
			get { return bShowMonth; }
			set{
				if (bShowMonth == value) return;
				
				bShowMonth = value;
				if (miMonths.Checked != bShowMonth)
					miMonths.Checked = bShowMonth;
				
				// Under 1 px/day the view is narrowed to width/2 days on each side, giving 1
				// px/day, above the month row's limit.
				if (this.dPixelsPerDay < 1)
				{
					int iCount = dtRightMost.Subtract(dtLeftMost).Days/2;
					int iShow = rcExtents.Width/2;
					DateTime dtf = dtLeftMost.AddDays(iCount-iShow);
					DateTime dtt = dtLeftMost.AddDays(iCount+iShow);
					ZoomTo(dtf, dtt);
				}
				else
				{
					Refresh(true,true,true, true,false,false);
				}
				OnHeadingsChanged();
			}
		}

		/// <summary>Add optional year heading row.</summary>
		public bool DisplayYearsRow
		{
			get { return bShowYear; }
			set{
				if (bShowYear == value) return;
				
				bShowYear = value;
				if (miYears.Checked != bShowYear)
					miYears.Checked = bShowYear;
				
				// As with quarters, no zoom; ComputeLayout decides whether the year row fits.
				Refresh(true,true,true, true,false,false);
				OnHeadingsChanged();
			}
		}
		#endregion
	}
	#endregion
}
