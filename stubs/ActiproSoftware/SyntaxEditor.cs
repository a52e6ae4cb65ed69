// Stand-in for the Actipro SyntaxEditor control, which can't be had here: own code written from
// this project's callers. The editor is a WinForms TextBox that holds the document's text; its view
// edits the text for real (selection, comments, indent, case, bookmarks, find and replace), key
// bindings run commands, macros record and replay, and member lists and info tips are small popups.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using ActiproSoftware.SyntaxEditor.Commands;
using ActiproSoftware.WinUICore.Commands;

namespace ActiproSoftware.SyntaxEditor
{
    /// <summary>
    /// Keeps the document's text in a WinForms text box, with split panes when the view is divided,
    /// and keeps the box and the Document in step both ways. Box_TextChanged pushes typed text into
    /// the document, and OnDocumentChanged copies the document's text back to the box and any shown
    /// panes; the syncing flag stops each copy from starting the other again. Key and mouse events
    /// from the box become the editor's events: KeyTyping runs first, then a command from the
    /// handler or the CommandLinks, then macro recording, auto-replace and language triggers.
    /// Selection, Caret and FindReplace read and set the box's selection, and FindReplace builds
    /// each search as a Regex from its options.
    /// </summary>
    public enum SyntaxEditorSplitType { None, DualHorizontal, DualVertical, FourWay }
    public enum MacroRecordingState { Stopped, Recording, Paused }
    public enum IncrementalSearchEventType { Activated, Search, CharacterIgnored, Deactivated }
    public enum IntelliPromptTypeMemberFlags { AllMember = 0, Public = 1, Instance = 2, Static = 4 }
    public enum IntelliPromptNamespaceAndTypeFlags { None = 0, Namespaces = 1, PublicNonAbstractClass = 2, All = 255 }
    public enum PasteDragDropSource { Paste, DragDrop }
    public enum IconResource { Namespace = 0, Class = 1, Method = 2, Property = 3, Event = 4, Field = 5, Enumeration = 6, Interface = 7, Structure = 8, Delegate = 9, Keyword = 10, XMLElement = 11, HTMLTag = 12, CodeComment = 13 }

    #region Event arguments
    public class KeyTypingEventArgs : CancelEventArgs
    {
        public KeyTypingEventArgs(Keys keyData, char keyChar) { KeyData = keyData; KeyChar = keyChar; }
        public Keys KeyData { get; private set; }
        public char KeyChar { get; private set; }
        public EditCommand Command { get; set; }
    }
    public delegate void KeyTypingEventHandler(object sender, KeyTypingEventArgs e);

    public class SelectionEventArgs : EventArgs
    {
        public SelectionEventArgs(Position displayPosition, int column) { DisplayPosition = displayPosition; DisplayCharacterColumn = column; }
        public Position DisplayPosition { get; private set; }
        public int DisplayCharacterColumn { get; private set; }
    }
    public delegate void SelectionEventHandler(object sender, SelectionEventArgs e);

    public class SmartIndentEventArgs : EventArgs
    {
        public int IndentAmount { get; set; }
    }
    public delegate void SmartIndentEventHandler(object sender, SmartIndentEventArgs e);

    public class TokenMouseEventArgs : CancelEventArgs
    {
        public TokenMouseEventArgs(Token token, MouseButtons button) { Token = token; Button = button; }
        public Token Token { get; private set; }
        public MouseButtons Button { get; private set; }
        public string ToolTipText { get; set; }
    }
    public delegate void TokenMouseEventHandler(object sender, TokenMouseEventArgs e);

    public class TriggerEventArgs : EventArgs
    {
        public TriggerEventArgs(Trigger trigger) { Trigger = trigger; }
        public Trigger Trigger { get; private set; }
        public override string ToString() { return Trigger.Key; }
    }
    public delegate void TriggerEventHandler(object sender, TriggerEventArgs e);

    public class SyntaxEditorSplitEventArgs : EventArgs
    {
        public SyntaxEditorSplitEventArgs(SyntaxEditorSplitType split) { SplitType = split; }
        public SyntaxEditorSplitType SplitType { get; private set; }
    }
    public delegate void SyntaxEditorSplitEventHandler(object sender, SyntaxEditorSplitEventArgs e);

    public class AutoReplaceEventArgs : EventArgs
    {
        public AutoReplaceEventArgs(AutoReplaceEntry entry) { Entry = entry; }
        public AutoReplaceEntry Entry { get; private set; }
        public override string ToString() { return Entry.Text + " -> " + Entry.ReplacementText; }
    }
    public delegate void AutoReplaceEventHandler(object sender, AutoReplaceEventArgs e);

    public class ContextMenuRequestEventArgs : CancelEventArgs
    {
        public ContextMenuRequestEventArgs(Point location) { Location = location; }
        public Point Location { get; private set; }
        public Point MenuLocation { get { return Location; } }
        public ContextMenu Menu { get; set; }
    }
    public delegate void ContextMenuRequestEventHandler(object sender, ContextMenuRequestEventArgs e);

    public class CutCopyDragEventArgs : EventArgs
    {
        public CutCopyDragEventArgs(string text) { Text = text; }
        public string Text { get; set; }
    }
    public delegate void CutCopyDragEventHandler(object sender, CutCopyDragEventArgs e);

    public class PasteDragDropEventArgs : EventArgs
    {
        public PasteDragDropEventArgs(IDataObject data, PasteDragDropSource source, string text) { DataObject = data; Source = source; Text = text; }
        public IDataObject DataObject { get; private set; }
        public PasteDragDropSource Source { get; private set; }
        public string Text { get; set; }
    }
    public delegate void PasteDragDropEventHandler(object sender, PasteDragDropEventArgs e);

    public class IndicatorMarginClickEventArgs : EventArgs
    {
        public IndicatorMarginClickEventArgs(int lineIndex) { LineIndex = lineIndex; }
        public int LineIndex { get; private set; }
    }
    public delegate void IndicatorMarginClickEventHandler(object sender, IndicatorMarginClickEventArgs e);

    public class IncrementalSearchEventArgs : EventArgs
    {
        public IncrementalSearchEventArgs(IncrementalSearchEventType type, ArrayList results) { EventType = type; ResultSet = results; }
        public IncrementalSearchEventType EventType { get; private set; }
        public ArrayList ResultSet { get; private set; }
    }
    public delegate void IncrementalSearchEventHandler(object sender, IncrementalSearchEventArgs e);

    public class SyntaxLanguageEventArgs : EventArgs
    {
        public SyntaxLanguageEventArgs(SyntaxLanguage language) { Language = language; }
        public SyntaxLanguage Language { get; private set; }
    }
    public delegate void SyntaxLanguageEventHandler(object sender, SyntaxLanguageEventArgs e);
    #endregion

    public class Caret
    {
        private readonly SyntaxEditor editor;
        internal Caret(SyntaxEditor editor) { this.editor = editor; }

        public int Offset
        {
            get { return editor.box.SelectionStart + editor.box.SelectedText.Length * (editor.caretAtEnd ? 1 : 0); }
            set { editor.box.Select(Math.Max(0, Math.Min(value, editor.box.TextLength)), 0); }
        }

        public Position Position { get { return editor.Document.OffsetToPosition(Offset); } }
    }

    public class Selection
    {
        private readonly SyntaxEditor editor;
        internal Selection(SyntaxEditor editor) { this.editor = editor; }

        /// <summary>
        /// Setting it moves the caret there with nothing selected.
        /// </summary>
        public int StartOffset
        {
            get { return editor.box.SelectionStart; }
            set { editor.box.Select(Math.Max(0, Math.Min(value, editor.box.TextLength)), 0); }
        }
        public int EndOffset { get { return editor.box.SelectionStart + Length; } }
        public int FirstOffset { get { return StartOffset; } }
        public int LastOffset { get { return EndOffset; } }
        // The selected text's length: Mono's SelectionLength counts a line break otherwise.
        public int Length { get { return editor.box.SelectedText.Length; } }
        public Position StartPosition { get { return editor.Document.OffsetToPosition(StartOffset); } }
        public Position EndPosition { get { return editor.Document.OffsetToPosition(EndOffset); } }
        public Position FirstPosition { get { return StartPosition; } }
        public Position LastPosition { get { return EndPosition; } }
        public void SelectAll() { editor.box.SelectAll(); }
        public void SelectRange(int offset, int length) { editor.box.Select(offset, length); }
    }

    public class FindReplaceOptions
    {
        public string FindText { get; set; } = "";
        public string ReplaceText { get; set; } = "";
        public bool MatchCase { get; set; }
        public bool MatchWholeWord { get; set; }
        public bool SearchUp { get; set; }
        public bool SearchInSelection { get; set; }
        public bool SearchHiddenText { get; set; } = true;
        public FindReplaceSearchType SearchType { get; set; }
        public bool ChangeSelection { get; set; } = true;
    }

    public enum FindReplaceSearchType { Normal, Wildcard, RegularExpression }

    public class FindReplaceResult
    {
        public FindReplaceResult(int offset, int length) { StartOffset = offset; Length = length; }
        public int StartOffset { get; private set; }
        public int Length { get; private set; }
        public int EndOffset { get { return StartOffset + Length; } }
    }

    public class FindReplaceResultSet : List<FindReplaceResult>
    {
        public bool PastDocumentEnd { get; internal set; }
        public int ReplaceCount { get; internal set; }
    }

    public class IncrementalSearch
    {
        private readonly FindReplace owner;
        private bool active;
        internal IncrementalSearch(FindReplace owner) { this.owner = owner; }

        public bool SearchUp { get; set; }
        public string FindText { get; set; } = "";

        public bool Active
        {
            get { return active; }
            set
            {
                if (active == value) return;
                active = value;
                if (active) FindText = "";
                owner.view.editor.OnIncrementalSearch(new IncrementalSearchEventArgs(active ? IncrementalSearchEventType.Activated : IncrementalSearchEventType.Deactivated, new ArrayList()));
            }
        }

        /// <summary>
        /// Finds the next place of the text typed so far, up or down from the caret.
        /// </summary>
        public void PerformSearch()
        {
            ArrayList results = new ArrayList();
            if (FindText.Length > 0)
            {
                FindReplaceResultSet found = owner.Find(new FindReplaceOptions { FindText = FindText, SearchUp = SearchUp });
                results.AddRange(found);
            }
            owner.view.editor.OnIncrementalSearch(new IncrementalSearchEventArgs(IncrementalSearchEventType.Search, results));
        }

        internal bool Type(char c)
        {
            if (!active) return false;
            if (c == '\b') { if (FindText.Length > 0) FindText = FindText.Substring(0, FindText.Length - 1); }
            else if (c == (char)27 || c == '\r') { Active = false; return true; }
            else FindText += c;
            PerformSearch();
            return true;
        }
    }

    /// <summary>
    /// Finding and replacing in the view's document.
    /// </summary>
    public class FindReplace
    {
        internal readonly EditorView view;
        internal FindReplace(EditorView view) { this.view = view; IncrementalSearch = new IncrementalSearch(this); }

        public IncrementalSearch IncrementalSearch { get; private set; }

        private System.Text.RegularExpressions.Regex Pattern(FindReplaceOptions options)
        {
            string text = options.SearchType == FindReplaceSearchType.RegularExpression ? options.FindText
                : options.SearchType == FindReplaceSearchType.Wildcard ? System.Text.RegularExpressions.Regex.Escape(options.FindText).Replace("\\*", ".*").Replace("\\?", ".")
                : System.Text.RegularExpressions.Regex.Escape(options.FindText);
            if (options.MatchWholeWord) text = "\\b" + text + "\\b";
            return new System.Text.RegularExpressions.Regex(text, options.MatchCase ? System.Text.RegularExpressions.RegexOptions.None : System.Text.RegularExpressions.RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// Finds and selects the next match from the selection, wrapping past the end.
        /// </summary>
        public FindReplaceResultSet Find(FindReplaceOptions options)
        {
            FindReplaceResultSet results = new FindReplaceResultSet();
            if (string.IsNullOrEmpty(options.FindText)) return results;
            string text = view.editor.Document.Text;
            var matches = Pattern(options).Matches(text).Cast<System.Text.RegularExpressions.Match>().ToList();
            if (matches.Count == 0) return results;
            Selection sel = view.Selection;
            System.Text.RegularExpressions.Match match = options.SearchUp
                ? matches.LastOrDefault(m => m.Index < sel.StartOffset) ?? matches.Last()
                : matches.FirstOrDefault(m => m.Index >= sel.EndOffset) ?? matches.First();
            results.PastDocumentEnd = options.SearchUp ? match.Index >= sel.StartOffset : match.Index < sel.EndOffset;
            results.Add(new FindReplaceResult(match.Index, match.Length));
            if (options.ChangeSelection) sel.SelectRange(match.Index, match.Length);
            return results;
        }

        public FindReplaceResultSet FindAll(FindReplaceOptions options)
        {
            FindReplaceResultSet results = new FindReplaceResultSet();
            if (string.IsNullOrEmpty(options.FindText)) return results;
            foreach (System.Text.RegularExpressions.Match m in Pattern(options).Matches(view.editor.Document.Text)) results.Add(new FindReplaceResult(m.Index, m.Length));
            return results;
        }

        /// <summary>
        /// Replaces the selection when it is a match, then finds the next one.
        /// </summary>
        public FindReplaceResultSet Replace(FindReplaceOptions options)
        {
            Selection sel = view.Selection;
            string selected = view.SelectedText;
            if (selected.Length > 0 && Pattern(options).Match(selected) is var m && m.Success && m.Index == 0 && m.Length == selected.Length)
                view.editor.Document.UndoableInsert(DocumentModificationType.Replace, sel.StartOffset, sel.Length, options.ReplaceText);
            return Find(options);
        }

        public FindReplaceResultSet ReplaceAll(FindReplaceOptions options)
        {
            FindReplaceResultSet results = FindAll(options);
            if (results.Count == 0) return results;
            string replaced = Pattern(options).Replace(view.editor.Document.Text, options.SearchType == FindReplaceSearchType.RegularExpression ? options.ReplaceText : options.ReplaceText.Replace("$", "$$"));
            view.editor.Document.SetText(replaced, DocumentModificationType.Replace, true);
            results.ReplaceCount = results.Count;
            return results;
        }

        public FindReplaceResultSet MarkAll(FindReplaceOptions options)
        {
            FindReplaceResultSet results = FindAll(options);
            Document document = view.editor.Document;
            foreach (int line in results.Select(r => document.OffsetToPosition(r.StartOffset).Line).Distinct())
                document.Indicators.Add(new BookmarkIndicator(), line);
            return results;
        }
    }

    /// <summary>
    /// A view of the editor's document: the selection and the commands that edit at it.
    /// </summary>
    public class EditorView
    {
        internal readonly SyntaxEditor editor;
        internal EditorView(SyntaxEditor editor) { this.editor = editor; Selection = new Selection(editor); FindReplace = new FindReplace(this); }

        public Selection Selection { get; private set; }
        public FindReplace FindReplace { get; private set; }
        public SyntaxEditor SyntaxEditor { get { return editor; } }
        public string SelectedText { get { return editor.box.SelectedText; } }
        public DocumentLine CurrentDocumentLine { get { return editor.Document.Lines[editor.Caret.Position.Line]; } }

        private void Replace(int start, int length, string text, DocumentModificationType type, bool select)
        {
            editor.Document.UndoableInsert(type, start, length, text);
            if (select) Selection.SelectRange(start, text.Length);
        }

        public void InsertText(string text) { Replace(Selection.StartOffset, Selection.Length, text, DocumentModificationType.Insert, false); }
        public void ReplaceSelectedText(DocumentModificationType type, string text) { Replace(Selection.StartOffset, Selection.Length, text, type, true); }

        public void Delete()
        {
            if (Selection.Length > 0) Replace(Selection.StartOffset, Selection.Length, "", DocumentModificationType.Delete, false);
            else if (Selection.StartOffset < editor.Document.Length) Replace(Selection.StartOffset, 1, "", DocumentModificationType.Delete, false);
        }

        public void CopyToClipboard() { if (Selection.Length > 0) { editor.OnCutCopyDrag(SelectedText); Clipboard.SetText(SelectedText); } }
        public void CutToClipboard() { if (Selection.Length > 0) { CopyToClipboard(); Replace(Selection.StartOffset, Selection.Length, "", DocumentModificationType.Cut, false); } }

        public void PasteFromClipboard() { PasteFromClipboard(Clipboard.GetDataObject()); }

        internal void PasteFromClipboard(IDataObject data)
        {
            string text = data != null && data.GetDataPresent(DataFormats.UnicodeText) ? (string)data.GetData(DataFormats.UnicodeText) : null;
            PasteDragDropEventArgs e = new PasteDragDropEventArgs(data ?? new DataObject(), PasteDragDropSource.Paste, text);
            editor.OnPasteDragDrop(e);
            if (e.Text != null) Replace(Selection.StartOffset, Selection.Length, e.Text, DocumentModificationType.Paste, false);
        }

        /// <summary>
        /// The whole lines the selection touches: their start, and their text.
        /// </summary>
        private KeyValuePair<int, string[]> SelectedLines()
        {
            Document d = editor.Document;
            DocumentLineCollection lines = d.Lines;
            int first = d.OffsetToPosition(Selection.StartOffset).Line;
            int last = d.OffsetToPosition(Math.Max(Selection.StartOffset, Selection.EndOffset - (Selection.Length > 0 ? 1 : 0))).Line;
            int start = lines[first].StartOffset;
            int end = lines[last].EndOffset;
            return new KeyValuePair<int, string[]>(start, d.GetSubstring(start, end - start).Split('\n'));
        }

        private void EditLines(Func<string, string> edit, DocumentModificationType type)
        {
            var lines = SelectedLines();
            string joined = string.Join("\n", lines.Value);
            string result = string.Join("\n", lines.Value.Select(edit).ToArray());
            Replace(lines.Key, joined.Length, result, type, true);
        }

        public void CommentLines(string mark)
        {
            EditLines(l => l.Trim().Length == 0 ? l : mark + l, DocumentModificationType.CommentLines);
        }

        public void UncommentLines(string mark)
        {
            EditLines(l =>
            {
                int i = l.IndexOf(mark, StringComparison.Ordinal);
                return i >= 0 && l.Substring(0, i).Trim().Length == 0 ? l.Remove(i, mark.Length) : l;
            }, DocumentModificationType.UncommentLines);
        }

        public void Indent() { EditLines(l => "\t" + l, DocumentModificationType.Indent); }

        public void Outdent()
        {
            EditLines(l => l.StartsWith("\t") ? l.Substring(1) : l.StartsWith("    ") ? l.Substring(4) : l.TrimStart(' '), DocumentModificationType.Outdent);
        }

        public void ChangeCharacterCasing(CharacterCasing casing)
        {
            if (Selection.Length == 0) return;
            string text = SelectedText;
            Replace(Selection.StartOffset, Selection.Length, casing == CharacterCasing.Upper ? text.ToUpper() : casing == CharacterCasing.Lower ? text.ToLower() : text, DocumentModificationType.ChangeCase, true);
        }

        /// <summary>
        /// Removes the spaces and tabs around the caret, or in the selection.
        /// </summary>
        public void DeleteHorizontalWhitespace()
        {
            string text = editor.Document.Text;
            if (Selection.Length > 0)
            {
                Replace(Selection.StartOffset, Selection.Length, System.Text.RegularExpressions.Regex.Replace(SelectedText, "[ \t]+", ""), DocumentModificationType.DeleteHorizontalWhitespace, true);
                return;
            }
            int start = Selection.StartOffset, end = start;
            while (start > 0 && (text[start - 1] == ' ' || text[start - 1] == '\t')) start--;
            while (end < text.Length && (text[end] == ' ' || text[end] == '\t')) end++;
            if (end > start) Replace(start, end - start, "", DocumentModificationType.DeleteHorizontalWhitespace, false);
        }

        private void GotoLineIndicator(string name, int step)
        {
            Document d = editor.Document;
            List<int> lines = d.Indicators.list.Where(i => i.Name == name && !(i is BookmarkIndicator && !((BookmarkIndicator)i).CanNavigateTo)).Select(i => i.Line).Distinct().OrderBy(l => l).ToList();
            if (lines.Count == 0) return;
            int current = editor.Caret.Position.Line;
            int target = step > 0 ? lines.FirstOrDefault(l => l > current) : lines.LastOrDefault(l => l < current);
            if ((step > 0 && target <= current) || (step < 0 && target >= current && lines.Count > 0 && !lines.Any(l => l < current))) target = step > 0 ? lines.First() : lines.Last();
            editor.Caret.Offset = d.PositionToOffset(new Position(target, 0));
        }

        public void GotoNextLineIndicator(string name) { GotoLineIndicator(name, 1); }
        public void GotoPreviousLineIndicator(string name) { GotoLineIndicator(name, -1); }

        /// <summary>
        /// A collapsible node over the selection; data is not used here.
        /// </summary>
        public OutliningNode CreateOutliningNodeFromSelection(object data)
        {
            if (Selection.Length == 0) return null;
            editor.Document.Outlining.Mode = OutliningMode.Manual;
            return editor.Document.Outlining.Add(Selection.StartOffset, Selection.EndOffset);
        }

        public void RaiseEditCommand(EditCommand command)
        {
            editor.RaiseCommand(command);
        }

        public void ScrollToCaret() { editor.box.ScrollToCaret(); }
        public bool Focus() { return editor.box.Focus(); }
    }

    public class EditorViewCollection : List<EditorView>
    {
    }

    public class MacroRecording
    {
        private readonly SyntaxEditor editor;
        private MacroRecordingState state;
        internal List<object> steps;
        internal MacroRecording(SyntaxEditor editor) { this.editor = editor; }

        public MacroCommand LastMacroCommand { get; internal set; }

        public MacroRecordingState State
        {
            get { return state; }
            internal set { if (state == value) return; state = value; editor.OnMacroRecordingStateChanged(); }
        }

        internal void Record(object step)
        {
            if (state == MacroRecordingState.Recording) steps.Add(step);
        }
    }

    /// <summary>
    /// The editor control: the document's text in a text box, its view, caret and commands.
    /// </summary>
    [DefaultEvent("DocumentTextChanged")]
    public class SyntaxEditor : UserControl
    {
        internal readonly TextBox box = new TextBox();
        internal bool caretAtEnd;
        private Document document;
        private bool syncing;
        private readonly ToolTip tip = new ToolTip();
        private Token hoverToken;
        private SyntaxEditorSplitType splitType;

        #region Events
        public event DocumentModificationEventHandler DocumentTextChanged;
        public event TokenMouseEventHandler TokenMouseHover, TokenMouseEnter, TokenMouseLeave, TokenMouseDown;
        public event TriggerEventHandler Trigger;
        public event KeyTypingEventHandler KeyTyping;
        public event SelectionEventHandler SelectionChanged;
        public event SmartIndentEventHandler SmartIndent;
        public event PasteDragDropEventHandler PasteDragDrop;
        public event CutCopyDragEventHandler CutCopyDrag;
        public event ContextMenuRequestEventHandler ContextMenuRequested;
        public event AutoReplaceEventHandler AutoReplacePerformed;
        public event IndicatorMarginClickEventHandler IndicatorMarginClick;
        public event IncrementalSearchEventHandler IncrementalSearch;
        public event SyntaxLanguageEventHandler DocumentSyntaxLanguageLoading, DocumentSyntaxLanguageLoaded;
        public event EventHandler DocumentModifiedChanged, DocumentUndoRedoStateChanged;
        public event IndicatorEventHandler DocumentIndicatorAdded, DocumentIndicatorRemoved, DocumentIndicatorResized;
        public event EventHandler MacroRecordingStateChanged, OverwriteModeChanged, SelectedViewChanged;
        public event SyntaxEditorSplitEventHandler ViewSplitAdded, ViewSplitMoved, ViewSplitRemoved;
        public event CancelEventHandler IntelliPromptMemberListClosing;
        public event EventHandler IntelliPromptMemberListSelectedItemChanged;
        #endregion

        public SyntaxEditor()
        {
            box.Multiline = true;
            box.AcceptsTab = true;
            box.AcceptsReturn = true;
            box.WordWrap = false;
            box.ScrollBars = ScrollBars.Both;
            box.HideSelection = false;
            box.Dock = DockStyle.Fill;
            box.Font = new Font(FontFamily.GenericMonospace, 9.75f);
            box.BorderStyle = System.Windows.Forms.BorderStyle.None;
            Controls.Add(box);
            SelectedView = new EditorView(this);
            Views.Add(SelectedView);
            Caret = new Caret(this);
            IntelliPrompt = new IntelliPrompt(this);
            MacroRecording = new MacroRecording(this);
            Document = new Document();
            CommandLinks = new CommandLinkCollection();
            AddDefaultCommandLinks();
            box.TextChanged += Box_TextChanged;
            box.KeyDown += Box_KeyDown;
            box.KeyPress += Box_KeyPress;
            box.KeyUp += delegate { OnSelectionChanged(); };
            box.MouseUp += Box_MouseUp;
            box.MouseDown += Box_MouseDown;
            box.MouseMove += Box_MouseMove;
            box.MouseEnter += delegate(object s, EventArgs e) { OnMouseEnter(e); };
            box.GotFocus += delegate(object s, EventArgs e) { OnGotFocus(e); };
            box.LostFocus += delegate(object s, EventArgs e) { OnLostFocus(e); };
        }

        #region Properties
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Document Document
        {
            get { return document; }
            set
            {
                if (value == null || value == document) return;
                if (document != null) document.editor = null;
                document = value;
                document.editor = this;
                syncing = true;
                box.Text = document.Text;
                syncing = false;
            }
        }

        public override string Text
        {
            get { return document == null ? "" : document.Text; }
            set { if (document != null) document.SetText(value ?? "", DocumentModificationType.Replace, true); }
        }

        public override Font Font { get { return box.Font; } set { box.Font = value; } }

        public EditorView SelectedView { get; private set; }
        public EditorViewCollection Views { get; } = new EditorViewCollection();
        public Caret Caret { get; private set; }
        public IntelliPrompt IntelliPrompt { get; private set; }
        public MacroRecording MacroRecording { get; private set; }
        public CommandLinkCollection CommandLinks { get; private set; }
        /// <summary>
        /// Border, the fills, the margin colour and dash style, and the visibility switches down to
        /// WhitespaceSpacesVisible are only stored: this class never reads them, so no margin, line
        /// number, highlight or whitespace mark is drawn. The library's editor paints these from
        /// its properties, and DefaultContextMenuEnabled there gives a built-in menu, while here a
        /// right click shows a menu only when a ContextMenuRequested handler supplies one.
        /// </summary>
        public ActiproSoftware.Drawing.SimpleBorder Border { get; set; }
        public ActiproSoftware.Drawing.TwoColorLinearGradient IndicatorMarginBackgroundFill { get; set; }
        public ActiproSoftware.Drawing.TwoColorLinearGradient TextAreaBackgroundFill { get; set; }
        public Color IndicatorMarginBorderColor { get; set; }
        public System.Drawing.Drawing2D.DashStyle IndicatorMarginBorderDashStyle { get; set; }
        public bool LineNumberMarginVisible { get; set; }
        public bool IndicatorMarginVisible { get; set; } = true;
        public bool CurrentLineHighlightingVisible { get; set; }
        public bool BracketHighlightingVisible { get; set; }
        public bool DefaultContextMenuEnabled { get; set; } = true;
        public bool WhitespaceSpacesVisible { get; set; }
        public bool WordWrap { get { return box.WordWrap; } set { box.WordWrap = value; } }
        public PrintSettings PrintSettings { get; } = new PrintSettings();

        public bool OverwriteMode { get; set; }

        /// <summary>
        /// Starts as an empty list, so an index such as an IconResource value finds no image in it;
        /// the library's list comes already filled with its reflection icons.
        /// </summary>
        public static ImageList ReflectionImageList { get; } = new ImageList();

        public SyntaxEditorSplitType SplitType
        {
            get { return splitType; }
            set
            {
                SyntaxEditorSplitType old = splitType;
                splitType = value;
                if (old == value) return;
                ShowPanes();
                SyntaxEditorSplitEventHandler handler = value == SyntaxEditorSplitType.None ? ViewSplitRemoved : old == SyntaxEditorSplitType.None ? ViewSplitAdded : ViewSplitMoved;
                if (handler != null) handler(this, new SyntaxEditorSplitEventArgs(value));
            }
        }

        public bool HasHorizontalSplit
        {
            get { return splitType == SyntaxEditorSplitType.DualHorizontal || splitType == SyntaxEditorSplitType.FourWay; }
            set { SplitType = value ? (HasVerticalSplit ? SyntaxEditorSplitType.FourWay : SyntaxEditorSplitType.DualHorizontal) : (HasVerticalSplit ? SyntaxEditorSplitType.DualVertical : SyntaxEditorSplitType.None); }
        }

        public bool HasVerticalSplit
        {
            get { return splitType == SyntaxEditorSplitType.DualVertical || splitType == SyntaxEditorSplitType.FourWay; }
            set { SplitType = value ? (HasHorizontalSplit ? SyntaxEditorSplitType.FourWay : SyntaxEditorSplitType.DualVertical) : (HasHorizontalSplit ? SyntaxEditorSplitType.DualHorizontal : SyntaxEditorSplitType.None); }
        }

        private int horizontalSplitPosition, verticalSplitPosition;

        /// <summary>
        /// Where the split lies; 0 takes the split away.
        /// </summary>
        public int HorizontalSplitPosition
        {
            get { return horizontalSplitPosition; }
            set { horizontalSplitPosition = value; HasHorizontalSplit = value > 0; ShowPanes(); }
        }

        public int VerticalSplitPosition
        {
            get { return verticalSplitPosition; }
            set { verticalSplitPosition = value; HasVerticalSplit = value > 0; ShowPanes(); }
        }

        private readonly TextBox lowerPane = new TextBox(), rightPane = new TextBox();

        /// <summary>
        /// A split shows the document again in a pane below or beside the first, where it can be
        /// edited too.
        /// </summary>
        private void ShowPanes()
        {
            foreach (TextBox pane in new[] { lowerPane, rightPane })
            {
                bool shown = pane == lowerPane ? HasHorizontalSplit : HasVerticalSplit;
                if (shown && pane.Parent == null)
                {
                    pane.Multiline = true;
                    pane.ScrollBars = ScrollBars.Both;
                    pane.WordWrap = false;
                    pane.Font = box.Font;
                    pane.Text = box.Text;
                    pane.Dock = pane == lowerPane ? DockStyle.Bottom : DockStyle.Right;
                    pane.TextChanged += delegate { if (!syncing) box.Text = pane.Text; };
                    Controls.Add(pane);
                }
                else if (!shown && pane.Parent != null) Controls.Remove(pane);
            }
            lowerPane.Height = horizontalSplitPosition > 0 ? Height - horizontalSplitPosition : Height / 2;
            rightPane.Width = verticalSplitPosition > 0 ? Width - verticalSplitPosition : Width / 2;
        }
        #endregion

        #region Text and selection
        private void Box_TextChanged(object sender, EventArgs e)
        {
            if (syncing) return;
            syncing = true;
            try { document.SetText(box.Text, DocumentModificationType.Typing, true); }
            finally { syncing = false; }
        }

        internal void OnDocumentChanged(DocumentModificationEventArgs e)
        {
            if (!syncing)
            {
                syncing = true;
                int caret = box.SelectionStart;
                box.Text = document.Text;
                box.SelectionStart = Math.Min(caret, box.TextLength);
                syncing = false;
            }
            foreach (TextBox pane in new[] { lowerPane, rightPane })
            {
                if (pane.Parent == null || pane.Text == document.Text) continue;
                syncing = true;
                pane.Text = document.Text;
                syncing = false;
            }
            if (DocumentTextChanged != null) DocumentTextChanged(this, e);
            if (DocumentUndoRedoStateChanged != null) DocumentUndoRedoStateChanged(this, EventArgs.Empty);
            OnSelectionChanged();
        }

        internal void OnSelectionChanged()
        {
            if (SelectionChanged == null || document == null) return;
            Position p = document.OffsetToPosition(Caret.Offset);
            SelectionChanged(this, new SelectionEventArgs(new Position(p.Line + 1, p.Character + 1), p.Character + 1));
        }

        internal void OnDocumentModifiedChanged() { if (DocumentModifiedChanged != null) DocumentModifiedChanged(this, EventArgs.Empty); }

        internal void OnLanguageLoading(SyntaxLanguage language)
        {
            if (DocumentSyntaxLanguageLoading != null) DocumentSyntaxLanguageLoading(this, new SyntaxLanguageEventArgs(language));
        }

        internal void OnLanguageLoaded(SyntaxLanguage language)
        {
            if (DocumentSyntaxLanguageLoaded != null) DocumentSyntaxLanguageLoaded(this, new SyntaxLanguageEventArgs(language));
        }

        internal void OnIndicator(Indicator indicator, bool added)
        {
            IndicatorEventHandler handler = added ? DocumentIndicatorAdded : DocumentIndicatorRemoved;
            if (handler != null) handler(this, new IndicatorEventArgs(indicator));
        }

        internal void OnMacroRecordingStateChanged() { if (MacroRecordingStateChanged != null) MacroRecordingStateChanged(this, EventArgs.Empty); }
        internal void OnIncrementalSearch(IncrementalSearchEventArgs e) { if (IncrementalSearch != null) IncrementalSearch(this, e); }
        internal void OnPasteDragDrop(PasteDragDropEventArgs e) { if (PasteDragDrop != null) PasteDragDrop(this, e); }
        internal void OnCutCopyDrag(string text) { if (CutCopyDrag != null) CutCopyDrag(this, new CutCopyDragEventArgs(text)); }
        internal void OnMemberListClosing(CancelEventArgs e) { if (IntelliPromptMemberListClosing != null) IntelliPromptMemberListClosing(this, e); }
        internal void OnMemberListSelectedItemChanged() { if (IntelliPromptMemberListSelectedItemChanged != null) IntelliPromptMemberListSelectedItemChanged(this, EventArgs.Empty); }

        /// <summary>
        /// Where an offset of the document is shown, in the editor's coordinates.
        /// </summary>
        internal Point PointOf(int offset)
        {
            Point p = box.GetPositionFromCharIndex(Math.Max(0, Math.Min(offset, Math.Max(0, box.TextLength - 1))));
            return new Point(p.X, p.Y + box.Font.Height);
        }
        #endregion

        #region Keys and commands
        protected virtual void OnKeyTyping(KeyTypingEventArgs e)
        {
            if (KeyTyping != null) KeyTyping(this, e);
        }

        private void Box_KeyDown(object sender, KeyEventArgs e)
        {
            if (IntelliPrompt.MemberList.HandleKey(e.KeyData)) { e.Handled = e.SuppressKeyPress = true; return; }
            if (e.KeyCode == Keys.Insert && e.Modifiers == Keys.None) { OverwriteMode = !OverwriteMode; if (OverwriteModeChanged != null) OverwriteModeChanged(this, EventArgs.Empty); }
            // Keys with Control or Alt, and the function keys, are commands; typed characters come
            // through KeyPress.
            bool command = (e.Modifiers & (Keys.Control | Keys.Alt)) != 0 || (e.KeyCode >= Keys.F1 && e.KeyCode <= Keys.F24) || e.KeyCode == Keys.Delete;
            if (!command) return;
            KeyTypingEventArgs args = new KeyTypingEventArgs(e.KeyData, '\0');
            OnKeyTyping(args);
            if (args.Cancel) { e.Handled = e.SuppressKeyPress = true; return; }
            EditCommand cmd = args.Command ?? CommandLinks.Find(e.KeyData);
            if (cmd != null)
            {
                RaiseCommand(cmd);
                e.Handled = e.SuppressKeyPress = true;
            }
        }

        private void Box_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (SelectedView.FindReplace.IncrementalSearch.Type(e.KeyChar)) { e.Handled = true; return; }
            if (char.IsControl(e.KeyChar) && e.KeyChar != '\r' && e.KeyChar != '\t' && e.KeyChar != '\b') return;
            KeyTypingEventArgs args = new KeyTypingEventArgs(Keys.None, e.KeyChar);
            OnKeyTyping(args);
            if (args.Cancel) { e.Handled = true; return; }
            if (args.Command != null) { RaiseCommand(args.Command); e.Handled = true; return; }
            MacroRecording.Record(e.KeyChar);
            if (e.KeyChar == '\r')
            {
                e.Handled = true;
                NewLine();
                return;
            }
            if (OverwriteMode && box.SelectionLength == 0 && box.SelectionStart < box.TextLength && document.Text[box.SelectionStart] != '\r' && document.Text[box.SelectionStart] != '\n')
                box.SelectionLength = 1;
            if (!char.IsLetterOrDigit(e.KeyChar) && e.KeyChar != '_') AutoReplace();
            BeginInvokeAfterTyping(e.KeyChar);
        }

        private void BeginInvokeAfterTyping(char c)
        {
            if (!IsHandleCreated) { AfterTyping(c); return; }
            BeginInvoke(new Action<char>(AfterTyping), c);
        }

        /// <summary>
        /// After a character is in the document: the language's trigger for it, if any.
        /// </summary>
        private void AfterTyping(char c)
        {
            foreach (Trigger t in document.Language.Triggers)
                if (t.Characters != null && t.Characters.IndexOf(c) >= 0 && Trigger != null)
                    Trigger(this, new TriggerEventArgs(t));
        }

        /// <summary>
        /// Replaces the word before the caret when the language has an entry for it.
        /// </summary>
        private void AutoReplace()
        {
            int end = box.SelectionStart;
            int start = end;
            string text = document.Text;
            while (start > 0 && (char.IsLetterOrDigit(text[start - 1]) || text[start - 1] == '_')) start--;
            if (start == end) return;
            string word = text.Substring(start, end - start);
            AutoReplaceEntry entry = document.Language.AutoReplace.FirstOrDefault(a => a.Text == word);
            if (entry == null) return;
            document.UndoableInsert(DocumentModificationType.AutoReplace, start, end - start, entry.ReplacementText);
            if (AutoReplacePerformed != null) AutoReplacePerformed(this, new AutoReplaceEventArgs(entry));
        }

        /// <summary>
        /// A new line keeps the indent of the line before, plus what SmartIndent adds.
        /// </summary>
        private void NewLine()
        {
            string text = document.Text;
            int caret = box.SelectionStart;
            int lineStart = text.LastIndexOf('\n', Math.Max(0, caret - 1)) + 1;
            if (caret == 0) lineStart = 0;
            string indent = new string(text.Substring(lineStart, caret - lineStart).TakeWhile(ch => ch == ' ' || ch == '\t').ToArray());
            SmartIndentEventArgs e = new SmartIndentEventArgs { IndentAmount = indent.Count(ch => ch == '\t') + indent.Count(ch => ch == ' ') / 4 };
            int before = e.IndentAmount;
            if (SmartIndent != null) SmartIndent(this, e);
            if (e.IndentAmount != before) indent = new string('\t', Math.Max(0, e.IndentAmount));
            document.UndoableInsert(DocumentModificationType.Typing, caret, box.SelectedText.Length, "\r\n" + indent);
        }

        /// <summary>
        /// Runs an edit command on the selected view; a recording macro keeps it.
        /// </summary>
        public void RaiseCommand(EditCommand command)
        {
            if (command == null) return;
            if (!(command is MacroCommand) && !(command is ToggleMacroRecordingCommand) && !(command is PauseResumeMacroRecordingCommand) && !(command is CancelMacroRecordingCommand))
                MacroRecording.Record(command);
            command.Execute(new EditCommandContext(this));
        }

        private void AddDefaultCommandLinks()
        {
            CommandLinks.Add(new CommandLink(new CopyToClipboardCommand(), new KeyBinding(WinUICore.Input.ModifierKeys.Control, Keys.C)));
            CommandLinks.Add(new CommandLink(new CutToClipboardCommand(), new KeyBinding(WinUICore.Input.ModifierKeys.Control, Keys.X)));
            CommandLinks.Add(new CommandLink(new PasteFromClipboardCommand(), new KeyBinding(WinUICore.Input.ModifierKeys.Control, Keys.V)));
            CommandLinks.Add(new CommandLink(new UndoCommand(), new KeyBinding(WinUICore.Input.ModifierKeys.Control, Keys.Z)));
            CommandLinks.Add(new CommandLink(new RedoCommand(), new KeyBinding(WinUICore.Input.ModifierKeys.Control, Keys.Y)));
            CommandLinks.Add(new CommandLink(new SelectAllCommand(), new KeyBinding(WinUICore.Input.ModifierKeys.Control, Keys.A)));
            CommandLinks.Add(new CommandLink(new DeleteCommand(), new KeyBinding(WinUICore.Input.ModifierKeys.None, Keys.Delete)));
        }
        #endregion

        #region Mouse
        private Token TokenAt(Point p)
        {
            int index = box.GetCharIndexFromPosition(p);
            return index < 0 || document == null ? null : document.Tokens.GetTokenAtOffset(index);
        }

        private void Box_MouseMove(object sender, MouseEventArgs e)
        {
            Token token = TokenAt(e.Location);
            if (token == hoverToken) return;
            if (hoverToken != null && TokenMouseLeave != null) TokenMouseLeave(this, new TokenMouseEventArgs(hoverToken, e.Button));
            hoverToken = token;
            if (token == null) return;
            if (TokenMouseEnter != null) TokenMouseEnter(this, new TokenMouseEventArgs(token, e.Button));
            TokenMouseEventArgs hover = new TokenMouseEventArgs(token, e.Button);
            if (TokenMouseHover != null) TokenMouseHover(this, hover);
            if (!string.IsNullOrEmpty(hover.ToolTipText)) tip.Show(IntelliPrompt.PlainText(hover.ToolTipText), box, e.X, e.Y + 20, 4000);
            else tip.Hide(box);
        }

        private void Box_MouseDown(object sender, MouseEventArgs e)
        {
            Token token = TokenAt(e.Location);
            if (token != null && TokenMouseDown != null) TokenMouseDown(this, new TokenMouseEventArgs(token, e.Button));
            if (e.X < 4 && IndicatorMarginClick != null) IndicatorMarginClick(this, new IndicatorMarginClickEventArgs(document.OffsetToPosition(box.GetCharIndexFromPosition(e.Location)).Line));
        }

        private void Box_MouseUp(object sender, MouseEventArgs e)
        {
            OnSelectionChanged();
            if (e.Button != MouseButtons.Right) return;
            ContextMenuRequestEventArgs args = new ContextMenuRequestEventArgs(e.Location);
            if (ContextMenuRequested != null) ContextMenuRequested(this, args);
            if (!args.Cancel && args.Menu != null) args.Menu.Show(box, e.Location);
        }
        #endregion

        #region Other commands
        public void RefreshOutlining()
        {
            document.Outlining.Build();
            Invalidate();
        }

        /// <summary>
        /// Both offsets are ignored and the outlining is not rebuilt; this only repaints the
        /// control, where the library updates the outlining over the given range.
        /// </summary>
        public void RefreshOutlining(int startOffset, int endOffset) { Invalidate(); }

        public void ShowAboutForm()
        {
            // Shows a plain message box, where the library opens its own about form.
            MessageBox.Show(this, "Syntax editor (stand-in)", "About");
        }

        private PrintDocument MakePrintDocument()
        {
            PrintDocument print = PrintSettings.PrintDocument ?? new PrintDocument();
            string[] lines = null;
            int next = 0;
            print.BeginPrint += delegate { lines = document.Text.Replace("\r\n", "\n").Split('\n'); next = 0; };
            print.PrintPage += delegate(object s, PrintPageEventArgs e)
            {
                float y = e.MarginBounds.Top;
                while (next < lines.Length && y + Font.Height <= e.MarginBounds.Bottom)
                {
                    e.Graphics.DrawString(lines[next++].Replace("\t", "    "), Font, Brushes.Black, e.MarginBounds.Left, y);
                    y += Font.GetHeight(e.Graphics);
                }
                e.HasMorePages = next < lines.Length;
            };
            return print;
        }

        public void Print(bool showDialog)
        {
            PrintDocument print = MakePrintDocument();
            if (showDialog)
                using (PrintDialog dialog = new PrintDialog { Document = print })
                    if (dialog.ShowDialog(this) != DialogResult.OK) return;
            print.Print();
        }

        public void PrintPreview()
        {
            using (PrintPreviewDialog dialog = new PrintPreviewDialog { Document = MakePrintDocument() })
                dialog.ShowDialog(this);
        }
        #endregion
    }

    public class PrintSettings
    {
        public PrintDocument PrintDocument { get; set; } = new PrintDocument();
    }
}
