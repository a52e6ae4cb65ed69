// Stand-in for Actipro SyntaxEditor (IntelliPrompt, edit commands, WinUICore and Drawing), which
// can't be had here: own code written from this project's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ActiproSoftware.SyntaxEditor.Commands;

namespace ActiproSoftware.SyntaxEditor
{
    public class IntelliPromptMemberListItem
    {
        public IntelliPromptMemberListItem(string text, int imageIndex) : this(text, imageIndex, null) { }
        public IntelliPromptMemberListItem(string text, int imageIndex, string description) { Text = text; ImageIndex = imageIndex; Description = description; }
        public IntelliPromptMemberListItem(string text, int imageIndex, string description, string preText, string postText) : this(text, imageIndex, description) { PreText = preText; PostText = postText; }

        public string Text { get; set; }
        public int ImageIndex { get; set; }
        public string Description { get; set; }
        public string PreText { get; set; }
        public string PostText { get; set; }
        public object Tag { get; set; }
        public override string ToString() { return Text; }
    }

    /// <summary>
    /// The completion list: a list box under the caret; Enter, Tab or a double click puts the
    /// chosen item in place of the word being typed.
    /// </summary>
    public class IntelliPromptMemberList : IEnumerable
    {
        private readonly SyntaxEditor editor;
        private readonly List<IntelliPromptMemberListItem> items = new List<IntelliPromptMemberListItem>();
        private ListBox list;

        internal IntelliPromptMemberList(SyntaxEditor editor) { this.editor = editor; }

        public ImageList ImageList { get; set; }
        public int Count { get { return items.Count; } }
        public bool Visible { get { return list != null && list.Visible; } }
        public IntelliPromptMemberListItem this[int index] { get { return items[index]; } }
        public IEnumerator GetEnumerator() { return items.ToList().GetEnumerator(); }
        public void Add(IntelliPromptMemberListItem item) { items.Add(item); }
        public void AddRange(IntelliPromptMemberListItem[] range) { items.AddRange(range); }
        public void Clear() { items.Clear(); }

        public IntelliPromptMemberListItem SelectedItem
        {
            get { return list == null || !list.Visible ? null : list.SelectedItem as IntelliPromptMemberListItem; }
        }

        /// <summary>
        /// Adds the public members of a type, once each by name.
        /// </summary>
        public void AddReflectionForTypeMembers(Type type, IntelliPromptTypeMemberFlags flags)
        {
            foreach (MemberInfo m in type.GetMembers(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static).GroupBy(m => m.Name).Select(g => g.First()))
            {
                if (m is MethodInfo && ((MethodInfo)m).IsSpecialName) continue;
                if (m is ConstructorInfo) continue;
                int image = m is MethodInfo ? (int)IconResource.Method : m is PropertyInfo ? (int)IconResource.Property : m is EventInfo ? (int)IconResource.Event : (int)IconResource.Field;
                items.Add(new IntelliPromptMemberListItem(m.Name, image, m.ToString()) { Tag = m });
            }
            items.Sort((a, b) => string.Compare(a.Text, b.Text, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Adds the namespaces and public types of the assemblies whose names start with a filter.
        /// </summary>
        public void AddReflectionForAssemblyNamespacesAndTypes(Assembly[] assemblies, IntelliPromptNamespaceAndTypeFlags[] flags, StringCollection filters, string[] excludes, bool includeNamespaces)
        {
            HashSet<string> seen = new HashSet<string>();
            for (int i = 0; i < assemblies.Length; i++)
            {
                Type[] types;
                try { types = assemblies[i].GetExportedTypes(); }
                catch (Exception) { continue; }
                foreach (Type t in types)
                {
                    if (flags[i] == IntelliPromptNamespaceAndTypeFlags.PublicNonAbstractClass && (!t.IsClass || t.IsAbstract)) continue;
                    bool match = filters == null || filters.Count == 0 || filters.Cast<string>().Any(f => t.Name.StartsWith(f, StringComparison.OrdinalIgnoreCase));
                    if (match && seen.Add(t.FullName)) items.Add(new IntelliPromptMemberListItem(t.Name, (int)IconResource.Class) { Tag = t });
                    if (t.Namespace != null && filters != null && filters.Cast<string>().Any(f => t.Namespace.StartsWith(f, StringComparison.OrdinalIgnoreCase)) && seen.Add("ns:" + t.Namespace))
                        items.Add(new IntelliPromptMemberListItem(t.Namespace, (int)IconResource.Namespace) { Tag = t.Namespace });
                }
            }
        }

        public void Show()
        {
            if (items.Count == 0) return;
            if (list == null)
            {
                list = new ListBox { IntegralHeight = false, Width = 220, Height = 140, Visible = false };
                list.DoubleClick += delegate { Complete(); };
                list.SelectedIndexChanged += delegate { editor.OnMemberListSelectedItemChanged(); };
                editor.Controls.Add(list);
            }
            list.Items.Clear();
            foreach (IntelliPromptMemberListItem item in items) list.Items.Add(item);
            Point at = editor.PointOf(editor.Caret.Offset);
            list.Location = new Point(Math.Min(at.X, Math.Max(0, editor.Width - list.Width)), Math.Min(at.Y, Math.Max(0, editor.Height - list.Height)));
            list.SelectedIndex = 0;
            list.Visible = true;
            list.BringToFront();
        }

        public void Abort() { Close(); }

        private void Close()
        {
            if (list == null || !list.Visible) return;
            CancelEventArgs e = new CancelEventArgs();
            editor.OnMemberListClosing(e);
            if (!e.Cancel) list.Visible = false;
        }

        /// <summary>
        /// Replaces the word before the caret with the selected item.
        /// </summary>
        public void Complete()
        {
            IntelliPromptMemberListItem item = SelectedItem;
            Close();
            if (item == null) return;
            Document d = editor.Document;
            int end = editor.Caret.Offset, start = end;
            while (start > 0 && (char.IsLetterOrDigit(d.Text[start - 1]) || d.Text[start - 1] == '_')) start--;
            string text = (item.PreText ?? item.Text) + (item.PostText ?? "");
            d.UndoableInsert(DocumentModificationType.Insert, start, end - start, text);
            editor.Caret.Offset = start + (item.PreText ?? item.Text).Length;
        }

        internal bool HandleKey(Keys key)
        {
            if (!Visible) return false;
            switch (key)
            {
                case Keys.Up: if (list.SelectedIndex > 0) list.SelectedIndex--; return true;
                case Keys.Down: if (list.SelectedIndex + 1 < list.Items.Count) list.SelectedIndex++; return true;
                case Keys.Enter: case Keys.Tab: Complete(); return true;
                case Keys.Escape: Close(); return true;
            }
            return false;
        }
    }

    /// <summary>
    /// A tip shown under a place of the text; its lines are markup whose tags are dropped.
    /// </summary>
    public class InfoTip
    {
        private readonly SyntaxEditor editor;
        private readonly ToolTip tip = new ToolTip();
        internal InfoTip(SyntaxEditor editor) { this.editor = editor; }

        public StringCollection Info { get; } = new StringCollection();

        public void Show(int offset)
        {
            if (Info.Count == 0) return;
            Point at = editor.PointOf(offset);
            tip.Show(string.Join(Environment.NewLine, Info.Cast<string>().Select(IntelliPrompt.PlainText).ToArray()), editor, at.X, at.Y, 8000);
        }

        public void Hide() { tip.Hide(editor); }
    }

    public class IntelliPrompt
    {
        internal IntelliPrompt(SyntaxEditor editor) { MemberList = new IntelliPromptMemberList(editor); InfoTip = new InfoTip(editor); }
        public IntelliPromptMemberList MemberList { get; private set; }
        public InfoTip InfoTip { get; private set; }

        internal static string PlainText(string markup)
        {
            string text = System.Text.RegularExpressions.Regex.Replace(markup ?? "", "<br\\s*/?>", Environment.NewLine, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            text = System.Text.RegularExpressions.Regex.Replace(text, "<[^>]+>", "");
            return System.Net.WebUtility.HtmlDecode(text);
        }
    }
}

namespace ActiproSoftware.SyntaxEditor.Commands
{
    public class EditCommandContext
    {
        internal EditCommandContext(SyntaxEditor editor) { SyntaxEditor = editor; }
        public SyntaxEditor SyntaxEditor { get; private set; }
        public Document Document { get { return SyntaxEditor.Document; } }
        public EditorView View { get { return SyntaxEditor.SelectedView; } }
        public Selection Selection { get { return SyntaxEditor.SelectedView.Selection; } }
    }

    /// <summary>
    /// A command of the editor, run on a context of the editor, its document and view.
    /// </summary>
    public abstract class EditCommand : ActiproSoftware.WinUICore.Commands.ICommand
    {
        public virtual string Name { get { return GetType().Name; } }
        public abstract void Execute(EditCommandContext context);
        public override string ToString() { return Name; }
    }

    public class CopyToClipboardCommand : EditCommand { public override void Execute(EditCommandContext c) { c.View.CopyToClipboard(); } }
    public class CutToClipboardCommand : EditCommand { public override void Execute(EditCommandContext c) { c.View.CutToClipboard(); } }
    public class PasteFromClipboardCommand : EditCommand
    {
        private readonly IDataObject data;
        public PasteFromClipboardCommand() { }
        public PasteFromClipboardCommand(IDataObject data) { this.data = data; }
        public override void Execute(EditCommandContext c) { c.View.PasteFromClipboard(data ?? Clipboard.GetDataObject()); }
    }
    public class UndoCommand : EditCommand { public override void Execute(EditCommandContext c) { c.Document.UndoRedo.Undo(); } }
    public class RedoCommand : EditCommand { public override void Execute(EditCommandContext c) { c.Document.UndoRedo.Redo(); } }
    public class SelectAllCommand : EditCommand { public override void Execute(EditCommandContext c) { c.Selection.SelectAll(); } }
    public class DeleteCommand : EditCommand { public override void Execute(EditCommandContext c) { c.View.Delete(); } }

    /// <summary>
    /// A recorded macro: the typed characters and commands, run again in order.
    /// </summary>
    public class MacroCommand : EditCommand
    {
        private readonly List<object> steps;
        internal MacroCommand(List<object> steps) { this.steps = steps; }

        public override void Execute(EditCommandContext context)
        {
            foreach (object step in steps)
            {
                if (step is char) context.View.InsertText(((char)step) == '\r' ? "\r\n" : ((char)step).ToString());
                else ((EditCommand)step).Execute(context);
            }
        }
    }

    /// <summary>
    /// Starts recording a macro, or stops and keeps it.
    /// </summary>
    public class ToggleMacroRecordingCommand : EditCommand
    {
        public override void Execute(EditCommandContext context)
        {
            MacroRecording m = context.SyntaxEditor.MacroRecording;
            if (m.State == MacroRecordingState.Stopped)
            {
                m.steps = new List<object>();
                m.State = MacroRecordingState.Recording;
            }
            else
            {
                m.LastMacroCommand = new MacroCommand(m.steps);
                m.State = MacroRecordingState.Stopped;
            }
        }
    }

    public class PauseResumeMacroRecordingCommand : EditCommand
    {
        public override void Execute(EditCommandContext context)
        {
            MacroRecording m = context.SyntaxEditor.MacroRecording;
            if (m.State == MacroRecordingState.Recording) m.State = MacroRecordingState.Paused;
            else if (m.State == MacroRecordingState.Paused) m.State = MacroRecordingState.Recording;
        }
    }

    public class CancelMacroRecordingCommand : EditCommand
    {
        public override void Execute(EditCommandContext context)
        {
            context.SyntaxEditor.MacroRecording.State = MacroRecordingState.Stopped;
        }
    }

    /// <summary>
    /// Runs the last recorded macro.
    /// </summary>
    public class RunMacroCommand : EditCommand
    {
        public override void Execute(EditCommandContext context)
        {
            MacroCommand macro = context.SyntaxEditor.MacroRecording.LastMacroCommand;
            if (macro != null) macro.Execute(context);
        }
    }
}

namespace ActiproSoftware.WinUICore
{
    /// <summary>
    /// A menu item that draws its image before its text.
    /// </summary>
    public class OwnerDrawMenuItem : MenuItem
    {
        public OwnerDrawMenuItem() { OwnerDraw = true; }
        public OwnerDrawMenuItem(string text) : this() { Text = text; }
        public OwnerDrawMenuItem(string text, int imageIndex, EventHandler onClick, Shortcut shortcut) : this(text) { ImageIndex = imageIndex; if (onClick != null) Click += onClick; Shortcut = shortcut; }

        public ImageList ImageList { get; set; }
        public int ImageIndex { get; set; } = -1;

        protected override void OnMeasureItem(MeasureItemEventArgs e)
        {
            base.OnMeasureItem(e);
            Size size = TextRenderer.MeasureText(Text.Replace("&", ""), SystemFonts.MenuFont);
            e.ItemWidth = size.Width + 40;
            e.ItemHeight = Text == "-" ? 6 : Math.Max(20, size.Height + 4);
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            base.OnDrawItem(e);
            e.DrawBackground();
            if (Text == "-") { e.Graphics.DrawLine(SystemPens.ControlDark, e.Bounds.Left + 2, e.Bounds.Top + 3, e.Bounds.Right - 2, e.Bounds.Top + 3); return; }
            if (ImageList != null && ImageIndex >= 0 && ImageIndex < ImageList.Images.Count)
                e.Graphics.DrawImage(ImageList.Images[ImageIndex], e.Bounds.Left + 2, e.Bounds.Top + (e.Bounds.Height - 16) / 2, 16, 16);
            Color fore = !Enabled ? SystemColors.GrayText : (e.State & DrawItemState.Selected) != 0 ? SystemColors.HighlightText : SystemColors.MenuText;
            TextRenderer.DrawText(e.Graphics, Text, SystemFonts.MenuFont, new Rectangle(e.Bounds.Left + 22, e.Bounds.Top, e.Bounds.Width - 22, e.Bounds.Height), fore, TextFormatFlags.VerticalCenter | TextFormatFlags.Left);
        }
    }
}

namespace ActiproSoftware.WinUICore.Input
{
    public enum ModifierKeys { None, Shift, Control, Alt, ControlShift, AltShift, ControlAlt, ControlAltShift, AltOrControl, ShiftOrControl }
}

namespace ActiproSoftware.WinUICore.Commands
{
    public interface ICommand
    {
        string Name { get; }
    }

    public class KeyBinding
    {
        public KeyBinding(ActiproSoftware.WinUICore.Input.ModifierKeys modifiers, Keys key) { Modifiers = modifiers; Key = key; }
        public ActiproSoftware.WinUICore.Input.ModifierKeys Modifiers { get; private set; }
        public Keys Key { get; private set; }

        /// <summary>
        /// The WinForms key data the binding answers.
        /// </summary>
        public Keys KeyData
        {
            get
            {
                string m = Modifiers.ToString();
                Keys keys = Key;
                if (m.Contains("Control") && !m.Contains("Or")) keys |= Keys.Control;
                if (m.Contains("Shift") && !m.Contains("Or")) keys |= Keys.Shift;
                if (m.Contains("Alt") && !m.Contains("Or")) keys |= Keys.Alt;
                if (Modifiers == ActiproSoftware.WinUICore.Input.ModifierKeys.AltOrControl) keys |= Keys.Control;
                if (Modifiers == ActiproSoftware.WinUICore.Input.ModifierKeys.ShiftOrControl) keys |= Keys.Shift | Keys.Control;
                return keys;
            }
        }
    }

    public class CommandLink
    {
        public CommandLink(ICommand command, KeyBinding keyBinding) { Command = command; KeyBinding = keyBinding; }
        public ICommand Command { get; private set; }
        public KeyBinding KeyBinding { get; private set; }
    }

    public class CommandLinkCollection : IEnumerable
    {
        private readonly List<CommandLink> links = new List<CommandLink>();
        public int Count { get { return links.Count; } }
        public IEnumerator GetEnumerator() { return links.ToList().GetEnumerator(); }
        public void Add(CommandLink link) { links.Add(link); }
        public void Remove(CommandLink link) { links.Remove(link); }
        public CommandLink[] GetApplicableCommandLinks(Keys key) { return links.Where(l => l.KeyBinding.KeyData == key).ToArray(); }

        internal ActiproSoftware.SyntaxEditor.Commands.EditCommand Find(Keys key)
        {
            CommandLink link = links.LastOrDefault(l => l.KeyBinding.KeyData == key);
            return link == null ? null : link.Command as ActiproSoftware.SyntaxEditor.Commands.EditCommand;
        }
    }
}

namespace ActiproSoftware.Drawing
{
    public enum SimpleBorderStyle { None, Solid, Inset, Outset, Flat }
    public enum TwoColorLinearGradientStyle { Horizontal, Vertical, ForwardDiagonal, BackwardDiagonal }
    public enum BackgroundFillRotationType { None, NoRotation, Rotate }

    public class SimpleBorder
    {
        public SimpleBorder() { }
        public SimpleBorder(SimpleBorderStyle style, Color color) { Style = style; Color = color; }
        public SimpleBorderStyle Style { get; set; }
        public Color Color { get; set; }
    }

    public class TwoColorLinearGradient
    {
        public TwoColorLinearGradient(Color startColor, Color endColor, float angle, TwoColorLinearGradientStyle style, BackgroundFillRotationType rotation)
        {
            StartColor = startColor; EndColor = endColor; Angle = angle; Style = style; RotationType = rotation;
        }

        public TwoColorLinearGradient(Color startColor, Color endColor, float angle, TwoColorLinearGradientStyle style, float focus, float scale, BackgroundFillRotationType rotation)
            : this(startColor, endColor, angle, style, rotation) { }

        public Color StartColor { get; set; }
        public Color EndColor { get; set; }
        public float Angle { get; set; }
        public TwoColorLinearGradientStyle Style { get; set; }
        public BackgroundFillRotationType RotationType { get; set; }
    }
}
