using System;
using System.Drawing;
using System.Windows.Forms;

namespace SelveVik.Dialogs
{
	public enum DeselectDataTabResult
	{
		Cancel,
		Continue
	}

	/// <summary>
	/// Shown while the report's data still loads as the user leaves the Data Selection tab. The
	/// owner sets result to Continue and closes it once the data has loaded; the Cancel button or
	/// closing it leaves result at Cancel.
	/// </summary>
	public class DeselectDataTabDialog : Form
	{
		public DeselectDataTabResult result = DeselectDataTabResult.Cancel;

		private Label label;

		public DeselectDataTabDialog()
		{
			label = new Label { Text = "The data is still loading. Please wait...", Location = new Point(12, 15), Size = new Size(290, 20) };
			Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(227, 45) };
			cancel.Click += delegate { result = DeselectDataTabResult.Cancel; Close(); };
			Text = "Loading Data";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			ClientSize = new Size(314, 80);
			CancelButton = cancel;
			Controls.Add(label);
			Controls.Add(cancel);
		}

		public void setLabelText(string text)
		{
			label.Text = text;
		}
	}
}
