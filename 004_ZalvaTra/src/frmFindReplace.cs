/*
 * A Find or Replace dialog built entirely in code. The constructor lays out rows and buttons,
 * adding the replace-only controls only when replace is true, and loads the shared
 * FindReplaceOptions into the controls. Each action button goes through Run, which writes the
 * controls back into that same options object, calls the selected view's find or replace method
 * and reports the outcome through the owner's WriteLine.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ActiproSoftware.SyntaxEditor;

namespace ZalvaTra
{
	/// <summary>
	/// The modeless Find and Replace window of a ctlEditor. It works on the editor's selected
	/// view with the options it is given, so the search settings carry over between openings;
	/// with replace false the replace line is hidden.
	/// </summary>
	public class frmFindReplace : Form
	{
		private readonly ctlEditor owner;
		private readonly SyntaxEditor editor;
		private readonly FindReplaceOptions options;
		private TextBox txtFind = new TextBox();
		private TextBox txtReplace = new TextBox();
		private CheckBox chkMatchCase = new CheckBox { Text = "Match case" };
		private CheckBox chkWholeWord = new CheckBox { Text = "Match whole word" };
		private CheckBox chkSearchUp = new CheckBox { Text = "Search up" };

		public frmFindReplace(ctlEditor owner, SyntaxEditor editor, FindReplaceOptions options, bool replace)
		{
			this.owner = owner;
			this.editor = editor;
			this.options = options;

			Text = replace ? "Replace" : "Find";
			FormBorderStyle = FormBorderStyle.FixedToolWindow;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			// The replace row pushes everything below it down: the check boxes start at 70 instead
			// of 42, and the window is 30 pixels taller.
			ClientSize = new Size(390, replace ? 150 : 120);

			AddRow("Find what:", txtFind, 12);
			if (replace)
				AddRow("Replace with:", txtReplace, 40);
			int y = replace ? 70 : 42;
			chkMatchCase.SetBounds(12, y, 120, 20);
			chkWholeWord.SetBounds(12, y + 22, 130, 20);
			chkSearchUp.SetBounds(150, y, 100, 20);
			Controls.AddRange(new Control[] { chkMatchCase, chkWholeWord, chkSearchUp });

			// The delegates read editor.SelectedView when clicked, so a view selected after the
			// dialog opens is the one searched.
			Button find = AddButton("Find Next", 10, delegate { Run(editor.SelectedView.FindReplace.Find); });
			AcceptButton = find;
			if (replace)
			{
				AddButton("Replace", 38, delegate { Run(editor.SelectedView.FindReplace.Replace); });
				AddButton("Replace All", 66, delegate { Run(editor.SelectedView.FindReplace.ReplaceAll); });
			}
			// Close sits at 94 below the two replace buttons, or at 38 where Replace would be when
			// they are absent.
			CancelButton = AddButton("Close", replace ? 94 : 38, delegate { Close(); });

			// A selection on one line seeds the search text; an empty or multi-line selection
			// falls back to the last text kept in options.
			txtFind.Text = editor.SelectedView.SelectedText.Length > 0 && editor.SelectedView.SelectedText.IndexOf('\n') < 0 ? editor.SelectedView.SelectedText : options.FindText;
			txtReplace.Text = options.ReplaceText;
			chkMatchCase.Checked = options.MatchCase;
			chkWholeWord.Checked = options.MatchWholeWord;
			chkSearchUp.Checked = options.SearchUp;
		}

		private void AddRow(string caption, TextBox box, int y)
		{
			Controls.Add(new Label { Text = caption, Location = new Point(12, y + 3), AutoSize = true });
			box.SetBounds(95, y, 180, 20);
			Controls.Add(box);
		}

		private Button AddButton(string caption, int y, EventHandler click)
		{
			Button button = new Button { Text = caption };
			button.SetBounds(295, y, 85, 23);
			button.Click += click;
			Controls.Add(button);
			return button;
		}

		private void Run(Func<FindReplaceOptions, FindReplaceResultSet> action)
		{
			// Every control is copied into options before the action runs, so the shared object
			// keeps the latest settings for the next opening; in Find mode txtReplace is not
			// shown, and its value, loaded from options, is written back unchanged.
			options.FindText = txtFind.Text;
			options.ReplaceText = txtReplace.Text;
			options.MatchCase = chkMatchCase.Checked;
			options.MatchWholeWord = chkWholeWord.Checked;
			options.SearchUp = chkSearchUp.Checked;
			FindReplaceResultSet results = action(options);
			// Only one message is written, tested in this order: no match, then a replace count,
			// then passing the document end; a plain successful find writes nothing.
			if (results.Count == 0)
				owner.WriteLine("Find: '" + options.FindText + "' was not found.");
			else if (results.ReplaceCount > 0)
				owner.WriteLine(results.ReplaceCount + " occurrence(s) replaced.");
			else if (results.PastDocumentEnd)
				owner.WriteLine("Find: passed the end of the document.");
		}
	}
}
