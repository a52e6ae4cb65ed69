using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DataControls
{
	/// <summary>
	/// A TreeView whose nodes the user drags onto other nodes: DragStart when a drag begins,
	/// DragOver as it passes each node (a handler clears Allow to refuse it), and DragComplete
	/// after the node is moved under the target, or copied there with Ctrl held; a handler that
	/// sets Cancel undoes the drop.
	/// </summary>
	[DefaultEvent("DragComplete")]
	public class TreeViewDragDrop : TreeView
	{
		private TreeNode overNode;
		private Color overBackColor;
		private Color overForeColor;
		private Cursor dragNodeCursor;

		public event DragItemEventHandler DragStart;
		public new event DragItemEventHandler DragOver;
		public event DragCompleteEventHandler DragComplete;

		public TreeViewDragDrop()
		{
			DragMode = DragDropEffects.Move;
			DragNodeOpacity = 0.5;
			DragOverNodeBackColor = SystemColors.Highlight;
			DragOverNodeForeColor = SystemColors.HighlightText;
		}

		#region Properties
		/// <summary>
		/// The cursor shown while dragging when DragCursorType is Custom.
		/// </summary>
		public Cursor DragCursor { get; set; }

		/// <summary>
		/// None keeps the system's drag cursors; DragIcon shows the ImageList image at
		/// DragImageIndex; Preset shows that image with the node's text in DragNodeFont; Custom
		/// shows DragCursor.
		/// </summary>
		public DragCursorType DragCursorType { get; set; }

		public int DragImageIndex { get; set; }

		/// <summary>
		/// The effect of a drop without Ctrl.
		/// </summary>
		public DragDropEffects DragMode { get; set; }

		public Font DragNodeFont { get; set; }

		/// <summary>
		/// How opaque the dragged image is, from 0 to 1.
		/// </summary>
		public double DragNodeOpacity { get; set; }

		public Color DragOverNodeBackColor { get; set; }

		public Color DragOverNodeForeColor { get; set; }
		#endregion

		#region Dragging
		protected override void OnItemDrag(ItemDragEventArgs e)
		{
			base.OnItemDrag(e);
			TreeNode node = e.Item as TreeNode;
			if (node == null)
				return;
			DragItemEventArgs start = new DragItemEventArgs();
			start.Node = node;
			if (DragStart != null)
				DragStart(this, start);
			if (!start.Allow)
				return;
			SelectedNode = node;
			dragNodeCursor = MakeDragCursor(node);
			try
			{
				DoDragDrop(node, DragMode | DragDropEffects.Copy);
			}
			finally
			{
				Highlight(null);
				if (dragNodeCursor != null)
					dragNodeCursor.Dispose();
				dragNodeCursor = null;
			}
		}

		protected override void OnDragEnter(DragEventArgs e)
		{
			base.OnDragEnter(e);
			OnDragOver(e);
		}

		protected override void OnDragLeave(EventArgs e)
		{
			base.OnDragLeave(e);
			Highlight(null);
		}

		protected override void OnDragOver(DragEventArgs e)
		{
			base.OnDragOver(e);
			TreeNode node = e.Data.GetData(typeof(TreeNode)) as TreeNode ?? DraggedNode(e.Data);
			TreeNode target = GetNodeAt(PointToClient(new Point(e.X, e.Y)));
			e.Effect = DragDropEffects.None;
			if (node == null || target == null || IsWithin(target, node))
			{
				Highlight(null);
				return;
			}
			DragItemEventArgs over = new DragItemEventArgs();
			over.Node = node;
			over.OverNode = target;
			if (DragOver != null)
				DragOver(this, over);
			Highlight(over.Allow ? target : null);
			if (over.Allow)
				e.Effect = (e.KeyState & 8) != 0 || (ModifierKeys & Keys.Control) != 0 ? DragDropEffects.Copy : DragMode;
		}

		protected override void OnGiveFeedback(GiveFeedbackEventArgs e)
		{
			base.OnGiveFeedback(e);
			Cursor cursor = DragCursorType == DragCursorType.Custom ? DragCursor : dragNodeCursor;
			if (cursor != null && e.Effect != DragDropEffects.None)
			{
				e.UseDefaultCursors = false;
				Cursor.Current = cursor;
			}
		}

		protected override void OnDragDrop(DragEventArgs e)
		{
			base.OnDragDrop(e);
			Highlight(null);
			TreeNode node = DraggedNode(e.Data);
			TreeNode target = GetNodeAt(PointToClient(new Point(e.X, e.Y)));
			if (node == null || target == null || e.Effect == DragDropEffects.None || IsWithin(target, node))
				return;

			DragCompleteEventArgs done = new DragCompleteEventArgs();
			done.SourceNode = node;
			done.TargetNode = target;
			done.Copying = e.Effect == DragDropEffects.Copy;
			TreeNodeCollection oldParent = node.Parent == null ? Nodes : node.Parent.Nodes;
			int oldIndex = node.Index;
			if (done.Copying)
			{
				done.DragNode = (TreeNode)node.Clone();
			}
			else
			{
				done.DragNode = node;
				node.Remove();
			}
			target.Nodes.Add(done.DragNode);
			if (DragComplete != null)
				DragComplete(this, done);
			if (done.Cancel)
			{
				done.DragNode.Remove();
				if (!done.Copying)
					oldParent.Insert(oldIndex, node);
				return;
			}
			target.Expand();
			SelectedNode = done.DragNode;
		}

		private TreeNode DraggedNode(IDataObject data)
		{
			foreach (string format in data.GetFormats())
			{
				TreeNode node = data.GetData(format) as TreeNode;
				if (node != null && node.TreeView == this)
					return node;
			}
			return null;
		}

		/// <summary>
		/// Whether target is node or lies under it: a node can't be dropped into itself.
		/// </summary>
		private static bool IsWithin(TreeNode target, TreeNode node)
		{
			for (TreeNode n = target; n != null; n = n.Parent)
				if (n == node)
					return true;
			return false;
		}

		private void Highlight(TreeNode node)
		{
			if (node == overNode)
				return;
			if (overNode != null)
			{
				overNode.BackColor = overBackColor;
				overNode.ForeColor = overForeColor;
			}
			overNode = node;
			if (node != null)
			{
				overBackColor = node.BackColor;
				overForeColor = node.ForeColor;
				node.BackColor = DragOverNodeBackColor;
				node.ForeColor = DragOverNodeForeColor;
			}
		}

		/// <summary>
		/// The cursor that DragIcon and Preset show: the node's image, and for Preset its text,
		/// drawn at DragNodeOpacity.
		/// </summary>
		private Cursor MakeDragCursor(TreeNode node)
		{
			if (DragCursorType != DragCursorType.DragIcon && DragCursorType != DragCursorType.Preset)
				return null;
			Image image = ImageList != null && DragImageIndex >= 0 && DragImageIndex < ImageList.Images.Count ? ImageList.Images[DragImageIndex] : null;
			Font font = DragNodeFont ?? Font;
			string text = DragCursorType == DragCursorType.Preset ? node.Text : "";
			Size textSize = TextRenderer.MeasureText(text, font);
			int imageWidth = image == null ? 0 : image.Width + 2;
			Bitmap bitmap = new Bitmap(Math.Max(1, imageWidth + textSize.Width), Math.Max(image == null ? 1 : image.Height, textSize.Height));
			using (Bitmap drawn = new Bitmap(bitmap.Width, bitmap.Height))
			{
				using (Graphics g = Graphics.FromImage(drawn))
				{
					if (image != null)
						g.DrawImage(image, 0, (drawn.Height - image.Height) / 2);
					TextRenderer.DrawText(g, text, font, new Point(imageWidth, (drawn.Height - textSize.Height) / 2), ForeColor);
				}
				System.Drawing.Imaging.ColorMatrix fade = new System.Drawing.Imaging.ColorMatrix();
				fade.Matrix33 = (float)Math.Max(0.0, Math.Min(1.0, DragNodeOpacity));
				System.Drawing.Imaging.ImageAttributes attributes = new System.Drawing.Imaging.ImageAttributes();
				attributes.SetColorMatrix(fade);
				using (Graphics g = Graphics.FromImage(bitmap))
					g.DrawImage(drawn, new Rectangle(0, 0, drawn.Width, drawn.Height), 0, 0, drawn.Width, drawn.Height, GraphicsUnit.Pixel, attributes);
			}
			try
			{
				return new Cursor(bitmap.GetHicon());
			}
			catch (Exception)
			{
				// Where the platform makes no cursor from a bitmap the system's drag cursors stay.
				return null;
			}
		}
		#endregion
	}
}
