// Stand-in for Actipro SyntaxEditor (the document), which can't be had here: own code written from
// this project's callers. The document holds the text, its tokens, undo and redo, indicators,
// outlining nodes and the language, and loads, saves and exports files.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;

namespace ActiproSoftware.SyntaxEditor
{
    public enum DocumentModificationType { None, Typing, Paste, Delete, Cut, Indent, Outdent, Replace, CommentLines, UncommentLines, ChangeCase, DeleteHorizontalWhitespace, AutoReplace, Undo, Redo, Drop, Insert }
    public enum LineEndStyle { CarriageReturnNewline, Newline, CarriageReturn }
    public enum HtmlExportType { ClassBased, StyleBased, InlineStyle }
    public enum OutliningMode { None, Manual, Automatic }

    public class DocumentModificationEventArgs : EventArgs
    {
        public DocumentModificationEventArgs(DocumentModificationType type, int offset, string inserted, string deleted) { Type = type; Offset = offset; InsertedText = inserted; DeletedText = deleted; }
        public DocumentModificationType Type { get; private set; }
        public int Offset { get; private set; }
        public string InsertedText { get; private set; }
        public string DeletedText { get; private set; }
    }
    public delegate void DocumentModificationEventHandler(object sender, DocumentModificationEventArgs e);

    public class Position
    {
        public Position(int line, int character) { Line = line; Character = character; }
        public int Line { get; private set; }
        public int Character { get; private set; }
        public override string ToString() { return "(" + Line + "," + Character + ")"; }
    }

    /// <summary>
    /// A mark on a line or a span of the document; a bookmark is one.
    /// </summary>
    public class Indicator
    {
        public Indicator(string name) { Name = name; }
        public string Name { get; private set; }
        public int Line { get; internal set; }
    }

    public class BookmarkIndicator : Indicator
    {
        public const string DefaultName = "Bookmark";
        public BookmarkIndicator() : base(DefaultName) { }
        /// <summary>
        /// False leaves the bookmark out of next/previous bookmark navigation.
        /// </summary>
        public bool CanNavigateTo { get; set; } = true;
    }

    public class IndicatorEventArgs : EventArgs
    {
        public IndicatorEventArgs(Indicator indicator) { Indicator = indicator; }
        public Indicator Indicator { get; private set; }
    }
    public delegate void IndicatorEventHandler(object sender, IndicatorEventArgs e);

    public class DocumentIndicatorCollection : IEnumerable
    {
        private readonly Document document;
        internal readonly List<Indicator> list = new List<Indicator>();
        internal DocumentIndicatorCollection(Document document) { this.document = document; }

        public int Count { get { return list.Count; } }
        public IEnumerator GetEnumerator() { return list.GetEnumerator(); }

        /// <summary>
        /// Indicator lines stay where they were set when text is inserted or deleted above them in
        /// this stub, whereas the library moves line indicators along with the text they mark.
        /// </summary>
        public void Add(Indicator indicator, int line)
        {
            indicator.Line = line;
            list.Add(indicator);
            document.OnIndicator(indicator, true);
        }

        public void Remove(Indicator indicator)
        {
            if (list.Remove(indicator)) document.OnIndicator(indicator, false);
        }

        public void Clear()
        {
            foreach (Indicator i in list.ToArray()) Remove(i);
        }

        public void Clear(string name)
        {
            foreach (Indicator i in list.Where(x => x.Name == name).ToArray()) Remove(i);
        }
    }

    /// <summary>
    /// The indicators of one line.
    /// </summary>
    public class IndicatorCollection : IEnumerable
    {
        private readonly Document document;
        private readonly int line;
        internal IndicatorCollection(Document document, int line) { this.document = document; this.line = line; }

        private IEnumerable<Indicator> Own { get { return document.Indicators.list.Where(i => i.Line == line); } }
        public int Count { get { return Own.Count(); } }
        public IEnumerator GetEnumerator() { return Own.ToList().GetEnumerator(); }
        public bool Contains(string name) { return Own.Any(i => i.Name == name); }
        public int IndexOf(string name) { var own = Own.ToList(); return own.FindIndex(i => i.Name == name); }
        public void Clear(string name) { foreach (Indicator i in Own.Where(x => x.Name == name).ToArray()) document.Indicators.Remove(i); }
        public void Clear() { foreach (Indicator i in Own.ToArray()) document.Indicators.Remove(i); }
        public Indicator this[int index] { get { return Own.ElementAt(index); } }
    }

    public class DocumentLine
    {
        private readonly Document document;
        internal DocumentLine(Document document, int index, int start, int length) { this.document = document; Index = index; StartOffset = start; Length = length; }
        public int Index { get; private set; }
        public int StartOffset { get; private set; }
        public int Length { get; private set; }
        public int EndOffset { get { return StartOffset + Length; } }
        public string Text { get { return document.GetSubstring(StartOffset, Length); } }
        public IndicatorCollection Indicators { get { return new IndicatorCollection(document, Index); } }
        public bool Modified { get { return document.modifiedLines.Contains(Index); } }
    }

    public class DocumentLineCollection : IEnumerable
    {
        private readonly List<DocumentLine> lines;
        internal DocumentLineCollection(List<DocumentLine> lines) { this.lines = lines; }
        public int Count { get { return lines.Count; } }
        public DocumentLine this[int index] { get { return lines[index]; } }
        public IEnumerator GetEnumerator() { return lines.GetEnumerator(); }
    }

    /// <summary>
    /// The names of the undoable changes, newest first.
    /// </summary>
    public class UndoRedoStack
    {
        internal readonly List<KeyValuePair<string, KeyValuePair<string, int>>> states = new List<KeyValuePair<string, KeyValuePair<string, int>>>();
        public int Count { get { return states.Count; } }
        public string GetName(int index) { return states[states.Count - 1 - index].Key; }
    }

    public class UndoRedoManager
    {
        private readonly Document document;
        internal UndoRedoManager(Document document) { this.document = document; }

        public UndoRedoStack UndoStack { get; } = new UndoRedoStack();
        public UndoRedoStack RedoStack { get; } = new UndoRedoStack();
        public bool CanUndo { get { return UndoStack.Count > 0; } }
        public bool CanRedo { get { return RedoStack.Count > 0; } }

        /// <summary>
        /// Each undo step here keeps a full copy of the text and the caret offset, and Undo and
        /// Redo swap whole texts, whereas the library records each change by its offset and its
        /// inserted and deleted text.
        /// </summary>
        internal void Record(string name, string text, int caret, bool merge)
        {
            if (merge && UndoStack.Count > 0 && UndoStack.states[UndoStack.Count - 1].Key == name) { RedoStack.states.Clear(); return; }
            UndoStack.states.Add(new KeyValuePair<string, KeyValuePair<string, int>>(name, new KeyValuePair<string, int>(text, caret)));
            RedoStack.states.Clear();
        }

        public void Undo() { Move(UndoStack, RedoStack); }
        public void Redo() { Move(RedoStack, UndoStack); }

        private void Move(UndoRedoStack from, UndoRedoStack to)
        {
            if (from.Count == 0) return;
            var state = from.states[from.Count - 1];
            from.states.RemoveAt(from.Count - 1);
            to.states.Add(new KeyValuePair<string, KeyValuePair<string, int>>(state.Key, new KeyValuePair<string, int>(document.Text, state.Value.Value)));
            document.SetText(state.Value.Key, DocumentModificationType.Undo, false);
            if (document.editor != null) document.editor.Caret.Offset = Math.Min(state.Value.Value, document.Length);
        }
    }

    /// <summary>
    /// A foldable range of the document.
    /// </summary>
    public class InvalidLanguageDefinitionException : Exception
    {
        public InvalidLanguageDefinitionException(string message, Exception inner) : base(message, inner) { }
    }

    /// <summary>
    /// A span of offsets.
    /// </summary>
    public class Range
    {
        public Range(int startOffset, int endOffset) { Min = Math.Min(startOffset, endOffset); Max = Math.Max(startOffset, endOffset); }
        public int Min { get; private set; }
        public int Max { get; private set; }
    }

    public class OutliningNode : IEnumerable
    {
        internal readonly List<OutliningNode> children = new List<OutliningNode>();
        public OutliningNode() { Expanded = true; }
        public OutliningNode(int startOffset, int endOffset) : this() { StartOffset = startOffset; EndOffset = endOffset; }

        public int StartOffset { get; set; }
        public int EndOffset { get; set; }
        public bool Expanded { get; set; }
        public OutliningNode ParentNode { get; private set; }
        public int Count { get { return children.Count; } }
        public OutliningNode this[int index] { get { return children[index]; } }
        public IEnumerator GetEnumerator() { return children.GetEnumerator(); }

        public void Add(OutliningNode node) { node.ParentNode = this; children.Add(node); }
        public void Remove(OutliningNode node) { children.Remove(node); }
        public void ToggleExpansion() { Expanded = !Expanded; }

        /// <summary>
        /// The innermost node that holds the offset, below this one.
        /// </summary>
        public OutliningNode FindNodeRecursive(int offset)
        {
            foreach (OutliningNode child in children)
                if (offset >= child.StartOffset && offset < child.EndOffset) return child.FindNodeRecursive(offset) ?? child;
            return null;
        }

        public void CollapseDescendants() { foreach (OutliningNode c in children) { c.Expanded = false; c.CollapseDescendants(); } }
        public void ExpandDescendants() { foreach (OutliningNode c in children) { c.Expanded = true; c.ExpandDescendants(); } }
    }

    public class OutliningManager
    {
        private readonly Document document;
        internal OutliningManager(Document document) { this.document = document; }

        public OutliningNode RootNode { get; private set; } = new OutliningNode(0, int.MaxValue);
        public OutliningMode Mode { get; set; } = OutliningMode.Automatic;
        public void Clear() { RootNode = new OutliningNode(0, int.MaxValue); }

        public void Remove(OutliningNode node, bool includeDescendants)
        {
            if (node.ParentNode == null) return;
            node.ParentNode.Remove(node);
            if (!includeDescendants) foreach (OutliningNode c in node.children) node.ParentNode.Add(c);
        }

        public OutliningNode Add(int startOffset, int endOffset)
        {
            OutliningNode parent = RootNode.FindNodeRecursive(startOffset) ?? RootNode;
            OutliningNode node = new OutliningNode(startOffset, endOffset);
            parent.Add(node);
            return node;
        }

        /// <summary>
        /// Automatic outlining: a node for each pair of curly braces.
        /// </summary>
        internal void Build()
        {
            // Only curly-brace pairs become nodes here, whatever the language, whereas automatic
            // outlining in the library follows what the language defines.
            if (Mode != OutliningMode.Automatic) return;
            Clear();
            Stack<KeyValuePair<int, OutliningNode>> open = new Stack<KeyValuePair<int, OutliningNode>>();
            OutliningNode current = RootNode;
            foreach (Token t in document.Tokens)
            {
                if (t.Key == "OpenCurlyBraceToken")
                {
                    OutliningNode node = new OutliningNode(t.StartOffset, int.MaxValue);
                    current.Add(node);
                    open.Push(new KeyValuePair<int, OutliningNode>(t.StartOffset, current));
                    current = node;
                }
                else if (t.Key == "CloseCurlyBraceToken" && open.Count > 0)
                {
                    current.EndOffset = t.EndOffset;
                    current = open.Pop().Value;
                }
            }
        }
    }

    /// <summary>
    /// The text being edited, with its language and tokens.
    /// </summary>
    public class Document
    {
        private string text = "";
        private SyntaxLanguage language;
        private TokenCollection tokens;
        private bool modified;
        internal SyntaxEditor editor;
        internal readonly HashSet<int> modifiedLines = new HashSet<int>();

        public event DocumentModificationEventHandler TextChanged;
        public event EventHandler ModifiedChanged;

        public Document()
        {
            UndoRedo = new UndoRedoManager(this);
            Outlining = new OutliningManager(this);
            Indicators = new DocumentIndicatorCollection(this);
        }

        public UndoRedoManager UndoRedo { get; private set; }
        public OutliningManager Outlining { get; private set; }
        public DocumentIndicatorCollection Indicators { get; private set; }
        public bool LineModificationMarkingEnabled { get; set; }
        public Color LineModificationMarkingColor { get; set; } = Color.Yellow;
        public string Filename { get; set; }
        public int Length { get { return text.Length; } }

        public string Text
        {
            get { return text; }
            set { SetText(value, DocumentModificationType.Replace, true); }
        }

        public bool Modified
        {
            get { return modified; }
            set { if (modified == value) return; modified = value; if (ModifiedChanged != null) ModifiedChanged(this, EventArgs.Empty); if (editor != null) editor.OnDocumentModifiedChanged(); }
        }

        public SyntaxLanguage Language
        {
            get { return language ?? (language = SyntaxLanguage.PlainText); }
            set
            {
                if (editor != null) editor.OnLanguageLoading(value);
                language = value;
                Reparse();
                if (editor != null) editor.OnLanguageLoaded(value);
            }
        }

        public TokenCollection Tokens
        {
            get { if (tokens == null) Reparse(); return tokens; }
        }

        public DocumentLineCollection Lines
        {
            get
            {
                List<DocumentLine> lines = new List<DocumentLine>();
                int start = 0, index = 0;
                for (int i = 0; i <= text.Length; i++)
                {
                    if (i == text.Length || text[i] == '\n')
                    {
                        int end = i > start && i > 0 && text[i - 1] == '\r' ? i - 1 : i;
                        lines.Add(new DocumentLine(this, index++, start, end - start));
                        start = i + 1;
                    }
                }
                return new DocumentLineCollection(lines);
            }
        }

        /// <summary>
        /// Replaces the text; a change that can be undone is recorded under its name first.
        /// </summary>
        internal void SetText(string value, DocumentModificationType type, bool undoable)
        {
            value = value ?? "";
            if (value == text) return;
            if (undoable) UndoRedo.Record(type.ToString(), text, editor == null ? 0 : editor.Caret.Offset, type == DocumentModificationType.Typing);
            string old = text;
            text = value;
            MarkModifiedLines(old, value);
            tokens = null;
            Modified = true;
            // Every change is reported at offset 0 with the whole new and old text in this stub,
            // unlike the library, whose event gives the changed span's own offset and text.
            DocumentModificationEventArgs e = new DocumentModificationEventArgs(type, 0, value, old);
            if (editor != null) editor.OnDocumentChanged(e);
            if (TextChanged != null) TextChanged(this, e);
        }

        private void MarkModifiedLines(string old, string value)
        {
            if (!LineModificationMarkingEnabled) return;
            int same = 0;
            while (same < old.Length && same < value.Length && old[same] == value[same]) same++;
            int line = value.Substring(0, same).Count(ch => ch == '\n');
            int lastLine = line + Math.Max(0, value.Length - old.Length < 0 ? 0 : value.Substring(same, value.Length - same).Count(ch => ch == '\n'));
            for (int l = line; l <= lastLine; l++) modifiedLines.Add(l);
        }

        /// <summary>
        /// Lines marked in oldColor are marked in newColor from now on.
        /// </summary>
        public void ChangeLineModificationMarkColor(Color oldColor, Color newColor) { if (LineModificationMarkingColor == oldColor) LineModificationMarkingColor = newColor; }

        public void Reparse()
        {
            tokens = Language.Tokenize(text);
            Outlining.Build();
            if (Language.SemanticParser != null) Language.SemanticParser.Parse(this);
        }

        public void ResetLanguage() { Language = SyntaxLanguage.PlainText; }

        public string GetSubstring(int offset, int length)
        {
            offset = Math.Max(0, Math.Min(offset, text.Length));
            return text.Substring(offset, Math.Max(0, Math.Min(length, text.Length - offset)));
        }

        public string GetTokenText(Token token) { return GetSubstring(token.StartOffset, token.Length); }
        public TokenStream GetTokenStream(int tokenIndex) { return new TokenStream(Tokens, tokenIndex); }
        public TextStream GetTextStream(int offset) { return new TextStream(this, offset); }

        /// <summary>
        /// Replaces length characters at offset with text, as one change that can be undone.
        /// </summary>
        public bool UndoableInsert(DocumentModificationType type, int offset, int length, string insertText)
        {
            offset = Math.Max(0, Math.Min(offset, text.Length));
            length = Math.Max(0, Math.Min(length, text.Length - offset));
            SetText(text.Substring(0, offset) + insertText + text.Substring(offset + length), type == DocumentModificationType.None ? DocumentModificationType.Insert : type, true);
            if (editor != null) editor.Caret.Offset = offset + insertText.Length;
            // This stub always returns true, whereas the library returns false when the change is
            // not made, such as on a read-only document.
            return true;
        }

        public Position OffsetToPosition(int offset)
        {
            offset = Math.Max(0, Math.Min(offset, text.Length));
            int line = 0, lineStart = 0;
            for (int i = 0; i < offset; i++) if (text[i] == '\n') { line++; lineStart = i + 1; }
            return new Position(line, offset - lineStart);
        }

        public int PositionToOffset(Position position)
        {
            DocumentLineCollection lines = Lines;
            if (position.Line >= lines.Count) return text.Length;
            DocumentLine line = lines[Math.Max(0, position.Line)];
            return line.StartOffset + Math.Min(position.Character, line.Length);
        }

        internal void OnIndicator(Indicator indicator, bool added)
        {
            if (editor != null) editor.OnIndicator(indicator, added);
        }

        #region Files and languages
        public void LoadFile(string path)
        {
            SetText(File.ReadAllText(path), DocumentModificationType.Replace, false);
            UndoRedo.UndoStack.states.Clear();
            Filename = path;
            Modified = false;
        }

        public void SaveFile(string path, LineEndStyle lineEnds)
        {
            string eol = lineEnds == LineEndStyle.Newline ? "\n" : lineEnds == LineEndStyle.CarriageReturn ? "\r" : "\r\n";
            File.WriteAllText(path, text.Replace("\r\n", "\n").Replace("\r", "\n").Replace("\n", eol));
            Filename = path;
            Modified = false;
        }

        /// <summary>
        /// HTML of the document: its text in a pre block, each token in a span of its kind.
        /// </summary>
        public void SaveFileAsHtml(string path, HtmlExportType type, LineEndStyle lineEnds)
        {
            // The type and lineEnds arguments are ignored here: the output always uses one
            // class-based style block and the text's own line ends. In the library, the markup
            // varies with the export type.
            StringBuilder sb = new StringBuilder("<!DOCTYPE html>\r\n<html><head><meta charset=\"utf-8\"/><title>");
            sb.Append(System.Net.WebUtility.HtmlEncode(Path.GetFileName(path))).Append("</title>\r\n<style>.ReservedWordToken,.KeywordToken{color:blue}.CommentDefaultToken,.MultiLineCommentDefaultToken{color:green}.StringDefaultToken{color:maroon}</style></head><body><pre>");
            foreach (Token t in Tokens)
            {
                string part = System.Net.WebUtility.HtmlEncode(GetTokenText(t));
                if (t.IsWhitespace || t.IsEndOfDocument || t.Key == "IdentifierToken") sb.Append(part);
                else sb.AppendFormat("<span class=\"{0}\">{1}</span>", t.Key, part);
            }
            sb.Append("</pre></body></html>\r\n");
            File.WriteAllText(path, sb.ToString());
        }

        public void SaveFileAsRtf(string path, Font font, LineEndStyle lineEnds)
        {
            string eol = lineEnds == LineEndStyle.Newline ? "\n" : lineEnds == LineEndStyle.CarriageReturn ? "\r" : "\r\n";
            // Only plain text in one font is written here, with no colors, while the library's RTF
            // export keeps the syntax highlighting.
            StringBuilder sb = new StringBuilder("{\\rtf1\\ansi\\deff0{\\fonttbl{\\f0 " + font.Name + ";}}\\f0\\fs" + (int)Math.Round(font.SizeInPoints * 2) + eol);
            foreach (char c in text)
            {
                if (c == '\\' || c == '{' || c == '}') sb.Append('\\').Append(c);
                else if (c == '\n') sb.Append("\\par").Append(eol);
                else if (c == '\r') continue;
                else if (c == '\t') sb.Append("\\tab ");
                else if (c > 127) sb.Append("\\u").Append((int)c).Append('?');
                else sb.Append(c);
            }
            sb.Append("}");
            File.WriteAllText(path, sb.ToString());
        }

        public void LoadLanguageFromXml(Stream stream, int encryptionKey)
        {
            byte[] data;
            using (MemoryStream ms = new MemoryStream()) { stream.CopyTo(ms); data = ms.ToArray(); }
            XmlDocument doc = new XmlDocument();
            try
            {
                doc.LoadXml(Encoding.UTF8.GetString(Scramble(data, encryptionKey)).TrimStart('\uFEFF'));
            }
            catch (XmlException ex)
            {
                throw new InvalidLanguageDefinitionException(ex.Message, ex);
            }
            Language = SyntaxLanguage.FromXml(doc);
        }

        public void LoadLanguageFromXml(string path, int encryptionKey)
        {
            using (FileStream f = File.OpenRead(path)) LoadLanguageFromXml(f, encryptionKey);
        }

        /// <summary>
        /// Saves the language in this stand-in's XML; a key other than 0 scrambles it, and the
        /// same key reads it back.
        /// </summary>
        public void SaveLanguageToXml(string path, int encryptionKey)
        {
            StringWriter w = new StringWriter();
            Language.ToXml().Save(w);
            File.WriteAllBytes(path, Scramble(Encoding.UTF8.GetBytes(w.ToString()), encryptionKey));
        }

        private static byte[] Scramble(byte[] data, int key)
        {
            if (key == 0) return data;
            byte[] k = BitConverter.GetBytes(key);
            byte[] result = new byte[data.Length];
            for (int i = 0; i < data.Length; i++) result[i] = (byte)(data[i] ^ k[i % 4]);
            return result;
        }
        #endregion
    }
}
