/*
 * Handles the SyntaxEditor's events for ctlEditor, turning editor state into status-panel
 * captions, macro toolbar button states and log lines written through WriteLine. Key and mouse
 * events on C# tokens drive IntelliPrompt info tips, hover tooltips and Ctrl+click opening of
 * comment URLs. The macro handler sets the tools-menu buttons first and then copies their Enabled
 * flags onto the matching btn buttons, so that order matters. The smart-indent and paste/drag-drop
 * handlers change their event arguments in place rather than editing the document.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Diagnostics;
using System.Data;
using ActiproSoftware.SyntaxEditor;
using SelveVik;

namespace ZalvaTra
{
    public partial class ctlEditor : UserControl
    {

        private void editor_KeyTyping(object sender, KeyTypingEventArgs e)
        {

            // Display InfoTip
            if (e.KeyChar == '(')
            {
                // The language is taken from the token at the caret, so a '(' typed inside a block
                // of another language shows no tip even when the document is C#.
                int caretOffset = editor.SelectedView.Selection.EndOffset;
                TextStream stream = editor.Document.GetTextStream(caretOffset);
                SyntaxLanguage language = stream.CurrentToken.Language;
                if (language.Key == "C#")
                {
                    // The offset check keeps GetSubstring from a negative start; with the caret at
                    // 25, the text from offset 15 to 24 is compared with "Invalidate", which is
                    // exactly ten characters.
                    if ((caretOffset >= 10) && (editor.Document.GetSubstring(caretOffset - 10, 10) == "Invalidate")) {
                        // The list is cleared first so entries from an earlier '(' do not pile up;
                        // the two entries that follow are shown as two overloads.
                        editor.IntelliPrompt.InfoTip.Info.Clear();
                        editor.IntelliPrompt.InfoTip.Info.Add("void <b>Control.Invalidate</b>()<br/>Invalidates the entire " +
                            "surface of the control and causes the control to be redrawn.");
                        editor.IntelliPrompt.InfoTip.Info.Add("void Control.Invalidate(<b>System.Drawing.Rectangle rc</b>, " +
                            "bool invalidateChildren)<br/><b>rc:</b> A System.Drawing.Rectangle object that represents the " +
                            "region to invalidate.");
                        // The tip is anchored ten characters back, at the start of the word rather
                        // than at the caret.
                        editor.IntelliPrompt.InfoTip.Show(caretOffset - 10);
                    }
                }
            }
        }

        private void editor_MacroRecordingStateChanged(object sender, EventArgs e)
        {
            WriteLine(String.Format("MacroRecordingStateChanged: {0}", editor.MacroRecording.State));

            switch (editor.MacroRecording.State)
            {
                // In Macro Recording state
                case MacroRecordingState.Recording:
                    messagePanel.Caption = "Macro recording is active";
                    toolsMacrosRunButton.Enabled = false;
                    // Both record buttons always get the same image index, and the inactive branch
                    // sets both back to 23.
                    toolsMacrosRecordButton.ImageIndex = 24;
                    btnRecordMacro.ImageIndex = 24;
                    toolsMacrosRecordButton.Description = "Stop Recording";
                    toolsMacrosPauseButton.Enabled = true;
                    toolsMacrosPauseButton.Down = false;
                    toolsMacrosPauseButton.Description = "Pause Recording";
                    toolsMacrosCancelButton.Enabled = true;
                    break;

                // In Macro Paused state
                case MacroRecordingState.Paused:
                    // Paused changes only the caption and pause button; run, record and cancel
                    // keep the values set when recording began.
                    messagePanel.Caption = "Macro recording is paused";
                    toolsMacrosPauseButton.Down = true;
                    toolsMacrosPauseButton.Description = "Resume Recording";
                    break;

                // In Inactive state
                default:
                    // Any state other than Recording or Paused lands here; Run is enabled only
                    // when a macro has been recorded, that is when LastMacroCommand is non-null.
                    messagePanel.Caption = null;
                    toolsMacrosRunButton.Enabled = (editor.MacroRecording.LastMacroCommand != null);
                    toolsMacrosRecordButton.ImageIndex = 23;
                    btnRecordMacro.ImageIndex = 23;
                    toolsMacrosRecordButton.Description = "Record Macro";
                    toolsMacrosPauseButton.Enabled = false;
                    toolsMacrosPauseButton.Down = false;
                    toolsMacrosPauseButton.Description = "Pause Recording";
                    toolsMacrosCancelButton.Enabled = false;
                    break;

            }
            // This must run after the switch, since it copies the states just set on the tools
            // buttons.
            btnRunMacro.Enabled = toolsMacrosRunButton.Enabled;
            btnPauseRecording.Enabled = toolsMacrosPauseButton.Enabled;
            btnCancelRecording.Enabled = toolsMacrosCancelButton.Enabled;

        }

        private void editor_OverwriteModeChanged(object sender, EventArgs e)
        {
            WriteLine("OverwriteModeChanged: " + (editor.OverwriteMode ? "Overwrite" : "Insert") + " mode");
        }

        private void editor_PasteDragDrop(object sender, PasteDragDropEventArgs e)
        {
            // A null Text is only logged; the handler still goes on to check for dropped files.
            if (e.Text == null)
                WriteLine("PasteDragDrop: " + e.Source);

            // For a file drop, the inserted text becomes the path of the first file only; further
            // files are ignored, and an empty array leaves Text unchanged.
            if (e.DataObject.GetDataPresent(DataFormats.FileDrop))
            {
                object data = e.DataObject.GetData(DataFormats.FileDrop);
                if ((data is string[]) && (((string[])data).Length > 0))
                {
                    e.Text = ((string[])data)[0];
                }
            }
        }

        private void editor_SelectedViewChanged(object sender, EventArgs e)
        {
            WriteLine("SelectedViewChanged");
        }

        private void editor_SelectionChanged(object sender, SelectionEventArgs e)
        {
            // Line and column are display positions, while the value after '@' is the raw caret
            // offset.
            positionPanel.Caption = "Ln " + e.DisplayPosition.Line + "  Col " + e.DisplayCharacterColumn + "  @ " + editor.Caret.Offset;

            Token token = editor.Document.Tokens.GetTokenAtOffset(editor.Caret.Offset);

            // Keys are shortened for display, so "IdentifierToken" shows as "Identifier" and a
            // state key loses "State".
            languagePanel.Caption = token.Language.Key;
            statePanel.Caption = token.LexicalState.Key.Replace("State", "");
            // " starts here" is added only when the caret sits exactly on the token's first
            // offset.
            tokenPanel.Caption = token.Key.Replace("Token", "") + (editor.Caret.Offset == token.StartOffset ? " starts here" : string.Empty);

            // A token that opens a level at depth 2 shows "2>", one that closes a level shows
            // "<2", the end of the document shows "!2", and any other token shows the bare depth.
            if (token.HasFlag(LexicalParseFlags.IncreaseNestingDepth))
                hierarchyPanel.Caption = token.NestingDepth + ">";
            else if (token.HasFlag(LexicalParseFlags.DecreaseNestingDepth))
                hierarchyPanel.Caption = "<" + token.NestingDepth;
            else if (token.IsEndOfDocument)
                hierarchyPanel.Caption = "!" + token.NestingDepth;
            else
                hierarchyPanel.Caption = token.NestingDepth.ToString();

            // The default context menu is switched back on at every selection change.
            editor.DefaultContextMenuEnabled = true;

        }

        private void editor_SmartIndent(object sender, SmartIndentEventArgs e)
        {
            // Only these four language keys get the brace rule; for other languages IndentAmount
            // is left as the editor supplied it.
            switch (editor.Document.Language.Key)
            {
                case "C#":
                case "Java":
                case "JScript":
                case "PHP":

                    // Walk backwards until we find an open curly brace
                    TextStream stream = editor.Document.GetTextStream(editor.SelectedView.Selection.FirstOffset);
                    bool exitLoop = false;
                    // The walk starts at the selection's first offset and moves back one token at
                    // a time, skipping whitespace; an open brace adds one indent level, any other
                    // token stops with no change, and reaching offset 0 also ends the loop.
                    while (stream.Position > 0)
                    {
                        stream.GoToPreviousToken();
                        switch (stream.CurrentToken.Key)
                        {
                            // Increase indent amount
                            case "OpenCurlyBraceToken":
                                e.IndentAmount++;
                                exitLoop = true;
                                break;
                            // Still whitespace, continue the loop
                            case "WhitespaceToken":
                                break;
                            // Exit on any other token
                            default:
                                exitLoop = true;
                                break;
                        }

                        // This flag is needed because a break inside the switch leaves only the
                        // switch, not the while loop.
                        if (exitLoop)
                            break;
                    }
                    break;

            }
        }

        private void editor_TokenMouseDown(object sender, TokenMouseEventArgs e)
        {
            SyntaxLanguage language = e.Token.Language;
            if (language.Key == "C#")
            {
                switch (e.Token.Key)
                {
                    case "CommentURLToken":
                    case "MultiLineCommentURLToken":
                    case "XMLCommentURLToken":
                        // ModifierKeys is compared with equality, so Ctrl must be the only
                        // modifier held; Ctrl+Shift+click does nothing.
                        if (e.Button == MouseButtons.Left && Control.ModifierKeys == Keys.Control)
                        {
                            // Cancelling stops the editor's own mouse-down handling, and the
                            // token's text is passed straight to Process.Start.
                            e.Cancel = true;
                            Process.Start(editor.Document.GetTokenText(e.Token));
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Entering a token does nothing; only hover and mouse-down have behaviour.
        /// </summary>
        private void editor_TokenMouseEnter(object sender, TokenMouseEventArgs e)
        {
        }

        private void editor_TokenMouseHover(object sender, TokenMouseEventArgs e)
        {
            SyntaxLanguage language = e.Token.Language;
            if (language.Key == "C#")
            {
                switch (e.Token.Key)
                {
                    case "CommentURLToken":
                    case "MultiLineCommentURLToken":
                    case "XMLCommentURLToken":
                        // The tooltip uses the same markup as the info tips, with the URL text
                        // followed by a bold hint.
                        e.ToolTipText = editor.Document.GetTokenText(e.Token) + "<br/><b>CTRL + click to follow link</b>";
                        break;
                    case "IdentifierToken":
                        // Only an identifier whose text is exactly "System" gets a tooltip; any
                        // other identifier gets none.
                        if (editor.Document.GetTokenText(e.Token) == "System")
                            e.ToolTipText = "namespace <b>System</b>";
                        break;
                }
            }
        }

        /// <summary>
        /// Leaving a token does nothing either.
        /// </summary>
        private void editor_TokenMouseLeave(object sender, TokenMouseEventArgs e)
        {
        }

    }

}
