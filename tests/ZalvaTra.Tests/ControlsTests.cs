/*
 * Drives the DataControls controls inside a real WinForms window, reaching their protected
 * handlers and hidden fields through reflection instead of window messages. xUnit builds a new
 * class instance for each fact, so each fact gets a fresh 640 by 480 form, and Dispose tears it
 * down afterwards. Show places a control on that form, and Raise, Field and Paint then let a fact
 * click, type and paint as the window system would. The assembly attribute turns off parallel runs
 * for every test class in the assembly, the BusinessRules facts included.
 */
using System;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DataControls;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZalvaTra.Tests
{
    /// <summary>
    /// The DataControls controls, created and used as another program would, in a window under Xvfb.
    /// </summary>
    public class ControlsTests : IDisposable
    {
        /// <summary>
        /// Controls a fact adds become children of this form and are disposed together with it in
        /// Dispose.
        /// </summary>
        private readonly Form form = new Form { Size = new Size(640, 480) };

        public void Dispose()
        {
            form.Dispose();
        }

        /// <summary>
        /// DoEvents pumps the pending show and layout messages before the control is handed back,
        /// so sizes read afterwards reflect the shown window.
        /// </summary>
        private T Show<T>(T control) where T : Control
        {
            form.Controls.Add(control);
            form.Show();
            Application.DoEvents();
            return control;
        }

        /// <summary>
        /// Calls what the window system would: a control's protected handler.
        /// </summary>
        internal static object Raise(object target, string method, params object[] args)
        {
            // Walks from the runtime type up through each base, looking only at members each type
            // declares, so a private handler on a base class is found; the most derived match
            // wins.
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly))
                {
                    // Overloads are told apart by argument count and by whether each argument fits
                    // its parameter type; a null argument fits any parameter. OnKeyDown with a
                    // KeyEventArgs thus picks that overload.
                    if (m.Name == method && m.GetParameters().Length == args.Length && m.GetParameters().All(p => args[p.Position] == null || p.ParameterType.IsInstanceOfType(args[p.Position])))
                    {
                        // Invoke wraps whatever the method throws; rethrowing the inner exception
                        // with its captured stack lets assertions see the real exception type.
                        try { return m.Invoke(target, args); }
                        catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
                    }
                }
            }
            throw new MissingMethodException(target.GetType().Name, method);
        }

        /// <summary>
        /// Reads a control's hidden field, its own or its class's.
        /// </summary>
        internal static object Field(object target, string name)
        {
            // Both overloads share FieldOf, so reading and writing resolve the same field.
            return FieldOf(target, name).GetValue(target);
        }

        internal static void Field(object target, string name, object value)
        {
            FieldOf(target, name).SetValue(target, value);
        }

        private static FieldInfo FieldOf(object target, string name)
        {
            // The first declaring type from the derived end wins, so a subclass field hides a
            // same-named one in its base.
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
                if (f != null) return f;
            }
            throw new MissingFieldException(target.GetType().Name, name);
        }

        internal static Bitmap Paint(Control control)
        {
            // OnPaint is called directly with a Graphics over a bitmap of the control's size, so
            // drawn pixels can be read back without the screen.
            var bitmap = new Bitmap(control.Width, control.Height);
            using (var g = Graphics.FromImage(bitmap))
                Raise(control, "OnPaint", new PaintEventArgs(g, new Rectangle(Point.Empty, control.Size)));
            return bitmap;
        }

        private static T Find<T>(Control parent, string name) where T : Control
        {
            // Searches every descendant by Name and takes the first match; an absent name throws
            // IndexOutOfRangeException on the empty array.
            return (T)parent.Controls.Find(name, true)[0];
        }

        private static MouseEventArgs Left(int x, int y)
        {
            // One left click at the given client point, with no wheel movement.
            return new MouseEventArgs(MouseButtons.Left, 1, x, y, 0);
        }

        [Fact]
        public void TreeViewExpandsSelectsEditsAndMovesNodes()
        {
            var tree = Show(new fcTreeView { Size = new Size(200, 200) });
            var root = new fcTreeNode("Root");
            tree.Nodes.Add(root);
            var a = root.Nodes.Add("A");
            var b = root.Nodes.Add("B");
            fcTreeNode selected = null;
            tree.AfterSelect += (s, e) => selected = e.Node;
            Paint(tree);

            // A click on the plus box opens the node; the keys walk into it.
            int rowHeight = root.Bounds.Height;
            // Both clicks aim halfway down the root row: x 9 hits the plus box and expands the
            // node, while x 60 falls on the label and selects it.
            Raise(tree, "OnMouseDown", Left(9, rowHeight / 2));
            Assert.True(root.IsExpanded);
            Raise(tree, "OnMouseDown", Left(60, rowHeight / 2));
            Assert.Same(root, tree.SelectedNode);
            // Down moves the selection to the next visible row, the first child A, and AfterSelect
            // reports that same node.
            Raise(tree, "OnKeyDown", new KeyEventArgs(Keys.Down));
            Assert.Same(a, tree.SelectedNode);
            Assert.Same(a, selected);
            // FullPath joins the texts from the root down with a backslash.
            Assert.Equal("Root\\A", a.FullPath);

            // F2 edits the label; Enter keeps the text typed.
            Paint(tree);
            // F2 starts label editing, which hosts a TextBox among the tree's child controls;
            // Enter in that box ends the edit and commits the typed text.
            Raise(tree, "OnKeyDown", new KeyEventArgs(Keys.F2));
            Assert.True(a.IsEditing);
            var box = System.Linq.Enumerable.First(System.Linq.Enumerable.OfType<TextBox>(tree.Controls));
            box.Text = "Alpha";
            Raise(box, "OnKeyDown", new KeyEventArgs(Keys.Enter));
            Assert.False(a.IsEditing);
            Assert.Equal("Alpha", a.Text);

            // MoveUp puts B before A; Demote then makes A a child of the sibling above it, now B,
            // and Promote returns A to its former grandparent.
            b.MoveUp();
            Assert.Same(b, root.Nodes[0]);
            a.Demote();
            Assert.Same(b, a.Parent);
            a.Promote();
            Assert.Same(root, a.Parent);
            // A copy takes the children with it, and a node outside any tree still hashes.
            Assert.Equal(2, ((fcTreeNode)root.Clone()).Nodes.Count);
            // A node outside any tree hashes the same as its text.
            Assert.Equal("Loose".GetHashCode(), new fcTreeNode("Loose").GetHashCode());

            // Left folds the node again and the selection goes to it.
            Raise(tree, "OnKeyDown", new KeyEventArgs(Keys.Left));
            Raise(tree, "OnKeyDown", new KeyEventArgs(Keys.Left));
            Assert.False(root.IsExpanded);
            Assert.Same(root, tree.SelectedNode);
        }

        [Fact]
        public void DropTreePicksANodeById()
        {
            var drop = Show(new fcDropTree());
            var first = new fcDataTreeNode("First");
            var second = new fcDataTreeNode("Second");
            drop.Add(first);
            drop.Add(second);
            // Setting ID selects the added node carrying that ID and shows its text; an ID no node
            // carries clears the selection and leaves the text empty.
            drop.ID = second.ID;
            Assert.Same(second, drop.SelectedNode);
            Assert.Equal("Second", drop.Text);
            drop.ID = Guid.NewGuid();
            Assert.Null(drop.SelectedNode);
            Assert.Equal("", drop.Text);
        }

        [Fact]
        public void TreeGridShowsCellsBesideTheTree()
        {
            var grid = Show(new fcTreeGrid { Size = new Size(300, 100) });
            var done = new fcGridColumn { Width = 40 };
            grid.Columns.Add(done);
            var node = new fcTreeNode("Task");
            grid.Nodes.Add(node);
            // The indexer returns the same cell object for a node and column on each call, so text
            // set through it sticks.
            grid[node, done].Text = "true";
            Assert.Same(grid[node, done], grid[node, done]);

            // A "true" cell shows the tick, centred in its column.
            Bitmap shown = Paint(grid);
            // With the 40-wide column ending at the right edge of the 300-wide grid, x 280 is its
            // centre; the sample is taken halfway down the node's row and must be strongly green
            // with little red.
            Color tick = shown.GetPixel(300 - 20, node.Bounds.Top + node.Bounds.Height / 2);
            Assert.True(tick.G > 120 && tick.R < 60, tick.ToString());

            // After Remove the indexer hands back a cell with no text.
            grid[node, done].Remove();
            Assert.Null(grid[node, done].Text);
        }

        [Fact]
        public void TabControlSwitchesPagesWithItsKeys()
        {
            var tabs = Show(new fcTabControl { Size = new Size(300, 200) });
            foreach (string name in new[] { "&General", "&Layout", "&Source" })
                tabs.Controls.Add(new fcTabPage { Text = name });
            Assert.Equal(3, tabs.TabPages.Count);
            tabs.SelectedIndex = 0;

            // Ctrl+Tab steps forward from page 0 to 1; two Ctrl+Shift+Tab presses step back from 1
            // to 0 and then wrap round to the last page, 2.
            Raise(tabs, "ProcessDialogKey", Keys.Control | Keys.Tab);
            Assert.Equal(1, tabs.SelectedIndex);
            Raise(tabs, "ProcessDialogKey", Keys.Control | Keys.Shift | Keys.Tab);
            Raise(tabs, "ProcessDialogKey", Keys.Control | Keys.Shift | Keys.Tab);
            Assert.Equal(2, tabs.SelectedIndex);
            // Alt with the letter after the ampersand in a page's text selects that page, here L
            // for &Layout.
            Raise(tabs, "ProcessDialogKey", Keys.Alt | Keys.L);
            Assert.Equal("&Layout", tabs.SelectedTab.Text);
        }

        [Fact]
        public void GanttLaysOutTasksAndKeepsDependencies()
        {
            var gantt = Show(new fcGantt { Size = new Size(600, 300) });
            var day = new DateTime(2026, 3, 2);
            // Constructing a task with its chart lists it in that chart's tasks.
            var build = new fcGanttTask(gantt) { name = "Build", plannedStart = day, plannedEnd = day.AddDays(5) };
            var test = new fcGanttTask(gantt) { name = "Test", plannedStart = day.AddDays(6), plannedEnd = day.AddDays(12) };
            // A task made with its chart is listed by it once.
            Assert.Equal(2, gantt.tasks.Count);
            // StartsAfterBaseEnds ties Test's start to Build's end: Build's end moves from day+5
            // to day+7, two days, so Test's start goes from day+6 to day+8.
            test.DependsOn(build, fcDependencyType.StartsAfterBaseEnds);

            // Moving the base task's end moves the dependent task's start by as much.
            build.plannedEnd = day.AddDays(7);
            Assert.Equal(day.AddDays(8), test.plannedStart);

            gantt.ZoomTo(day, day.AddDays(30));
            Assert.Equal(day, gantt.LeftMost);
            Assert.Equal(day.AddDays(30), gantt.RightMost);
            // ZoomIn narrows the 30-day span to 20 days.
            gantt.ZoomIn();
            Assert.Equal(20, (int)gantt.RightMost.Subtract(gantt.LeftMost).TotalDays);

            // Each task has its row, in order, and the chart finds it there.
            gantt.ComputeLayout();
            Paint(gantt);
            Assert.True(RowOf(gantt, test) > RowOf(gantt, build));
            // Nth gives the English ordinal suffix: 11 takes th even though it ends in 1, while 22
            // takes nd.
            Assert.Equal("11th", Raise(gantt, "Nth", 11));
            Assert.Equal("22nd", Raise(gantt, "Nth", 22));

            // Moving a dependent task's end pulls the start of the base it ends after.
            var ship = new fcGanttTask(gantt) { name = "Ship", plannedStart = day.AddDays(13), plannedEnd = day.AddDays(14) };
            // EndsAfterBaseStarts couples the other way: Ship's end moving from day+14 to day+16
            // shifts Test's start by the same two days, from day+8 to day+10.
            ship.DependsOn(test, fcDependencyType.EndsAfterBaseStarts);
            ship.plannedEnd = day.AddDays(16);
            Assert.Equal(day.AddDays(10), test.plannedStart);
            // Zooming out stops at twenty years.
            gantt.ZoomTo(day, day.AddDays(20000));
            gantt.ZoomOut();
            Assert.Equal(7300, (int)gantt.RightMost.Subtract(gantt.LeftMost).TotalDays);
        }

        private static int RowOf(fcGantt gantt, fcGanttTask task)
        {
            // Probes ten pixels in from the right edge, top to bottom, and returns the first y
            // that hits the task, so a smaller y means a higher row.
            for (int y = 0; y < gantt.Height; y++)
                if (gantt.FindChartTask(gantt.Width - 10, y) == task)
                    return y;
            throw new Xunit.Sdk.XunitException("no row for " + task.name);
        }

        [Fact]
        public void TrafficLightsShowTheStatusAndReportClicks()
        {
            // Its buttons draw their icons through user32, so it is used here without a window.
            var lights = new fcTrafficLights();
            // The first child is the button bar; the status is checked through the order of the
            // buttons within it.
            var bar = lights.Controls[0];
            lights.SetStatus(fcTrafficLights.TLStatus.Red);
            Assert.Equal(fcTrafficLights.TLStatus.Red, lights.Status);
            Assert.True(bar.Controls.GetChildIndex(Find<Control>(lights, "tbrRed")) < bar.Controls.GetChildIndex(Find<Control>(lights, "tbrGrey")));
            Assert.True(bar.Controls.GetChildIndex(Find<Control>(lights, "tbgGrey")) < bar.Controls.GetChildIndex(Find<Control>(lights, "tbgGreen")));

            int green = 0;
            lights.GreenLightClicked += () => green++;
            // The click is raised on the button itself; once GreenLightEnabled is false the second
            // click raises no GreenLightClicked, leaving the count at one.
            Raise(Find<Control>(lights, "tbgGreen"), "OnClick", EventArgs.Empty);
            lights.GreenLightEnabled = false;
            Raise(Find<Control>(lights, "tbgGreen"), "OnClick", EventArgs.Empty);
            Assert.Equal(1, green);
        }

        [Fact]
        public void ColourChooserFollowsItsSliders()
        {
            using (var chooser = new fcAlphaColorChooser())
            {
                chooser.Show();
                chooser.Color = Color.FromArgb(128, 255, 0, 0);
                var green = Find<fcSliderUpDownCombo>(chooser, "grpGreen");
                Assert.Equal(0, green.Value);
                // Writing the green group's inner NumericUpDown flows back to the chooser, which
                // rebuilds its colour while keeping alpha 128, red 255 and blue 0.
                Find<NumericUpDown>(green, "updown").Value = 100;
                Assert.Equal(Color.FromArgb(128, 255, 100, 0), chooser.Color);
                // The info label shows a Web form as lowercase hex without alpha (100 is 64 in
                // hex) and a Hex form with all four channels, so transparent black reads
                // 0x00000000.
                Assert.Contains("Web: #ff6400", Find<Label>(chooser, "lblInfo").Text);
                chooser.Color = Color.FromArgb(0, 0, 0, 0);
                Assert.Contains("Hex: 0x00000000", Find<Label>(chooser, "lblInfo").Text);
            }
        }

        [Fact]
        public void SlidersPickValuesAndColours()
        {
            var hue = Show(new fcHueSlider { Size = new Size(100, 40) });
            Color picked = Color.Empty;
            hue.Changed += (s, e) => picked = hue.Value;
            Paint(hue);
            // Moving over the middle of the hue strip with the left button held picks a colour and
            // raises Changed; the pick is neither empty nor black.
            Raise(hue, "OnMouseMove", Left(50, 20));
            Assert.NotEqual(Color.Empty, picked);
            Assert.NotEqual(Color.Black.ToArgb(), picked.ToArgb());

            var panel = Show(new Panel { Size = new Size(40, 216) });
            var slider = new fcSlider { Height = 16 };
            panel.Controls.Add(slider);
            int changes = 0;
            slider.ValueChanged += (s, e) => changes++;
            // Setting 150 is clamped to 100 and raises ValueChanged once; Top lands at 200, the
            // panel's 216 less the slider's 16.
            slider.Value = 150;
            Assert.Equal(100, slider.Value);
            Assert.Equal(200, slider.Top);
            Assert.Equal(1, changes);
        }

        [Fact]
        public void BitmapEditorPaintsAndSelects()
        {
            var editor = Show(new fcBitmapEditor { Size = new Size(200, 200) });
            editor.Image = new Bitmap(20, 20);
            // At zoom 4 each image pixel covers four screen pixels, so screen coordinates divide
            // by 4: the drag from (8,8) to (40,8) runs over pixels (2,2) to (10,2), and (5,2) lies
            // on it.
            editor.Zoom = 4;
            editor.Color = Color.Blue;
            editor.Mode = fcBitmapEditor.Tools.Brush;
            Raise(editor, "OnMouseDown", Left(8, 8));
            Raise(editor, "OnMouseMove", Left(40, 8));
            Assert.Equal(Color.Blue.ToArgb(), editor[5, 2].ToArgb());
            // A click where the pointer already rests paints that pixel too.
            Raise(editor, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, 60, 60, 0));
            Raise(editor, "OnMouseDown", Left(60, 60));
            Assert.Equal(Color.Blue.ToArgb(), editor[15, 15].ToArgb());

            editor.Mode = fcBitmapEditor.Tools.Selection;
            // The drag from (20,20) to (8,36) maps to pixels (5,5) and (2,9); the rectangle is
            // normalised to start at the smaller corner and counts both ends, giving left 2, top
            // 5, width 4 and height 5.
            Raise(editor, "OnMouseDown", Left(20, 20));
            Raise(editor, "OnMouseMove", Left(8, 36));
            Raise(editor, "OnMouseUp", Left(8, 36));
            Assert.Equal(new Rectangle(2, 5, 4, 5), editor.Selection);
        }

        [Fact]
        public void SyntaxEditorMovesTheCaretFromTheEndOfItsText()
        {
            var editor = Show(new fcSyntaxEditor { Size = new Size(200, 100) });
            editor.Text = "select\nfrom";
            editor.SelectionStart = editor.Text.Length;
            // The two false arguments are matched by count in Raise; the caret starts at 11, past
            // the last character of the eleven-character text.
            Raise(editor, "MoveUp", false, false);
            Assert.Equal(3, editor.SelectionStart);
            // Home and End reach the ends of the last row too.
            editor.SelectionStart = 9;
            Raise(editor, "MoveHome", false, false);
            Assert.Equal(7, editor.SelectionStart);
            Raise(editor, "MoveEnd", false, false);
            Assert.Equal(11, editor.SelectionStart);

            // Protected text stays protected when text is typed before it.
            editor.SelectionStart = 7;
            editor.SelectionLength = 4;
            editor.SelectionProtected = true;
            editor.SelectionStart = 0;
            editor.SelectionLength = 0;
            editor.SelectedText = "x";
            editor.SelectionStart = 8;
            editor.SelectionLength = 4;
            Assert.True(editor.SelectionProtected);
        }

        [Fact]
        public void DataListSortsByTheClickedColumn()
        {
            var table = new DataTable();
            table.Columns.Add("Name", typeof(string));
            table.Columns.Add("Due", typeof(DateTime));
            table.Columns.Add("Cost", typeof(double));
            table.Rows.Add("b", new DateTime(2026, 1, 3), 100);
            table.Rows.Add("a", new DateTime(2026, 1, 1), 12.5);
            table.Rows.Add("c", DBNull.Value, 7);
            var list = Show(new fcDataList());
            list.DataTable = table;
            // Rows added as b, a, c show sorted by the first column ascending.
            Assert.Equal("abc", list.Items[0].Text + list.Items[1].Text + list.Items[2].Text);

            // A click on the sorted column turns it round; empty dates sort first.
            Raise(list, "OnColumnClick", new ColumnClickEventArgs(0));
            Assert.Equal("cba", list.Items[0].Text + list.Items[1].Text + list.Items[2].Text);
            Raise(list, "OnColumnClick", new ColumnClickEventArgs(1));
            Assert.Equal("cab", list.Items[0].Text + list.Items[1].Text + list.Items[2].Text);
            // Numbers sort as numbers, not as their text.
            Raise(list, "OnColumnClick", new ColumnClickEventArgs(2));
            Assert.Equal("cab", list.Items[0].Text + list.Items[1].Text + list.Items[2].Text);
            // Once the formats are cleared, every column shows again.
            list.DefineColumnFormat("Name", "Name", null, 80, HorizontalAlignment.Left);
            list.ClearColumnFormats();
            list.DataTable = table;
            Assert.Equal(3, list.Columns.Count);
        }

        [Fact]
        public void DiagramLaysOutEachTable()
        {
            var data = new DataSet();
            foreach (string name in new[] { "Orders", "Lines", "Products" })
                data.Tables.Add(name).Columns.Add("ID", typeof(int));
            var diagram = Show(new fcDiagram { Size = new Size(300, 300) });
            // Setting DataSet adds one child control per table, stepped 150 pixels from a 10-pixel
            // margin; the third table starts a second row.
            diagram.DataSet = data;
            Assert.Equal(3, diagram.Controls.Count);
            Assert.Equal(new Point(10, 10), diagram.Controls[0].Location);
            Assert.Equal(new Point(160, 10), diagram.Controls[1].Location);
            Assert.Equal(new Point(10, 160), diagram.Controls[2].Location);
        }

        [Fact]
        public void PropertyViewEditsTheSelectedValue()
        {
            var view = Show(new fcPropertyView { Size = new Size(300, 200) });
            var name = view.Add(null, "Name", fcPropertyCellTypes.Alphanumeric);
            var count = view.Add(null, "Count", fcPropertyCellTypes.Numeric);
            object changed = null;
            view.ItemChanged += (s, e) => changed = s;
            Paint(view);

            // The click aims at the Count row, one font height plus 8 pixels down.
            Raise(view, "OnMouseDown", Left(100, count.Container.Font.Height + 8));
            Assert.Same(count, view.SelectedItem);
            // Selecting a Numeric item shows a NumericUpDown among the view's children; its value
            // writes through to the item as a decimal and raises ItemChanged with the item as
            // sender.
            var number = System.Linq.Enumerable.First(System.Linq.Enumerable.OfType<NumericUpDown>(view.Controls));
            Assert.True(number.Visible);
            number.Value = 7;
            Assert.Equal(7m, count.Value);
            Assert.Same(count, changed);

            // Selecting an Alphanumeric item hides the numeric editor again.
            view.SelectedItem = name;
            Assert.False(number.Visible);
        }

        [Fact]
        public void PropertyViewMapsTheNodesLeftAfterADispose()
        {
            var view = Show(new fcPropertyView2());
            var parent = new fcPropertyViewNode2(view, new fcRowGuid(Guid.NewGuid()), "Parent");
            parent.Add(new fcRowGuid(Guid.NewGuid()), "Child");
            // After disposing the parent, Map's values hold just the parent, not the child added
            // under it.
            view.Dispose(parent);
            Assert.Equal(new object[] { parent }, view.Map().Values.Cast<object>());
        }
    }
}
