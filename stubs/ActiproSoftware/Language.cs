// Stand-in for Actipro SyntaxEditor (languages and tokens), which can't be had here: own code written
// from this project's callers. A language is read from this stand-in's own plain XML (keywords,
// comment and string delimiters, token keys, triggers) and splits a document's text into tokens.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;

namespace ActiproSoftware.SyntaxEditor
{
    [Flags]
    public enum LexicalParseFlags { None = 0, IncreaseNestingDepth = 1, DecreaseNestingDepth = 2 }

    public class LexicalState
    {
        public LexicalState(string key) { Key = key; }
        public string Key { get; private set; }
    }

    /// <summary>
    /// A piece of the document: its key (such as "IdentifierToken"), place and language.
    /// </summary>
    public class Token
    {
        public string Key { get; internal set; }
        public int StartOffset { get; internal set; }
        public int EndOffset { get { return StartOffset + Length; } }
        public int Length { get; internal set; }
        public SyntaxLanguage Language { get; internal set; }
        public LexicalState LexicalState { get; internal set; }
        public int NestingDepth { get; internal set; }
        public LexicalParseFlags Flags { get; internal set; }
        public bool IsEndOfDocument { get; internal set; }
        public bool IsWhitespace { get { return Key == "WhitespaceToken" || Key == "LineTerminatorToken"; } }
        public bool HasFlag(LexicalParseFlags flag) { return (Flags & flag) != 0; }
        public override string ToString() { return Key + "[" + StartOffset + "," + EndOffset + ")"; }
    }

    public class TokenCollection : IEnumerable
    {
        internal readonly List<Token> list = new List<Token>();

        public int Count { get { return list.Count; } }
        public Token this[int index] { get { return list[index]; } }
        public IEnumerator GetEnumerator() { return list.GetEnumerator(); }

        /// <summary>
        /// The index of the token that holds the offset (the end-of-document token past the end).
        /// </summary>
        public int IndexOf(int offset)
        {
            for (int i = 0; i < list.Count; i++)
                if (offset < list[i].EndOffset || list[i].IsEndOfDocument) return i;
            return list.Count - 1;
        }

        public Token GetTokenAtOffset(int offset)
        {
            int index = IndexOf(offset);
            return index < 0 ? null : list[index];
        }
    }

    /// <summary>
    /// Reads tokens forwards and backwards from a position.
    /// </summary>
    public class TokenStream
    {
        private readonly TokenCollection tokens;
        internal TokenStream(TokenCollection tokens, int position) { this.tokens = tokens; Position = Math.Max(0, position); }

        public int Position { get; set; }
        public bool IsAtDocumentEnd { get { return Position >= tokens.Count; } }
        public Token Peek() { return Position < tokens.Count ? tokens[Position] : null; }
        public Token Read() { return Position < tokens.Count ? tokens[Position++] : null; }
        public Token ReadReverse() { return Position > 0 ? tokens[--Position] : null; }
    }

    /// <summary>
    /// A place in the document, with the token there.
    /// </summary>
    public class TextStream
    {
        private readonly Document document;
        private int index;

        internal TextStream(Document document, int offset)
        {
            this.document = document;
            Offset = offset;
            index = document.Tokens.IndexOf(offset);
        }

        public int Offset { get; set; }
        public int Position { get { return index; } set { index = value; } }
        public Token CurrentToken { get { return index >= 0 && index < document.Tokens.Count ? document.Tokens[index] : null; } }
        public bool GoToPreviousToken() { if (index <= 0) return false; index--; Offset = CurrentToken.StartOffset; return true; }
        public bool GoToNextToken() { if (index + 1 >= document.Tokens.Count) return false; index++; Offset = CurrentToken.StartOffset; return true; }
    }

    public class Trigger
    {
        public Trigger(string key, string characters) { Key = key; Characters = characters; }
        public string Key { get; private set; }
        public string Characters { get; private set; }
    }

    public class LanguageProperty
    {
        public LanguageProperty(string key, string value) { Key = key; Value = value; }
        public string Key { get; private set; }
        public string Value { get; set; }
    }

    public class LanguagePropertyCollection : IEnumerable
    {
        private readonly List<LanguageProperty> list = new List<LanguageProperty>();
        public LanguageProperty this[string key] { get { return list.FirstOrDefault(p => p.Key == key); } }
        public void Add(LanguageProperty p) { list.RemoveAll(x => x.Key == p.Key); list.Add(p); }
        public int Count { get { return list.Count; } }
        public IEnumerator GetEnumerator() { return list.GetEnumerator(); }
    }

    public class AutoReplaceEntry
    {
        public AutoReplaceEntry(string text, string replacementText) { Text = text; ReplacementText = replacementText; }
        public string Text { get; private set; }
        public string ReplacementText { get; private set; }
    }

    public class AutoReplaceEntryCollection : List<AutoReplaceEntry>
    {
        public new void AddRange(IEnumerable<AutoReplaceEntry> entries) { base.AddRange(entries); }
    }

    /// <summary>
    /// Parses a document after its tokens are read, for outlining and the like.
    /// </summary>
    public abstract class SemanticParser
    {
        public abstract void Parse(Document document);
    }

    /// <summary>
    /// A language: its words, comments, strings, triggers and properties.
    /// </summary>
    public class SyntaxLanguage
    {
        internal readonly Dictionary<string, string> words = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        internal readonly List<KeyValuePair<string, string[]>> comments = new List<KeyValuePair<string, string[]>>();
        internal readonly List<KeyValuePair<string, string[]>> strings = new List<KeyValuePair<string, string[]>>();
        internal string punctuation = ".,;:";
        internal string operators = "+-*/%=<>!&|^~?";

        public SyntaxLanguage(string key) { Key = key; }

        public string Key { get; set; }
        public bool CaseSensitive { get; set; }
        public LanguagePropertyCollection Properties { get; } = new LanguagePropertyCollection();
        public AutoReplaceEntryCollection AutoReplace { get; } = new AutoReplaceEntryCollection();
        public List<Trigger> Triggers { get; } = new List<Trigger>();
        public SemanticParser SemanticParser { get; set; }

        /// <summary>
        /// The languages a document's language is made of: the language itself here.
        /// </summary>
        public static SyntaxLanguageCollection GetLanguageCollection(SyntaxLanguage language)
        {
            SyntaxLanguageCollection collection = new SyntaxLanguageCollection();
            if (language != null) collection.Add(language);
            return collection;
        }

        public static SyntaxLanguage PlainText { get { return new SyntaxLanguage("PlainText"); } }

        /// <summary>
        /// Reads a language of this stand-in's XML:
        /// &lt;Language Key="SQL" CaseSensitive="false"&gt; with &lt;Words Key="ReservedWordToken"&gt;select from&lt;/Words&gt;,
        /// &lt;Comment Key="CommentDefaultToken" Start="--"/&gt;, &lt;String Key="StringDefaultToken" Start="'" End="'"/&gt;,
        /// &lt;Trigger Key="MemberListTrigger" Characters="."/&gt; and &lt;Property Key="" Value=""/&gt;.
        /// </summary>
        public static SyntaxLanguage FromXml(XmlDocument doc)
        {
            XmlElement root = doc.DocumentElement;
            SyntaxLanguage language = new SyntaxLanguage(root.GetAttribute("Key"));
            language.CaseSensitive = root.GetAttribute("CaseSensitive") == "true";
            foreach (XmlElement e in root.ChildNodes.OfType<XmlElement>())
            {
                string key = e.GetAttribute("Key");
                switch (e.Name)
                {
                    case "Words":
                        foreach (string w in e.InnerText.Split((char[])null, StringSplitOptions.RemoveEmptyEntries)) language.words[w] = key;
                        break;
                    case "Comment": language.comments.Add(new KeyValuePair<string, string[]>(key, new[] { e.GetAttribute("Start"), e.HasAttribute("End") ? e.GetAttribute("End") : null })); break;
                    case "String": language.strings.Add(new KeyValuePair<string, string[]>(key, new[] { e.GetAttribute("Start"), e.GetAttribute("End"), e.GetAttribute("Escape") })); break;
                    case "Trigger": language.Triggers.Add(new Trigger(key, e.GetAttribute("Characters"))); break;
                    case "Property": language.Properties.Add(new LanguageProperty(key, e.GetAttribute("Value"))); break;
                    case "Punctuation": language.punctuation = e.InnerText; break;
                    case "Operators": language.operators = e.InnerText; break;
                }
            }
            return language;
        }

        public XmlDocument ToXml()
        {
            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement("Language");
            root.SetAttribute("Key", Key);
            root.SetAttribute("CaseSensitive", CaseSensitive ? "true" : "false");
            doc.AppendChild(root);
            foreach (var group in words.GroupBy(w => w.Value))
            {
                XmlElement e = doc.CreateElement("Words");
                e.SetAttribute("Key", group.Key);
                e.InnerText = string.Join(" ", group.Select(w => w.Key).ToArray());
                root.AppendChild(e);
            }
            foreach (var c in comments)
            {
                XmlElement e = doc.CreateElement("Comment");
                e.SetAttribute("Key", c.Key);
                e.SetAttribute("Start", c.Value[0]);
                if (c.Value[1] != null) e.SetAttribute("End", c.Value[1]);
                root.AppendChild(e);
            }
            foreach (var s in strings)
            {
                XmlElement e = doc.CreateElement("String");
                e.SetAttribute("Key", s.Key);
                e.SetAttribute("Start", s.Value[0]);
                e.SetAttribute("End", s.Value[1]);
                if (!string.IsNullOrEmpty(s.Value[2])) e.SetAttribute("Escape", s.Value[2]);
                root.AppendChild(e);
            }
            foreach (Trigger t in Triggers)
            {
                XmlElement e = doc.CreateElement("Trigger");
                e.SetAttribute("Key", t.Key);
                e.SetAttribute("Characters", t.Characters);
                root.AppendChild(e);
            }
            foreach (LanguageProperty p in Properties)
            {
                XmlElement e = doc.CreateElement("Property");
                e.SetAttribute("Key", p.Key);
                e.SetAttribute("Value", p.Value);
                root.AppendChild(e);
            }
            return doc;
        }

        /// <summary>
        /// Splits text into tokens: whitespace, comments, strings (a string between different
        /// start and end marks gives start, content and end tokens), numbers, words, braces,
        /// punctuation and operators; an end-of-document token closes the list.
        /// </summary>
        internal TokenCollection Tokenize(string text)
        {
            // Token rules are fixed in code here, and only the words, comments, strings,
            // punctuation and operators come from the language. Languages in the library lex by
            // the states and patterns their definition declares.
            TokenCollection tokens = new TokenCollection();
            int depth = 0;
            int i = 0;
            Action<string, int, int, string, LexicalParseFlags> add = (key, start, length, state, flags) =>
                tokens.list.Add(new Token { Key = key, StartOffset = start, Length = length, Language = this, LexicalState = new LexicalState(state), NestingDepth = depth, Flags = flags });
            while (i < text.Length)
            {
                char c = text[i];
                int start = i;
                if (c == '\r' || c == '\n')
                {
                    i += c == '\r' && i + 1 < text.Length && text[i + 1] == '\n' ? 2 : 1;
                    add("LineTerminatorToken", start, i - start, "DefaultState", LexicalParseFlags.None);
                    continue;
                }
                if (char.IsWhiteSpace(c))
                {
                    while (i < text.Length && char.IsWhiteSpace(text[i]) && text[i] != '\r' && text[i] != '\n') i++;
                    add("WhitespaceToken", start, i - start, "DefaultState", LexicalParseFlags.None);
                    continue;
                }
                var comment = comments.FirstOrDefault(x => string.CompareOrdinal(text, i, x.Value[0], 0, x.Value[0].Length) == 0);
                if (comment.Value != null)
                {
                    int end = comment.Value[1] == null ? IndexOfLineEnd(text, i) : text.IndexOf(comment.Value[1], i + comment.Value[0].Length, StringComparison.Ordinal);
                    end = end < 0 ? text.Length : comment.Value[1] == null ? end : end + comment.Value[1].Length;
                    i = end;
                    add(comment.Key, start, i - start, comment.Key.Replace("DefaultToken", "State"), LexicalParseFlags.None);
                    continue;
                }
                var str = strings.FirstOrDefault(x => string.CompareOrdinal(text, i, x.Value[0], 0, x.Value[0].Length) == 0);
                if (str.Value != null)
                {
                    string open = str.Value[0], close = str.Value[1];
                    int j = i + open.Length;
                    while (j < text.Length)
                    {
                        if (string.CompareOrdinal(text, j, close, 0, close.Length) == 0)
                        {
                            // A doubled closing mark stands for one inside the string.
                            if (j + close.Length < text.Length && string.CompareOrdinal(text, j + close.Length, close, 0, close.Length) == 0) { j += 2 * close.Length; continue; }
                            break;
                        }
                        if (!string.IsNullOrEmpty(str.Value[2]) && text[j] == str.Value[2][0]) j++;
                        j++;
                    }
                    string stem = str.Key.Replace("DefaultToken", "");
                    if (open != close)
                    {
                        add(stem + "StartToken", i, open.Length, stem + "State", LexicalParseFlags.None);
                        add(str.Key, i + open.Length, Math.Min(j, text.Length) - i - open.Length, stem + "State", LexicalParseFlags.None);
                        if (j < text.Length) add(stem + "EndToken", j, close.Length, stem + "State", LexicalParseFlags.None);
                        i = Math.Min(text.Length, j + close.Length);
                    }
                    else
                    {
                        i = Math.Min(text.Length, j + close.Length);
                        add(str.Key, start, i - start, stem + "State", LexicalParseFlags.None);
                    }
                    continue;
                }
                if (char.IsDigit(c))
                {
                    while (i < text.Length && (char.IsLetterOrDigit(text[i]) || text[i] == '.')) i++;
                    add("NumberToken", start, i - start, "DefaultState", LexicalParseFlags.None);
                    continue;
                }
                if (char.IsLetter(c) || c == '_' || c == '@' || c == '#')
                {
                    while (i < text.Length && (char.IsLetterOrDigit(text[i]) || text[i] == '_' || text[i] == '@' || text[i] == '#' || text[i] == '$')) i++;
                    string word = text.Substring(start, i - start);
                    string key;
                    if (!words.TryGetValue(word, out key) || (CaseSensitive && !words.Keys.Contains(word, StringComparer.Ordinal))) key = "IdentifierToken";
                    add(key, start, i - start, "DefaultState", LexicalParseFlags.None);
                    continue;
                }
                i++;
                if (c == '{' || c == '(' || c == '[')
                {
                    depth++;
                    add(c == '{' ? "OpenCurlyBraceToken" : c == '(' ? "OpenParenthesisToken" : "OpenSquareBraceToken", start, 1, "DefaultState", LexicalParseFlags.IncreaseNestingDepth);
                }
                else if (c == '}' || c == ')' || c == ']')
                {
                    add(c == '}' ? "CloseCurlyBraceToken" : c == ')' ? "CloseParenthesisToken" : "CloseSquareBraceToken", start, 1, "DefaultState", LexicalParseFlags.DecreaseNestingDepth);
                    depth = Math.Max(0, depth - 1);
                }
                else
                    add(punctuation.IndexOf(c) >= 0 ? "PunctuationToken" : operators.IndexOf(c) >= 0 ? "OperatorToken" : "DefaultToken", start, 1, "DefaultState", LexicalParseFlags.None);
            }
            tokens.list.Add(new Token { Key = "EndOfDocumentToken", StartOffset = text.Length, Length = 0, Language = this, LexicalState = new LexicalState("DefaultState"), NestingDepth = depth, IsEndOfDocument = true });
            return tokens;
        }

        private static int IndexOfLineEnd(string text, int from)
        {
            int r = text.IndexOf('\r', from), n = text.IndexOf('\n', from);
            if (r < 0) return n;
            if (n < 0) return r;
            return Math.Min(r, n);
        }
    }

    public class SyntaxLanguageCollection : List<SyntaxLanguage>
    {
    }
}
