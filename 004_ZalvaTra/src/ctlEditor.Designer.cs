using System;
using System.Windows;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Printing;
using ZalvaTra.Properties;
using DevExpress.XtraPrinting;
using ActiproSoftware.SyntaxEditor;
using SelveVik;

using DevExpress.XtraEditors;
using DevExpress.XtraBars;

namespace ZalvaTra
{
    partial class ctlEditor
    {
	private void editClearBookmarksMenuItem_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e) {
		this.ExecuteAppAction(AppAction.EditClearBookmarks);
	}

	private void editCommentSelectionMenuItem_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e) {
		this.ExecuteAppAction(AppAction.EditCommentSelection);
	}

	private void editCopyMenuItem_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e) {
		this.ExecuteAppAction(AppAction.EditCopy);
	}

	private void editCutMenuItem_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e) {
		this.ExecuteAppAction(AppAction.EditCut);
	}

	private void editDeleteHorizontalWhitespaceMenuItem_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e) {
		this.ExecuteAppAction(AppAction.EditDeleteHorizontalWhitespace);
	}

	private void editDeleteMenuItem_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e) {
		this.ExecuteAppAction(AppAction.EditDelete);
	}

	private void editEnableBookmarkMenuItem_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e) {
		this.ExecuteAppAction(AppAction.EditEnableBookmark);
	}

	private void editHighlightCurrentLineMenuItem_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e) {
		this.editor.CurrentLineHighlightingVisible = !this.editor.CurrentLineHighlightingVisible;
	}

	private void editIndentMenuItem_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e) {
		this.ExecuteAppAction(AppAction.EditIndent);
	}

	private void editMakeLowercaseMenuItem_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e) {
		this.ExecuteAppAction(AppAction.EditMakeLowercase);
	}

	private void editMakeUppercaseMenuItem_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e) {
		this.ExecuteAppAction(AppAction.EditMakeUppercase);
	}

	private void editMarkLineModificationsMenuItem_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e) {
		this.editor.Document.LineModificationMarkingEnabled = !this.editor.Document.LineModificationMarkingEnabled;
	}

	private void editNextBookmarkMenuItem_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e) {
		this.ExecuteAppAction(AppAction.EditNextBookmark);
	}

	private void editOutdentMenuItem_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e) {
		this.ExecuteAppAction(AppAction.EditOutdent);
	}

	private void editPasteMenuItem_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e) {
		this.ExecuteAppAction(AppAction.EditPaste);
	}

	private void editPreviousBookmarkMenuItem_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e) {
		this.ExecuteAppAction(AppAction.EditPreviousBookmark);
	}

	private void editRedoMenuItem_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e) {
		this.ExecuteAppAction(AppAction.EditRedo);
	}

	private void editToggleBookmarkMenuItem_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e) {
		this.ExecuteAppAction(AppAction.EditToggleBookmark);
	}

	private void editUncommentSelectionMenuItem_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e) {
		this.ExecuteAppAction(AppAction.EditUncommentSelection);
	}

	private void editUndoMenuItem_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e) {
		this.ExecuteAppAction(AppAction.EditUndo);
	}

	private void fileNewMenuItem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e) {
		this.ExecuteAppAction(AppAction.FileNew);
	}

	private void fileOpenMenuItem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e) {
		this.ExecuteAppAction(AppAction.FileOpen);
	}

	private void filePageSetupMenuItem_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e) {
		this.ExecuteAppAction(AppAction.FilePageSetup);
	}

	private void filePrintMenuItem_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e) {
		this.ExecuteAppAction(AppAction.FilePrint);
	}

	private void filePrintPreviewMenuItem_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e) {
		this.ExecuteAppAction(AppAction.FilePrintPreview);
	}

	private void fileSaveMenuItem_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e) {
		this.ExecuteAppAction(AppAction.FileSave);
	}

	private void fileSaveAsHtmlMenuItem_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e) {
		this.ExecuteAppAction(AppAction.FileSaveAsHtml);
	}

	private void fileSaveAsRtfMenuItem_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e) {
		this.ExecuteAppAction(AppAction.FileSaveAsRtf);
	}

	private void helpAboutMenuItem_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e) {
		this.editor.ShowAboutForm();
	}

	private void languageCSharpMenuItem_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e) {
		this.LoadXmlLanguageDefinition(Language.CSharp);
	}

	private void languageVBDotNetMenuItem_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e) {
		this.LoadXmlLanguageDefinition(Language.VBDotNet);
	}

	private void languageBatchFileMenuItem_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e) {
		this.LoadXmlLanguageDefinition(Language.BatchFile);
	}

	private void languageCSSMenuItem_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e) {
		this.LoadXmlLanguageDefinition(Language.CSS);
	}

	private void languageCustomMenuItem_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e) {
		this.LoadXmlLanguageDefinition(Language.Custom);
	}

	private void languageDynamicallyCreateMenuItem_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e) {
		this.DynamicallyCreateLanguageDefinition();
	}

	private void languageHTMLMenuItem_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e) {
		this.LoadXmlLanguageDefinition(Language.HTML);
	}

	private void languageINIFileMenuItem_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e) {
		this.LoadXmlLanguageDefinition(Language.INIFile);
	}

	private void languageJavaMenuItem_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e) {
		this.LoadXmlLanguageDefinition(Language.Java);
	}

	private void languageJScriptMenuItem_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e) {
		this.LoadXmlLanguageDefinition(Language.JScript);
	}

	private void languageLoadFromEncryptedXmlMenuItem_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e) {
		this.LoadEncryptedXmlLanguageDefinition();
	}

	private void languageNoneMenuItem_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e) {
		this.LoadXmlLanguageDefinition(Language.None);
	}

	private void languagePerlMenuItem_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e) {
		this.LoadXmlLanguageDefinition(Language.Perl);
	}

	private void languagePHPMenuItem_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e) {
		this.LoadXmlLanguageDefinition(Language.PHP);
	}

	private void languagePythonMenuItem_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e) {
		this.LoadXmlLanguageDefinition(Language.Python);
	}

	private void languageReparseDocumentMenuItem_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e) {
		this.editor.Document.Reparse();
	}

	private void languageSaveToEncryptedXmlMenuItem_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e) {
		this.SaveEncryptedXmlLanguageDefinition();
	}

	private void languageSQLMenuItem_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e) {
		this.LoadXmlLanguageDefinition(Language.SQL);
	}

	private void languageVBScriptMenuItem_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e) {
		this.LoadXmlLanguageDefinition(Language.VBScript);
	}

	private void languageXMLMenuItem_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e) {
		this.LoadXmlLanguageDefinition(Language.XML);
	}

	private void outliningHideSelectionMenuItem_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e) {
		this.ExecuteAppAction(AppAction.OutliningHideSelection);
	}

	private void outliningStartAutomaticOutliningMenuItem_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e) {
		this.ExecuteAppAction(AppAction.OutliningStartAutomaticOutlining);
	}

	private void outliningStopHidingCurrentMenuItem_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e) {
		this.ExecuteAppAction(AppAction.OutliningStopHidingCurrent);
	}

	private void outliningStopOutliningMenuItem_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e) {
		this.ExecuteAppAction(AppAction.OutliningStopOutlining);
	}

	private void outliningToggleAllOutliningMenuItem_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e) {
		this.ExecuteAppAction(AppAction.OutliningToggleAllOutlining);
	}

	private void outliningToggleOutliningExpansionMenuItem_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e) {
		this.ExecuteAppAction(AppAction.OutliningToggleOutliningExpansion);
	}

	private void redoNamesMenuItem_Popup(object sender, System.EventArgs e) {
		// Get the current redo stack size
		int count = this.editor.Document.UndoRedo.RedoStack.Count;

		if (count == 0) {
			// Show the "no actions" message
			this.redoName1MenuItem.Visible = true;
			this.redoName1MenuItem.Enabled = false;
			this.redoName1MenuItem.Text = "(No Actions)";
						
			// Hide the rest
			this.redoName2MenuItem.Visible = 
				this.redoName3MenuItem.Visible = 
				this.redoName4MenuItem.Visible = 
				this.redoName5MenuItem.Visible = false;
		}
		else {
			// Show what we need to
			this.redoName1MenuItem.Visible = (count >= 1);
			this.redoName1MenuItem.Enabled = true;
			this.redoName2MenuItem.Visible = (count >= 2);
			this.redoName3MenuItem.Visible = (count >= 3);
			this.redoName4MenuItem.Visible = (count >= 4);
			this.redoName5MenuItem.Visible = (count >= 5);

			// Set the menu item names
			if (count >= 1)	this.redoName1MenuItem.Text = this.editor.Document.UndoRedo.RedoStack.GetName(count - 1);
			if (count >= 2) this.redoName2MenuItem.Text = this.editor.Document.UndoRedo.RedoStack.GetName(count - 2);
			if (count >= 3) this.redoName3MenuItem.Text = this.editor.Document.UndoRedo.RedoStack.GetName(count - 3);
			if (count >= 4) this.redoName4MenuItem.Text = this.editor.Document.UndoRedo.RedoStack.GetName(count - 4);
			if (count >= 5) this.redoName5MenuItem.Text = this.editor.Document.UndoRedo.RedoStack.GetName(count - 5);
		}
	}

	private void redoName1MenuItem_Click(object sender, System.EventArgs e) {
		for (int i = 0; i < 1; ++i) this.editor.Document.UndoRedo.Redo();
	}

	private void redoName2MenuItem_Click(object sender, System.EventArgs e) {
		for (int i = 0; i < 2; ++i) this.editor.Document.UndoRedo.Redo();
	}

	private void redoName3MenuItem_Click(object sender, System.EventArgs e) {
		for (int i = 0; i < 3; ++i) this.editor.Document.UndoRedo.Redo();
	}

	private void redoName4MenuItem_Click(object sender, System.EventArgs e) {
		for (int i = 0; i < 4; ++i) this.editor.Document.UndoRedo.Redo();
	}

	private void redoName5MenuItem_Click(object sender, System.EventArgs e) {
		for (int i = 0; i < 5; ++i) this.editor.Document.UndoRedo.Redo();
	}

	private void searchFindMenuItem_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e) {
		this.ExecuteAppAction(AppAction.SearchFind);
	}

	private void searchGoToLineMenuItem_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e) {
		frmGoToLine dialog = new frmGoToLine(this.editor);
		dialog.ShowDialog(this);
	}

	private void searchIncrementalSearchMenuItem_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e) {
		this.editor.SelectedView.FindReplace.IncrementalSearch.SearchUp = false;
		if (!this.editor.SelectedView.FindReplace.IncrementalSearch.Active)
			this.editor.SelectedView.FindReplace.IncrementalSearch.Active = true;
		else this.editor.SelectedView.FindReplace.IncrementalSearch.PerformSearch();
	}

	private void searchReverseIncrementalSearchMenuItem_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e) {
		this.editor.SelectedView.FindReplace.IncrementalSearch.SearchUp = true;
		if (!this.editor.SelectedView.FindReplace.IncrementalSearch.Active)
			this.editor.SelectedView.FindReplace.IncrementalSearch.Active = true;
		else this.editor.SelectedView.FindReplace.IncrementalSearch.PerformSearch();
	}

	private void toolBar_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e) {
		AppAction action = (AppAction)Enum.Parse(typeof(AppAction), e.Button.Tag.ToString());
		this.ExecuteAppAction(action);
	}

	private void toolsMacrosCancelMenuItem_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e) {
		this.ExecuteAppAction(AppAction.ToolsMacrosCancel);
	}

	private void toolsMacrosPauseMenuItem_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e) {
		this.ExecuteAppAction(AppAction.ToolsMacrosPause);
	}

	private void toolsMacrosRecordMenuItem_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e) {
		this.ExecuteAppAction(AppAction.ToolsMacrosRecord);
	}

	private void toolsMacrosRunMenuItem_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e) {
		this.ExecuteAppAction(AppAction.ToolsMacrosRun);
	}

	private void toolsHighlightingStyleEditorMenuItem_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e) {
		this.ExecuteAppAction(AppAction.ToolsHighlightingStyleEditor);
	}

	private void toolsSpellCheckMenuItem_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e) {
		this.ExecuteAppAction(AppAction.ToolsSpellCheck);
	}

	private void singleLineModeDemoMenuItem_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e) {
		this.ExecuteAppAction(AppAction.ToolsSingleLineModeDemo);
	}

	private void undoNamesMenuItem_Popup(object sender, System.EventArgs e) {
		// Get the current undo stack size
		int count = this.editor.Document.UndoRedo.UndoStack.Count;

		if (count == 0) {
			// Show the "no actions" message
			this.undoName1MenuItem.Visible = true;
			this.undoName1MenuItem.Enabled = false;
			this.undoName1MenuItem.Text = "(No Actions)";
						
			// Hide the rest
			this.undoName2MenuItem.Visible = 
				this.undoName3MenuItem.Visible = 
				this.undoName4MenuItem.Visible = 
				this.undoName5MenuItem.Visible = false;
		}
		else {
			// Show what we need to
			this.undoName1MenuItem.Visible = (count >= 1);
			this.undoName1MenuItem.Enabled = true;
			this.undoName2MenuItem.Visible = (count >= 2);
			this.undoName3MenuItem.Visible = (count >= 3);
			this.undoName4MenuItem.Visible = (count >= 4);
			this.undoName5MenuItem.Visible = (count >= 5);

			// Set the menu item names
			if (count >= 1) this.undoName1MenuItem.Text = this.editor.Document.UndoRedo.UndoStack.GetName(count - 1);
			if (count >= 2) this.undoName2MenuItem.Text = this.editor.Document.UndoRedo.UndoStack.GetName(count - 2);
			if (count >= 3) this.undoName3MenuItem.Text = this.editor.Document.UndoRedo.UndoStack.GetName(count - 3);
			if (count >= 4) this.undoName4MenuItem.Text = this.editor.Document.UndoRedo.UndoStack.GetName(count - 4);
			if (count >= 5) this.undoName5MenuItem.Text = this.editor.Document.UndoRedo.UndoStack.GetName(count - 5);
		}
	}

	private void undoName1MenuItem_Click(object sender, System.EventArgs e) {
		for (int i=0; i < 1; ++i) this.editor.Document.UndoRedo.Undo();
	}

	private void undoName2MenuItem_Click(object sender, System.EventArgs e) {
		for (int i=0; i < 2; ++i) this.editor.Document.UndoRedo.Undo();
	}

	private void undoName3MenuItem_Click(object sender, System.EventArgs e) {
		for (int i=0; i < 3; ++i) this.editor.Document.UndoRedo.Undo();
	}

	private void undoName4MenuItem_Click(object sender, System.EventArgs e) {
		for (int i=0; i < 4; ++i) this.editor.Document.UndoRedo.Undo();
	}

	private void undoName5MenuItem_Click(object sender , System.EventArgs e) {
		for (int i=0; i < 5; ++i) this.editor.Document.UndoRedo.Undo();
	}

	private void windowNoSplitsMenuItem_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e) {
		this.ExecuteAppAction(AppAction.WindowNoSplits);
	}

	private void windowSplitFourWayMenuItem_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e) {
		this.ExecuteAppAction(AppAction.WindowSplitFourWay);
	}

	private void windowSplitHorizontallyMenuItem_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e) {
		this.ExecuteAppAction(AppAction.WindowSplitHorizontally);
	}

	private void windowSplitVerticallyMenuItem_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e) {
		this.ExecuteAppAction(AppAction.WindowSplitVertically);
	}

	private void editor_AutoReplacePerformed(object sender, ActiproSoftware.SyntaxEditor.AutoReplaceEventArgs e) {
		this.WriteLine("AutoReplacePerformed: " + e.ToString());
	}

	private void editor_ContextMenuRequested(object sender, ActiproSoftware.SyntaxEditor.ContextMenuRequestEventArgs e) {
		this.WriteLine("ContextMenuRequested: " + e.MenuLocation.ToString());
	}

	private void editor_CutCopyDrag(object sender, ActiproSoftware.SyntaxEditor.CutCopyDragEventArgs e) {

	}

	private void editor_DocumentIndicatorAdded(object sender, ActiproSoftware.SyntaxEditor.IndicatorEventArgs e) {
		this.WriteLine("IndicatorAdded: " + e.ToString());
	}

	private void editor_DocumentIndicatorRemoved(object sender, ActiproSoftware.SyntaxEditor.IndicatorEventArgs e) {
		this.WriteLine("IndicatorRemoved: " + e.ToString());
	}

	private void editor_DocumentIndicatorResized(object sender, ActiproSoftware.SyntaxEditor.IndicatorEventArgs e) {
		this.WriteLine("IndicatorResized: " + e.ToString());
	}

	private void editor_DocumentModifiedChanged(object sender, System.EventArgs e) {
		this.WriteLine("DocumentModifiedChanged: Modified=" + this.editor.Document.Modified);
	}

	private void editor_DocumentSyntaxLanguageLoaded(object sender, ActiproSoftware.SyntaxEditor.SyntaxLanguageEventArgs e) {
		// Add auto-replace entries for common C# typos
		if (e.Language.Key == "C#") {
			e.Language.AutoReplace.AddRange(new ActiproSoftware.SyntaxEditor.AutoReplaceEntry[] {
				new AutoReplaceEntry("itn", "int"),
				new AutoReplaceEntry("fro", "for"),
				new AutoReplaceEntry("stirng", "string")
				});
		}

		ActiproSoftware.SyntaxEditor.SyntaxLanguageCollection languageCollection = ActiproSoftware.SyntaxEditor.SyntaxLanguage.GetLanguageCollection(e.Language);
		this.WriteLine("SyntaxLanguageLoaded: " + languageCollection.ToString());
	}

	private void editor_DocumentSyntaxLanguageLoading(object sender, ActiproSoftware.SyntaxEditor.SyntaxLanguageEventArgs e) {
		// Replace the semantic parser for C#
		switch (e.Language.Key) {
			case "C#":
				e.Language.SemanticParser = new SemanticCSharpParser();
				break;
		}
		
		ActiproSoftware.SyntaxEditor.SyntaxLanguageCollection languageCollection = ActiproSoftware.SyntaxEditor.SyntaxLanguage.GetLanguageCollection(e.Language);
		this.WriteLine("SyntaxLanguageLoading: " + languageCollection.ToString());
	}

	private void editor_DocumentTextChanged(object sender, ActiproSoftware.SyntaxEditor.DocumentModificationEventArgs e) {

	}

	private void editor_DocumentUndoRedoStateChanged(object sender, System.EventArgs e) {
		this.btnUndo.Enabled = this.editor.Document.UndoRedo.CanUndo;
		this.editUndoButton.Enabled = this.editor.Document.UndoRedo.CanUndo;
		this.btnRedo.Enabled = this.editor.Document.UndoRedo.CanRedo;
		this.editRedoButton.Enabled = this.editor.Document.UndoRedo.CanRedo;
	}

	private void editor_IndicatorMarginClick(object sender, ActiproSoftware.SyntaxEditor.IndicatorMarginClickEventArgs e) {

	}

	private void editor_IncrementalSearch(object sender, ActiproSoftware.SyntaxEditor.IncrementalSearchEventArgs e) {
		string message;
		switch (e.EventType) {
			case ActiproSoftware.SyntaxEditor.IncrementalSearchEventType.Activated:
			case ActiproSoftware.SyntaxEditor.IncrementalSearchEventType.Search:
				if (this.editor.SelectedView.FindReplace.IncrementalSearch.FindText.Length == 0 || e.ResultSet.Count > 0) {
					message = "Incremental Search: " + this.editor.SelectedView.FindReplace.IncrementalSearch.FindText;
					if(this.editor.SelectedView.FindReplace.IncrementalSearch.SearchUp) {
						message = "Reverse " + message;
					}
					this.SetStatusMessage(message);
				}
				else {
					message = "Incremental Search: " + this.editor.SelectedView.FindReplace.IncrementalSearch.FindText + " (not found)";
					if(this.editor.SelectedView.FindReplace.IncrementalSearch.SearchUp) {
						message = "Reverse " + message;
					}
					this.SetStatusMessage(message);
				}
				break;
			case ActiproSoftware.SyntaxEditor.IncrementalSearchEventType.Deactivated:
				this.SetStatusMessage("Ready");
				break;
		}
	}

	private void editor_IntelliPromptMemberListClosing(object sender, System.ComponentModel.CancelEventArgs e) {
		if (e.Cancel) {
			this.WriteLine("IntelliPromptMemberListClosing: (Cancelled)");
		}
		else {
			this.WriteLine("IntelliPromptMemberListClosing: Perform auto-complete for " + this.editor.IntelliPrompt.MemberList.SelectedItem.Text);
		}
	}

	private void editor_IntelliPromptMemberListSelectedItemChanged(object sender, System.EventArgs e) {
		if (this.editor.IntelliPrompt.MemberList.SelectedItem != null) {
			this.WriteLine("IntelliPromptMemberListSelectedItemChanged: " + this.editor.IntelliPrompt.MemberList.SelectedItem.Text);
		}
		else {
			this.WriteLine("IntelliPromptMemberListSelectedItemChanged: (None)");
		}
	}
    }
}
