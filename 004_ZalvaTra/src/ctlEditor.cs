/*
 * Hosts a code editor control in a user control and declares the DevExpress toolbars, menus and
 * status-bar items around it, with Actipro menu items and find/replace options alongside. The
 * constructor runs the designer setup first. Outside design mode it then works out a project
 * folder from the executable's location and a Languages folder beneath it, focuses the editor's
 * first view and loads the "csharp" language resource. Language loading is handed to a static
 * helper on SelveVik.fcSqlEditor, which receives this control's editor and a language name.
 * Disposal releases the designer component container before the base class cleans up.
 */
using System;
using System.IO;
using System.Resources;
using System.Windows.Forms;
using ActiproSoftware.SyntaxEditor;
using ActiproSoftware.WinUICore;

namespace ZalvaTra
{
	public partial class ctlEditor : System.Windows.Forms.UserControl
	{
		private const int EncryptionKey = 5800141;
		/// <summary>
		/// Container that the designer setup may fill with components; Dispose releases it only
		/// when it is not null.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ImageList imageList;
		private System.Windows.Forms.OpenFileDialog openFileDialog;
		/// <summary>
		/// Context menus for undo and redo names, paired with the five undoName and five redoName
		/// menu item fields declared below.
		/// </summary>
		private System.Windows.Forms.ContextMenu undoNames;
		private System.Windows.Forms.ContextMenu redoNames;
		private ActiproSoftware.WinUICore.OwnerDrawMenuItem redoName1MenuItem;
		private ActiproSoftware.WinUICore.OwnerDrawMenuItem redoName2MenuItem;
		private ActiproSoftware.WinUICore.OwnerDrawMenuItem redoName3MenuItem;
		private ActiproSoftware.WinUICore.OwnerDrawMenuItem redoName4MenuItem;
		private ActiproSoftware.WinUICore.OwnerDrawMenuItem redoName5MenuItem;
		private ActiproSoftware.WinUICore.OwnerDrawMenuItem undoName1MenuItem;
		private ActiproSoftware.WinUICore.OwnerDrawMenuItem undoName2MenuItem;
		private ActiproSoftware.WinUICore.OwnerDrawMenuItem undoName3MenuItem;
		private ActiproSoftware.WinUICore.OwnerDrawMenuItem undoName4MenuItem;
		private ActiproSoftware.WinUICore.OwnerDrawMenuItem undoName5MenuItem;
		/// <summary>
		/// Created at field initialization, so it already exists before InitializeComponent runs in
		/// the constructor and stays for the control's whole lifetime.
		/// </summary>
		private ActiproSoftware.SyntaxEditor.FindReplaceOptions findReplaceOptions = new ActiproSoftware.SyntaxEditor.FindReplaceOptions();
		/// <summary>
		/// The SaveFileDialog to use when saving files.
		/// </summary>
		private System.Windows.Forms.SaveFileDialog saveFileDialog;
		/// <summary>
		/// The editor instance that the constructor focuses and that LoadLanguageResource passes to
		/// the language loader; InitializeComponent must create it before either use.
		/// </summary>
		private SelveVik.fcSyntaxEditor editor;
		private System.Windows.Forms.Panel controlContainerPanel;
		private DevExpress.XtraBars.BarDockControl barDockControlTop;
		private DevExpress.XtraBars.BarDockControl barDockControlBottom;
		private DevExpress.XtraBars.BarDockControl barDockControlLeft;
		private DevExpress.XtraBars.BarDockControl barDockControlRight;
		private DevExpress.XtraBars.Bar statusBar;
		private DevExpress.XtraBars.BarButtonItem barButtonItem1;
		private DevExpress.XtraBars.BarStaticItem positionPanel;
		private DevExpress.XtraBars.BarStaticItem languagePanel;
		private DevExpress.XtraBars.BarStaticItem statePanel;
		private DevExpress.XtraBars.BarStaticItem tokenPanel;
		private DevExpress.XtraBars.BarStaticItem hierarchyPanel;
		private DevExpress.XtraBars.BarStaticItem messagePanel;
		private DevExpress.XtraBars.Bar toolbar;
		private DevExpress.XtraBars.BarButtonItem fileNewButton;
		private DevExpress.XtraBars.BarButtonItem fileOpenButton;
		private DevExpress.XtraBars.BarButtonItem fileSaveButton;
		private DevExpress.XtraBars.BarButtonItem filePrintButton;
		private DevExpress.XtraBars.BarButtonItem filePrintPreviewButton;
		private DevExpress.XtraBars.Bar printBar;
		private DevExpress.XtraBars.Bar cutCopyPasteBar;
		private DevExpress.XtraBars.Bar undoRedoBar;
		private DevExpress.XtraBars.Bar findReplaceBar;
		private DevExpress.XtraBars.Bar indentBar;
		private DevExpress.XtraBars.Bar commentBar;
		private DevExpress.XtraBars.Bar bookmarkBar;
		private DevExpress.XtraBars.Bar macroBar;
		private DevExpress.XtraBars.BarButtonItem editCutButton;
		private DevExpress.XtraBars.BarButtonItem editPasteButton;
		private DevExpress.XtraBars.BarButtonItem editCopyButton;
		private DevExpress.XtraBars.BarButtonItem editDeleteButton;
		private DevExpress.XtraBars.BarButtonItem editUndoButton;
		private DevExpress.XtraBars.BarButtonItem editRedoButton;
		private DevExpress.XtraBars.BarButtonItem searchFindReplaceButton;
		private DevExpress.XtraBars.BarButtonItem toolsSpellCheckButton;
		private DevExpress.XtraBars.BarButtonItem editOutdentButton;
		private DevExpress.XtraBars.BarButtonItem editIndentButton;
		private DevExpress.XtraBars.BarButtonItem editCommentSelectionButton;
		private DevExpress.XtraBars.BarButtonItem editUncommentSelectionButton;
		private DevExpress.XtraBars.BarButtonItem editToggleBookmarkButton;
		private DevExpress.XtraBars.BarButtonItem editPreviousBookmarkButton;
		private DevExpress.XtraBars.BarButtonItem editNextBookmarkButton;
		private DevExpress.XtraBars.BarButtonItem editClearBookmarkButton;
		private DevExpress.XtraBars.BarButtonItem toolsMacrosRunButton;
		private DevExpress.XtraBars.BarButtonItem toolsMacrosRecordButton;
		private DevExpress.XtraBars.BarButtonItem toolsMacrosPauseButton;
		private DevExpress.XtraBars.BarButtonItem toolsMacrosCancelButton;
		private DevExpress.XtraBars.BarManager barManager;
		private DevExpress.XtraBars.BarStaticItem controlLabel;
		private DevExpress.XtraBars.BarEditItem cbReportControl;
		private DevExpress.XtraBars.BarStaticItem eventLabel;
		private DevExpress.XtraBars.BarEditItem cbEvent;
		private DevExpress.XtraBars.Bar pEventBar;
		private DevExpress.XtraBars.BarSubItem subFile;
		private DevExpress.XtraBars.BarButtonItem btnNew;
		private DevExpress.XtraBars.BarButtonItem btnOpen;
		private DevExpress.XtraBars.BarButtonItem btnSave;
		private DevExpress.XtraBars.BarButtonItem btnSaveasHTML;
		private DevExpress.XtraBars.BarButtonItem btnSaveasRTF;
		private DevExpress.XtraBars.BarButtonItem btnPrint;
		private DevExpress.XtraBars.BarButtonItem btnPageSetup;
		private DevExpress.XtraBars.BarButtonItem btnPrintPreview;
		private DevExpress.XtraBars.BarSubItem subEdit;
		private DevExpress.XtraBars.BarButtonItem btnUndo;
		private DevExpress.XtraBars.BarButtonItem btnRedo;
		private DevExpress.XtraBars.BarButtonItem btnCut;
		private DevExpress.XtraBars.BarButtonItem btnCopy;
		private DevExpress.XtraBars.BarButtonItem btnPaste;
		private DevExpress.XtraBars.BarButtonItem btnDelete;
		private DevExpress.XtraBars.BarButtonItem btnIndent;
		private DevExpress.XtraBars.BarButtonItem btnOutdent;
		private DevExpress.XtraBars.BarButtonItem btnCommentSelection;
		private DevExpress.XtraBars.BarButtonItem btnUncommentSelection;
		private DevExpress.XtraBars.BarButtonItem btnMakeUppercase;
		private DevExpress.XtraBars.BarButtonItem btnMakeLowercase;
		private DevExpress.XtraBars.BarButtonItem btnDeleteHorizontalWhitespace;
		private DevExpress.XtraBars.BarButtonItem btnMarkLineModifications;
		private DevExpress.XtraBars.BarButtonItem btnHighlightCurrentLine;
		private DevExpress.XtraBars.BarSubItem subBookmarks;
		private DevExpress.XtraBars.BarButtonItem btnToggleBookmark;
		private DevExpress.XtraBars.BarButtonItem btnEnableBookmark;
		private DevExpress.XtraBars.BarButtonItem btnPreviousBookmark;
		private DevExpress.XtraBars.BarButtonItem btnNextBookmark;
		private DevExpress.XtraBars.BarButtonItem btnClearBookmarks;
		private DevExpress.XtraBars.BarSubItem subSearch;
		private DevExpress.XtraBars.BarButtonItem btnFindMark;
		private DevExpress.XtraBars.BarButtonItem btnReplace;
		private DevExpress.XtraBars.BarButtonItem btnIncrementalSearch;
		private DevExpress.XtraBars.BarButtonItem btnReverseIncrementalSearch;
		private DevExpress.XtraBars.BarButtonItem btnGoToLine;
		private DevExpress.XtraBars.BarSubItem subOutlining;
		private DevExpress.XtraBars.BarButtonItem btnHideSelection;
		private DevExpress.XtraBars.BarButtonItem btnToggleOutliningExpansion;
		private DevExpress.XtraBars.BarButtonItem btnToggleAllOutlining;
		private DevExpress.XtraBars.BarButtonItem btnStopOutlining;
		private DevExpress.XtraBars.BarButtonItem btnStopHidingCurrent;
		private DevExpress.XtraBars.BarButtonItem btnStartAutomaticOutlining;
		private DevExpress.XtraBars.BarSubItem subLanguage;
		private DevExpress.XtraBars.BarButtonItem btnLoadfromEncryptedXML;
		private DevExpress.XtraBars.BarButtonItem btnSavetoEncryptedXML;
		private DevExpress.XtraBars.BarButtonItem btnDynamicallyCreate;
		private DevExpress.XtraBars.BarButtonItem btnReparseDocument;
		private DevExpress.XtraBars.BarButtonItem btnNone;
		private DevExpress.XtraBars.BarButtonItem btnBatchFile;
		private DevExpress.XtraBars.BarButtonItem btnC;
		private DevExpress.XtraBars.BarButtonItem btnCSS;
		private DevExpress.XtraBars.BarButtonItem btnHTML;
		private DevExpress.XtraBars.BarButtonItem btnINIFile;
		private DevExpress.XtraBars.BarButtonItem btnJava;
		private DevExpress.XtraBars.BarButtonItem btnJScript;
		private DevExpress.XtraBars.BarButtonItem btnPerl;
		private DevExpress.XtraBars.BarButtonItem btnPHP;
		private DevExpress.XtraBars.BarButtonItem btnPython;
		private DevExpress.XtraBars.BarButtonItem btnSQL;
		private DevExpress.XtraBars.BarButtonItem btnVBNET;
		private DevExpress.XtraBars.BarButtonItem btnVBScript;
		private DevExpress.XtraBars.BarButtonItem btnXML;
		private DevExpress.XtraBars.BarButtonItem btnCustom;
		private DevExpress.XtraBars.BarSubItem subTools;
		private DevExpress.XtraBars.BarButtonItem btnHighlightingStyleEditor;
		private DevExpress.XtraBars.BarButtonItem btnSpellCheck;
		private DevExpress.XtraBars.BarSubItem subMacros;
		private DevExpress.XtraBars.BarButtonItem btnRunMacro;
		private DevExpress.XtraBars.BarButtonItem btnRecordMacro;
		private DevExpress.XtraBars.BarButtonItem btnPauseRecording;
		private DevExpress.XtraBars.BarButtonItem btnCancelRecording;
		private DevExpress.XtraBars.BarButtonItem btnSingleLineModeDemo;
		private DevExpress.XtraBars.BarSubItem subWindow;
		private DevExpress.XtraBars.BarButtonItem btnSplitHorizontally;
		private DevExpress.XtraBars.BarButtonItem btnSplitVertically;
		private DevExpress.XtraBars.BarButtonItem btnSplitFourWay;
		private DevExpress.XtraBars.BarButtonItem btnNoSplits;
		private DevExpress.XtraBars.BarSubItem subHelp;
		private DevExpress.XtraBars.BarButtonItem btnAboutSyntaxEditor;
		private DevExpress.XtraBars.PopupMenu mainMenu;
		private DevExpress.XtraEditors.Repository.RepositoryItemComboBox reportControlCombobox;
		private DevExpress.XtraEditors.Repository.RepositoryItemComboBox eventBox;
		private DevExpress.XtraBars.BarEditItem barEditItem1;
		private DevExpress.XtraEditors.Repository.RepositoryItemComboBox repositoryItemComboBox1;
		private System.Windows.Forms.Panel uiToolBarDockAreaPanel;
		private System.EventHandler controlChangedHandler;
		private System.EventHandler eventChangedHandler;
		/// <summary>
		/// Set by the constructor to the executable's folder, or two levels above it when that
		/// folder is a debug or release output folder; keeps its initial value in design mode.
		/// </summary>
		private string projectPath = "";
		/// <summary>
		/// Languages folder path with a trailing separator, built from projectPath; assigned only
		/// outside design mode.
		/// </summary>
		private string languagePath = "";

		/// <summary>
		/// Builds the control, resolves the project and language folders, and loads the default
		/// language so the editor is ready to use as soon as it is shown.
		/// </summary>
		public ctlEditor()
		{
			// Must come first: the editor and bar fields stay null until this runs, and the later
			// Focus and language-load calls both use the editor.
			this.InitializeComponent();

			// In the designer, skip the file-system path work, the focusing and the language
			// loading.
			if (this.DesignMode)
				return;
    
			// Example: an executable at C:\App\bin\Debug\App.exe gives C:\App\bin\Debug here and
			// "debug" below, and the match then resolves C:\App\bin\Debug\..\..\ to C:\App\, so
			// the Languages folder becomes C:\App\Languages\. Any other last folder name, such as
			// bin, leaves the executable's folder as projectPath.
			this.projectPath = System.IO.Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath);
			// ToLower makes the Debug/Release check case-insensitive, so "Release" and "DEBUG"
			// match too; only the final folder name is compared, never the rest of the path.
			string lowerPath = System.IO.Path.GetFileName(projectPath).ToLower();
			// parse back if debug or release
			if ((lowerPath=="debug") || (lowerPath=="release"))
				this.projectPath = System.IO.Path.GetFullPath(this.projectPath + @"\..\..\");
            
			// The Languages folder under projectPath, with a trailing separator: from the example
			// above this gives C:\App\bin\Debug\Languages\.
			this.languagePath = System.IO.Path.Combine(this.projectPath, "Languages") + System.IO.Path.DirectorySeparatorChar;
			// Gives keyboard focus to the editor's first view so typing goes there; this expects
			// the editor to have at least one view after InitializeComponent.
			this.editor.Views[0].Focus();
            
			// Loads the C# language as the default; callers can switch to another language later
			// through LoadLanguageResource.
			this.LoadLanguageResource("csharp");
            
		}

		/// <summary>
		/// Public entry point for changing the editor's language: it passes this control's editor
		/// and the language name straight to the static loader and adds no checks of its own, so
		/// null or unknown names are left entirely to that loader.
		/// </summary>
		public void LoadLanguageResource(string language)
		{
			SelveVik.fcSqlEditor.LoadLanguageResource(this.editor, language);

		}

		#region Clean Up Resources

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// components is null when the designer created no container, and this check avoids a
			// null reference in that case; the container is released only on explicit disposal,
			// not when called from a finalizer.
			if(disposing && this.components!=null)
				this.components.Dispose();
			
			// Always runs, so the base UserControl disposes its child controls and window handle
			// even when components is null or disposing is false.
			base.Dispose(disposing);
		}

		#endregion
	}
}
