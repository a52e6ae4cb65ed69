using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing.Design;
using System.Drawing.Imaging;
using System.Resources;
using DevExpress.XtraBars;
using ZalvaTra;
using DevExpress.XtraTab;
using System.IO;
using DevExpress.XtraPrinting;
using DevExpress.XtraPrintingLinks;
using DevExpress.Data;
using System.Collections.Generic;
using System.Windows;
using System;

namespace ZalvaTra
{
	#region ctlEditor

	public partial class ctlEditor : System.Windows.Forms.UserControl
	{
		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ctlEditor));
			ActiproSoftware.SyntaxEditor.Document document1 = new ActiproSoftware.SyntaxEditor.Document();
			this.redoNames = new System.Windows.Forms.ContextMenu();
			this.redoName1MenuItem = new ActiproSoftware.WinUICore.OwnerDrawMenuItem();
			this.redoName2MenuItem = new ActiproSoftware.WinUICore.OwnerDrawMenuItem();
			this.redoName3MenuItem = new ActiproSoftware.WinUICore.OwnerDrawMenuItem();
			this.redoName4MenuItem = new ActiproSoftware.WinUICore.OwnerDrawMenuItem();
			this.redoName5MenuItem = new ActiproSoftware.WinUICore.OwnerDrawMenuItem();
			this.undoNames = new System.Windows.Forms.ContextMenu();
			this.undoName1MenuItem = new ActiproSoftware.WinUICore.OwnerDrawMenuItem();
			this.undoName2MenuItem = new ActiproSoftware.WinUICore.OwnerDrawMenuItem();
			this.undoName3MenuItem = new ActiproSoftware.WinUICore.OwnerDrawMenuItem();
			this.undoName4MenuItem = new ActiproSoftware.WinUICore.OwnerDrawMenuItem();
			this.undoName5MenuItem = new ActiproSoftware.WinUICore.OwnerDrawMenuItem();
			this.imageList = new System.Windows.Forms.ImageList(this.components);
			this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
			this.editor = new SelveVik.fcSyntaxEditor();
			this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
			this.controlContainerPanel = new System.Windows.Forms.Panel();
			this.uiToolBarDockAreaPanel = new System.Windows.Forms.Panel();
			this.barManager = new DevExpress.XtraBars.BarManager(this.components);
			this.mainMenu = new DevExpress.XtraBars.PopupMenu(this.components);
			this.subFile = new DevExpress.XtraBars.BarSubItem();
			this.btnSave = new DevExpress.XtraBars.BarButtonItem();
			this.btnSaveasHTML = new DevExpress.XtraBars.BarButtonItem();
			this.btnSaveasRTF = new DevExpress.XtraBars.BarButtonItem();
			this.btnPrint = new DevExpress.XtraBars.BarButtonItem();
			this.btnPageSetup = new DevExpress.XtraBars.BarButtonItem();
			this.btnPrintPreview = new DevExpress.XtraBars.BarButtonItem();
			this.subEdit = new DevExpress.XtraBars.BarSubItem();
			this.btnUndo = new DevExpress.XtraBars.BarButtonItem();
			this.btnRedo = new DevExpress.XtraBars.BarButtonItem();
			this.btnCut = new DevExpress.XtraBars.BarButtonItem();
			this.btnCopy = new DevExpress.XtraBars.BarButtonItem();
			this.btnPaste = new DevExpress.XtraBars.BarButtonItem();
			this.btnDelete = new DevExpress.XtraBars.BarButtonItem();
			this.btnIndent = new DevExpress.XtraBars.BarButtonItem();
			this.btnOutdent = new DevExpress.XtraBars.BarButtonItem();
			this.btnCommentSelection = new DevExpress.XtraBars.BarButtonItem();
			this.btnUncommentSelection = new DevExpress.XtraBars.BarButtonItem();
			this.btnMakeUppercase = new DevExpress.XtraBars.BarButtonItem();
			this.btnMakeLowercase = new DevExpress.XtraBars.BarButtonItem();
			this.btnDeleteHorizontalWhitespace = new DevExpress.XtraBars.BarButtonItem();
			this.btnMarkLineModifications = new DevExpress.XtraBars.BarButtonItem();
			this.btnHighlightCurrentLine = new DevExpress.XtraBars.BarButtonItem();
			this.subBookmarks = new DevExpress.XtraBars.BarSubItem();
			this.btnToggleBookmark = new DevExpress.XtraBars.BarButtonItem();
			this.btnEnableBookmark = new DevExpress.XtraBars.BarButtonItem();
			this.btnPreviousBookmark = new DevExpress.XtraBars.BarButtonItem();
			this.btnNextBookmark = new DevExpress.XtraBars.BarButtonItem();
			this.btnClearBookmarks = new DevExpress.XtraBars.BarButtonItem();
			this.subSearch = new DevExpress.XtraBars.BarSubItem();
			this.btnFindMark = new DevExpress.XtraBars.BarButtonItem();
			this.btnReplace = new DevExpress.XtraBars.BarButtonItem();
			this.btnIncrementalSearch = new DevExpress.XtraBars.BarButtonItem();
			this.btnReverseIncrementalSearch = new DevExpress.XtraBars.BarButtonItem();
			this.btnGoToLine = new DevExpress.XtraBars.BarButtonItem();
			this.subOutlining = new DevExpress.XtraBars.BarSubItem();
			this.btnHideSelection = new DevExpress.XtraBars.BarButtonItem();
			this.btnToggleOutliningExpansion = new DevExpress.XtraBars.BarButtonItem();
			this.btnToggleAllOutlining = new DevExpress.XtraBars.BarButtonItem();
			this.btnStopOutlining = new DevExpress.XtraBars.BarButtonItem();
			this.btnStopHidingCurrent = new DevExpress.XtraBars.BarButtonItem();
			this.btnStartAutomaticOutlining = new DevExpress.XtraBars.BarButtonItem();
			this.subTools = new DevExpress.XtraBars.BarSubItem();
			this.btnHighlightingStyleEditor = new DevExpress.XtraBars.BarButtonItem();
			this.btnSpellCheck = new DevExpress.XtraBars.BarButtonItem();
			this.subMacros = new DevExpress.XtraBars.BarSubItem();
			this.btnRunMacro = new DevExpress.XtraBars.BarButtonItem();
			this.btnRecordMacro = new DevExpress.XtraBars.BarButtonItem();
			this.btnPauseRecording = new DevExpress.XtraBars.BarButtonItem();
			this.btnCancelRecording = new DevExpress.XtraBars.BarButtonItem();
			this.btnSingleLineModeDemo = new DevExpress.XtraBars.BarButtonItem();
			this.subWindow = new DevExpress.XtraBars.BarSubItem();
			this.btnSplitHorizontally = new DevExpress.XtraBars.BarButtonItem();
			this.btnSplitVertically = new DevExpress.XtraBars.BarButtonItem();
			this.btnSplitFourWay = new DevExpress.XtraBars.BarButtonItem();
			this.btnNoSplits = new DevExpress.XtraBars.BarButtonItem();
			this.toolbar = new DevExpress.XtraBars.Bar();
			this.fileNewButton = new DevExpress.XtraBars.BarButtonItem();
			this.fileOpenButton = new DevExpress.XtraBars.BarButtonItem();
			this.fileSaveButton = new DevExpress.XtraBars.BarButtonItem();
			this.statusBar = new DevExpress.XtraBars.Bar();
			this.positionPanel = new DevExpress.XtraBars.BarStaticItem();
			this.languagePanel = new DevExpress.XtraBars.BarStaticItem();
			this.statePanel = new DevExpress.XtraBars.BarStaticItem();
			this.tokenPanel = new DevExpress.XtraBars.BarStaticItem();
			this.hierarchyPanel = new DevExpress.XtraBars.BarStaticItem();
			this.messagePanel = new DevExpress.XtraBars.BarStaticItem();
			this.printBar = new DevExpress.XtraBars.Bar();
			this.filePrintButton = new DevExpress.XtraBars.BarButtonItem();
			this.filePrintPreviewButton = new DevExpress.XtraBars.BarButtonItem();
			this.cutCopyPasteBar = new DevExpress.XtraBars.Bar();
			this.editCutButton = new DevExpress.XtraBars.BarButtonItem();
			this.editPasteButton = new DevExpress.XtraBars.BarButtonItem();
			this.editCopyButton = new DevExpress.XtraBars.BarButtonItem();
			this.editDeleteButton = new DevExpress.XtraBars.BarButtonItem();
			this.undoRedoBar = new DevExpress.XtraBars.Bar();
			this.editUndoButton = new DevExpress.XtraBars.BarButtonItem();
			this.editRedoButton = new DevExpress.XtraBars.BarButtonItem();
			this.findReplaceBar = new DevExpress.XtraBars.Bar();
			this.searchFindReplaceButton = new DevExpress.XtraBars.BarButtonItem();
			this.toolsSpellCheckButton = new DevExpress.XtraBars.BarButtonItem();
			this.indentBar = new DevExpress.XtraBars.Bar();
			this.editOutdentButton = new DevExpress.XtraBars.BarButtonItem();
			this.editIndentButton = new DevExpress.XtraBars.BarButtonItem();
			this.commentBar = new DevExpress.XtraBars.Bar();
			this.editCommentSelectionButton = new DevExpress.XtraBars.BarButtonItem();
			this.editUncommentSelectionButton = new DevExpress.XtraBars.BarButtonItem();
			this.bookmarkBar = new DevExpress.XtraBars.Bar();
			this.editToggleBookmarkButton = new DevExpress.XtraBars.BarButtonItem();
			this.editPreviousBookmarkButton = new DevExpress.XtraBars.BarButtonItem();
			this.editNextBookmarkButton = new DevExpress.XtraBars.BarButtonItem();
			this.editClearBookmarkButton = new DevExpress.XtraBars.BarButtonItem();
			this.macroBar = new DevExpress.XtraBars.Bar();
			this.toolsMacrosRunButton = new DevExpress.XtraBars.BarButtonItem();
			this.toolsMacrosRecordButton = new DevExpress.XtraBars.BarButtonItem();
			this.toolsMacrosPauseButton = new DevExpress.XtraBars.BarButtonItem();
			this.toolsMacrosCancelButton = new DevExpress.XtraBars.BarButtonItem();
			this.pEventBar = new DevExpress.XtraBars.Bar();
			this.controlLabel = new DevExpress.XtraBars.BarStaticItem();
			this.cbReportControl = new DevExpress.XtraBars.BarEditItem();
			this.reportControlCombobox = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
			this.eventLabel = new DevExpress.XtraBars.BarStaticItem();
			this.cbEvent = new DevExpress.XtraBars.BarEditItem();
			this.eventBox = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
			this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
			this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
			this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
			this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
			this.barButtonItem1 = new DevExpress.XtraBars.BarButtonItem();
			this.btnNew = new DevExpress.XtraBars.BarButtonItem();
			this.btnOpen = new DevExpress.XtraBars.BarButtonItem();
			this.subLanguage = new DevExpress.XtraBars.BarSubItem();
			this.btnLoadfromEncryptedXML = new DevExpress.XtraBars.BarButtonItem();
			this.btnSavetoEncryptedXML = new DevExpress.XtraBars.BarButtonItem();
			this.btnDynamicallyCreate = new DevExpress.XtraBars.BarButtonItem();
			this.btnReparseDocument = new DevExpress.XtraBars.BarButtonItem();
			this.btnNone = new DevExpress.XtraBars.BarButtonItem();
			this.btnBatchFile = new DevExpress.XtraBars.BarButtonItem();
			this.btnC = new DevExpress.XtraBars.BarButtonItem();
			this.btnCSS = new DevExpress.XtraBars.BarButtonItem();
			this.btnHTML = new DevExpress.XtraBars.BarButtonItem();
			this.btnINIFile = new DevExpress.XtraBars.BarButtonItem();
			this.btnJava = new DevExpress.XtraBars.BarButtonItem();
			this.btnJScript = new DevExpress.XtraBars.BarButtonItem();
			this.btnPerl = new DevExpress.XtraBars.BarButtonItem();
			this.btnPHP = new DevExpress.XtraBars.BarButtonItem();
			this.btnPython = new DevExpress.XtraBars.BarButtonItem();
			this.btnSQL = new DevExpress.XtraBars.BarButtonItem();
			this.btnVBNET = new DevExpress.XtraBars.BarButtonItem();
			this.btnVBScript = new DevExpress.XtraBars.BarButtonItem();
			this.btnXML = new DevExpress.XtraBars.BarButtonItem();
			this.btnCustom = new DevExpress.XtraBars.BarButtonItem();
			this.subHelp = new DevExpress.XtraBars.BarSubItem();
			this.btnAboutSyntaxEditor = new DevExpress.XtraBars.BarButtonItem();
			this.barEditItem1 = new DevExpress.XtraBars.BarEditItem();
			this.repositoryItemComboBox1 = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
			this.controlContainerPanel.SuspendLayout();
			this.uiToolBarDockAreaPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.barManager)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.mainMenu)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.reportControlCombobox)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.eventBox)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.repositoryItemComboBox1)).BeginInit();
			this.SuspendLayout();
			// 
			// redoNames
			// 
			this.redoNames.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.redoName1MenuItem,
            this.redoName2MenuItem,
            this.redoName3MenuItem,
            this.redoName4MenuItem,
            this.redoName5MenuItem});
			this.redoNames.Popup += new System.EventHandler(this.redoNamesMenuItem_Popup);
			// 
			// redoName1MenuItem
			// 
			this.redoName1MenuItem.Index = 0;
			this.redoName1MenuItem.OwnerDraw = true;
			this.redoName1MenuItem.Text = "Redo1";
			this.redoName1MenuItem.Click += new System.EventHandler(this.redoName1MenuItem_Click);
			// 
			// redoName2MenuItem
			// 
			this.redoName2MenuItem.Index = 1;
			this.redoName2MenuItem.OwnerDraw = true;
			this.redoName2MenuItem.Text = "Redo2";
			this.redoName2MenuItem.Click += new System.EventHandler(this.redoName2MenuItem_Click);
			// 
			// redoName3MenuItem
			// 
			this.redoName3MenuItem.Index = 2;
			this.redoName3MenuItem.OwnerDraw = true;
			this.redoName3MenuItem.Text = "Redo3";
			this.redoName3MenuItem.Click += new System.EventHandler(this.redoName3MenuItem_Click);
			// 
			// redoName4MenuItem
			// 
			this.redoName4MenuItem.Index = 3;
			this.redoName4MenuItem.OwnerDraw = true;
			this.redoName4MenuItem.Text = "Redo4";
			this.redoName4MenuItem.Click += new System.EventHandler(this.redoName4MenuItem_Click);
			// 
			// redoName5MenuItem
			// 
			this.redoName5MenuItem.Index = 4;
			this.redoName5MenuItem.OwnerDraw = true;
			this.redoName5MenuItem.Text = "Redo5";
			this.redoName5MenuItem.Click += new System.EventHandler(this.redoName5MenuItem_Click);
			// 
			// undoNames
			// 
			this.undoNames.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.undoName1MenuItem,
            this.undoName2MenuItem,
            this.undoName3MenuItem,
            this.undoName4MenuItem,
            this.undoName5MenuItem});
			this.undoNames.Popup += new System.EventHandler(this.undoNamesMenuItem_Popup);
			// 
			// undoName1MenuItem
			// 
			this.undoName1MenuItem.Index = 0;
			this.undoName1MenuItem.OwnerDraw = true;
			this.undoName1MenuItem.Text = "Undo1";
			this.undoName1MenuItem.Click += new System.EventHandler(this.undoName1MenuItem_Click);
			// 
			// undoName2MenuItem
			// 
			this.undoName2MenuItem.Index = 1;
			this.undoName2MenuItem.OwnerDraw = true;
			this.undoName2MenuItem.Text = "Undo2";
			this.undoName2MenuItem.Click += new System.EventHandler(this.undoName2MenuItem_Click);
			// 
			// undoName3MenuItem
			// 
			this.undoName3MenuItem.Index = 2;
			this.undoName3MenuItem.OwnerDraw = true;
			this.undoName3MenuItem.Text = "Undo3";
			this.undoName3MenuItem.Click += new System.EventHandler(this.undoName3MenuItem_Click);
			// 
			// undoName4MenuItem
			// 
			this.undoName4MenuItem.Index = 3;
			this.undoName4MenuItem.OwnerDraw = true;
			this.undoName4MenuItem.Text = "Undo4";
			this.undoName4MenuItem.Click += new System.EventHandler(this.undoName4MenuItem_Click);
			// 
			// undoName5MenuItem
			// 
			this.undoName5MenuItem.Index = 4;
			this.undoName5MenuItem.OwnerDraw = true;
			this.undoName5MenuItem.Text = "Undo5";
			this.undoName5MenuItem.Click += new System.EventHandler(this.undoName5MenuItem_Click);
			// 
			// imageList
			// 
			this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
			this.imageList.TransparentColor = System.Drawing.Color.Transparent;
			this.imageList.Images.SetKeyName(0, "");
			this.imageList.Images.SetKeyName(1, "");
			this.imageList.Images.SetKeyName(2, "");
			this.imageList.Images.SetKeyName(3, "");
			this.imageList.Images.SetKeyName(4, "");
			this.imageList.Images.SetKeyName(5, "");
			this.imageList.Images.SetKeyName(6, "");
			this.imageList.Images.SetKeyName(7, "");
			this.imageList.Images.SetKeyName(8, "");
			this.imageList.Images.SetKeyName(9, "");
			this.imageList.Images.SetKeyName(10, "");
			this.imageList.Images.SetKeyName(11, "");
			this.imageList.Images.SetKeyName(12, "");
			this.imageList.Images.SetKeyName(13, "");
			this.imageList.Images.SetKeyName(14, "");
			this.imageList.Images.SetKeyName(15, "");
			this.imageList.Images.SetKeyName(16, "");
			this.imageList.Images.SetKeyName(17, "");
			this.imageList.Images.SetKeyName(18, "");
			this.imageList.Images.SetKeyName(19, "");
			this.imageList.Images.SetKeyName(20, "");
			this.imageList.Images.SetKeyName(21, "");
			this.imageList.Images.SetKeyName(22, "");
			this.imageList.Images.SetKeyName(23, "");
			this.imageList.Images.SetKeyName(24, "");
			this.imageList.Images.SetKeyName(25, "");
			this.imageList.Images.SetKeyName(26, "");
			// 
			// editor
			// 
			this.editor.Border = new ActiproSoftware.Drawing.SimpleBorder(ActiproSoftware.Drawing.SimpleBorderStyle.Flat, System.Drawing.SystemColors.ControlDark);
			this.editor.BracketHighlightingVisible = true;
			this.editor.Dock = System.Windows.Forms.DockStyle.Fill;
			document1.LineModificationMarkingEnabled = true;
			document1.Outlining.Mode = ActiproSoftware.SyntaxEditor.OutliningMode.Automatic;
			this.editor.Document = document1;
			this.editor.IndicatorMarginBackgroundFill = new ActiproSoftware.Drawing.TwoColorLinearGradient(System.Drawing.Color.FromArgb(((int)(((byte)(227)))), ((int)(((byte)(211)))), ((int)(((byte)(156))))), System.Drawing.Color.White, 0F, ActiproSoftware.Drawing.TwoColorLinearGradientStyle.Horizontal, ActiproSoftware.Drawing.BackgroundFillRotationType.None);
			this.editor.LineNumberMarginVisible = true;
			this.editor.Location = new System.Drawing.Point(0, 0);
			this.editor.Name = "editor";
			this.barManager.SetPopupContextMenu(this.editor, this.mainMenu);
			this.editor.Size = new System.Drawing.Size(800, 457);
			this.editor.TabIndex = 0;
			this.editor.AutoReplacePerformed += new ActiproSoftware.SyntaxEditor.AutoReplaceEventHandler(this.editor_AutoReplacePerformed);
			this.editor.SelectedViewChanged += new System.EventHandler(this.editor_SelectedViewChanged);
			this.editor.PasteDragDrop += new ActiproSoftware.SyntaxEditor.PasteDragDropEventHandler(this.editor_PasteDragDrop);
			this.editor.OverwriteModeChanged += new System.EventHandler(this.editor_OverwriteModeChanged);
			this.editor.DocumentTextChanged += new ActiproSoftware.SyntaxEditor.DocumentModificationEventHandler(this.editor_DocumentTextChanged);
			this.editor.ViewSplitAdded += new ActiproSoftware.SyntaxEditor.SyntaxEditorSplitEventHandler(this.editor_ViewSplitAdded);
			this.editor.KeyTyping += new ActiproSoftware.SyntaxEditor.KeyTypingEventHandler(this.editor_KeyTyping);
			this.editor.TokenMouseHover += new ActiproSoftware.SyntaxEditor.TokenMouseEventHandler(this.editor_TokenMouseHover);
			this.editor.DocumentSyntaxLanguageLoaded += new ActiproSoftware.SyntaxEditor.SyntaxLanguageEventHandler(this.editor_DocumentSyntaxLanguageLoaded);
			this.editor.SmartIndent += new ActiproSoftware.SyntaxEditor.SmartIndentEventHandler(this.editor_SmartIndent);
			this.editor.MouseEnter += new System.EventHandler(this.editor_MouseEnter);
			this.editor.TokenMouseLeave += new ActiproSoftware.SyntaxEditor.TokenMouseEventHandler(this.editor_TokenMouseLeave);
			this.editor.DocumentIndicatorResized += new ActiproSoftware.SyntaxEditor.IndicatorEventHandler(this.editor_DocumentIndicatorResized);
			this.editor.IndicatorMarginClick += new ActiproSoftware.SyntaxEditor.IndicatorMarginClickEventHandler(this.editor_IndicatorMarginClick);
			this.editor.DocumentIndicatorRemoved += new ActiproSoftware.SyntaxEditor.IndicatorEventHandler(this.editor_DocumentIndicatorRemoved);
			this.editor.TokenMouseDown += new ActiproSoftware.SyntaxEditor.TokenMouseEventHandler(this.editor_TokenMouseDown);
			this.editor.ViewSplitRemoved += new ActiproSoftware.SyntaxEditor.SyntaxEditorSplitEventHandler(this.editor_ViewSplitRemoved);
			this.editor.ContextMenuRequested += new ActiproSoftware.SyntaxEditor.ContextMenuRequestEventHandler(this.editor_ContextMenuRequested);
			this.editor.DocumentModifiedChanged += new System.EventHandler(this.editor_DocumentModifiedChanged);
			this.editor.CutCopyDrag += new ActiproSoftware.SyntaxEditor.CutCopyDragEventHandler(this.editor_CutCopyDrag);
			this.editor.SelectionChanged += new ActiproSoftware.SyntaxEditor.SelectionEventHandler(this.editor_SelectionChanged);
			this.editor.DocumentSyntaxLanguageLoading += new ActiproSoftware.SyntaxEditor.SyntaxLanguageEventHandler(this.editor_DocumentSyntaxLanguageLoading);
			this.editor.TokenMouseEnter += new ActiproSoftware.SyntaxEditor.TokenMouseEventHandler(this.editor_TokenMouseEnter);
			this.editor.MacroRecordingStateChanged += new System.EventHandler(this.editor_MacroRecordingStateChanged);
			this.editor.IntelliPromptMemberListClosing += new System.ComponentModel.CancelEventHandler(this.editor_IntelliPromptMemberListClosing);
			this.editor.IncrementalSearch += new ActiproSoftware.SyntaxEditor.IncrementalSearchEventHandler(this.editor_IncrementalSearch);
			this.editor.ViewSplitMoved += new ActiproSoftware.SyntaxEditor.SyntaxEditorSplitEventHandler(this.editor_ViewSplitMoved);
			this.editor.DocumentIndicatorAdded += new ActiproSoftware.SyntaxEditor.IndicatorEventHandler(this.editor_DocumentIndicatorAdded);
			this.editor.Trigger += new ActiproSoftware.SyntaxEditor.TriggerEventHandler(this.editor_Trigger);
			this.editor.IntelliPromptMemberListSelectedItemChanged += new System.EventHandler(this.editor_IntelliPromptMemberListSelectedItemChanged);
			// 
			// controlContainerPanel
			// 
			this.controlContainerPanel.Controls.Add(this.editor);
			this.controlContainerPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.controlContainerPanel.Location = new System.Drawing.Point(0, 0);
			this.controlContainerPanel.Name = "controlContainerPanel";
			this.barManager.SetPopupContextMenu(this.controlContainerPanel, this.mainMenu);
			this.controlContainerPanel.Size = new System.Drawing.Size(800, 457);
			this.controlContainerPanel.TabIndex = 8;
			// 
			// uiToolBarDockAreaPanel
			// 
			this.uiToolBarDockAreaPanel.Controls.Add(this.controlContainerPanel);
			this.uiToolBarDockAreaPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.uiToolBarDockAreaPanel.Location = new System.Drawing.Point(0, 54);
			this.uiToolBarDockAreaPanel.Name = "uiToolBarDockAreaPanel";
			this.uiToolBarDockAreaPanel.Size = new System.Drawing.Size(800, 457);
			this.uiToolBarDockAreaPanel.TabIndex = 13;
			// 
			// barManager
			// 
			this.barManager.AllowCustomization = false;
			this.barManager.AllowMoveBarOnToolbar = false;
			this.barManager.AllowQuickCustomization = false;
			this.barManager.AllowShowToolbarsPopup = false;
			this.barManager.Bars.AddRange(new DevExpress.XtraBars.Bar[] {
            this.toolbar,
            this.statusBar,
            this.printBar,
            this.cutCopyPasteBar,
            this.undoRedoBar,
            this.findReplaceBar,
            this.indentBar,
            this.commentBar,
            this.bookmarkBar,
            this.macroBar,
            this.pEventBar});
			this.barManager.Categories.AddRange(new DevExpress.XtraBars.BarManagerCategory[] {
            new DevExpress.XtraBars.BarManagerCategory("File", new System.Guid("12105853-1454-44a8-b3d1-b03101cb0d72")),
            new DevExpress.XtraBars.BarManagerCategory("popupMenu1", new System.Guid("af7af854-b47f-4349-819a-52678fb9a951"))});
			this.barManager.DockControls.Add(this.barDockControlTop);
			this.barManager.DockControls.Add(this.barDockControlBottom);
			this.barManager.DockControls.Add(this.barDockControlLeft);
			this.barManager.DockControls.Add(this.barDockControlRight);
			this.barManager.Form = this;
			this.barManager.Images = this.imageList;
			this.barManager.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.positionPanel,
            this.languagePanel,
            this.barButtonItem1,
            this.statePanel,
            this.tokenPanel,
            this.hierarchyPanel,
            this.messagePanel,
            this.fileNewButton,
            this.fileOpenButton,
            this.fileSaveButton,
            this.filePrintButton,
            this.filePrintPreviewButton,
            this.editCutButton,
            this.editPasteButton,
            this.editCopyButton,
            this.editDeleteButton,
            this.editUndoButton,
            this.editRedoButton,
            this.searchFindReplaceButton,
            this.toolsSpellCheckButton,
            this.editOutdentButton,
            this.editIndentButton,
            this.editCommentSelectionButton,
            this.editUncommentSelectionButton,
            this.editToggleBookmarkButton,
            this.editPreviousBookmarkButton,
            this.editNextBookmarkButton,
            this.editClearBookmarkButton,
            this.toolsMacrosRunButton,
            this.toolsMacrosRecordButton,
            this.toolsMacrosPauseButton,
            this.toolsMacrosCancelButton,
            this.controlLabel,
            this.cbReportControl,
            this.eventLabel,
            this.cbEvent,
            this.subFile,
            this.btnNew,
            this.btnOpen,
            this.btnSave,
            this.btnSaveasHTML,
            this.btnSaveasRTF,
            this.btnPrint,
            this.btnPageSetup,
            this.btnPrintPreview,
            this.subEdit,
            this.btnUndo,
            this.btnRedo,
            this.btnCut,
            this.btnCopy,
            this.btnPaste,
            this.btnDelete,
            this.btnIndent,
            this.btnOutdent,
            this.btnCommentSelection,
            this.btnUncommentSelection,
            this.btnMakeUppercase,
            this.btnMakeLowercase,
            this.btnDeleteHorizontalWhitespace,
            this.btnMarkLineModifications,
            this.btnHighlightCurrentLine,
            this.subBookmarks,
            this.btnToggleBookmark,
            this.btnEnableBookmark,
            this.btnPreviousBookmark,
            this.btnNextBookmark,
            this.btnClearBookmarks,
            this.subSearch,
            this.btnFindMark,
            this.btnReplace,
            this.btnIncrementalSearch,
            this.btnReverseIncrementalSearch,
            this.btnGoToLine,
            this.subOutlining,
            this.btnHideSelection,
            this.btnToggleOutliningExpansion,
            this.btnToggleAllOutlining,
            this.btnStopOutlining,
            this.btnStopHidingCurrent,
            this.btnStartAutomaticOutlining,
            this.subLanguage,
            this.btnLoadfromEncryptedXML,
            this.btnSavetoEncryptedXML,
            this.btnDynamicallyCreate,
            this.btnReparseDocument,
            this.btnNone,
            this.btnBatchFile,
            this.btnC,
            this.btnCSS,
            this.btnHTML,
            this.btnINIFile,
            this.btnJava,
            this.btnJScript,
            this.btnPerl,
            this.btnPHP,
            this.btnPython,
            this.btnSQL,
            this.btnVBNET,
            this.btnVBScript,
            this.btnXML,
            this.btnCustom,
            this.subTools,
            this.btnHighlightingStyleEditor,
            this.btnSpellCheck,
            this.subMacros,
            this.btnRunMacro,
            this.btnRecordMacro,
            this.btnPauseRecording,
            this.btnCancelRecording,
            this.btnSingleLineModeDemo,
            this.subWindow,
            this.btnSplitHorizontally,
            this.btnSplitVertically,
            this.btnSplitFourWay,
            this.btnNoSplits,
            this.subHelp,
            this.btnAboutSyntaxEditor,
            this.barEditItem1});
			this.barManager.MainMenu = this.toolbar;
			this.barManager.MaxItemId = 40;
			this.barManager.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.reportControlCombobox,
            this.eventBox,
            this.repositoryItemComboBox1});
			this.barManager.StatusBar = this.statusBar;
			// 
			// mainMenu
			// 
			this.mainMenu.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.subFile),
            new DevExpress.XtraBars.LinkPersistInfo(this.subEdit),
            new DevExpress.XtraBars.LinkPersistInfo(this.subSearch),
            new DevExpress.XtraBars.LinkPersistInfo(this.subOutlining),
            new DevExpress.XtraBars.LinkPersistInfo(this.subTools),
            new DevExpress.XtraBars.LinkPersistInfo(this.subLanguage),
            new DevExpress.XtraBars.LinkPersistInfo(this.subWindow),
            new DevExpress.XtraBars.LinkPersistInfo(this.subHelp)});
			this.mainMenu.Manager = this.barManager;
			this.mainMenu.Name = "mainMenu";
			this.mainMenu.BeforePopup += new System.ComponentModel.CancelEventHandler(this.mainMenu_BeforePopup);
			// 
			// subFile
			// 
			this.subFile.Caption = "&File";
			this.subFile.CategoryGuid = new System.Guid("af7af854-b47f-4349-819a-52678fb9a951");
			this.subFile.Id = 39;
			this.subFile.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.btnSave),
            new DevExpress.XtraBars.LinkPersistInfo(this.btnSaveasHTML, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.btnSaveasRTF),
            new DevExpress.XtraBars.LinkPersistInfo(this.btnPrint, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.btnPageSetup),
            new DevExpress.XtraBars.LinkPersistInfo(this.btnPrintPreview)});
			this.subFile.Name = "subFile";
			// 
			// btnSave
			// 
			this.btnSave.Caption = "&Save";
			this.btnSave.CategoryGuid = new System.Guid("af7af854-b47f-4349-819a-52678fb9a951");
			this.btnSave.Id = 42;
			this.btnSave.ItemShortcut = new DevExpress.XtraBars.BarShortcut((System.Windows.Forms.Keys.S | System.Windows.Forms.Keys.Control));
			this.btnSave.Name = "btnSave";
			this.btnSave.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.fileSaveMenuItem_Click);
			// 
			// btnSaveasHTML
			// 
			this.btnSaveasHTML.Caption = "Save as HTML";
			this.btnSaveasHTML.CategoryGuid = new System.Guid("af7af854-b47f-4349-819a-52678fb9a951");
			this.btnSaveasHTML.Id = 43;
			this.btnSaveasHTML.Name = "btnSaveasHTML";
			this.btnSaveasHTML.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.fileSaveAsHtmlMenuItem_Click);
			// 
			// btnSaveasRTF
			// 
			this.btnSaveasRTF.Caption = "Save as RTF";
			this.btnSaveasRTF.CategoryGuid = new System.Guid("af7af854-b47f-4349-819a-52678fb9a951");
			this.btnSaveasRTF.Id = 44;
			this.btnSaveasRTF.Name = "btnSaveasRTF";
			this.btnSaveasRTF.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.fileSaveAsRtfMenuItem_Click);
			// 
			// btnPrint
			// 
			this.btnPrint.Caption = "&Print...";
			this.btnPrint.CategoryGuid = new System.Guid("af7af854-b47f-4349-819a-52678fb9a951");
			this.btnPrint.Id = 45;
			this.btnPrint.Name = "btnPrint";
			this.btnPrint.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.filePrintMenuItem_Click);
			// 
			// btnPageSetup
			// 
			this.btnPageSetup.Caption = "Page Se&tup...";
			this.btnPageSetup.CategoryGuid = new System.Guid("af7af854-b47f-4349-819a-52678fb9a951");
			this.btnPageSetup.Id = 46;
			this.btnPageSetup.Name = "btnPageSetup";
			this.btnPageSetup.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.filePageSetupMenuItem_Click);
			// 
			// btnPrintPreview
			// 
			this.btnPrintPreview.Caption = "Print Previe&w...";
			this.btnPrintPreview.CategoryGuid = new System.Guid("af7af854-b47f-4349-819a-52678fb9a951");
			this.btnPrintPreview.Id = 47;
			this.btnPrintPreview.Name = "btnPrintPreview";
			this.btnPrintPreview.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.filePrintPreviewMenuItem_Click);
			// 
			// subEdit
			// 
			this.subEdit.Caption = "&Edit";
			this.subEdit.CategoryGuid = new System.Guid("af7af854-b47f-4349-819a-52678fb9a951");
			this.subEdit.Id = 48;
			this.subEdit.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.btnUndo),
            new DevExpress.XtraBars.LinkPersistInfo(this.btnRedo),
            new DevExpress.XtraBars.LinkPersistInfo(this.btnCut, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.btnCopy),
            new DevExpress.XtraBars.LinkPersistInfo(this.btnPaste),
            new DevExpress.XtraBars.LinkPersistInfo(this.btnDelete),
            new DevExpress.XtraBars.LinkPersistInfo(this.btnIndent, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.btnOutdent),
            new DevExpress.XtraBars.LinkPersistInfo(this.btnCommentSelection),
            new DevExpress.XtraBars.LinkPersistInfo(this.btnUncommentSelection),
            new DevExpress.XtraBars.LinkPersistInfo(this.btnMakeUppercase),
            new DevExpress.XtraBars.LinkPersistInfo(this.btnMakeLowercase),
            new DevExpress.XtraBars.LinkPersistInfo(this.btnDeleteHorizontalWhitespace),
            new DevExpress.XtraBars.LinkPersistInfo(this.btnMarkLineModifications, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.btnHighlightCurrentLine),
            new DevExpress.XtraBars.LinkPersistInfo(this.subBookmarks, true)});
			this.subEdit.Name = "subEdit";
			// 
			// btnUndo
			// 
			this.btnUndo.Caption = "&Undo";
			this.btnUndo.CategoryGuid = new System.Guid("af7af854-b47f-4349-819a-52678fb9a951");
			this.btnUndo.Id = 49;
			this.btnUndo.Name = "btnUndo";
			this.btnUndo.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.editUndoMenuItem_Click);
			// 
			// btnRedo
			// 
			this.btnRedo.Caption = "&Redo";
			this.btnRedo.CategoryGuid = new System.Guid("af7af854-b47f-4349-819a-52678fb9a951");
			this.btnRedo.Id = 50;
			this.btnRedo.Name = "btnRedo";
			this.btnRedo.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.editRedoMenuItem_Click);
			// 
			// btnCut
			// 
			this.btnCut.Caption = "Cu&t";
			this.btnCut.CategoryGuid = new System.Guid("af7af854-b47f-4349-819a-52678fb9a951");
			this.btnCut.Id = 51;
			this.btnCut.Name = "btnCut";
			this.btnCut.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.editCutMenuItem_Click);
			// 
			// btnCopy
			// 
			this.btnCopy.Caption = "&Copy";
			this.btnCopy.CategoryGuid = new System.Guid("af7af854-b47f-4349-819a-52678fb9a951");
			this.btnCopy.Id = 52;
			this.btnCopy.Name = "btnCopy";
			this.btnCopy.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.editCopyMenuItem_Click);
			// 
			// btnPaste
			// 
			this.btnPaste.Caption = "&Paste";
			this.btnPaste.CategoryGuid = new System.Guid("af7af854-b47f-4349-819a-52678fb9a951");
			this.btnPaste.Id = 53;
			this.btnPaste.Name = "btnPaste";
			this.btnPaste.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.editPasteMenuItem_Click);
			// 
			// btnDelete
			// 
			this.btnDelete.Caption = "&Delete";
			this.btnDelete.CategoryGuid = new System.Guid("af7af854-b47f-4349-819a-52678fb9a951");
			this.btnDelete.Id = 54;
			this.btnDelete.Name = "btnDelete";
			this.btnDelete.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.editDeleteMenuItem_Click);
			// 
			// btnIndent
			// 
			this.btnIndent.Caption = "Indent";
			this.btnIndent.CategoryGuid = new System.Guid("af7af854-b47f-4349-819a-52678fb9a951");
			this.btnIndent.Id = 55;
			this.btnIndent.Name = "btnIndent";
			this.btnIndent.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.editIndentMenuItem_Click);
			// 
			// btnOutdent
			// 
			this.btnOutdent.Caption = "Outdent";
			this.btnOutdent.CategoryGuid = new System.Guid("af7af854-b47f-4349-819a-52678fb9a951");
			this.btnOutdent.Id = 56;
			this.btnOutdent.Name = "btnOutdent";
			this.btnOutdent.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.editOutdentMenuItem_Click);
			// 
			// btnCommentSelection
			// 
			this.btnCommentSelection.Caption = "Comment Selection";
			this.btnCommentSelection.CategoryGuid = new System.Guid("af7af854-b47f-4349-819a-52678fb9a951");
			this.btnCommentSelection.Id = 57;
			this.btnCommentSelection.Name = "btnCommentSelection";
			this.btnCommentSelection.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.editCommentSelectionMenuItem_Click);
			// 
			// btnUncommentSelection
			// 
			this.btnUncommentSelection.Caption = "Uncomment Selection";
			this.btnUncommentSelection.CategoryGuid = new System.Guid("af7af854-b47f-4349-819a-52678fb9a951");
			this.btnUncommentSelection.Id = 58;
			this.btnUncommentSelection.Name = "btnUncommentSelection";
			this.btnUncommentSelection.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.editUncommentSelectionMenuItem_Click);
			// 
			// btnMakeUppercase
			// 
			this.btnMakeUppercase.Caption = "Make Uppercase";
			this.btnMakeUppercase.CategoryGuid = new System.Guid("af7af854-b47f-4349-819a-52678fb9a951");
			this.btnMakeUppercase.Id = 59;
			this.btnMakeUppercase.ItemShortcut = new DevExpress.XtraBars.BarShortcut((((System.Windows.Forms.Keys.U | System.Windows.Forms.Keys.Shift) 
            | System.Windows.Forms.Keys.Control)));
			this.btnMakeUppercase.Name = "btnMakeUppercase";
			this.btnMakeUppercase.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.editMakeUppercaseMenuItem_Click);
			// 
			// btnMakeLowercase
			// 
			this.btnMakeLowercase.Caption = "Make Lowercase";
			this.btnMakeLowercase.CategoryGuid = new System.Guid("af7af854-b47f-4349-819a-52678fb9a951");
			this.btnMakeLowercase.Id = 60;
			this.btnMakeLowercase.ItemShortcut = new DevExpress.XtraBars.BarShortcut((System.Windows.Forms.Keys.U | System.Windows.Forms.Keys.Control));
			this.btnMakeLowercase.Name = "btnMakeLowercase";
			this.btnMakeLowercase.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.editMakeLowercaseMenuItem_Click);
			// 
			// btnDeleteHorizontalWhitespace
			// 
			this.btnDeleteHorizontalWhitespace.Caption = "Delete Horizontal Whitespace";
			this.btnDeleteHorizontalWhitespace.CategoryGuid = new System.Guid("af7af854-b47f-4349-819a-52678fb9a951");
			this.btnDeleteHorizontalWhitespace.Id = 61;
			this.btnDeleteHorizontalWhitespace.Name = "btnDeleteHorizontalWhitespace";
			this.btnDeleteHorizontalWhitespace.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.editDeleteHorizontalWhitespaceMenuItem_Click);
			// 
			// btnMarkLineModifications
			// 
			this.btnMarkLineModifications.ButtonStyle = DevExpress.XtraBars.BarButtonStyle.Check;
			this.btnMarkLineModifications.Caption = "Mark Line Modifications";
			this.btnMarkLineModifications.CategoryGuid = new System.Guid("af7af854-b47f-4349-819a-52678fb9a951");
			this.btnMarkLineModifications.Down = true;
			this.btnMarkLineModifications.Id = 62;
			this.btnMarkLineModifications.Name = "btnMarkLineModifications";
			this.btnMarkLineModifications.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.editMarkLineModificationsMenuItem_Click);
			// 
			// btnHighlightCurrentLine
			// 
			this.btnHighlightCurrentLine.Caption = "Highlight Current Line";
			this.btnHighlightCurrentLine.CategoryGuid = new System.Guid("af7af854-b47f-4349-819a-52678fb9a951");
			this.btnHighlightCurrentLine.Id = 63;
			this.btnHighlightCurrentLine.Name = "btnHighlightCurrentLine";
			this.btnHighlightCurrentLine.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.editHighlightCurrentLineMenuItem_Click);
			// 
			// subBookmarks
			// 
			this.subBookmarks.Caption = "Bookmarks";
			this.subBookmarks.CategoryGuid = new System.Guid("af7af854-b47f-4349-819a-52678fb9a951");
			this.subBookmarks.Id = 64;
			this.subBookmarks.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.btnToggleBookmark),
            new DevExpress.XtraBars.LinkPersistInfo(this.btnEnableBookmark),
            new DevExpress.XtraBars.LinkPersistInfo(this.btnPreviousBookmark),
            new DevExpress.XtraBars.LinkPersistInfo(this.btnNextBookmark),
            new DevExpress.XtraBars.LinkPersistInfo(this.btnClearBookmarks)});
			this.subBookmarks.Name = "subBookmarks";
			// 
			// btnToggleBookmark
			// 
			this.btnToggleBookmark.Caption = "Toggle Bookmark";
			this.btnToggleBookmark.CategoryGuid = new System.Guid("af7af854-b47f-4349-819a-52678fb9a951");
			this.btnToggleBookmark.Id = 65;
			this.btnToggleBookmark.Name = "btnToggleBookmark";
			this.btnToggleBookmark.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.editToggleBookmarkMenuItem_Click);
			// 
			// btnEnableBookmark
			// 
			this.btnEnableBookmark.Caption = "Enable Bookmark";
			this.btnEnableBookmark.CategoryGuid = new System.Guid("af7af854-b47f-4349-819a-52678fb9a951");
			this.btnEnableBookmark.Id = 66;
			this.btnEnableBookmark.Name = "btnEnableBookmark";
			this.btnEnableBookmark.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.editEnableBookmarkMenuItem_Click);
			// 
			// btnPreviousBookmark
			// 
			this.btnPreviousBookmark.Caption = "Previous Bookmark";
			this.btnPreviousBookmark.CategoryGuid = new System.Guid("af7af854-b47f-4349-819a-52678fb9a951");
			this.btnPreviousBookmark.Id = 67;
			this.btnPreviousBookmark.Name = "btnPreviousBookmark";
			this.btnPreviousBookmark.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.editPreviousBookmarkMenuItem_Click);
			// 
			// btnNextBookmark
			// 
			this.btnNextBookmark.Caption = "Next Bookmark";
			this.btnNextBookmark.CategoryGuid = new System.Guid("af7af854-b47f-4349-819a-52678fb9a951");
			this.btnNextBookmark.Id = 68;
			this.btnNextBookmark.Name = "btnNextBookmark";
			this.btnNextBookmark.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.editNextBookmarkMenuItem_Click);
			// 
			// btnClearBookmarks
			// 
			this.btnClearBookmarks.Caption = "Clear Bookmarks";
			this.btnClearBookmarks.CategoryGuid = new System.Guid("af7af854-b47f-4349-819a-52678fb9a951");
			this.btnClearBookmarks.Id = 69;
			this.btnClearBookmarks.Name = "btnClearBookmarks";
			this.btnClearBookmarks.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.editClearBookmarksMenuItem_Click);
			// 
			// subSearch
			// 
			this.subSearch.Caption = "&Search";
			this.subSearch.CategoryGuid = new System.Guid("af7af854-b47f-4349-819a-52678fb9a951");
			this.subSearch.Id = 70;
			this.subSearch.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.btnFindMark),
            new DevExpress.XtraBars.LinkPersistInfo(this.btnReplace),
            new DevExpress.XtraBars.LinkPersistInfo(this.btnIncrementalSearch, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.btnReverseIncrementalSearch),
            new DevExpress.XtraBars.LinkPersistInfo(this.btnGoToLine, true)});
			this.subSearch.Name = "subSearch";
			// 
			// btnFindMark
			// 
			this.btnFindMark.Caption = "&Find/Mark...";
			this.btnFindMark.CategoryGuid = new System.Guid("af7af854-b47f-4349-819a-52678fb9a951");
			this.btnFindMark.Id = 71;
			this.btnFindMark.ItemShortcut = new DevExpress.XtraBars.BarShortcut((System.Windows.Forms.Keys.F | System.Windows.Forms.Keys.Control));
			this.btnFindMark.Name = "btnFindMark";
			this.btnFindMark.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.searchFindMenuItem_Click);
			// 
			// btnReplace
			// 
			this.btnReplace.Caption = "&Replace";
			this.btnReplace.CategoryGuid = new System.Guid("af7af854-b47f-4349-819a-52678fb9a951");
			this.btnReplace.Id = 72;
			this.btnReplace.ItemShortcut = new DevExpress.XtraBars.BarShortcut((System.Windows.Forms.Keys.H | System.Windows.Forms.Keys.Control));
			this.btnReplace.Name = "btnReplace";
			this.btnReplace.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.btnReplace_ItemClick);
			// 
			// btnIncrementalSearch
			// 
			this.btnIncrementalSearch.Caption = "&Incremental Search";
			this.btnIncrementalSearch.CategoryGuid = new System.Guid("af7af854-b47f-4349-819a-52678fb9a951");
			this.btnIncrementalSearch.Id = 73;
			this.btnIncrementalSearch.ItemShortcut = new DevExpress.XtraBars.BarShortcut((System.Windows.Forms.Keys.I | System.Windows.Forms.Keys.Control));
			this.btnIncrementalSearch.Name = "btnIncrementalSearch";
			this.btnIncrementalSearch.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.searchIncrementalSearchMenuItem_Click);
			// 
			// btnReverseIncrementalSearch
			// 
			this.btnReverseIncrementalSearch.Caption = "R&everse Incremental Search";
			this.btnReverseIncrementalSearch.CategoryGuid = new System.Guid("af7af854-b47f-4349-819a-52678fb9a951");
			this.btnReverseIncrementalSearch.Id = 74;
			this.btnReverseIncrementalSearch.ItemShortcut = new DevExpress.XtraBars.BarShortcut((((System.Windows.Forms.Keys.I | System.Windows.Forms.Keys.Shift) 
            | System.Windows.Forms.Keys.Control)));
			this.btnReverseIncrementalSearch.Name = "btnReverseIncrementalSearch";
			this.btnReverseIncrementalSearch.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.searchReverseIncrementalSearchMenuItem_Click);
			// 
			// btnGoToLine
			// 
			this.btnGoToLine.Caption = "&Go To Line...";
			this.btnGoToLine.CategoryGuid = new System.Guid("af7af854-b47f-4349-819a-52678fb9a951");
			this.btnGoToLine.Id = 75;
			this.btnGoToLine.ItemShortcut = new DevExpress.XtraBars.BarShortcut((System.Windows.Forms.Keys.G | System.Windows.Forms.Keys.Control));
			this.btnGoToLine.Name = "btnGoToLine";
			this.btnGoToLine.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.searchGoToLineMenuItem_Click);
			// 
			// subOutlining
			// 
			this.subOutlining.Caption = "Outlining";
			this.subOutlining.CategoryGuid = new System.Guid("af7af854-b47f-4349-819a-52678fb9a951");
			this.subOutlining.Id = 76;
			this.subOutlining.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.btnHideSelection),
            new DevExpress.XtraBars.LinkPersistInfo(this.btnToggleOutliningExpansion),
            new DevExpress.XtraBars.LinkPersistInfo(this.btnToggleAllOutlining),
            new DevExpress.XtraBars.LinkPersistInfo(this.btnStopOutlining),
            new DevExpress.XtraBars.LinkPersistInfo(this.btnStopHidingCurrent),
            new DevExpress.XtraBars.LinkPersistInfo(this.btnStartAutomaticOutlining)});
			this.subOutlining.Name = "subOutlining";
			this.subOutlining.Popup += new System.EventHandler(this.subOutlining_Popup);
			// 
			// btnHideSelection
			// 
			this.btnHideSelection.Caption = "Hide Selection";
			this.btnHideSelection.CategoryGuid = new System.Guid("af7af854-b47f-4349-819a-52678fb9a951");
			this.btnHideSelection.Id = 77;
			this.btnHideSelection.Name = "btnHideSelection";
			this.btnHideSelection.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.outliningHideSelectionMenuItem_Click);
			// 
			// btnToggleOutliningExpansion
			// 
			this.btnToggleOutliningExpansion.Caption = "Toggle Outlining Expansion";
			this.btnToggleOutliningExpansion.CategoryGuid = new System.Guid("af7af854-b47f-4349-819a-52678fb9a951");
			this.btnToggleOutliningExpansion.Id = 78;
			this.btnToggleOutliningExpansion.Name = "btnToggleOutliningExpansion";
			this.btnToggleOutliningExpansion.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.outliningToggleOutliningExpansionMenuItem_Click);
			// 
			// btnToggleAllOutlining
			// 
			this.btnToggleAllOutlining.Caption = "Toggle All Outlining";
			this.btnToggleAllOutlining.CategoryGuid = new System.Guid("af7af854-b47f-4349-819a-52678fb9a951");
			this.btnToggleAllOutlining.Id = 79;
			this.btnToggleAllOutlining.Name = "btnToggleAllOutlining";
			this.btnToggleAllOutlining.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.outliningToggleAllOutliningMenuItem_Click);
			// 
			// btnStopOutlining
			// 
			this.btnStopOutlining.Caption = "Stop Outlining";
			this.btnStopOutlining.CategoryGuid = new System.Guid("af7af854-b47f-4349-819a-52678fb9a951");
			this.btnStopOutlining.Id = 80;
			this.btnStopOutlining.Name = "btnStopOutlining";
			this.btnStopOutlining.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.outliningStopOutliningMenuItem_Click);
			// 
			// btnStopHidingCurrent
			// 
			this.btnStopHidingCurrent.Caption = "Stop Hiding Current";
			this.btnStopHidingCurrent.CategoryGuid = new System.Guid("af7af854-b47f-4349-819a-52678fb9a951");
			this.btnStopHidingCurrent.Id = 81;
			this.btnStopHidingCurrent.Name = "btnStopHidingCurrent";
			this.btnStopHidingCurrent.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.outliningStopHidingCurrentMenuItem_Click);
			// 
			// btnStartAutomaticOutlining
			// 
			this.btnStartAutomaticOutlining.Caption = "Start Automatic Outlining";
			this.btnStartAutomaticOutlining.CategoryGuid = new System.Guid("af7af854-b47f-4349-819a-52678fb9a951");
			this.btnStartAutomaticOutlining.Id = 82;
			this.btnStartAutomaticOutlining.Name = "btnStartAutomaticOutlining";
			this.btnStartAutomaticOutlining.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.outliningStartAutomaticOutliningMenuItem_Click);
			// 
			// subTools
			// 
			this.subTools.Caption = "&Tools";
			this.subTools.CategoryGuid = new System.Guid("af7af854-b47f-4349-819a-52678fb9a951");
			this.subTools.Id = 104;
			this.subTools.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.btnHighlightingStyleEditor),
            new DevExpress.XtraBars.LinkPersistInfo(this.btnSpellCheck, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.subMacros),
            new DevExpress.XtraBars.LinkPersistInfo(this.btnSingleLineModeDemo, true)});
			this.subTools.Name = "subTools";
			// 
			// btnHighlightingStyleEditor
			// 
			this.btnHighlightingStyleEditor.Caption = "&Highlighting Style Editor...";
			this.btnHighlightingStyleEditor.CategoryGuid = new System.Guid("af7af854-b47f-4349-819a-52678fb9a951");
			this.btnHighlightingStyleEditor.Id = 105;
			this.btnHighlightingStyleEditor.Name = "btnHighlightingStyleEditor";
			this.btnHighlightingStyleEditor.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.toolsHighlightingStyleEditorMenuItem_Click);
			// 
			// btnSpellCheck
			// 
			this.btnSpellCheck.Caption = "Spell Check";
			this.btnSpellCheck.CategoryGuid = new System.Guid("af7af854-b47f-4349-819a-52678fb9a951");
			this.btnSpellCheck.Id = 106;
			this.btnSpellCheck.Name = "btnSpellCheck";
			this.btnSpellCheck.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.toolsSpellCheckMenuItem_Click);
			// 
			// subMacros
			// 
			this.subMacros.Caption = "Macros";
			this.subMacros.CategoryGuid = new System.Guid("af7af854-b47f-4349-819a-52678fb9a951");
			this.subMacros.Id = 107;
			this.subMacros.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.btnRunMacro),
            new DevExpress.XtraBars.LinkPersistInfo(this.btnRecordMacro),
            new DevExpress.XtraBars.LinkPersistInfo(this.btnPauseRecording),
            new DevExpress.XtraBars.LinkPersistInfo(this.btnCancelRecording)});
			this.subMacros.Name = "subMacros";
			// 
			// btnRunMacro
			// 
			this.btnRunMacro.Caption = "Run Macro";
			this.btnRunMacro.CategoryGuid = new System.Guid("af7af854-b47f-4349-819a-52678fb9a951");
			this.btnRunMacro.Id = 108;
			this.btnRunMacro.ItemShortcut = new DevExpress.XtraBars.BarShortcut((((System.Windows.Forms.Keys.P | System.Windows.Forms.Keys.Shift) 
            | System.Windows.Forms.Keys.Control)));
			this.btnRunMacro.Name = "btnRunMacro";
			this.btnRunMacro.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.toolsMacrosRunMenuItem_Click);
			// 
			// btnRecordMacro
			// 
			this.btnRecordMacro.Caption = "Record Macro";
			this.btnRecordMacro.CategoryGuid = new System.Guid("af7af854-b47f-4349-819a-52678fb9a951");
			this.btnRecordMacro.Id = 109;
			this.btnRecordMacro.ItemShortcut = new DevExpress.XtraBars.BarShortcut((((System.Windows.Forms.Keys.R | System.Windows.Forms.Keys.Shift) 
            | System.Windows.Forms.Keys.Control)));
			this.btnRecordMacro.Name = "btnRecordMacro";
			this.btnRecordMacro.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.toolsMacrosRecordMenuItem_Click);
			// 
			// btnPauseRecording
			// 
			this.btnPauseRecording.Caption = "Pause Recording";
			this.btnPauseRecording.CategoryGuid = new System.Guid("af7af854-b47f-4349-819a-52678fb9a951");
			this.btnPauseRecording.Id = 110;
			this.btnPauseRecording.Name = "btnPauseRecording";
			this.btnPauseRecording.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.toolsMacrosPauseMenuItem_Click);
			// 
			// btnCancelRecording
			// 
			this.btnCancelRecording.Caption = "Cancel Recording";
			this.btnCancelRecording.CategoryGuid = new System.Guid("af7af854-b47f-4349-819a-52678fb9a951");
			this.btnCancelRecording.Id = 111;
			this.btnCancelRecording.Name = "btnCancelRecording";
			this.btnCancelRecording.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.toolsMacrosCancelMenuItem_Click);
			// 
			// btnSingleLineModeDemo
			// 
			this.btnSingleLineModeDemo.Caption = "Single-Line Mode Demo...";
			this.btnSingleLineModeDemo.CategoryGuid = new System.Guid("af7af854-b47f-4349-819a-52678fb9a951");
			this.btnSingleLineModeDemo.Id = 112;
			this.btnSingleLineModeDemo.Name = "btnSingleLineModeDemo";
			// 
			// subWindow
			// 
			this.subWindow.Caption = "&Window";
			this.subWindow.CategoryGuid = new System.Guid("af7af854-b47f-4349-819a-52678fb9a951");
			this.subWindow.Id = 113;
			this.subWindow.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.btnSplitHorizontally),
            new DevExpress.XtraBars.LinkPersistInfo(this.btnSplitVertically),
            new DevExpress.XtraBars.LinkPersistInfo(this.btnSplitFourWay),
            new DevExpress.XtraBars.LinkPersistInfo(this.btnNoSplits)});
			this.subWindow.Name = "subWindow";
			this.subWindow.Popup += new System.EventHandler(this.subWindow_Popup);
			// 
			// btnSplitHorizontally
			// 
			this.btnSplitHorizontally.Caption = "Split &Horizontally";
			this.btnSplitHorizontally.CategoryGuid = new System.Guid("af7af854-b47f-4349-819a-52678fb9a951");
			this.btnSplitHorizontally.Id = 114;
			this.btnSplitHorizontally.Name = "btnSplitHorizontally";
			this.btnSplitHorizontally.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.windowSplitHorizontallyMenuItem_Click);
			// 
			// btnSplitVertically
			// 
			this.btnSplitVertically.Caption = "Split &Vertically";
			this.btnSplitVertically.CategoryGuid = new System.Guid("af7af854-b47f-4349-819a-52678fb9a951");
			this.btnSplitVertically.Id = 115;
			this.btnSplitVertically.Name = "btnSplitVertically";
			this.btnSplitVertically.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.windowSplitVerticallyMenuItem_Click);
			// 
			// btnSplitFourWay
			// 
			this.btnSplitFourWay.Caption = "Split &Four-Way";
			this.btnSplitFourWay.CategoryGuid = new System.Guid("af7af854-b47f-4349-819a-52678fb9a951");
			this.btnSplitFourWay.Id = 116;
			this.btnSplitFourWay.Name = "btnSplitFourWay";
			this.btnSplitFourWay.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.windowSplitFourWayMenuItem_Click);
			// 
			// btnNoSplits
			// 
			this.btnNoSplits.ButtonStyle = DevExpress.XtraBars.BarButtonStyle.Check;
			this.btnNoSplits.Caption = "&No Splits";
			this.btnNoSplits.CategoryGuid = new System.Guid("af7af854-b47f-4349-819a-52678fb9a951");
			this.btnNoSplits.Down = true;
			this.btnNoSplits.Id = 117;
			this.btnNoSplits.Name = "btnNoSplits";
			this.btnNoSplits.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.windowNoSplitsMenuItem_Click);
			// 
			// toolbar
			// 
			this.toolbar.BarName = "Custom 3";
			this.toolbar.DockCol = 0;
			this.toolbar.DockRow = 0;
			this.toolbar.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
			this.toolbar.FloatLocation = new System.Drawing.Point(1344, 130);
			this.toolbar.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.fileNewButton),
            new DevExpress.XtraBars.LinkPersistInfo(this.fileOpenButton),
            new DevExpress.XtraBars.LinkPersistInfo(this.fileSaveButton)});
			this.toolbar.OptionsBar.AllowQuickCustomization = false;
			this.toolbar.OptionsBar.DrawDragBorder = false;
			this.toolbar.OptionsBar.MultiLine = true;
			this.toolbar.Text = "File";
			this.toolbar.Visible = false;
			// 
			// fileNewButton
			// 
			this.fileNewButton.CategoryGuid = new System.Guid("12105853-1454-44a8-b3d1-b03101cb0d72");
			this.fileNewButton.Description = "Create a new file";
			this.fileNewButton.Id = 7;
			this.fileNewButton.ImageIndex = 0;
			this.fileNewButton.Name = "fileNewButton";
			// 
			// fileOpenButton
			// 
			this.fileOpenButton.CategoryGuid = new System.Guid("12105853-1454-44a8-b3d1-b03101cb0d72");
			this.fileOpenButton.Id = 8;
			this.fileOpenButton.ImageIndex = 1;
			this.fileOpenButton.Name = "fileOpenButton";
			// 
			// fileSaveButton
			// 
			this.fileSaveButton.CategoryGuid = new System.Guid("12105853-1454-44a8-b3d1-b03101cb0d72");
			this.fileSaveButton.Id = 9;
			this.fileSaveButton.ImageIndex = 2;
			this.fileSaveButton.Name = "fileSaveButton";
			// 
			// statusBar
			// 
			this.statusBar.BarName = "Custom 4";
			this.statusBar.CanDockStyle = DevExpress.XtraBars.BarCanDockStyle.Bottom;
			this.statusBar.DockCol = 0;
			this.statusBar.DockRow = 0;
			this.statusBar.DockStyle = DevExpress.XtraBars.BarDockStyle.Bottom;
			this.statusBar.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.positionPanel),
            new DevExpress.XtraBars.LinkPersistInfo(this.languagePanel),
            new DevExpress.XtraBars.LinkPersistInfo(this.statePanel),
            new DevExpress.XtraBars.LinkPersistInfo(this.tokenPanel),
            new DevExpress.XtraBars.LinkPersistInfo(this.hierarchyPanel),
            new DevExpress.XtraBars.LinkPersistInfo(this.messagePanel)});
			this.statusBar.OptionsBar.AllowQuickCustomization = false;
			this.statusBar.OptionsBar.DrawDragBorder = false;
			this.statusBar.OptionsBar.UseWholeRow = true;
			this.statusBar.Text = "status";
			// 
			// positionPanel
			// 
			this.positionPanel.AutoSize = DevExpress.XtraBars.BarStaticItemSize.None;
			this.positionPanel.Id = 0;
			this.positionPanel.Name = "positionPanel";
			this.positionPanel.TextAlignment = System.Drawing.StringAlignment.Near;
			this.positionPanel.Width = 150;
			// 
			// languagePanel
			// 
			this.languagePanel.AutoSize = DevExpress.XtraBars.BarStaticItemSize.None;
			this.languagePanel.Id = 1;
			this.languagePanel.Name = "languagePanel";
			this.languagePanel.TextAlignment = System.Drawing.StringAlignment.Near;
			this.languagePanel.Width = 50;
			// 
			// statePanel
			// 
			this.statePanel.AutoSize = DevExpress.XtraBars.BarStaticItemSize.None;
			this.statePanel.Id = 3;
			this.statePanel.Name = "statePanel";
			this.statePanel.TextAlignment = System.Drawing.StringAlignment.Near;
			this.statePanel.Width = 150;
			// 
			// tokenPanel
			// 
			this.tokenPanel.AutoSize = DevExpress.XtraBars.BarStaticItemSize.None;
			this.tokenPanel.Id = 4;
			this.tokenPanel.Name = "tokenPanel";
			this.tokenPanel.TextAlignment = System.Drawing.StringAlignment.Near;
			this.tokenPanel.Width = 250;
			// 
			// hierarchyPanel
			// 
			this.hierarchyPanel.AutoSize = DevExpress.XtraBars.BarStaticItemSize.None;
			this.hierarchyPanel.Id = 5;
			this.hierarchyPanel.Name = "hierarchyPanel";
			this.hierarchyPanel.TextAlignment = System.Drawing.StringAlignment.Near;
			this.hierarchyPanel.Width = 25;
			// 
			// messagePanel
			// 
			this.messagePanel.AutoSize = DevExpress.XtraBars.BarStaticItemSize.Spring;
			this.messagePanel.Id = 6;
			this.messagePanel.Name = "messagePanel";
			this.messagePanel.TextAlignment = System.Drawing.StringAlignment.Near;
			this.messagePanel.Width = 32;
			// 
			// printBar
			// 
			this.printBar.BarName = "Print";
			this.printBar.DockCol = 1;
			this.printBar.DockRow = 0;
			this.printBar.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
			this.printBar.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.filePrintButton),
            new DevExpress.XtraBars.LinkPersistInfo(this.filePrintPreviewButton)});
			this.printBar.OptionsBar.AllowQuickCustomization = false;
			this.printBar.OptionsBar.AllowRename = true;
			this.printBar.OptionsBar.DrawDragBorder = false;
			this.printBar.Text = "Print";
			this.printBar.Visible = false;
			// 
			// filePrintButton
			// 
			this.filePrintButton.GroupIndex = 1;
			this.filePrintButton.Id = 12;
			this.filePrintButton.ImageIndex = 3;
			this.filePrintButton.Name = "filePrintButton";
			// 
			// filePrintPreviewButton
			// 
			this.filePrintPreviewButton.GroupIndex = 1;
			this.filePrintPreviewButton.Id = 13;
			this.filePrintPreviewButton.ImageIndex = 4;
			this.filePrintPreviewButton.Name = "filePrintPreviewButton";
			// 
			// cutCopyPasteBar
			// 
			this.cutCopyPasteBar.BarName = "Cut Copy Paste";
			this.cutCopyPasteBar.DockCol = 2;
			this.cutCopyPasteBar.DockRow = 0;
			this.cutCopyPasteBar.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
			this.cutCopyPasteBar.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.editCutButton),
            new DevExpress.XtraBars.LinkPersistInfo(this.editPasteButton),
            new DevExpress.XtraBars.LinkPersistInfo(this.editCopyButton),
            new DevExpress.XtraBars.LinkPersistInfo(this.editDeleteButton)});
			this.cutCopyPasteBar.OptionsBar.AllowQuickCustomization = false;
			this.cutCopyPasteBar.OptionsBar.AllowRename = true;
			this.cutCopyPasteBar.OptionsBar.DrawDragBorder = false;
			this.cutCopyPasteBar.Text = "Cut Copy Paste";
			this.cutCopyPasteBar.Visible = false;
			// 
			// editCutButton
			// 
			this.editCutButton.Id = 14;
			this.editCutButton.ImageIndex = 5;
			this.editCutButton.Name = "editCutButton";
			// 
			// editPasteButton
			// 
			this.editPasteButton.Id = 15;
			this.editPasteButton.ImageIndex = 6;
			this.editPasteButton.Name = "editPasteButton";
			// 
			// editCopyButton
			// 
			this.editCopyButton.Id = 16;
			this.editCopyButton.ImageIndex = 7;
			this.editCopyButton.Name = "editCopyButton";
			// 
			// editDeleteButton
			// 
			this.editDeleteButton.Id = 17;
			this.editDeleteButton.ImageIndex = 8;
			this.editDeleteButton.Name = "editDeleteButton";
			// 
			// undoRedoBar
			// 
			this.undoRedoBar.BarName = "Undo Redo";
			this.undoRedoBar.DockCol = 3;
			this.undoRedoBar.DockRow = 0;
			this.undoRedoBar.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
			this.undoRedoBar.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.editUndoButton),
            new DevExpress.XtraBars.LinkPersistInfo(this.editRedoButton)});
			this.undoRedoBar.OptionsBar.AllowQuickCustomization = false;
			this.undoRedoBar.OptionsBar.AllowRename = true;
			this.undoRedoBar.OptionsBar.DrawDragBorder = false;
			this.undoRedoBar.Text = "Undo Redo";
			this.undoRedoBar.Visible = false;
			// 
			// editUndoButton
			// 
			this.editUndoButton.Id = 18;
			this.editUndoButton.ImageIndex = 9;
			this.editUndoButton.Name = "editUndoButton";
			// 
			// editRedoButton
			// 
			this.editRedoButton.Id = 19;
			this.editRedoButton.ImageIndex = 10;
			this.editRedoButton.Name = "editRedoButton";
			// 
			// findReplaceBar
			// 
			this.findReplaceBar.BarName = "Find Replace Spell";
			this.findReplaceBar.DockCol = 5;
			this.findReplaceBar.DockRow = 0;
			this.findReplaceBar.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
			this.findReplaceBar.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.searchFindReplaceButton),
            new DevExpress.XtraBars.LinkPersistInfo(this.toolsSpellCheckButton)});
			this.findReplaceBar.OptionsBar.AllowQuickCustomization = false;
			this.findReplaceBar.OptionsBar.AllowRename = true;
			this.findReplaceBar.OptionsBar.DrawDragBorder = false;
			this.findReplaceBar.Text = "Find Replace Spell";
			this.findReplaceBar.Visible = false;
			// 
			// searchFindReplaceButton
			// 
			this.searchFindReplaceButton.Id = 20;
			this.searchFindReplaceButton.ImageIndex = 11;
			this.searchFindReplaceButton.Name = "searchFindReplaceButton";
			// 
			// toolsSpellCheckButton
			// 
			this.toolsSpellCheckButton.Id = 21;
			this.toolsSpellCheckButton.ImageIndex = 12;
			this.toolsSpellCheckButton.Name = "toolsSpellCheckButton";
			// 
			// indentBar
			// 
			this.indentBar.BarName = "Indent";
			this.indentBar.DockCol = 4;
			this.indentBar.DockRow = 0;
			this.indentBar.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
			this.indentBar.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.editOutdentButton),
            new DevExpress.XtraBars.LinkPersistInfo(this.editIndentButton)});
			this.indentBar.OptionsBar.AllowQuickCustomization = false;
			this.indentBar.OptionsBar.AllowRename = true;
			this.indentBar.OptionsBar.DrawDragBorder = false;
			this.indentBar.Text = "Indent";
			this.indentBar.Visible = false;
			// 
			// editOutdentButton
			// 
			this.editOutdentButton.Id = 22;
			this.editOutdentButton.ImageIndex = 13;
			this.editOutdentButton.Name = "editOutdentButton";
			// 
			// editIndentButton
			// 
			this.editIndentButton.Id = 23;
			this.editIndentButton.ImageIndex = 14;
			this.editIndentButton.Name = "editIndentButton";
			// 
			// commentBar
			// 
			this.commentBar.BarName = "Comment";
			this.commentBar.DockCol = 6;
			this.commentBar.DockRow = 0;
			this.commentBar.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
			this.commentBar.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.editCommentSelectionButton),
            new DevExpress.XtraBars.LinkPersistInfo(this.editUncommentSelectionButton)});
			this.commentBar.OptionsBar.AllowQuickCustomization = false;
			this.commentBar.OptionsBar.AllowRename = true;
			this.commentBar.OptionsBar.DrawDragBorder = false;
			this.commentBar.Text = "Comment";
			this.commentBar.Visible = false;
			// 
			// editCommentSelectionButton
			// 
			this.editCommentSelectionButton.Id = 24;
			this.editCommentSelectionButton.ImageIndex = 15;
			this.editCommentSelectionButton.Name = "editCommentSelectionButton";
			// 
			// editUncommentSelectionButton
			// 
			this.editUncommentSelectionButton.Id = 25;
			this.editUncommentSelectionButton.ImageIndex = 16;
			this.editUncommentSelectionButton.Name = "editUncommentSelectionButton";
			// 
			// bookmarkBar
			// 
			this.bookmarkBar.Appearance.BorderColor = System.Drawing.Color.Transparent;
			this.bookmarkBar.Appearance.Options.UseBorderColor = true;
			this.bookmarkBar.BarName = "Bookmarks";
			this.bookmarkBar.DockCol = 8;
			this.bookmarkBar.DockRow = 0;
			this.bookmarkBar.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
			this.bookmarkBar.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.editToggleBookmarkButton),
            new DevExpress.XtraBars.LinkPersistInfo(this.editPreviousBookmarkButton),
            new DevExpress.XtraBars.LinkPersistInfo(this.editNextBookmarkButton),
            new DevExpress.XtraBars.LinkPersistInfo(this.editClearBookmarkButton)});
			this.bookmarkBar.OptionsBar.AllowQuickCustomization = false;
			this.bookmarkBar.OptionsBar.AllowRename = true;
			this.bookmarkBar.OptionsBar.DrawDragBorder = false;
			this.bookmarkBar.Text = "Bookmarks";
			this.bookmarkBar.Visible = false;
			// 
			// editToggleBookmarkButton
			// 
			this.editToggleBookmarkButton.Id = 26;
			this.editToggleBookmarkButton.ImageIndex = 17;
			this.editToggleBookmarkButton.Name = "editToggleBookmarkButton";
			this.editToggleBookmarkButton.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.editToggleBookmarkButton_ItemClick);
			// 
			// editPreviousBookmarkButton
			// 
			this.editPreviousBookmarkButton.Id = 28;
			this.editPreviousBookmarkButton.ImageIndex = 19;
			this.editPreviousBookmarkButton.Name = "editPreviousBookmarkButton";
			// 
			// editNextBookmarkButton
			// 
			this.editNextBookmarkButton.Id = 29;
			this.editNextBookmarkButton.ImageIndex = 20;
			this.editNextBookmarkButton.Name = "editNextBookmarkButton";
			// 
			// editClearBookmarkButton
			// 
			this.editClearBookmarkButton.Id = 30;
			this.editClearBookmarkButton.ImageIndex = 21;
			this.editClearBookmarkButton.Name = "editClearBookmarkButton";
			// 
			// macroBar
			// 
			this.macroBar.BarName = "Macros";
			this.macroBar.DockCol = 7;
			this.macroBar.DockRow = 0;
			this.macroBar.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
			this.macroBar.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.toolsMacrosRunButton),
            new DevExpress.XtraBars.LinkPersistInfo(this.toolsMacrosRecordButton),
            new DevExpress.XtraBars.LinkPersistInfo(this.toolsMacrosPauseButton),
            new DevExpress.XtraBars.LinkPersistInfo(this.toolsMacrosCancelButton)});
			this.macroBar.OptionsBar.AllowQuickCustomization = false;
			this.macroBar.OptionsBar.AllowRename = true;
			this.macroBar.OptionsBar.DrawDragBorder = false;
			this.macroBar.Text = "Macros";
			this.macroBar.Visible = false;
			// 
			// toolsMacrosRunButton
			// 
			this.toolsMacrosRunButton.Id = 31;
			this.toolsMacrosRunButton.ImageIndex = 22;
			this.toolsMacrosRunButton.Name = "toolsMacrosRunButton";
			// 
			// toolsMacrosRecordButton
			// 
			this.toolsMacrosRecordButton.Id = 32;
			this.toolsMacrosRecordButton.ImageIndex = 23;
			this.toolsMacrosRecordButton.Name = "toolsMacrosRecordButton";
			// 
			// toolsMacrosPauseButton
			// 
			this.toolsMacrosPauseButton.Id = 33;
			this.toolsMacrosPauseButton.ImageIndex = 25;
			this.toolsMacrosPauseButton.Name = "toolsMacrosPauseButton";
			// 
			// toolsMacrosCancelButton
			// 
			this.toolsMacrosCancelButton.Id = 34;
			this.toolsMacrosCancelButton.ImageIndex = 26;
			this.toolsMacrosCancelButton.Name = "toolsMacrosCancelButton";
			// 
			// pEventBar
			// 
			this.pEventBar.BarName = "Code Context";
			this.pEventBar.DockCol = 0;
			this.pEventBar.DockRow = 1;
			this.pEventBar.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
			this.pEventBar.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.controlLabel),
            new DevExpress.XtraBars.LinkPersistInfo(this.cbReportControl),
            new DevExpress.XtraBars.LinkPersistInfo(this.eventLabel),
            new DevExpress.XtraBars.LinkPersistInfo(this.cbEvent)});
			this.pEventBar.OptionsBar.AllowQuickCustomization = false;
			this.pEventBar.OptionsBar.AllowRename = true;
			this.pEventBar.OptionsBar.DrawDragBorder = false;
			this.pEventBar.OptionsBar.UseWholeRow = true;
			this.pEventBar.Text = "Code Context";
			// 
			// controlLabel
			// 
			this.controlLabel.Border = DevExpress.XtraEditors.Controls.BorderStyles.Default;
			this.controlLabel.Caption = "&Report/Control:";
			this.controlLabel.Id = 35;
			this.controlLabel.Name = "controlLabel";
			this.controlLabel.TextAlignment = System.Drawing.StringAlignment.Near;
			// 
			// cbReportControl
			// 
			this.cbReportControl.AutoFillWidth = true;
			this.cbReportControl.AutoHideEdit = false;
			this.cbReportControl.Caption = "reportControlBox";
			this.cbReportControl.Edit = this.reportControlCombobox;
			this.cbReportControl.EditValue = "Report";
			this.cbReportControl.Id = 36;
			this.cbReportControl.Name = "cbReportControl";
			this.cbReportControl.Width = 250;
			// 
			// reportControlCombobox
			// 
			this.reportControlCombobox.Appearance.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
			this.reportControlCombobox.Appearance.ForeColor = System.Drawing.Color.Blue;
			this.reportControlCombobox.Appearance.Options.UseFont = true;
			this.reportControlCombobox.Appearance.Options.UseForeColor = true;
			this.reportControlCombobox.AutoHeight = false;
			this.reportControlCombobox.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.reportControlCombobox.Items.AddRange(new object[] {
            "Report",
            "A",
            "B",
            "C"});
			this.reportControlCombobox.Name = "reportControlCombobox";
			this.reportControlCombobox.PopupSizeable = true;
			// 
			// eventLabel
			// 
			this.eventLabel.Border = DevExpress.XtraEditors.Controls.BorderStyles.Default;
			this.eventLabel.Caption = "&Event:";
			this.eventLabel.Id = 37;
			this.eventLabel.Name = "eventLabel";
			this.eventLabel.TextAlignment = System.Drawing.StringAlignment.Near;
			// 
			// cbEvent
			// 
			this.cbEvent.AutoFillWidth = true;
			this.cbEvent.Caption = "eventBox";
			this.cbEvent.Edit = this.eventBox;
			this.cbEvent.EditValue = "BeforePrint";
			this.cbEvent.Id = 38;
			this.cbEvent.Name = "cbEvent";
			this.cbEvent.Width = 250;
			// 
			// eventBox
			// 
			this.eventBox.Appearance.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
			this.eventBox.Appearance.ForeColor = System.Drawing.Color.Blue;
			this.eventBox.Appearance.Options.UseFont = true;
			this.eventBox.Appearance.Options.UseForeColor = true;
			this.eventBox.AutoHeight = false;
			this.eventBox.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.eventBox.Name = "eventBox";
			this.eventBox.PopupSizeable = true;
			// 
			// barDockControlTop
			// 
			this.barDockControlTop.Appearance.BackColor = System.Drawing.Color.WhiteSmoke;
			this.barDockControlTop.Appearance.BackColor2 = System.Drawing.Color.Wheat;
			this.barDockControlTop.Appearance.GradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
			this.barDockControlTop.Appearance.Options.UseBackColor = true;
			// 
			// barButtonItem1
			// 
			this.barButtonItem1.Caption = "statePanel";
			this.barButtonItem1.Id = 2;
			this.barButtonItem1.Name = "barButtonItem1";
			// 
			// btnNew
			// 
			this.btnNew.Caption = "&New";
			this.btnNew.CategoryGuid = new System.Guid("af7af854-b47f-4349-819a-52678fb9a951");
			this.btnNew.Id = 40;
			this.btnNew.ItemShortcut = new DevExpress.XtraBars.BarShortcut((System.Windows.Forms.Keys.N | System.Windows.Forms.Keys.Control));
			this.btnNew.Name = "btnNew";
			this.btnNew.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.fileNewMenuItem_ItemClick);
			// 
			// btnOpen
			// 
			this.btnOpen.Caption = "&Open...";
			this.btnOpen.CategoryGuid = new System.Guid("af7af854-b47f-4349-819a-52678fb9a951");
			this.btnOpen.Id = 41;
			this.btnOpen.ItemShortcut = new DevExpress.XtraBars.BarShortcut((System.Windows.Forms.Keys.O | System.Windows.Forms.Keys.Control));
			this.btnOpen.Name = "btnOpen";
			this.btnOpen.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.fileOpenMenuItem_ItemClick);
			// 
			// subLanguage
			// 
			this.subLanguage.Caption = "&Language";
			this.subLanguage.CategoryGuid = new System.Guid("af7af854-b47f-4349-819a-52678fb9a951");
			this.subLanguage.Id = 83;
			this.subLanguage.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.btnLoadfromEncryptedXML),
            new DevExpress.XtraBars.LinkPersistInfo(this.btnSavetoEncryptedXML),
            new DevExpress.XtraBars.LinkPersistInfo(this.btnDynamicallyCreate, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.btnReparseDocument),
            new DevExpress.XtraBars.LinkPersistInfo(this.btnNone, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.btnBatchFile),
            new DevExpress.XtraBars.LinkPersistInfo(this.btnC),
            new DevExpress.XtraBars.LinkPersistInfo(this.btnCSS),
            new DevExpress.XtraBars.LinkPersistInfo(this.btnHTML),
            new DevExpress.XtraBars.LinkPersistInfo(this.btnINIFile),
            new DevExpress.XtraBars.LinkPersistInfo(this.btnJava),
            new DevExpress.XtraBars.LinkPersistInfo(this.btnJScript),
            new DevExpress.XtraBars.LinkPersistInfo(this.btnPerl),
            new DevExpress.XtraBars.LinkPersistInfo(this.btnPHP),
            new DevExpress.XtraBars.LinkPersistInfo(this.btnPython),
            new DevExpress.XtraBars.LinkPersistInfo(this.btnSQL),
            new DevExpress.XtraBars.LinkPersistInfo(this.btnVBNET),
            new DevExpress.XtraBars.LinkPersistInfo(this.btnVBScript),
            new DevExpress.XtraBars.LinkPersistInfo(this.btnXML),
            new DevExpress.XtraBars.LinkPersistInfo(this.btnCustom)});
			this.subLanguage.Name = "subLanguage";
			// 
			// btnLoadfromEncryptedXML
			// 
			this.btnLoadfromEncryptedXML.Caption = "Load from Encrypted XML...";
			this.btnLoadfromEncryptedXML.CategoryGuid = new System.Guid("af7af854-b47f-4349-819a-52678fb9a951");
			this.btnLoadfromEncryptedXML.Id = 84;
			this.btnLoadfromEncryptedXML.Name = "btnLoadfromEncryptedXML";
			this.btnLoadfromEncryptedXML.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.languageLoadFromEncryptedXmlMenuItem_Click);
			// 
			// btnSavetoEncryptedXML
			// 
			this.btnSavetoEncryptedXML.Caption = "Save to Encrypted XML...";
			this.btnSavetoEncryptedXML.CategoryGuid = new System.Guid("af7af854-b47f-4349-819a-52678fb9a951");
			this.btnSavetoEncryptedXML.Id = 85;
			this.btnSavetoEncryptedXML.Name = "btnSavetoEncryptedXML";
			this.btnSavetoEncryptedXML.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.languageSaveToEncryptedXmlMenuItem_Click);
			// 
			// btnDynamicallyCreate
			// 
			this.btnDynamicallyCreate.Caption = "Dynamically Create";
			this.btnDynamicallyCreate.CategoryGuid = new System.Guid("af7af854-b47f-4349-819a-52678fb9a951");
			this.btnDynamicallyCreate.Id = 86;
			this.btnDynamicallyCreate.Name = "btnDynamicallyCreate";
			this.btnDynamicallyCreate.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.languageDynamicallyCreateMenuItem_Click);
			// 
			// btnReparseDocument
			// 
			this.btnReparseDocument.Caption = "Reparse Document";
			this.btnReparseDocument.CategoryGuid = new System.Guid("af7af854-b47f-4349-819a-52678fb9a951");
			this.btnReparseDocument.Id = 87;
			this.btnReparseDocument.Name = "btnReparseDocument";
			this.btnReparseDocument.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.languageReparseDocumentMenuItem_Click);
			// 
			// btnNone
			// 
			this.btnNone.ButtonStyle = DevExpress.XtraBars.BarButtonStyle.Check;
			this.btnNone.Caption = "&None";
			this.btnNone.CategoryGuid = new System.Guid("af7af854-b47f-4349-819a-52678fb9a951");
			this.btnNone.Down = true;
			this.btnNone.Id = 88;
			this.btnNone.Name = "btnNone";
			this.btnNone.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.languageNoneMenuItem_Click);
			// 
			// btnBatchFile
			// 
			this.btnBatchFile.Caption = "&Batch File";
			this.btnBatchFile.CategoryGuid = new System.Guid("af7af854-b47f-4349-819a-52678fb9a951");
			this.btnBatchFile.Id = 89;
			this.btnBatchFile.Name = "btnBatchFile";
			this.btnBatchFile.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.languageBatchFileMenuItem_Click);
			// 
			// btnC
			// 
			this.btnC.Caption = "&C#";
			this.btnC.CategoryGuid = new System.Guid("af7af854-b47f-4349-819a-52678fb9a951");
			this.btnC.Id = 90;
			this.btnC.Name = "btnC";
			this.btnC.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.languageCSharpMenuItem_Click);
			// 
			// btnCSS
			// 
			this.btnCSS.Caption = "C&SS";
			this.btnCSS.CategoryGuid = new System.Guid("af7af854-b47f-4349-819a-52678fb9a951");
			this.btnCSS.Id = 91;
			this.btnCSS.Name = "btnCSS";
			this.btnCSS.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.languageCSSMenuItem_Click);
			// 
			// btnHTML
			// 
			this.btnHTML.Caption = "&HTML";
			this.btnHTML.CategoryGuid = new System.Guid("af7af854-b47f-4349-819a-52678fb9a951");
			this.btnHTML.Id = 92;
			this.btnHTML.Name = "btnHTML";
			this.btnHTML.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.languageHTMLMenuItem_Click);
			// 
			// btnINIFile
			// 
			this.btnINIFile.Caption = "&INI File";
			this.btnINIFile.CategoryGuid = new System.Guid("af7af854-b47f-4349-819a-52678fb9a951");
			this.btnINIFile.Id = 93;
			this.btnINIFile.Name = "btnINIFile";
			this.btnINIFile.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.languageINIFileMenuItem_Click);
			// 
			// btnJava
			// 
			this.btnJava.Caption = "J&ava";
			this.btnJava.CategoryGuid = new System.Guid("af7af854-b47f-4349-819a-52678fb9a951");
			this.btnJava.Id = 94;
			this.btnJava.Name = "btnJava";
			this.btnJava.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.languageJavaMenuItem_Click);
			// 
			// btnJScript
			// 
			this.btnJScript.Caption = "&JScript";
			this.btnJScript.CategoryGuid = new System.Guid("af7af854-b47f-4349-819a-52678fb9a951");
			this.btnJScript.Id = 95;
			this.btnJScript.Name = "btnJScript";
			this.btnJScript.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.languageJScriptMenuItem_Click);
			// 
			// btnPerl
			// 
			this.btnPerl.Caption = "P&erl";
			this.btnPerl.CategoryGuid = new System.Guid("af7af854-b47f-4349-819a-52678fb9a951");
			this.btnPerl.Id = 96;
			this.btnPerl.Name = "btnPerl";
			this.btnPerl.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.languagePerlMenuItem_Click);
			// 
			// btnPHP
			// 
			this.btnPHP.Caption = "&PHP";
			this.btnPHP.CategoryGuid = new System.Guid("af7af854-b47f-4349-819a-52678fb9a951");
			this.btnPHP.Id = 97;
			this.btnPHP.Name = "btnPHP";
			this.btnPHP.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.languagePHPMenuItem_Click);
			// 
			// btnPython
			// 
			this.btnPython.Caption = "P&ython";
			this.btnPython.CategoryGuid = new System.Guid("af7af854-b47f-4349-819a-52678fb9a951");
			this.btnPython.Id = 98;
			this.btnPython.Name = "btnPython";
			this.btnPython.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.languagePythonMenuItem_Click);
			// 
			// btnSQL
			// 
			this.btnSQL.Caption = "S&QL";
			this.btnSQL.CategoryGuid = new System.Guid("af7af854-b47f-4349-819a-52678fb9a951");
			this.btnSQL.Id = 99;
			this.btnSQL.Name = "btnSQL";
			this.btnSQL.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.languageSQLMenuItem_Click);
			// 
			// btnVBNET
			// 
			this.btnVBNET.Caption = "&VB.NET";
			this.btnVBNET.CategoryGuid = new System.Guid("af7af854-b47f-4349-819a-52678fb9a951");
			this.btnVBNET.Id = 100;
			this.btnVBNET.Name = "btnVBNET";
			this.btnVBNET.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.languageVBDotNetMenuItem_Click);
			// 
			// btnVBScript
			// 
			this.btnVBScript.Caption = "VBScrip&t";
			this.btnVBScript.CategoryGuid = new System.Guid("af7af854-b47f-4349-819a-52678fb9a951");
			this.btnVBScript.Id = 101;
			this.btnVBScript.Name = "btnVBScript";
			this.btnVBScript.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.languageVBScriptMenuItem_Click);
			// 
			// btnXML
			// 
			this.btnXML.Caption = "&XML";
			this.btnXML.CategoryGuid = new System.Guid("af7af854-b47f-4349-819a-52678fb9a951");
			this.btnXML.Id = 102;
			this.btnXML.Name = "btnXML";
			this.btnXML.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.languageXMLMenuItem_Click);
			// 
			// btnCustom
			// 
			this.btnCustom.Caption = "Custom...";
			this.btnCustom.CategoryGuid = new System.Guid("af7af854-b47f-4349-819a-52678fb9a951");
			this.btnCustom.Id = 103;
			this.btnCustom.Name = "btnCustom";
			this.btnCustom.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.languageCustomMenuItem_Click);
			// 
			// subHelp
			// 
			this.subHelp.Caption = "&Help";
			this.subHelp.CategoryGuid = new System.Guid("af7af854-b47f-4349-819a-52678fb9a951");
			this.subHelp.Id = 118;
			this.subHelp.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.btnAboutSyntaxEditor)});
			this.subHelp.Name = "subHelp";
			// 
			// btnAboutSyntaxEditor
			// 
			this.btnAboutSyntaxEditor.Caption = "&About SyntaxEditor...";
			this.btnAboutSyntaxEditor.CategoryGuid = new System.Guid("af7af854-b47f-4349-819a-52678fb9a951");
			this.btnAboutSyntaxEditor.Id = 119;
			this.btnAboutSyntaxEditor.Name = "btnAboutSyntaxEditor";
			this.btnAboutSyntaxEditor.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.helpAboutMenuItem_Click);
			// 
			// barEditItem1
			// 
			this.barEditItem1.Caption = "dkjhksjdhfds";
			this.barEditItem1.Edit = this.repositoryItemComboBox1;
			this.barEditItem1.Id = 39;
			this.barEditItem1.Name = "barEditItem1";
			// 
			// repositoryItemComboBox1
			// 
			this.repositoryItemComboBox1.AutoHeight = false;
			this.repositoryItemComboBox1.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.repositoryItemComboBox1.Name = "repositoryItemComboBox1";
			// 
			// ctlEditor
			// 
			this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(227)))), ((int)(((byte)(211)))), ((int)(((byte)(156)))));
			this.Controls.Add(this.uiToolBarDockAreaPanel);
			this.Controls.Add(this.barDockControlLeft);
			this.Controls.Add(this.barDockControlRight);
			this.Controls.Add(this.barDockControlBottom);
			this.Controls.Add(this.barDockControlTop);
			this.Name = "ctlEditor";
			this.Size = new System.Drawing.Size(800, 536);
			this.controlContainerPanel.ResumeLayout(false);
			this.uiToolBarDockAreaPanel.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.barManager)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.mainMenu)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.reportControlCombobox)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.eventBox)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.repositoryItemComboBox1)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
	}
        #endregion
}
