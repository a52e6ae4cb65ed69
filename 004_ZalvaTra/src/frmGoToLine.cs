/*
 * Builds the dialog in code, bounding the number box by the document's line count, and moves the
 * caret in the OK click handler before DialogResult closes the form.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ActiproSoftware.SyntaxEditor;

namespace ZalvaTra
{
	/// <summary>
	/// Asks for a line number, counted from 1, and moves the editor's caret to that line.
	/// </summary>
	public class frmGoToLine : Form
	{
		private readonly SyntaxEditor editor;
		private NumericUpDown lineNumber = new NumericUpDown { Minimum = 1 };

		public frmGoToLine(SyntaxEditor editor)
		{
			this.editor = editor;
			Text = "Go To Line";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(260, 80);

			// An empty document still gets the range 1 to 1, since Maximum must not fall below the
			// Minimum of 1.
			int lines = Math.Max(1, editor.Document.Lines.Count);
			Controls.Add(new Label { Text = string.Format("Line number (1 - {0}):", lines), Location = new Point(12, 12), AutoSize = true });
			lineNumber.Maximum = lines;
			// Caret lines are zero-based while the box is one-based; Math.Min keeps Value within
			// Maximum, because NumericUpDown throws for a value outside its range.
			lineNumber.Value = Math.Min(lines, editor.Caret.Position.Line + 1);
			lineNumber.SetBounds(12, 32, 100, 20);
			Controls.Add(lineNumber);

			Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
			ok.SetBounds(92, 50, 75, 23);
			ok.Click += delegate
			{
				// Converts back to a zero-based line at column 0, e.g. entering 10 puts the caret
				// at the start of line index 9.
				editor.Caret.Offset = editor.Document.PositionToOffset(new Position((int)lineNumber.Value - 1, 0));
				editor.SelectedView.ScrollToCaret();
			};
			Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
			cancel.SetBounds(175, 50, 75, 23);
			Controls.Add(ok);
			Controls.Add(cancel);
			AcceptButton = ok;
			CancelButton = cancel;
		}
	}
}
