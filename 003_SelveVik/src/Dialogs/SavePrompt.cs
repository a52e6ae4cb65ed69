using System;
using System.Drawing;
using System.Windows.Forms;

namespace SelveVik.Dialogs
{
	public enum SavePromptResult
	{
		cancel,
		saveToFile,
		saveToDatabase
	}

	/// <summary>
	/// Asks, before a new report is started, where to save the current one; Result is cancel
	/// when the user cancels or closes the prompt.
	/// </summary>
	public class SavePrompt : Form
	{
		public SavePromptResult Result = SavePromptResult.cancel;

		public SavePrompt()
		{
			Label label = new Label { Text = "Save the current report before starting a new one?", Location = new Point(12, 15), Size = new Size(330, 20) };
			Controls.Add(label);
			AddButton("Save to File", SavePromptResult.saveToFile, 12);
			AddButton("Save to Database", SavePromptResult.saveToDatabase, 138);
			CancelButton = AddButton("Cancel", SavePromptResult.cancel, 264);
			Text = "New Report";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			ClientSize = new Size(396, 80);
		}

		private Button AddButton(string text, SavePromptResult result, int left)
		{
			Button button = new Button { Text = text, Location = new Point(left, 45), Size = new Size(120, 23) };
			button.Click += delegate { Result = result; Close(); };
			Controls.Add(button);
			return button;
		}
	}
}
