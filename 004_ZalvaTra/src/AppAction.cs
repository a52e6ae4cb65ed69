/*
 * Two plain enumerations, one for the editor's commands and one for its languages. No explicit
 * values are given, so members number from zero in declared order, and inserting a member shifts
 * every later value wherever one is stored or cast.
 */
namespace ZalvaTra
{
	/// <summary>
	/// The editor's menu and toolbar commands; ctlEditor.ExecuteAppAction carries them out.
	/// </summary>
	public enum AppAction
	{
		EditClearBookmarks,
		EditCommentSelection,
		EditCopy,
		EditCut,
		EditDelete,
		EditDeleteHorizontalWhitespace,
		EditEnableBookmark,
		EditIndent,
		EditMakeLowercase,
		EditMakeUppercase,
		EditNextBookmark,
		EditOutdent,
		EditPaste,
		EditPreviousBookmark,
		EditRedo,
		EditToggleBookmark,
		EditUncommentSelection,
		EditUndo,
		FileNew,
		FileOpen,
		FilePageSetup,
		FilePrint,
		FilePrintPreview,
		FileSave,
		FileSaveAsHtml,
		FileSaveAsRtf,
		OutliningHideSelection,
		OutliningStartAutomaticOutlining,
		OutliningStopHidingCurrent,
		OutliningStopOutlining,
		OutliningToggleAllOutlining,
		OutliningToggleOutliningExpansion,
		SearchFind,
		SearchReplace,
		ToolsHighlightingStyleEditor,
		ToolsMacrosCancel,
		ToolsMacrosPause,
		ToolsMacrosRecord,
		ToolsMacrosRun,
		ToolsSingleLineModeDemo,
		ToolsSpellCheck,
		WindowNoSplits,
		WindowSplitFourWay,
		WindowSplitHorizontally,
		WindowSplitVertically
	}

	/// <summary>
	/// The languages the editor's Language menu offers.
	/// </summary>
	public enum Language
	{
		/// <summary>
		/// None is zero, the default value of any Language field that is never set.
		/// </summary>
		None,
		BatchFile,
		CSharp,
		CSS,
		HTML,
		INIFile,
		Java,
		JScript,
		Perl,
		PHP,
		Python,
		SQL,
		VBDotNet,
		VBScript,
		XML,
		Custom
	}
}
