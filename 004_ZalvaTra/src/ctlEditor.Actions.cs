/*
 * Routes menu and toolbar commands to the SyntaxEditor named editor, and wraps the two-combo event
 * bar for callers. ExecuteAppAction maps each AppAction value to a document, view, outlining,
 * printing, file or split-window operation. The language-definition loaders first set the language
 * buttons' pressed or enabled state, then load. On an exception they report through WriteLine,
 * which shows the text in the status bar message panel, and reset the document's language. Popup
 * handlers refresh button states from the editor just before a menu opens. EventBarVisible
 * attaches or detaches the handlers that re-raise combo value changes as EventBarObjectChanged and
 * EventBarEventChanged.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraPrinting;
using DevExpress.XtraTreeList;
using ActiproSoftware.Drawing;
using ActiproSoftware.SyntaxEditor;
using ActiproSoftware.SyntaxEditor.Commands;
using ActiproSoftware.WinUICore;
using ActiproSoftware.WinUICore.Commands;


namespace ZalvaTra
{
	/// <summary>
	/// Summary description for ctlEditor.
	/// </summary>
	public partial class ctlEditor : System.Windows.Forms.UserControl
	{

		#region "CMenu"

		/// <summary>
		/// Each case acts on editor directly and returns without a result. An AppAction value with
		/// no matching case does nothing. Operations on Document act on the shared text, undo
		/// history, indicators and outlining. Operations on SelectedView act on the view that is
		/// currently selected.
		/// </summary>
		private void ExecuteAppAction(AppAction action)
		{
			switch (action)
			{
				case AppAction.EditClearBookmarks:
					editor.Document.Indicators.Clear(BookmarkIndicator.DefaultName);
					break;

				case AppAction.EditCommentSelection:
					editor.SelectedView.CommentLines("//");
					break;

				case AppAction.EditCopy:
					editor.RaiseCommand(new CopyToClipboardCommand());
					break;

				case AppAction.EditCut:
					editor.SelectedView.CutToClipboard();
					break;

				case AppAction.EditDelete:
					editor.SelectedView.Delete();
					break;

				case AppAction.EditDeleteHorizontalWhitespace:
					editor.SelectedView.DeleteHorizontalWhitespace();
					break;

				case AppAction.EditEnableBookmark:
					// IndexOf returns -1 when the current line has no bookmark, and then nothing
					// changes. Otherwise the bookmark's CanNavigateTo flag is flipped in place,
					// and Invalidate forces a repaint of the editor.
					int index = editor.SelectedView.CurrentDocumentLine.Indicators.IndexOf(BookmarkIndicator.DefaultName);
					if (index != -1)
					{
						((BookmarkIndicator)editor.SelectedView.CurrentDocumentLine.Indicators[index]).CanNavigateTo = !((BookmarkIndicator)editor.SelectedView.CurrentDocumentLine.Indicators[index]).CanNavigateTo;
						editor.Invalidate();
					}
					break;

				case AppAction.EditIndent:
					editor.SelectedView.Indent();
					break;

				case AppAction.EditMakeLowercase:
					editor.SelectedView.ChangeCharacterCasing(CharacterCasing.Lower);
					break;

				case AppAction.EditMakeUppercase:
					editor.SelectedView.ChangeCharacterCasing(CharacterCasing.Upper);
					break;

				case AppAction.EditNextBookmark:
					editor.SelectedView.GotoNextLineIndicator(BookmarkIndicator.DefaultName);
					break;

				case AppAction.EditOutdent:
					editor.SelectedView.Outdent();
					break;

				case AppAction.EditPaste:
					editor.RaiseCommand(new PasteFromClipboardCommand(Clipboard.GetDataObject()));
					break;

				case AppAction.EditPreviousBookmark:
					editor.SelectedView.GotoPreviousLineIndicator(BookmarkIndicator.DefaultName);
					break;

				case AppAction.EditRedo:
					editor.Document.UndoRedo.Redo();
					break;

				case AppAction.EditToggleBookmark:
					// The presence check looks at the caret's current line. A new bookmark is
					// added at the line of the selection's first position instead.
					if (editor.SelectedView.CurrentDocumentLine.Indicators.Contains(BookmarkIndicator.DefaultName))
						editor.SelectedView.CurrentDocumentLine.Indicators.Clear(BookmarkIndicator.DefaultName);
					else
						editor.Document.Indicators.Add(new BookmarkIndicator(), editor.SelectedView.Selection.FirstPosition.Line);
					break;

				case AppAction.EditUncommentSelection:
					editor.SelectedView.UncommentLines("//");
					break;

				case AppAction.EditUndo:
					editor.Document.UndoRedo.Undo();
					break;

				case AppAction.FileNew:
					// Only the text is cleared. saveFileDialog keeps any earlier file name, so the
					// next save proposes that name again.
					editor.Text = "";
					break;

				case AppAction.FileOpen:
					openFileDialog.Filter = "All Documents (*.*)|*.*|C# Documents (*.cs)|*.cs|SQL Documents (*.sql)|*.sql|XML Documents (*.xml)|*.xml";
					if (openFileDialog.ShowDialog() != DialogResult.Cancel)
					{
						// Copying the opened name into saveFileDialog makes the next FileSave
						// dialog default to the file just loaded.
						saveFileDialog.FileName = openFileDialog.FileName;
						editor.Document.LoadFile(openFileDialog.FileName);
					}
					break;

				case AppAction.FilePageSetup:
					PageSetupDialog pageSetupDialog = new PageSetupDialog();
					pageSetupDialog.Document = editor.PrintSettings.PrintDocument;
					pageSetupDialog.ShowDialog(this);
					break;

				case AppAction.FilePrint:
					editor.Print(true);
					break;

				case AppAction.FilePrintPreview:
					editor.PrintPreview();
					break;

				case AppAction.FileSave:
					saveFileDialog.Filter = "All Documents (*.*)|*.*|C# Documents (*.cs)|*.cs|SQL Documents (*.sql)|*.sql|XML Documents (*.xml)|*.xml";
					if (saveFileDialog.ShowDialog() != DialogResult.Cancel)
					{
						// Lines are written with CR+LF endings. Afterwards, lines shown with the
						// current modification-mark colour are recoloured to Color.Lime.
						editor.Document.SaveFile(saveFileDialog.FileName, LineEndStyle.CarriageReturnNewline);
						editor.Document.ChangeLineModificationMarkColor(editor.Document.LineModificationMarkingColor, Color.Lime);
					}
					break;

				case AppAction.FileSaveAsHtml:
					// The export always goes to export.html in the executable's folder, replacing
					// any earlier export. Process.Start then opens it with the shell's associated
					// program. The RTF case below does the same with export.rtf and the editor's
					// font.
					string localPath = System.IO.Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath) + "\\export.html";
					editor.Document.SaveFileAsHtml(localPath, HtmlExportType.ClassBased, LineEndStyle.CarriageReturnNewline);
					System.Diagnostics.Process.Start(localPath);
					break;

				case AppAction.FileSaveAsRtf:
					string localPath2 = System.IO.Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath) + "\\export.rtf";
					editor.Document.SaveFileAsRtf(localPath2, editor.Font, LineEndStyle.CarriageReturnNewline);
					System.Diagnostics.Process.Start(localPath2);
					break;

				case AppAction.OutliningHideSelection:
					// When a node is created, the selection start is moved to one past the node's
					// end before the node collapses. This keeps the selection out of the text
					// being hidden.
					OutliningNode node = editor.SelectedView.CreateOutliningNodeFromSelection(null);
					if (node != null)
					{
						editor.SelectedView.Selection.StartOffset = node.EndOffset + 1;
						node.Expanded = false;
					}
					break;

				case AppAction.OutliningStartAutomaticOutlining:
					editor.Document.Outlining.Mode = OutliningMode.Automatic;
					break;

				case AppAction.OutliningStopOutlining:
					// Clearing the nodes and switching to Manual mode keeps automatic outlining
					// from rebuilding them. RefreshOutlining then redraws the editor without them.
					editor.Document.Outlining.Clear();
					editor.Document.Outlining.Mode = OutliningMode.Manual;
					editor.RefreshOutlining();
					break;

				case AppAction.OutliningStopHidingCurrent:
					OutliningNode node2 = editor.Document.Outlining.RootNode.FindNodeRecursive(editor.Caret.Offset);
					if (node2 != null)
					{
						// The node's span is captured before Remove, so the refresh afterwards can
						// cover exactly the text the node spanned.
						Range range = new Range(node2.StartOffset, node2.EndOffset);
						editor.Document.Outlining.Remove(node2, false);
						editor.RefreshOutlining(range.Min, range.Max);
					}
					break;

				case AppAction.OutliningToggleAllOutlining:
					// The target state decides the direction: true collapses every node, false
					// expands every node. It starts as true, so an empty outline collapses. It is
					// then taken from the first top-level node, and finally from the node at the
					// caret, if any. For example, if the node at the caret is expanded, all nodes
					// collapse.
					bool targetState = true;
					if (editor.Document.Outlining.RootNode.Count > 0)
						targetState = editor.Document.Outlining.RootNode[0].Expanded;
					OutliningNode checkNode = editor.Document.Outlining.RootNode.FindNodeRecursive(editor.Caret.Offset);
					if (checkNode != null)
						targetState = checkNode.Expanded;
					else if (editor.Caret.Offset > 0)
					{
						// Retrying at Caret.Offset - 1 catches a caret sitting just after a node's
						// last character. For example, a caret at offset 10 finds nothing but the
						// node ending at 9 does. The Offset > 0 check keeps the lookup from going
						// to -1.
						checkNode = editor.Document.Outlining.RootNode.FindNodeRecursive(editor.Caret.Offset - 1);
						if (checkNode != null)
							targetState = checkNode.Expanded;
					}
					if (targetState)
						editor.Document.Outlining.RootNode.CollapseDescendants();
					else
						editor.Document.Outlining.RootNode.ExpandDescendants();
					break;

				case AppAction.OutliningToggleOutliningExpansion:
					// Toggles only the innermost node found at the caret. It uses the same
					// one-character-back fallback as the toggle-all case.
					OutliningNode node3 = editor.Document.Outlining.RootNode.FindNodeRecursive(editor.Caret.Offset);
					if (node3 != null)
						node3.ToggleExpansion();
					else if (editor.Caret.Offset > 0)
					{
						node3 = editor.Document.Outlining.RootNode.FindNodeRecursive(editor.Caret.Offset - 1);
						if (node3 != null)
							node3.ToggleExpansion();
					}
					break;

				case AppAction.SearchFind:
					// Opens a modeless dialog that shares findReplaceOptions with later dialogs.
					// It differs from the SearchReplace case only by the final argument.
					frmFindReplace findReplaceDialogFind = new frmFindReplace(this, editor, findReplaceOptions, false);
					findReplaceDialogFind.Show();
					break;

				case AppAction.SearchReplace:
					frmFindReplace findReplaceDialogReplace = new frmFindReplace(this, editor, findReplaceOptions, true);
					findReplaceDialogReplace.Show();
					break;

				case AppAction.ToolsMacrosCancel:
					// The macro actions are raised as edit commands on the selected view rather
					// than called on the document.
					editor.SelectedView.RaiseEditCommand(new CancelMacroRecordingCommand());
					break;

				case AppAction.ToolsMacrosPause:
					editor.SelectedView.RaiseEditCommand(new PauseResumeMacroRecordingCommand());
					break;

				case AppAction.ToolsMacrosRecord:
					editor.SelectedView.RaiseEditCommand(new ToggleMacroRecordingCommand());
					break;

				case AppAction.ToolsMacrosRun:
					editor.SelectedView.RaiseEditCommand(new RunMacroCommand());
					break;

				case AppAction.WindowNoSplits:
				case AppAction.WindowSplitFourWay:
				case AppAction.WindowSplitHorizontally:
				case AppAction.WindowSplitVertically:
					// All four window actions first set SplitType to FourWay. The inner switch
					// then decides which splits exist through their positions. A position of 0 is
					// how these cases drop a split. A split is added at half the client size only
					// when it is missing, so existing split positions are kept. For example, a
					// 600-pixel-high client gets a horizontal split at 300.
					editor.SplitType = SyntaxEditorSplitType.FourWay;
					switch (action)
					{
						case AppAction.WindowNoSplits:
							if (editor.HasHorizontalSplit) editor.HorizontalSplitPosition = 0;
							if (editor.HasVerticalSplit) editor.VerticalSplitPosition = 0;
							break;

						case AppAction.WindowSplitFourWay:
							if (!editor.HasHorizontalSplit) editor.HorizontalSplitPosition = editor.ClientRectangle.Height / 2;
							if (!editor.HasVerticalSplit) editor.VerticalSplitPosition = editor.ClientRectangle.Width / 2;
							break;

						case AppAction.WindowSplitHorizontally:
							if (editor.HasVerticalSplit) editor.VerticalSplitPosition = 0;
							if (!editor.HasHorizontalSplit) editor.HorizontalSplitPosition = editor.ClientRectangle.Height / 2;
							break;

						case AppAction.WindowSplitVertically:
							if (editor.HasHorizontalSplit) editor.HorizontalSplitPosition = 0;
							if (!editor.HasVerticalSplit) editor.VerticalSplitPosition = editor.ClientRectangle.Width / 2;
							break;
					}
					break;
			}
		}

		private void LoadEncryptedXmlLanguageDefinition()
		{
			// Disable all pre-defined language menu items
			btnBatchFile.Enabled = false;
			btnC.Enabled = false;
			btnCSS.Enabled = false;
			btnHTML.Enabled = false;
			btnINIFile.Enabled = false;
			btnJava.Enabled = false;
			btnJScript.Enabled = false;
			btnPerl.Enabled = false;
			btnPHP.Enabled = false;
			btnPython.Enabled = false;
			btnSQL.Enabled = false;
			btnVBNET.Enabled = false;
			btnVBScript.Enabled = false;
			btnXML.Enabled = false;

			editCommentSelectionButton.Enabled = false;
			btnCommentSelection.Enabled = false;
			editUncommentSelectionButton.Enabled = false;
			btnUncommentSelection.Enabled = false;

			// Load a language definition
			try
			{
				openFileDialog.Filter = "Encrypted XML Language Definitions (*.*)|*.*";
				if (openFileDialog.ShowDialog() != DialogResult.Cancel)
				{
					WriteLine("Load from encrypted XML: " + openFileDialog.FileName);
					DateTime startTime = System.DateTime.Now;
					editor.Document.LoadLanguageFromXml(openFileDialog.FileName, EncryptionKey);
					WriteLine("Load complete: " + (System.DateTime.Now - startTime).ToString());
					if (editor.Document.Language.Properties["Copyright"] != null) {
						WriteLine(editor.Document.Language.Properties["Copyright"].Value);
					}
				}
			}
			catch (Exception ex)
			{
				WriteLine("AN EXCEPTION OCCURRED WHILE LOADING A LANGUAGE DEFINITION:");
				WriteLine(ex.Message);
				// The stack trace is reported only for exceptions other than
				// InvalidLanguageDefinitionException. Because each WriteLine overwrites the panel,
				// the trace is what remains shown for other failures.
				if (!(ex is InvalidLanguageDefinitionException))
					WriteLine(ex.StackTrace);
				editor.Document.ResetLanguage();
			}
		}

		/// <summary>
		/// The Down assignments press the button matching language and release every other language
		/// button. The comment and uncomment buttons are enabled only for CSharp, which matches the
		/// "//" marker used by ExecuteAppAction.
		/// </summary>
		private void LoadXmlLanguageDefinition(Language language)
		{
			// Set the language menu item UI state
			btnNone.Down = (language == Language.None);
			btnBatchFile.Down = (language == Language.BatchFile);
			btnC.Down = (language == Language.CSharp);
			btnCSS.Down = (language == Language.CSS);
			btnHTML.Down = (language == Language.HTML);
			btnINIFile.Down = (language == Language.INIFile);
			btnJava.Down = (language == Language.Java);
			btnJScript.Down = (language == Language.JScript);
			btnPerl.Down = (language == Language.Perl);
			btnPHP.Down = (language == Language.PHP);
			btnPython.Down = (language == Language.Python);
			btnSQL.Down = (language == Language.SQL);
			btnVBNET.Down = (language == Language.VBDotNet);
			btnVBScript.Down = (language == Language.VBScript);
			btnXML.Down = (language == Language.XML);
			btnCustom.Down = (language == Language.Custom);

			editCommentSelectionButton.Enabled = (language == Language.CSharp);
			btnCommentSelection.Enabled = (language == Language.CSharp);
			editUncommentSelectionButton.Enabled = (language == Language.CSharp);
			btnUncommentSelection.Enabled = (language == Language.CSharp);

			// Load a language definition
			try
			{
				switch (language)
				{
					case Language.BatchFile:
					case Language.CSharp:
					case Language.CSS:
					case Language.HTML:
					case Language.INIFile:
					case Language.Java:
					case Language.JScript:
					case Language.Perl:
					case Language.PHP:
					case Language.Python:
					case Language.VBDotNet:
					case Language.VBScript:
					case Language.SQL:
					case Language.XML:
					case Language.Custom:
					{
						string path;
						if (language == Language.Custom)
						{
							openFileDialog.Filter = "XML Language Definitions (*.xml)|*.xml";
							if (openFileDialog.ShowDialog() == DialogResult.Cancel)
								break;
							// The last four characters, the ".xml" extension, are stripped so both
							// branches build a base path and append ".xml" once. For example,
							// "Foo.xml" becomes "Foo". Cancelling the dialog exits the switch and
							// keeps the current language, although the button states above have
							// already changed.
							path = openFileDialog.FileName.Substring(0, openFileDialog.FileName.Length - 4);
						}
						else
							path = languagePath + "ActiproSoftware." + language.ToString();
						WriteLine("Load from XML: " + path + ".xml");
						DateTime startTime = System.DateTime.Now;
						// The second argument is 0 here, where the encrypted loader passes
						// EncryptionKey.
						editor.Document.LoadLanguageFromXml(path + ".xml", 0);
						WriteLine("Load complete: " + (System.DateTime.Now - startTime).ToString());
						if (editor.Document.Language.Properties["Copyright"] != null)
						{
							WriteLine(editor.Document.Language.Properties["Copyright"].Value);
						}
						break;
					}
					// Language.None, and any value not listed above, resets the document to no
					// language definition.
					default:
						editor.Document.ResetLanguage();
						break;
				}
			}
			catch (Exception ex)
			{
				WriteLine("AN EXCEPTION OCCURRED WHILE LOADING A LANGUAGE DEFINITION:");
				WriteLine(ex.Message);
				if (!(ex is InvalidLanguageDefinitionException))
					WriteLine(ex.StackTrace);
				editor.Document.ResetLanguage();
			}
		}
		
		/// <summary>
		/// Writes the current language definition with EncryptionKey. Unlike the loaders, a failure
		/// always reports the stack trace and leaves the language untouched.
		/// </summary>
		private void SaveEncryptedXmlLanguageDefinition()
		{
			try
			{
				saveFileDialog.Filter = "Encrypted XML Language Definitions (*.*)|*.*";
				if (saveFileDialog.ShowDialog() != DialogResult.Cancel)
				{
					WriteLine("Save to encrypted XML: " + saveFileDialog.FileName);
					DateTime startTime = System.DateTime.Now;
					editor.Document.SaveLanguageToXml(saveFileDialog.FileName, EncryptionKey);
					WriteLine("Save complete: " + (System.DateTime.Now - startTime).ToString());
				}
			}
			catch (Exception ex)
			{
				WriteLine("AN EXCEPTION OCCURRED WHILE SAVING A LANGUAGE DEFINITION:");
				WriteLine(ex.Message);
				WriteLine(ex.StackTrace);
			}
		}

		public void SetStatusMessage(string text)
		{
			messagePanel.Caption = text;
		}

		/// <summary>
		/// Shows the line in the status bar's message panel.
		/// </summary>
		public void WriteLine(string text)
		{
			SetStatusMessage(text);
		}

		#endregion

		#region "Custom Toolbar Code "
		/// <summary>
		/// These events are raised only while EventBarVisible is true, because the setter attaches
		/// and detaches their source handlers.
		/// </summary>
		public event EventHandler EventBarObjectChanged;
		public event EventHandler EventBarEventChanged;

		/// <summary>
		/// Hovering over a combo moves keyboard focus to its owner edit. editor_MouseEnter below
		/// does the same for the editor.
		/// </summary>
		private void cbReportControl_MouseEnter(object sender, System.EventArgs e)
		{
			reportControlCombobox.OwnerEdit.Focus();
		}

		private void cbEvent_MouseEnter(object sender, System.EventArgs e)
		{
			eventBox.OwnerEdit.Focus();
		}

		private void editor_MouseEnter(object sender, System.EventArgs e)
		{
			editor.Focus();
		}

		private void searchReplaceMenuItem_Click(object sender, System.EventArgs e)
		{
			ExecuteAppAction(AppAction.SearchReplace);
		}

		/// <summary>
		/// The toolbar handlers forward to the menu handlers, so both entry points share one code
		/// path.
		/// </summary>
		private void btnReplace_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
		{
			searchReplaceMenuItem_Click(sender, e);
		}

		private void editToggleBookmarkButton_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
		{
			editToggleBookmarkMenuItem_Click(sender, e);
		}

		private void mainMenu_BeforePopup(object sender, CancelEventArgs e)
		{
			// The edit commands are offered only when they can act.
			btnUndo.Enabled = editor.Document.UndoRedo.CanUndo;
			btnRedo.Enabled = editor.Document.UndoRedo.CanRedo;
			// Cut and Copy are enabled only when the selection is non-empty. Paste is not touched
			// here.
			btnCut.Enabled = btnCopy.Enabled = editor.SelectedView.Selection.Length > 0;
		}

		private void subOutlining_Popup(object sender, System.EventArgs e)
		{
			// Start and Stop are mutually exclusive, following the current outlining mode.
			bool automatic = editor.Document.Outlining.Mode == OutliningMode.Automatic;
			btnStartAutomaticOutlining.Enabled = !automatic;
			btnStopOutlining.Enabled = automatic;
			btnHideSelection.Enabled = editor.SelectedView.Selection.Length > 0;
		}

		private void subWindow_Popup(object sender, System.EventArgs e)
		{
			// Each button is pressed only when SplitType equals its matching value.
			btnNoSplits.Down = editor.SplitType == SyntaxEditorSplitType.None;
			btnSplitHorizontally.Down = editor.SplitType == SyntaxEditorSplitType.DualHorizontal;
			btnSplitVertically.Down = editor.SplitType == SyntaxEditorSplitType.DualVertical;
			btnSplitFourWay.Down = editor.SplitType == SyntaxEditorSplitType.FourWay;
		}
		#endregion

		#region "Properties"
		/// <summary>
		/// DefaultValue is designer metadata only and does not set the initial visibility. Each
		/// true assignment adds another subscription, so assigning true twice without false in
		/// between makes each change raise the event twice. Removal with a new delegate works
		/// because delegates compare by target and method.
		/// </summary>
		[DefaultValue(false)]
		public bool EventBarVisible
		{
			get
			{
				return pEventBar.Visible;
			}
			set
			{
				pEventBar.Visible = value;

				if (value)
				{
					this.cbReportControl.EditValueChanged += new EventHandler(cbReportControl_EditValueChanged);
					this.cbEvent.EditValueChanged += new EventHandler(cbEvent_EditValueChanged);
				}
				else
				{
					this.cbReportControl.EditValueChanged -= new EventHandler(cbReportControl_EditValueChanged);
					this.cbEvent.EditValueChanged -= new EventHandler(cbEvent_EditValueChanged);
				}
			}
		}

		private void cbReportControl_EditValueChanged(object sender, EventArgs e)
		{
			// With no subscribers nothing happens. The event's sender is this control, not the
			// combo.
			if (this.EventBarObjectChanged != null)
			{
				this.EventBarObjectChanged(this, e);
			}
		}


		private void cbEvent_EditValueChanged(object sender, EventArgs e)
		{
			if (this.EventBarEventChanged != null)
			{
				this.EventBarEventChanged(this, e);
			}
		}

		/// <summary>
		/// Hidden keeps the designer from writing this runtime-only value into initialization code.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int EventBarObjectSelectedIndex
		{
			get
			{
				// Returns -1 when EditValue is null or not found in the item list.
				return this.reportControlCombobox.Items.IndexOf(this.cbReportControl.EditValue);
			}
			set
			{
				// Any index outside 0..Count-1 clears the selection. For example, both -1 and
				// Count set EditValue to null.
				if (value < 0 || value >= this.reportControlCombobox.Items.Count)
				{
					this.cbReportControl.EditValue = null;
				}
				else
				{
					this.cbReportControl.EditValue = this.reportControlCombobox.Items[value];
				}
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public object EventBarSelectedObject
		{
			get
			{
				return this.cbReportControl.EditValue;
			}
			set
			{
				// Any object may be assigned here. EventBarObjectSelectedIndex reports -1 for a
				// value not found in the list.
				this.cbReportControl.EditValue = value;
			}
		}

		public DevExpress.XtraEditors.Controls.ComboBoxItemCollection EventBarObjectList
		{
			get
			{
				// Returns the combo's live item collection, so callers edit the choices directly.
				return this.reportControlCombobox.Items;
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int EventBarEventSelectedIndex
		{
			get
			{
				// Returns -1 when no event is selected or the value is not in eventBox's items.
				return this.eventBox.Items.IndexOf(this.cbEvent.EditValue);
			}
			set
			{
				// Out-of-range indexes clear the event selection, the same rule as
				// EventBarObjectSelectedIndex.
				if (value < 0 || value >= this.eventBox.Items.Count)
				{
					this.cbEvent.EditValue = null;
				}
				else
				{
					this.cbEvent.EditValue = this.eventBox.Items[value];
				}
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public object EventBarSelectedEvent
		{
			get
			{
				return this.cbEvent.EditValue;
			}
			set
			{
				this.cbEvent.EditValue = value;
			}
		}

		public DevExpress.XtraEditors.Controls.ComboBoxItemCollection EventBarEventList
		{
			get
			{
				// Returns eventBox's live item collection, so callers change the event choices in
				// place.
				return this.eventBox.Items;
			}
		}

		/// <summary>
		/// The text of the editor's document.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override string Text
		{
			get
			{
				// Both accessors pass through to editor, so the control's own Text storage is
				// never used.
				return this.editor.Text;
			}
			set
			{
				this.editor.Text = value;
			}
		}

		#endregion

	}
}
