/*
 * Extends the Actipro syntax editor with two-keystroke command chords and a fixed set of key
 * bindings. Chords are kept in a nested dictionary from first key to second key to command;
 * OnKeyTyping swallows a chord's first key and remembers it in _firstKeyOfCommandChord. The next
 * non-modifier keystroke then either passes the matching command to the base handler or is
 * swallowed as well. Single-key bindings go straight into the editor's CommandLinks, replacing
 * whatever the editor reports for the same key. The nested command classes supply bookmark,
 * outlining, macro and help actions, and InitKeybindings, run from the constructor, wires them up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using ActiproSoftware.SyntaxEditor;
using ActiproSoftware.SyntaxEditor.Commands;
using ActiproSoftware.WinUICore.Input;


namespace SelveVik
{
    public class fcSyntaxEditor : ActiproSoftware.SyntaxEditor.SyntaxEditor
    {
        #region Command Chords

        /// <summary>
        /// Outer key is the first keystroke of a chord, modifiers included, and the inner key is
        /// the second. An outer entry exists only while it has at least one inner entry.
        /// </summary>
        private Dictionary<Keys, Dictionary<Keys, EditCommand>> _commandChords = new Dictionary<Keys, Dictionary<Keys, EditCommand>>();

        /// <summary>
        /// Keys.None means no chord is in progress; any other value is a first key already typed
        /// and swallowed.
        /// </summary>
        private Keys _firstKeyOfCommandChord = Keys.None;

        public fcSyntaxEditor()
        {
            // Field initializers have already run, so _commandChords exists when the bindings are
            // registered.
            InitKeybindings();
        }

        /// <summary>
        /// Returns false and keeps the existing command when key1 followed by key2 is already
        /// registered. On success it also unbinds key1 from the editor's command links, so the
        /// first key has no direct action of its own.
        /// </summary>
        public bool RegisterCommandChordAction(Keys key1, Keys key2, EditCommand action)
        {
            if (!_commandChords.ContainsKey(key1))
            {
                _commandChords.Add(key1, new Dictionary<Keys, EditCommand>());
            }
            if (_commandChords[key1].ContainsKey(key2))
            {
                return false;
            }
            RegisterCommandKeyAction(ActiproSoftware.WinUICore.Input.ModifierKeys.None, key1, null);
            _commandChords[key1].Add(key2, action);
            return true;
        }

        /// <summary>
        /// Removes every command link the editor reports as applicable to the lookup key. If
        /// command is not null it then adds a link for mods and keys, so passing null just unbinds.
        /// </summary>
        public void RegisterCommandKeyAction(ModifierKeys mods, Keys keys, EditCommand command)
        {
            Keys key = keys;

            // Only Alt, AltOrControl and ShiftOrControl widen the lookup key. For example, Alt
            // with Keys.X searches for Control|X, while Control with Keys.R searches for plain R;
            // the new link still uses the original mods and keys.
            switch (mods)
            {
                case ActiproSoftware.WinUICore.Input.ModifierKeys.Alt:
                case ActiproSoftware.WinUICore.Input.ModifierKeys.AltOrControl:
                    key |= Keys.Control;
                    break;
                case ActiproSoftware.WinUICore.Input.ModifierKeys.ShiftOrControl:
                    key |= Keys.Shift | Keys.Control;
                    break;
            }

            ActiproSoftware.WinUICore.Commands.CommandLink[] matchingLinks = this.CommandLinks.GetApplicableCommandLinks(key);

            foreach (ActiproSoftware.WinUICore.Commands.CommandLink link in matchingLinks)
            {
                this.CommandLinks.Remove(link);
            }

            if (command != null)
            {
                ActiproSoftware.WinUICore.Commands.CommandLink action = new ActiproSoftware.WinUICore.Commands.CommandLink(command, new ActiproSoftware.WinUICore.Commands.KeyBinding(mods, keys));
                this.CommandLinks.Add(action);
            }
        }

        /// <summary>
        /// Does nothing when the chord is unknown. Removing the last second key drops key1
        /// entirely, so OnKeyTyping no longer treats it as a chord start.
        /// </summary>
        public void ClearCommandChordAction(Keys key1, Keys key2)
        {
            if (!_commandChords.ContainsKey(key1))
            {
                return;
            }
            if (!_commandChords[key1].ContainsKey(key2))
            {
                return;
            }

            _commandChords[key1].Remove(key2);
            if (_commandChords[key1].Count == 0)
            {
                _commandChords.Remove(key1);
            }
        }

        /// <summary>
        /// True only for a bare Shift, Control or Alt (Menu) key, where KeyData carries both the
        /// key code and that key's own modifier flag.
        /// </summary>
        private bool IsModifierOnly(Keys key)
        {
            switch (key)
            {
                case Keys.ShiftKey | Keys.Shift:
                case Keys.ControlKey | Keys.Control:
                case Keys.Menu | Keys.Alt:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Character events arrive with KeyData None, so the key is rebuilt from KeyChar. Example:
        /// 'k' gives Keys.K; 'K' is a letter equal to its upper case, so it gives Shift|Keys.K; '1'
        /// gives (Keys)'1', which is Keys.D1.
        /// </summary>
        private Keys GetKey(KeyTypingEventArgs e)
        {
            Keys key = e.KeyData;
            if (key == Keys.None)
            {
                char c = char.ToUpper(e.KeyChar);
                if (char.IsLetter(c) && e.KeyChar == c)
                {
                    key = Keys.Shift;
                }
                key |= (Keys)c;
            }
            return key;
        }

        protected override void OnKeyTyping(KeyTypingEventArgs e)
        {
            // Only process keystrokes that aren't modifiers (this will also allow
            // you to see any custom documentation that is assigned to the default
            // editor commands)
            if (!IsModifierOnly(e.KeyData))
            {
                Keys key = GetKey(e);

                // With no chord pending, a key found in the outer dictionary starts one and is
                // cancelled, so the editor does not act on it and base is not called.
                if (_firstKeyOfCommandChord == Keys.None)
                {
                    if (_commandChords.ContainsKey(key))
                    {
                        _firstKeyOfCommandChord = key;
                        e.Cancel = true;
                        return;
                    }
                }
                else
                {
                    Dictionary<Keys, EditCommand> actions = _commandChords[_firstKeyOfCommandChord];
                    // The pending key is cleared before matching, so any non-modifier second key
                    // ends the chord whether or not it matches. Modifier-only keystrokes skip this
                    // block, so pressing Control again between the two keys keeps the chord
                    // pending.
                    _firstKeyOfCommandChord = Keys.None;
                    
                    if (actions.ContainsKey(key))
                    {
                        // The chord's command is placed on the event, and base.OnKeyTyping below
                        // receives it.
                        e.Command = actions[key];
                    }
                    else
                    {
                        // An unmatched second key is swallowed too, rather than typed.
                        e.Cancel = true;
                        return;
                    }
                }
            }
            // Reached for ordinary keys, for modifier-only keys and for matched second keys.
            base.OnKeyTyping(e);
        }


        #endregion

        #region Keybindings
        /// <summary>
        /// ToggleMacroCommand and PlayMacroCommand only forward to the library's macro recording
        /// and playback commands.
        /// </summary>
        public class ToggleMacroCommand : ToggleMacroRecordingCommand
        {
            public override void Execute(EditCommandContext context)
            {
                base.Execute(context);
            }
        }

        public class PlayMacroCommand : RunMacroCommand 
        {
            public override void Execute(EditCommandContext context)
            {
                base.Execute(context);
            }

        }

        /// <summary>
        /// Shows a message box with one line per command link in the editor. Chords registered
        /// through RegisterCommandChordAction add no command link, so they are not listed.
        /// </summary>
        public class HelpCommand : EditCommand 
        {
            public override void Execute(EditCommandContext context)
            {
                StringBuilder sb = new StringBuilder(); 

                foreach (ActiproSoftware.WinUICore.Commands.CommandLink link in context.SyntaxEditor.CommandLinks)
                { 
                    string cmd = link.Command.Name; 
                    // A name ending in Command (7 characters), such as ToggleBookmarkCommand, is
                    // shown as ToggleBookmark.
                    if (cmd.EndsWith("Command")) 
                        cmd = cmd.Substring(0, cmd.Length - 7);

                    // A flags value's ToString joins its set flags with ", ", so each flag is
                    // printed as a separate alternative; None yields the bare key name.
                    string[] mods = link.KeyBinding.Modifiers.ToString().Split(new string[] { ", " }, StringSplitOptions.RemoveEmptyEntries);
                    // Despite its name, first records whether an alternative has already been
                    // written, so " or " appears only between alternatives.
                    bool first = false;
                    sb.AppendFormat("For {0} press ", cmd);

                    foreach (string mod in mods)
                    { 
                        string prefix = (mod == "None") ? "" : (mod + '+');
                        if (!first)
                            first = true;
                        else
                            sb.Append(" or ");

                        sb.Append(prefix + link.KeyBinding.Key.ToString());
                    }

                    sb.AppendLine();
                }

                MessageBox.Show(sb.ToString());
            }
        }

        /// <summary>
        /// Toggle Bookmark Command
        /// </summary>
        public class ToggleBookmarkCommand : EditCommand
        {
            /// <summary>
            /// Executes the command.
            /// </summary>
            /// <param name="context">The context i.e. <see cref="EditCommandContext" /> for the command.</param>
            public override void Execute(EditCommandContext context)
            {
                // If the caret's line already has a bookmark it is cleared; otherwise a new one is
                // added on the line of the selection's first position.
                IndicatorCollection indicators = context.View.CurrentDocumentLine.Indicators;
                if (indicators.Contains(BookmarkIndicator.DefaultName))
                    indicators.Clear(BookmarkIndicator.DefaultName);
                else
                    context.Document.Indicators.Add(new BookmarkIndicator(), context.Selection.FirstPosition.Line);
            }
        }

        /// <summary>
        /// Next Bookmark Command
        /// </summary>
        public class NextBookmarkCommand : EditCommand
        {
            /// <summary>
            /// Executes the command.
            /// </summary>
            /// <param name="context">The context i.e. <see cref="EditCommandContext" /> for the command.</param>
            public override void Execute(EditCommandContext context)
            {
                context.View.GotoNextLineIndicator(BookmarkIndicator.DefaultName);
            }
        }

        /// <summary>
        /// Previous Bookmark Command
        /// </summary>
        public class PreviousBookmarkCommand : EditCommand
        {
            /// <summary>
            /// Executes the command.
            /// </summary>
            /// <param name="context">The context i.e. <see cref="EditCommandContext" /> for the command.</param>
            public override void Execute(EditCommandContext context)
            {
                context.View.GotoPreviousLineIndicator(BookmarkIndicator.DefaultName);
            }
        }

        /// <summary>
        /// Toggles the expansion state of the outlining node at the caret.
        /// </summary>
        public class ToggleOutlineExpansionCommand : EditCommand
        {

            #region Methods

            /// <summary>
            /// Executes the command.
            /// </summary>
            /// <param name="context">The context i.e. <see cref="EditCommandContext" /> for the command.</param>
            public override void Execute(EditCommandContext context)
            {
                // When nothing is found at the caret, the search is repeated one character to the
                // left so that a caret just after a node's text still finds it. A caret at 0 is
                // not retried, which avoids offset -1.
                OutliningNode node = context.Document.Outlining.RootNode.FindNodeRecursive(context.SyntaxEditor.Caret.Offset);
                if (node != null)
                    node.ToggleExpansion();
                else if (context.SyntaxEditor.Caret.Offset > 0)
                {
                    node = context.Document.Outlining.RootNode.FindNodeRecursive(context.SyntaxEditor.Caret.Offset - 1);
                    if (node != null)
                        node.ToggleExpansion();
                }
            }

            #endregion

        }
        /// <summary>
        /// Collapses all outlining nodes in the document.
        /// </summary>
        public class CollapseAllOutlineCommand : EditCommand
        {

            #region Methods

            /// <summary>
            /// Executes the command.
            /// </summary>
            /// <param name="context">The context i.e. <see cref="EditCommandContext" /> for the command.</param>
            public override void Execute(EditCommandContext context)
            {
                // The direction comes from a reference node: the first top-level node by default,
                // overridden by the node at the caret or one character before it. An expanded
                // reference collapses everything and a collapsed one expands everything, so
                // repeated use toggles. With no nodes at all, expand stays true and a collapse is
                // requested.
                bool expand = true;
                if (context.Document.Outlining.RootNode.Count > 0)
                    expand = context.Document.Outlining.RootNode[0].Expanded;
                OutliningNode node = context.Document.Outlining.RootNode.FindNodeRecursive(context.SyntaxEditor.Caret.Offset);
                if (node != null)
                    expand = node.Expanded;
                else if (context.SyntaxEditor.Caret.Offset > 0)
                {
                    node = context.Document.Outlining.RootNode.FindNodeRecursive(context.SyntaxEditor.Caret.Offset - 1);
                    if (node != null)
                        expand = node.Expanded;
                }

                if (expand)
                    context.Document.Outlining.RootNode.CollapseDescendants();
                else
                    context.Document.Outlining.RootNode.ExpandDescendants();
            }

            #endregion

        }

        /// <summary>
        /// Stops outlining the document.
        /// </summary>
        public class StopOutliningCommand : EditCommand
        {

            #region Methods

            /// <summary>
            /// Executes the command.
            /// </summary>
            /// <param name="context">The context i.e. <see cref="EditCommandContext" /> for the command.</param>
            public override void Execute(EditCommandContext context)
            {
                context.Document.Outlining.Clear();
                context.Document.Outlining.Mode = OutliningMode.Manual;
                context.SyntaxEditor.RefreshOutlining();
            }

            #endregion

        }

        /// <summary>
        /// Ctrl+R, Ctrl+P and F1 are direct bindings. Chords start with Ctrl+K for bookmarks or
        /// Ctrl+M for outlining. Each second key is registered both plain and with Control, so it
        /// works whether or not Control is still held, and both registrations share the one command
        /// instance in helpCmd.
        /// </summary>
        public void InitKeybindings()
        {
            RegisterCommandKeyAction(ActiproSoftware.WinUICore.Input.ModifierKeys.Control, Keys.R, new ToggleMacroCommand());
            RegisterCommandKeyAction(ActiproSoftware.WinUICore.Input.ModifierKeys.Control, Keys.P, new PlayMacroCommand());
            RegisterCommandKeyAction(ActiproSoftware.WinUICore.Input.ModifierKeys.None, Keys.F1, new HelpCommand());
            
            EditCommand helpCmd;
            helpCmd = new ToggleBookmarkCommand();
            RegisterCommandChordAction(Keys.Control | Keys.K, Keys.K, helpCmd);
            RegisterCommandChordAction(Keys.Control | Keys.K, Keys.Control | Keys.K, helpCmd);

            helpCmd = new NextBookmarkCommand();
            RegisterCommandChordAction(Keys.Control | Keys.K, Keys.N, helpCmd);
            RegisterCommandChordAction(Keys.Control | Keys.K, Keys.Control | Keys.N, helpCmd);
        
            helpCmd = new PreviousBookmarkCommand();
            RegisterCommandChordAction(Keys.Control | Keys.K, Keys.P, helpCmd);
            RegisterCommandChordAction(Keys.Control | Keys.K, Keys.Control | Keys.P, helpCmd);

            helpCmd = new ToggleOutlineExpansionCommand();
            RegisterCommandChordAction(Keys.M | Keys.Control, Keys.M, helpCmd);
            RegisterCommandChordAction(Keys.M | Keys.Control, Keys.M | Keys.Control, helpCmd);
        
            helpCmd = new CollapseAllOutlineCommand();
            RegisterCommandChordAction(Keys.M | Keys.Control, Keys.O, helpCmd);
            RegisterCommandChordAction(Keys.M | Keys.Control, Keys.O | Keys.Control, helpCmd);
        
            helpCmd = new StopOutliningCommand();
            RegisterCommandChordAction(Keys.M | Keys.Control, Keys.P, helpCmd);
            RegisterCommandChordAction(Keys.M | Keys.Control, Keys.P | Keys.Control, helpCmd);
        }
        #endregion
    }
}
