/*
 * Shows a lazily loaded tree with Desktop, My Documents and My Computer at the top, listing
 * folders and the files that match an optional set of wildcard patterns. Each node's Tag holds its
 * full path; My Computer has a null Tag, so its children are the logical drives instead. Unread
 * folders carry one placeholder child with a null Tag, which is replaced on expand and restored on
 * collapse. Volume labels are looked up off the UI thread: EnumChildren queues drive nodes in
 * driveInfoTodo, a thread-pool Worker resolves them into driveInfoDone, and timer1 writes them
 * into node captions on the UI thread.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraTreeList.Nodes;
using System.Runtime.InteropServices;
using System.Text;
using System.IO;
using DevExpress.XtraEditors;
using DevExpress.XtraTreeList;

namespace ZalvaTra.Controls
{
	public class ctlFileTree : DevExpress.XtraEditors.XtraUserControl, IDisposable
	{
		/// <summary>
		/// Values are indices into the images list used as the tree's StateImageList.
		/// </summary>
		private enum NodeIconType
		{
			Drive = 0,
			FloppyDisk = 1,
			CDRomDisk = 2,
			NetworkDrive = 3,
			Folder = 4,
			LockedFile = 6,
			File = 7
		}

		/// <summary>
		/// Holds regex strings built by the indexer setter; an empty list lets every file through
		/// MatchPattern.
		/// </summary>
		ArrayList patterns = new ArrayList();
		DevExpress.XtraTreeList.TreeList tree;
		ImageList images;
		private System.ComponentModel.IContainer components;
		private DevExpress.XtraTreeList.Columns.TreeListColumn treeListColumn1;
		private DevExpress.XtraTreeList.Columns.TreeListColumn treeListColumn2;
		private System.Windows.Forms.Timer timer1;
		/// <summary>
		/// After the constructor this is the My Computer node, the last one appended; Select,
		/// RefreshNode and the focus handler start from it.
		/// </summary>
		DevExpress.XtraTreeList.Nodes.TreeListNode root;
		/// <summary>
		/// Full path of the focused node, or "" when nothing or My Computer is focused.
		/// </summary>
		string selectedNode = "";
		bool selectionIsFolder;
		bool quit;

		/// <summary>
		/// Maps drive nodes to root paths still awaiting a label lookup; EnumChildren fills it on
		/// the UI thread and Worker drains it, both under its lock.
		/// </summary>
		IDictionary<TreeListNode, string> driveInfoTodo;
		/// <summary>
		/// Maps drive nodes to finished captions; Worker creates and fills it, and timer1_Tick
		/// empties it.
		/// </summary>
		IDictionary<TreeListNode, string> driveInfoDone;

		#region Constructor, Dispose

		public ctlFileTree() : base()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// Logical and Desktop trees
			tree.Nodes.Clear();
			// The first two values feed the name and Size columns.
			object[] values = new object[] { "Desktop", "", true };
			root = tree.AppendNode(values, null);
			root.Tag = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
			root.StateImageIndex = (int)NodeIconType.Folder;
			values[0] = "My Documents";
			root = tree.AppendNode(values, null);
			root.Tag = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
			root.StateImageIndex = (int)NodeIconType.Folder;
			// No Tag is set here, and that null Tag makes EnumChildren list drives rather than a
			// directory.
			values = new object[] { "My Computer", "", true };
			root = tree.AppendNode(values, null);
			root.StateImageIndex = (int)NodeIconType.Folder;
		}

		/// <summary>
		/// Polls every 100 ms until quit is set. The lock is held for the whole pass, so an
		/// EnumChildren call that adds drives waits until the batch is finished. Drives whose
		/// lookup fails or whose label is empty get no entry and keep their "C Drive (C:)" caption.
		/// </summary>
		void Worker(object state)
		{
			while (!quit)
			{
				if (driveInfoTodo != null && driveInfoTodo.Count > 0)
				{
					if (driveInfoDone == null) driveInfoDone = new Dictionary<TreeListNode, string>();
					lock (driveInfoTodo)
					{
						foreach (KeyValuePair<TreeListNode, string> node in driveInfoTodo)
						{
							string name = GetVolumeName(node.Value);
							if (name != null && name.Length > 0)
							{
								// A label "System" on "C:\" becomes "System (C:\)".
								name = string.Format("{0} ({1})", name, node.Value);
								lock (driveInfoDone) driveInfoDone.Add(node.Key, name);
							}
						}
						// Cleared after the foreach, since changing the dictionary while
						// enumerating it would throw.
						driveInfoTodo.Clear();
					}
				}
				else
				{
					Thread.Sleep(100);
				}
			}
		}

		/// <summary>
		/// Hiding stops the worker; showing refreshes the selection fields, fills empty top-level
		/// nodes, expands My Computer and starts a new worker.
		/// </summary>
		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged(e);

			if (!Visible)
			{
				quit = true;
				return;
			}

			// Null arguments make the handler read tree.FocusedNode itself.
			this.tree_FocusedNodeChanged(null, null);

			foreach (TreeListNode node in tree.Nodes)
			{
				if (node.Nodes.Count == 0) EnumChildren(node);
				if (node.Tag == null) node.Expanded = true;
			}
			// Reset before queuing so the new Worker's loop runs.
			quit = false;
			ThreadPool.QueueUserWorkItem(new WaitCallback(Worker));
		}

		/// <summary>
		/// Rebuilds the children of parent, reusing one values array. Each drive and folder child
		/// gets a placeholder child with null values and null Tag, so it shows an expand button;
		/// tree_BeforeExpand and Select recognise that placeholder by its null Tag.
		/// </summary>
		private void EnumChildren(DevExpress.XtraTreeList.Nodes.TreeListNode parent)
		{
			object[] values = new object[] { null, 0, true };
			parent.Nodes.Clear();
			if (parent.Tag == null)
			{
				if (driveInfoTodo == null)
				{
					driveInfoTodo = new Dictionary<TreeListNode, string>();
				}
				// My computer Drive List
				foreach (string drive in Environment.GetLogicalDrives())
				{	
					// "C:\" yields "C Drive (C:)".
					string label = string.Format("{0} Drive ({1})", drive.Substring(0, 1), drive.Substring(0, 2));
					values[0] = label;
					DevExpress.XtraTreeList.Nodes.TreeListNode node = tree.AppendNode(values, parent);
					node.Tag = drive;
					// Win32 drive types: 2 is removable, 4 remote and 5 CD-ROM; every other type
					// gets the plain drive icon.
					int type = GetDriveType(drive);
					switch (type)
					{
						case 2: node.StateImageIndex = (int)NodeIconType.FloppyDisk; break;
						case 4: node.StateImageIndex = (int)NodeIconType.NetworkDrive; break;
						case 5: node.StateImageIndex = (int)NodeIconType.CDRomDisk; break;
						default: node.StateImageIndex = (int)NodeIconType.Drive; break;
					}

					lock (driveInfoTodo) driveInfoTodo.Add(node, drive);
					tree.AppendNode(null, node);
				}
			}
			else
			{
				// Subdirectories
				foreach (string folder in Directory.GetDirectories(parent.Tag as string))
				{
					values[0] = Path.GetFileName(folder);
					DevExpress.XtraTreeList.Nodes.TreeListNode node = tree.AppendNode(values, parent);
					node.Tag = folder;
					node.StateImageIndex = (int)NodeIconType.Folder;
					tree.AppendNode(null, node);
				}

				// Files
				values[2] = false;
				foreach (string file in Directory.GetFiles(parent.Tag as string))
				{
					if (MatchPattern(file))
					{
						FileInfo fi = new FileInfo(file);
						values[0] = fi.Name;
						values[1] = (int)fi.Length;
						DevExpress.XtraTreeList.Nodes.TreeListNode node = tree.AppendNode(values, parent);
						node.Tag = file;
						// Read-only files get the locked icon.
						node.StateImageIndex = (((fi.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly) ? (int)NodeIconType.LockedFile : (int)NodeIconType.File);
					}
				}
			}
		}

		/// <summary>
		/// Splits the file name and each pattern at their last dot (for a pattern, the last escaped
		/// "\."), then matches name and extension separately, anchored and case-insensitive. With
		/// "*.txt" stored as ".*\.txt", fpat is ".*" and epat "txt", so "notes.txt" matches;
		/// "README" has no extension and matches only patterns without one.
		/// </summary>
		private bool MatchPattern(string s)
		{
			// No patterns means every file matches
			if (patterns.Count == 0) return true;

			s = Path.GetFileName(s);
			int i = s.LastIndexOf('.');
			// The name part excludes the directory path, so a literal name pattern matches the
			// file name alone.
			string file = (i < 0 ? s : s.Substring(0, i));
			string extension = (i < 0 || i >= s.Length - 1 ? null : s.Substring(i + 1));
			bool result = false;

			foreach (string pattern in patterns)
			{
				i = pattern.LastIndexOf("\\.");
				string fpat = (i < 0 ? pattern : pattern.Substring(0, i));
				// epat is null when the pattern has no "\." or ends with it, and such a pattern is
				// judged on the name part alone.
				string epat = (i < 0 || i >= pattern.Length - 2 ? null : pattern.Substring(i + 2));

				Regex rgx = new Regex("^" + fpat + "$", RegexOptions.IgnoreCase);
				if (rgx.IsMatch(file))
				{
					if (epat == null)
					{
						result = true;
					}
					else if (extension != null)
					{
						rgx = new Regex("^" + epat + "$", RegexOptions.IgnoreCase);
						if (rgx.IsMatch(extension)) result = true;
					}
					// The first matching pattern decides; the rest are skipped.
					if (result) break;
				}
			}
			return result;
		}

		#endregion

		#region Logical Drive Label Support

		[DllImport("Kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
		static extern int GetDriveType(string driveLetter);

		[DllImport("Kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
		static extern bool GetVolumeInformation(
			string RootPathName,
			StringBuilder VolumeNameBuffer,
			int VolumeNameSize,
			out uint VolumeSerialNumber,
			out uint MaximumComponentLength,
			out uint FileSystemFlags,
			StringBuilder FileSystemNameBuffer,
			int nFileSystemNameSize);

		/// <summary>
		/// Returns the volume label, "" for an unlabelled volume, or null when the call fails; the
		/// file-system name and numeric outputs are ignored.
		/// </summary>
		private string GetVolumeName(string driveLetter)
		{
			StringBuilder sb1 = new StringBuilder(256);
			StringBuilder sb2 = new StringBuilder(256);
			uint pdw1, pdw2, pdw3;

			// Returns true if the device is ready?
			if (!GetVolumeInformation(driveLetter, sb1, sb1.Capacity,
				out pdw1, out pdw2, out pdw3, sb2, sb2.Capacity))
			{
				return null;
			}

			return sb1.ToString();
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// The getter turns the stored regex back into wildcards. Setting "a?.txt" stores
		/// "a.\.txt", which the getter returns as "a?.txt". Characters other than '.', '?' and '*'
		/// pass into the regex unchanged.
		/// </summary>
		public string this[int index]
		{
			[System.Diagnostics.DebuggerStepThrough]
			get
			{
				// An index out of range returns null instead of throwing.
				if (index < 0 || index >= patterns.Count) return null;

				// Need to convert to shell format
				string result = patterns[index] as string;

				result = result.Replace(".*", "*");
				result = result.Replace(".", "?");
				result = result.Replace("\\?", ".");
				return result;
			}

			[System.Diagnostics.DebuggerStepThrough]
			set
			{
				if (index < 0) throw new ArgumentException("Index out of bounds", "index");

				// Translate from wildcards to regex
				value = value.Replace(".", "\\.");
				value = value.Replace("?", ".");
				value = value.Replace("*", ".*");

				// Any index at or past Count appends, so setting index 5 on an empty list stores
				// the pattern at 0.
				if (index >= patterns.Count)
				{
					patterns.Add(value);
				}
				else
				{
					patterns[index] = value;
				}
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Stops the Worker loop.
				quit = true;
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#endregion

		#region Windows Form Class initializers

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ctlFileTree));
			this.tree = new DevExpress.XtraTreeList.TreeList();
			this.treeListColumn1 = new DevExpress.XtraTreeList.Columns.TreeListColumn();
			this.treeListColumn2 = new DevExpress.XtraTreeList.Columns.TreeListColumn();
			this.images = new System.Windows.Forms.ImageList(this.components);
			this.timer1 = new System.Windows.Forms.Timer(this.components);
			((System.ComponentModel.ISupportInitialize)(this.tree)).BeginInit();
			this.SuspendLayout();
			// 
			// tree
			// 
			this.tree.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			this.tree.Columns.AddRange(new DevExpress.XtraTreeList.Columns.TreeListColumn[] {
																								 this.treeListColumn1,
																								 this.treeListColumn2});
			this.tree.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tree.Location = new System.Drawing.Point(0, 0);
			this.tree.Name = "tree";
			this.tree.OptionsView.ShowIndicator = false;
			this.tree.Size = new System.Drawing.Size(320, 272);
			this.tree.StateImageList = this.images;
			this.tree.TabIndex = 0;
			this.tree.AfterCollapse += new DevExpress.XtraTreeList.NodeEventHandler(this.tree_AfterCollapse);
			this.tree.FocusedNodeChanged += new DevExpress.XtraTreeList.FocusedNodeChangedEventHandler(this.tree_FocusedNodeChanged);
			this.tree.BeforeExpand += new DevExpress.XtraTreeList.BeforeExpandEventHandler(this.tree_BeforeExpand);
			// 
			// treeListColumn1
			// 
			this.treeListColumn1.Caption = "Drive / Folder / File";
			this.treeListColumn1.FieldName = "Drive / Folder / File";
			this.treeListColumn1.MinWidth = 99;
			this.treeListColumn1.Name = "treeListColumn1";
			this.treeListColumn1.OptionsColumn.AllowEdit = false;
			this.treeListColumn1.UnboundType = DevExpress.XtraTreeList.Data.UnboundColumnType.Object;
			this.treeListColumn1.Visible = true;
			this.treeListColumn1.VisibleIndex = 0;
			this.treeListColumn1.Width = 188;
			// 
			// treeListColumn2
			// 
			this.treeListColumn2.Caption = "Size";
			this.treeListColumn2.FieldName = "Size";
			this.treeListColumn2.Format.FormatString = "#,#";
			this.treeListColumn2.Format.FormatType = DevExpress.Utils.FormatType.Custom;
			this.treeListColumn2.Name = "treeListColumn2";
			this.treeListColumn2.OptionsColumn.AllowEdit = false;
			this.treeListColumn2.OptionsColumn.FixedWidth = true;
			this.treeListColumn2.UnboundType = DevExpress.XtraTreeList.Data.UnboundColumnType.Integer;
			this.treeListColumn2.Visible = true;
			this.treeListColumn2.VisibleIndex = 1;
			// 
			// images
			// 
			this.images.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("images.ImageStream")));
			this.images.TransparentColor = System.Drawing.Color.Transparent;
			this.images.Images.SetKeyName(0, "");
			this.images.Images.SetKeyName(1, "");
			this.images.Images.SetKeyName(2, "");
			this.images.Images.SetKeyName(3, "");
			this.images.Images.SetKeyName(4, "");
			this.images.Images.SetKeyName(5, "");
			this.images.Images.SetKeyName(6, "");
			this.images.Images.SetKeyName(7, "");
			this.images.Images.SetKeyName(8, "");
			// 
			// timer1
			// 
			this.timer1.Enabled = true;
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
			// 
			// ctlFileTree
			// 
			this.Appearance.BorderColor = System.Drawing.Color.Transparent;
			this.Appearance.Options.UseBorderColor = true;
			this.Controls.Add(this.tree);
			this.Name = "ctlFileTree";
			this.Size = new System.Drawing.Size(320, 272);
			((System.ComponentModel.ISupportInitialize)(this.tree)).EndInit();
			this.ResumeLayout(false);

		}

		/// <summary>
		/// This explicit implementation clears the tree nodes and then calls Dispose(bool).
		/// </summary>
		void IDisposable.Dispose()
		{
			if (tree != null && tree.Nodes.Count > 0)
			{
				tree.Nodes[0].Tag = null;
				tree.Nodes.Clear();
			}
			Dispose();
		}

		#endregion

		#region Properties
		
		/// <summary>
		/// A null value clears the selection and focus. Otherwise the full path is split, so
		/// "C:\Temp\a.txt" gives "C:", "Temp", "a.txt"; the drive part regains its separator to
		/// equal a drive node's Tag, and Select walks down from My Computer.
		/// </summary>
		public string SelectedNode
		{
			[System.Diagnostics.DebuggerStepThrough]
			get { return selectedNode; }

			[System.Diagnostics.DebuggerStepThrough]
			set
			{
				if (value == null)
				{
					selectedNode = "";
					tree.FocusedNode = null;
					return;
				}

				selectedNode = Path.GetFullPath(value);
				string[] parts = selectedNode.Split(new char[] { Path.DirectorySeparatorChar }, StringSplitOptions.RemoveEmptyEntries);

				// Deal with drive letters which will have been converted to the current directory
				if (parts[0].EndsWith(":")) parts[0] += Path.DirectorySeparatorChar;

				Select(root, parts, 0);
			}
		}

		public bool SelectedNodeIsFolder
		{
			[System.Diagnostics.DebuggerStepThrough]
			get { return selectionIsFolder; }
		}

		#endregion

		#region Event handlers

		/// <summary>
		/// Loads children only for a node whose single child is the placeholder; errors such as
		/// denied access are logged and the placeholder stays.
		/// </summary>
		private void tree_BeforeExpand(object sender, DevExpress.XtraTreeList.BeforeExpandEventArgs e)
		{
			if (e.Node.Nodes.Count != 1 || e.Node.Tag == tree) return;
			if (e.Node.Nodes[0].Tag != null) return;

			try
			{
				EnumChildren(e.Node);
			}
			catch (Exception ex)
			{
				DataControls.fcTracing.LogError(ex);
			}
		}

		/// <summary>
		/// Drops the loaded children and restores a placeholder, so the next expansion rereads the
		/// disk; nodes without children are left alone.
		/// </summary>
		private void tree_AfterCollapse(object sender, DevExpress.XtraTreeList.NodeEventArgs e)
		{
			if (e.Node.Nodes.Count == 0 || e.Node.Tag == tree) return;
			e.Node.Nodes.Clear();
			tree.AppendNode(null, e.Node); // dummy child node
		}

		/// <summary>
		/// A node whose Tag is not a string, such as a placeholder, leaves selectedNode unchanged,
		/// and selectionIsFolder is then recomputed from that path.
		/// </summary>
		private void tree_FocusedNodeChanged(object sender, DevExpress.XtraTreeList.FocusedNodeChangedEventArgs e)
		{
			DevExpress.XtraTreeList.Nodes.TreeListNode node = (e == null ? tree.FocusedNode : e.Node);
			if (node == root || node == null)
			{
				selectedNode = "";
				selectionIsFolder = false;
				return;
			}

			if (node.Tag is string) selectedNode = node.Tag as string;
			selectionIsFolder = Directory.Exists(selectedNode);
		}

		/// <summary>
		/// Recursive descent: loads the node if it still holds a placeholder, compares the whole
		/// Tag at the drive level and the last path segment below it, and focuses the node where
		/// the parts run out or no children exist. If no child matches, focus does not move.
		/// </summary>
		private void Select(DevExpress.XtraTreeList.Nodes.TreeListNode parent, string[] parts, int curPart)
		{
			if (parent.Nodes.Count == 1 && parent.Nodes[0].Tag == null) EnumChildren(parent);
			if (parent.Nodes.Count == 0 || curPart >= parts.Length)
			{
				tree.FocusedNode = parent;
				return;
			}
			foreach (DevExpress.XtraTreeList.Nodes.TreeListNode node in parent.Nodes)
			{
				string name = (curPart == 0 ? node.Tag as string : Path.GetFileName(node.Tag as string));
				if (string.Compare(name, parts[curPart], true) == 0)
				{
					parent.Expanded = true;
					Select(node, parts, curPart + 1);
					break;
				}
			}
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Reloads the siblings of the focused node by rebuilding its parent, or My Computer when
		/// nothing or a top-level node is focused.
		/// </summary>
		public void RefreshNode()
		{
			DevExpress.XtraTreeList.Nodes.TreeListNode node = tree.FocusedNode;
			if (node != null) node = node.ParentNode;
			if (node == null) node = root;
			node.Nodes.Clear();
			EnumChildren(node);
		}

		#endregion

		#region Drive info timer (populates drive labels)

		/// <summary>
		/// Runs on the UI thread, so captions are set safely here. Returning when hidden skips the
		/// Clear, so the remaining labels are applied on a later tick.
		/// </summary>
		void timer1_Tick(object sender, EventArgs e)
		{
			if (driveInfoDone == null || driveInfoDone.Count == 0) return;
			lock (driveInfoDone)
			{
				TreeListNode node;
				foreach (KeyValuePair<TreeListNode, string> pair in driveInfoDone)
				{
					if (!Visible) return;
					node = pair.Key;
					node.SetValue(0, pair.Value);
				}
				driveInfoDone.Clear();
			}
		}

		#endregion
	}
}
