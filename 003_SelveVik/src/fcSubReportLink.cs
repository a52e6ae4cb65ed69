/*
 * A dialog that edits the column links between a main report and a subreport. The caller sets
 * MainReport and SubReport before showing it, OnLoad fills both drop-downs with column names and
 * seeds the link list from the subreport's current bindings, the buttons add and remove rows, and
 * after OK the caller reads AllLinks.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SelveVik
{
	/// <summary>
	/// Lets the user link columns of a main report to columns of a subreport dropped on it.
	/// AllLinks holds the links as "parentColumn=childColumn" joined by ';', the form that
	/// fcSubReportNode.ParentChildBindings keeps.
	/// </summary>
	public class fcSubReportLink : Form
	{
		private ComboBox cbParent = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
		private ComboBox cbChild = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
		private ListBox lbLinks = new ListBox();

		public fcReportNode MainReport { get; set; }
		public fcSubReportNode SubReport { get; set; }

		public string AllLinks
		{
			get
			{
				// With no rows the result is an empty string, which OnLoad reads back as no
				// bindings when the dialog is opened again.
				string[] links = new string[lbLinks.Items.Count];
				lbLinks.Items.CopyTo(links, 0);
				return string.Join(";", links);
			}
		}

		public fcSubReportLink()
		{
			Text = "Link Subreport";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(420, 250);

			Controls.Add(new Label { Text = "Main report column", Location = new Point(12, 10), AutoSize = true });
			Controls.Add(new Label { Text = "Subreport column", Location = new Point(190, 10), AutoSize = true });
			cbParent.SetBounds(12, 28, 170, 21);
			cbChild.SetBounds(190, 28, 140, 21);
			lbLinks.SetBounds(12, 58, 318, 150);
			Button add = new Button { Text = "Link" };
			add.SetBounds(338, 27, 75, 23);
			add.Click += delegate
			{
				// Nothing is added until both columns are chosen, and the same pair can be added
				// more than once.
				if (cbParent.SelectedItem != null && cbChild.SelectedItem != null)
					lbLinks.Items.Add(cbParent.SelectedItem + "=" + cbChild.SelectedItem);
			};
			Button remove = new Button { Text = "Remove" };
			remove.SetBounds(338, 58, 75, 23);
			remove.Click += delegate { if (lbLinks.SelectedIndex >= 0) lbLinks.Items.RemoveAt(lbLinks.SelectedIndex); };
			Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
			ok.SetBounds(257, 218, 75, 23);
			Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
			cancel.SetBounds(338, 218, 75, 23);
			Controls.AddRange(new Control[] { cbParent, cbChild, lbLinks, add, remove, ok, cancel });
			AcceptButton = ok;
			CancelButton = cancel;
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			// The lists are filled here rather than in the constructor because the reports can
			// only be assigned after construction; a null report leaves its list empty.
			if (MainReport != null)
				foreach (fcReportColumn column in MainReport.Columns)
					cbParent.Items.Add(column.Name);
			if (SubReport != null)
			{
				foreach (fcReportColumn column in SubReport.Columns)
					cbChild.Items.Add(column.Name);
				// Each ';'-separated part becomes one row, so "Id=ParentId;Name=Title" gives two
				// rows, and a trailing ';' would give an empty row.
				if (!string.IsNullOrEmpty(SubReport.ParentChildBindings))
					lbLinks.Items.AddRange(SubReport.ParentChildBindings.Split(';'));
			}
		}
	}
}
