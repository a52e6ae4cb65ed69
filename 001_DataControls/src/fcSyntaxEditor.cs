/*
 * Displays and edits plain text as a grid of fixed-size character cells, coloured per token
 * according to a table of language elements. Parse splits the text into runs, matches each run
 * against the elements registered by AddLanguageElement, and fills `markup` with one entry per
 * character. Each entry holds that character's format, row, column and pixel position, and `lines`
 * receives the index where each row starts. Key handlers and the Move* methods change only
 * `selectionStart` and `selectionLength`, then assign SelectionStart so the event fires and the
 * caret moves. Every edit goes through the SelectedText setter, which rewrites the text and runs
 * Parse again. OnPaint draws straight from `markup`, and UseSQLGrammar installs a ready-made SQL
 * table.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;
using System.ComponentModel;

namespace DataControls
{

    /// <summary>
    /// The text itself lives in base.Text, and everything derived from it (`markup`, `lines`, cell
    /// sizes) must be rebuilt by Parse after a change. The Text setter, the SelectedText setter and
    /// the string indexer each call Parse before they return.
    /// </summary>
    [DefaultProperty("SelectedText"),DefaultEvent("SelectionChanged")]
        public class fcSyntaxEditor : System.Windows.Forms.UserControl
    {
	/// <summary>
	/// Bundles the font and colours for one element class. The string indexer creates its brushes
	/// when the format is registered, so a format must be registered before Parse uses it.
	/// </summary>
	public class ElementFormat
	{
	    public Font  font;
	    public Color foreColor;
	    public Brush foreBrush;
	    public Color backColor;
	    public Brush backBrush;
				
	    /// <summary>
	    /// Picks a contrasting background. A foreground whose brightness is above 0.75 gets Black,
	    /// so White (1.0) maps to Black, while Black (0.0) maps to White.
	    /// </summary>
	    public ElementFormat(Font font,Color foreColor)
	    {
		this.font = font;
		this.foreColor = foreColor;
		this.backColor = foreColor.GetBrightness() > 0.75 ? Color.Black : Color.White;
	    }
	    public ElementFormat(Font font,Color foreColor,Color backColor)
	    {
		this.font = font;
		this.foreColor = foreColor;
		this.backColor = backColor;
	    }
	}
	/// <summary>
	/// Holds one character of the text together with its layout. Parse writes through
	/// markup[index].Set, which changes the array element in place because array elements of a
	/// struct type are variables. The locals that the Move* methods and OnPaint copy out of
	/// `markup` are snapshots only.
	/// </summary>
	public struct TextInfo
	{
	    public char    Char;
	    public Font    font;
	    public Color   foreColor;
	    public Brush   foreBrush;
	    public Color   backColor;
	    public Brush   backBrush;
	    /// <summary>
	    /// Set is passed the column and row as x and y, and the pixel position as X and Y. The
	    /// column counts tab expansion, and pos equals column × widestChar and row × tallestChar.
	    /// </summary>
	    public int     col;
	    public int     row;
	    public PointF  pos;

	    /// <summary>
	    /// Marks a character as protected. The SelectedText setter refuses any edit whose range
	    /// covers a flagged character.
	    /// </summary>
	    internal bool  readOnly;
			
	    public void Set(ElementFormat ef,char c,int x,int y,float X,float Y)
	    {
		this.Char     = c;
		this.font      = ef.font;
		this.foreColor = ef.foreColor;
		this.foreBrush = ef.foreBrush;
		this.backColor = ef.backColor;
		this.backBrush = ef.backBrush;
		this.col       = x;
		this.row       = y;
		this.pos       = new PointF(X,Y);
	    }
	}
	/// <summary>
	/// Describes one token. `begins` is stored upper-cased and keys the `language` table. When
	/// `ends` is not null, everything from `begins` through the next `ends` takes the same class;
	/// otherwise only the matched token does. `klas` names the entry in `formats` to use.
	/// </summary>
	internal class LanguageElement
	{
	    internal string begins;
	    internal string ends;
	    internal string klas;
	}

	private Graphics graphics;
	/// <summary>
	/// Holds one entry per character of base.Text, and Parse replaces the whole array each time it
	/// runs. It is empty, not null, once the constructor has registered "Whitespace".
	/// </summary>
	private TextInfo[] markup;
	/// <summary>
	/// Holds the start index of each row, with lines[0] always 0. A row begins after each '\n', so
	/// text ending in a newline has a last entry equal to markup.Length.
	/// </summary>
	private int[] lines;
	/// <summary>
	/// `selectionStart` is the anchor of the selection. `selectionLength` is signed, and a negative
	/// value means the selection reaches left of the anchor. For example, start 5 and length −2
	/// covers indices 3 and 4. The active end, which the Move* methods call the caret, is start +
	/// length.
	/// </summary>
	private int selectionStart;
	private int selectionLength;
	/// <summary>
	/// Parse records these only when it lays out the character at selectionStart. With the caret at
	/// the end of the text, they keep their earlier values.
	/// </summary>
	private int selectionRow;
	private int selectionCol;
	private System.ComponentModel.IContainer components = null;

	/// <summary>
	/// Maps an upper-cased begin token to its LanguageElement, so a token can belong to only one
	/// element.
	/// </summary>
	private Hashtable language = new Hashtable();
	/// <summary>
	/// Maps a class name to its ElementFormat. Parse falls back to "Whitespace" for unmatched text,
	/// so that entry must exist.
	/// </summary>
	private Hashtable formats = new Hashtable();
	/// <summary>
	/// These hold the size of one character cell. The string indexer computes them from the largest
	/// registered font and rounds them up, so every glyph sits on the same fixed grid.
	/// </summary>
	private float widestChar;
	/// <summary>
	/// Parse raises this only at newline characters, so a final line without a trailing newline
	/// does not count toward it.
	/// </summary>
	private float widestLine;
	private float tallestChar;
	/// <summary>
	/// SelectionStart positions this caret object through its PointF, X, Y and Point members.
	/// </summary>
	private fcCaret caret;

	public event System.EventHandler SelectionChanged;

	/// <summary>
	/// SetStyle with UserPaint, Opaque and AllPaintingInWmPaint leaves all background painting to
	/// OnPaint, and DoubleBuffer draws into an off-screen buffer first.
	/// </summary>
	public fcSyntaxEditor()
	{
	    InitializeComponent();
	    this.SetStyle(ControlStyles.UserPaint | ControlStyles.Opaque | ControlStyles.ResizeRedraw 
			      | ControlStyles.Selectable | ControlStyles.AllPaintingInWmPaint
			      | ControlStyles.DoubleBuffer, true);

	    // Registering through the indexer creates the window handle, sets the cell sizes and runs
	    // the first Parse on the empty text. That Parse is what leaves `markup` and `lines`
	    // non-null. The format takes whatever Font is current at this point, which is before the
	    // Courier New font below is assigned.
	    this["Whitespace"] = new ElementFormat(this.Font,this.ForeColor);

	    this.Font = new Font("Courier New",8,System.Drawing.FontStyle.Regular , System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
	    // Created last because the SelectionStart setter writes to `caret`. SelectionStart must
	    // not be used before this line.
	    caret = new fcCaret(this);
	}

	/// <summary>
	/// Registers a token. `begins` must not be null, and `ends` may be null. The new element takes
	/// effect only on the next Parse, which a Text or SelectedText assignment or a format
	/// registration triggers.
	/// </summary>
	public void AddLanguageElement(string begins,string ends,string klas)
	{
	    LanguageElement le = new LanguageElement();
	    le.begins = begins.ToUpper();// Avoid converting on the fly
	    if(ends != null) {le.ends = ends.ToUpper();}
	    le.klas   = klas;
	    // Registering the same begin token again replaces the earlier element.
	    language[le.begins] = le;
	}

	/// <summary>
	/// Sorts characters into run classes: 0 for whitespace, 1 for the letters A–Z and underscore, 2
	/// for digits and 3 for everything else. Parse passes only upper-cased text, so lower-case
	/// ASCII letters arrive here as A–Z. Non-ASCII letters fall into class 3.
	/// </summary>
	private int CharClass(char input)
	{
	    if(input >= 'A'  &&  input <= 'Z') return 1;
	    if(input >= '0'  &&  input <= '9') return 2;
			
	    switch (input)
	    {
		case ' ' :
		case '\t':
		case '\r':
		case '\n': return 0;
		case '_' : return 1;
		default  : return 3;// Delimiter
	    }
	}

	protected override void Dispose( bool disposing )
	{
	    if( disposing )
	    {
		if(components != null)
		{
		    components.Dispose();
		}
	    }
	    base.Dispose( disposing );
	}

	/// <summary>
	/// Inserts or removes indentation on each row from the row of selectionStart through the row of
	/// the selection's end. Each row is edited by pointing the selection at its start and assigning
	/// SelectedText. Each assignment runs Parse again, so lines[r] for the following rows comes
	/// from the text as already edited.
	/// </summary>
	private void IndentSelection(bool shift)
	{
	    int start  = selectionStart;
	    int length = selectionLength;
	    int first  = markup[this.selectionStart          ].row;
	    int last   = markup[this.selectionStart + this.selectionLength].row;

	    for(int r = first ; r <= last ; r++)
	    {
		// Collapses the selection to the start of the row before the insert or removal.
		this.selectionStart  = this.lines[r];
		this.selectionLength = 0;
		if(shift)
		{	
		    while(true)
		    {
			TextInfo ti = this.markup[this.selectionStart + this.selectionLength];
			// Only whitespace before column 4 is taken, which amounts to at most one tab stop. For
			// example, "  \tx" has spaces at columns 0 and 1 and a tab at column 2, so all three
			// are removed. After a tab at column 0, the next character is at column 4 and stops
			// the scan.
			if((ti.Char == ' ' || ti.Char == '\t') && ti.col < 4)
			    this.selectionLength++;
			else
			    break;
		    }
		    // The SelectedText setter silently leaves the row unchanged if any of these characters
		    // is protected.
		    if(this.selectionLength > 0) this.SelectedText = "";
		}
		else
		{
		    this.SelectedText = "\t";
		}
	    }
	    // This puts back the original numeric start and length. They are not shifted by the
	    // characters inserted or removed above.
	    this.selectionStart  = start;
	    this.selectionLength = length;

	}

	private void InitializeComponent()
	{
	    components = new System.ComponentModel.Container();
	}

	/// <summary>
	/// Moves the active end to the row below, near the same column. With Shift, the anchor stays
	/// where it is and only the length changes.
	/// </summary>
	private void MoveDown(bool shift,bool control)
	{
	    int  start  = this.selectionStart;
	    int  length = this.selectionLength;
	    int  caret  = start + length;
	    TextInfo ti = this.InfoAt(caret);
			
	    int row = ti.row + 1;
	    // On the last row the target row stays the current one, and the check further down then
	    // leaves the position alone.
	    if(row >= this.lines.Length) row = ti.row;

	    // The loop advances r along the target row while the next character there still has a
	    // column less than the caret's column. It is bounded by markup.Length, so an empty last
	    // row, whose start equals markup.Length, leaves r at that start.
	    int r   = this.lines[row];
	    while(r+1 < this.markup.Length && this.markup[r+1].row == row && this.markup[r+1].col < ti.col) r++;

	    // Without Shift, any existing selection collapses to its anchor before the move.
	    if(!shift) this.selectionLength = 0;
			
	    if(row > ti.row) 
	    {
		if(shift)
		    this.selectionLength = r - start;
		else
		    this.selectionStart  = r;
	    }
	    // Assigning the property, rather than the field, raises SelectionChanged and repositions
	    // the caret at selectionStart. That happens only when something changed.
	    if(this.selectionStart != start || this.selectionLength != length)
		this.SelectionStart = this.selectionStart;
	    
	}

	/// <summary>
	/// Moves the active end to the end of its row, or with Ctrl to the end of the text.
	/// </summary>
	private void MoveEnd(bool shift,bool control)
	{
	    int  start  = this.selectionStart;
	    int  length = this.selectionLength;
	    int  caret  = start + length;
	    TextInfo ti = this.InfoAt(caret);
			
	    int row = ti.row + 1;
	    if(row >= this.lines.Length) row = ti.row;

	    int r   = this.lines[row];
	    // On the last row, lines[row] is the caret's own row start and so is no greater than the
	    // caret, and the move goes to the end of the text. Otherwise r−1 is the '\n' ending the
	    // caret's row, and the caret lands just before it. For example, in "ab\ncd" with the caret
	    // at 0, row 1 starts at 3, so r becomes 2.
	    if(r <= caret || control) 
		r = this.markup.Length;
	    else
		r--;

	    if(!shift) this.selectionLength = 0;
			
	    if(r != caret) 
	    {
		if(shift)
		    this.selectionLength = r - start;
		else
		    this.selectionStart  = r;
	    }
	    if(this.selectionStart != start || this.selectionLength != length)
		this.SelectionStart = this.selectionStart;
	}

	/// <summary>
	/// Moves the active end to the start of its row, or with Ctrl to index 0. InfoAt gives a row
	/// index even for a caret after a trailing newline, and that row has an entry in `lines`.
	/// </summary>
	private void MoveHome(bool shift,bool control)
	{
	    int  start  = this.selectionStart;
	    int  length = this.selectionLength;
	    int  caret  = start + length;
	    TextInfo ti = this.InfoAt(caret);
			
	    int row = ti.row;
	    int r   = this.lines[row];
	    if(control) r = 0;

	    if(!shift) this.selectionLength = 0;
			
	    if(r != caret) 
	    {
		if(shift)
		    this.selectionLength = r - start;
		else
		    this.selectionStart  = r;
	    }
	    if(this.selectionStart != start || this.selectionLength != length)
		this.SelectionStart = this.selectionStart;
	}

	/// <summary>
	/// Moves the active end one character left, or with Ctrl across a run of identically formatted
	/// characters. With Shift, the length can go negative, which grows the selection left of the
	/// anchor.
	/// </summary>
	private void MoveLeft(bool shift,bool control)
	{
	    int start  = selectionStart;
	    int length = selectionLength;
	    int caret  = start + length;
			
	    if(!shift) selectionLength = 0;
	    if(control) 
	    {
		TextInfo ti = InfoAt(caret);
		int i = caret;
		// The scan stops on the first character to the left whose format differs, or at −1 at the
		// start of the text. The `i >= 0` test runs first, so InfoAt never sees −1. The
		// SelectionStart setter clamps a start of −1 to 0.
		for(; i >= 0 && SameFormat(InfoAt(i),ti) ; i--);
		if(shift)
		    selectionLength = i - start;
		else
		    selectionStart  = i;
	    }
	    else if(caret > 0) 
	    {
		if(shift)
		    selectionLength--;
		else
		    selectionStart--;
	    }
	    if(this.selectionStart != start || this.selectionLength != length)
		this.SelectionStart = this.selectionStart;

	}
	/// <summary>
	/// Compares by reference. Two formats with equal colours but separate brush or font objects
	/// count as different, so characters from different registered classes never match.
	/// </summary>
	private bool SameFormat(TextInfo a,TextInfo b)
	{
	    return a.font == b.font && a.foreBrush == b.foreBrush && a.backBrush == b.backBrush;
	}
	/// <summary>
	/// This mirrors MoveLeft. With Ctrl, the scan runs right until the format changes or the text
	/// ends, and without Ctrl the move is one character, stopping at Text.Length.
	/// </summary>
	private void MoveRight(bool shift,bool control)
	{
	    int start  = selectionStart;
	    int length = selectionLength;
	    int caret  = start + length;
			
	    if(!shift) selectionLength = 0;
	    if(control) 
	    {
		TextInfo ti = InfoAt(caret);
		int i = caret;
		for(; i < this.Text.Length && SameFormat(markup[i],ti) ; i++);
		if(shift)
		    selectionLength = i - start;
		else
		    selectionStart  = i;
	    }
	    else if(caret < this.Text.Length) 
	    {
		if(shift)
		    selectionLength++;
		else
		    selectionStart++;
	    }
	    if(this.selectionStart != start || this.selectionLength != length)
		this.SelectionStart = this.selectionStart;
	}
	/// <summary>
	/// Returns the character's entry, or for an index past the end, a synthetic entry placed just
	/// after the last character. The synthetic entry has no font or brushes. For empty text it is
	/// row 0, column 0.
	/// </summary>
	private TextInfo InfoAt(int index)
	{
	    if(index < this.markup.Length) return this.markup[index];
	    TextInfo ti = new TextInfo();
	    if(this.markup.Length > 0)
	    {
		TextInfo last = this.markup[this.markup.Length-1];
		ti.row = last.Char == '\n' ? last.row + 1 : last.row;
		// After '\n' the position is the next row at column 0. After a tab it is the next multiple
		// of 4, so a tab at column 5 gives 8. Otherwise it is one column further.
		ti.col = last.Char == '\n' ? 0 : last.Char == '\t' ? last.col + 4 - last.col%4 : last.col + 1;
	    }
	    return ti;
	}
	/// <summary>
	/// This mirrors MoveDown, using the row above, with row 0 as the limit.
	/// </summary>
	private void MoveUp(bool shift,bool control)
	{

	    int  start  = this.selectionStart;
	    int  length = this.selectionLength;
	    int caret  = start + length;
	    TextInfo ti = this.InfoAt(caret);
			
	    int row = ti.row - 1;
	    if(row < 0) row = 0;

	    int r   = this.lines[row];
	    while(r+1 < this.markup.Length && this.markup[r+1].row == row && this.markup[r+1].col < ti.col) r++;

	if(!shift) this.selectionLength = 0;
			
	    if(row < ti.row) 
	    {
		if(shift)
		    this.selectionLength = r - start;
		else
		    this.selectionStart  = r;
	    }
	    if(this.selectionStart != start || this.selectionLength != length)
		this.SelectionStart = this.selectionStart;

	}
	/// <summary>
	/// Uses the text-insertion cursor only while editing is allowed.
	/// </summary>
	protected override void OnEnabledChanged(EventArgs e) 
	{
	    base.OnEnabledChanged (e);
	    this.Cursor = this.Enabled ? Cursors.IBeam : Cursors.Arrow;
	}
	/// <summary>
	/// Arrow, Home and End combinations are caught here, before normal key dispatch, and true marks
	/// them handled. Every Shift/Ctrl combination maps to the matching pair of flags.
	/// </summary>
	protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
	{

	    if(msg.Msg == 0x0100)// WM_KEYDOWN
		switch(keyData)
	    {
		case Keys.Left           : MoveLeft  (false,false);return true;
		case Keys.Left  |Keys.Shift        : MoveLeft  (true ,false);return true;
		case Keys.Left  |Keys.Control      : MoveLeft  (false,true );return true;
		case Keys.Left  |Keys.Control|Keys.Shift: MoveLeft  (true ,true );return true;

		case Keys.Right          : MoveRight (false,false);return true;
		case Keys.Right |Keys.Shift        : MoveRight (true ,false);return true;
		case Keys.Right |Keys.Control      : MoveRight (false,true );return true;
		case Keys.Right |Keys.Control|Keys.Shift: MoveRight (true ,true );return true;

		case Keys.Up             : MoveUp    (false,false);return true;
		case Keys.Up    |Keys.Shift        : MoveUp    (true ,false);return true;
		case Keys.Up    |Keys.Control      : MoveUp    (false,true );return true;
		case Keys.Up    |Keys.Control|Keys.Shift: MoveUp    (true ,true );return true;

		case Keys.Down           : MoveDown  (false,false);return true;
		case Keys.Down  |Keys.Shift        : MoveDown  (true ,false);return true;
		case Keys.Down  |Keys.Control      : MoveDown  (false,true );return true;
		case Keys.Down  |Keys.Control|Keys.Shift: MoveDown  (true ,true );return true;

		case Keys.Home           : MoveHome  (false,false);return true;
		case Keys.Home  |Keys.Shift        : MoveHome  (true ,false);return true;
		case Keys.Home  |Keys.Control      : MoveHome  (false,true );return true;
		case Keys.Home  |Keys.Control|Keys.Shift: MoveHome  (true ,true );return true;

		case Keys.End            : MoveEnd   (false,false);return true;
		case Keys.End   |Keys.Shift        : MoveEnd   (true ,false);return true;
		case Keys.End   |Keys.Control      : MoveEnd   (false,true );return true;
		case Keys.End   |Keys.Control|Keys.Shift: MoveEnd   (true ,true );return true;
	    }
	    // Keys not listed, and messages other than key-down, go through the normal command-key
	    // handling.
	    return base.ProcessCmdKey (ref msg, keyData);
	}
	/// <summary>
	/// Edits that have no printable character are handled here. Printable characters arrive through
	/// OnKeyPress.
	/// </summary>
	protected override void OnKeyDown(System.Windows.Forms.KeyEventArgs e)
	{
	    switch(e.KeyCode)
	    {
		// Escape collapses a selection without raising SelectionChanged or repainting. With
		// nothing selected, the method returns before the KeyDown event is raised.
		case Keys.Escape:
		    if(selectionLength != 0)
			selectionLength = 0;
		    else
			return;
		    break;
	    }

	    // KeyDown subscribers run before the edit, and a disabled control ignores the keys below.
	    base.OnKeyDown (e);
	    if(!Enabled) return;
	    switch(e.KeyCode)
	    {
		// With no selection, the length is widened through the property by one character to the
		// right. At the end of the text the property clamps it back to 0, and the empty
		// replacement leaves the text as it was.
		case Keys.Delete  : if(selectionLength == 0) SelectionLength++;   
		                    SelectedText = ""; 
		                    break;
		// With no selection, the field is set to −1 so that the range covers the character before
		// the caret. At index 0 that range clamps to empty.
		case Keys.Back    : if(selectionLength == 0) selectionLength--;   
		                    SelectedText = ""; 
		                    break;
		// Tab with a selection indents or, with Shift, outdents. A Tab with nothing selected is
		// inserted by OnKeyPress instead.
		case Keys.Tab     : if(selectionLength != 0) IndentSelection(e.Shift);
							break;
		// The '\r' that Enter also produces in OnKeyPress is below ' ', so it is not inserted a
		// second time.
		case Keys.Return  : SelectedText = "\n"; 
		                    break;
	    }
	}
	protected override void OnKeyPress(System.Windows.Forms.KeyPressEventArgs e)
	{
	    base.OnKeyPress (e);
	    // Control characters below ' ' are dropped except for a lone Tab, which covers '\r' and
	    // '\b' as well. The SelectedText setter inserts the character in place of the selection.
	    if(Enabled && (e.KeyChar >= ' ' || (e.KeyChar == '\t' && this.selectionLength == 0))) 
		SelectedText = e.KeyChar.ToString();
	}
	/// <summary>
	/// Paints the whole client area itself, as the Opaque style requires. The Graphics is kept in
	/// `graphics`, which the catch block also uses.
	/// </summary>
	protected override void OnPaint(PaintEventArgs e)
	{
	    this.graphics = e.Graphics;
	    // Shifts drawing by the display rectangle's offset so scrolled content lines up.
	    this.graphics.TranslateTransform(-this.DisplayRectangle.Left,-this.DisplayRectangle.Top);
	    // The whole visible area is cleared to White, whatever BackColor is, and empty text stops
	    // after this step.
	    this.graphics.FillRectangle(Brushes.White,this.graphics.VisibleClipBounds);

	    StringFormat sf = new StringFormat(StringFormatFlags.NoClip);
	    try
	    {
		// Parse runs here only if no layout exists yet. In normal use the constructor has already
		// built one.
		if(this.markup == null) Parse();
		if(this.markup.Length == 0) return; 

		int i,j,l,r;
		for(l = 0 ; l < this.lines.Length ; l++)
		{
		    i = this.lines[l];
		    j = i;
		    // Finds j, the last character index on row l.
		    for(;j+1 < this.markup.Length && this.markup[j+1].row == l ; j++);

		    r = (int)this.markup[i].pos.Y;
		    // The first character of a row sits at x 0, so the last character's x plus one cell
		    // gives the row's width. Rows outside the clip rectangle are skipped entirely.
		    Rectangle rect = new Rectangle((int)this.markup[i].pos.X, r, 
		    (int)this.markup[j].pos.X + (int)this.widestChar ,(int)r + (int)this.tallestChar);

	    	if(e.ClipRectangle.IntersectsWith(rect))
		    {
				for(int n = i ; n <= j ; n++)
				{
				    TextInfo ti = this.markup[n];
				    // Newlines, tabs and other control characters take up space through the
				    // positions Parse gave them but draw nothing.
				    if(ti.Char < ' ') continue;
				    // A cell background is filled only when the character's format colour differs
				    // from the control's BackColor.
				    if(ti.backColor != this.BackColor)
					this.graphics.FillRectangle(ti.backBrush, 
					    ti.pos.X, ti.pos.Y, this.widestChar, this.tallestChar);	
				    this.graphics.DrawString(new string(ti.Char,1), 
					ti.font, ti.foreBrush, ti.pos, sf);
				}
		      }
		}
	    }
	    catch(Exception ex)
	    {
		// If painting throws, the exception text is drawn in the clip rectangle instead, and the
		// client size is changed to the size measured for that text.
		string   text = ex.ToString();
		SizeF   sizef = graphics.MeasureString(text, this.Font , e.ClipRectangle.Size);
		this.graphics.DrawString(text, Font, new SolidBrush(this.ForeColor), e.ClipRectangle);
		this.ClientSize = sizef.ToSize();
	    }
	}

	/// <summary>
	/// Raised from the SelectionStart setter on every assignment, and from the SelectionLength
	/// setter only when the length really changes.
	/// </summary>
	private void OnSelectionChanged()
	{
	    if(this.SelectionChanged != null) this.SelectionChanged(this,new System.EventArgs());
	}

	/// <summary>
	/// Rebuilds `markup` and `lines` from base.Text. Matching is done on an upper-cased copy so
	/// keywords are case-insensitive, while `markup` keeps the original characters.
	/// </summary>
	private void Parse()
	{
	    ArrayList tar = new ArrayList();
	    // Row 0 always starts at index 0.
	    tar.Add(0);
	    float x = 0;
	    float y = 0;
	    int   X = 0;
	    int   Y = 0;

	    this.widestLine   = 0;
	    string text       = base.Text;
	    string tempo      = text.ToUpper();
	    int    length     = tempo.Length;
	    this.markup       = new TextInfo[length];

	    int i = 0;
	    while(i < length)
	    {
		int index = i;
		string word = tempo.Substring(i,1);
		// Takes the longest run of characters sharing one class starting at i. For example,
		// "SELECT *" yields "SELECT", then " ", then "*".
		int klas = this.CharClass(word[0]);

		while(true)
		{
		    i++;
		    if(i >= length) break;
		    char c = tempo[i];
		    if(this.CharClass(c) != klas) break;
		    word += c;
		}

		// Whitespace runs are never looked up. Letter and digit runs must match an element as a
		// whole, so "SELECTX" stays unmatched.
		LanguageElement le = klas > 0 ? this.language[word] as LanguageElement : null;
		// Delimiter runs are cut back from the right until a prefix matches, and i moves back so
		// the removed characters are scanned again. For example, "<=(" fails, then "<=" matches,
		// and "(" starts the next run.
		while(le == null && klas == 3 && word.Length > 1)
		{
		    word = word.Substring(0,word.Length-1);
		    i--;
		    le = this.language[word] as LanguageElement;
		}
		// For an element with an end token, i is moved past the first occurrence of `ends` after
		// `begins`. For example, in "'ab' x" the string element covers indices 0–4 and i becomes
		// 5. For a "--" comment, the covered span includes the closing newline.
		if(le != null && le.ends != null)
		{
		    i = index;
		    i+= le.begins.Length;
		    i = tempo.IndexOf(le.ends,i);
		    // A missing end token (IndexOf returns −1) extends the element to the end of the text.
		    if(i > index)
			i += le.ends.Length;
		    else
			i = length;
		}
	    
		// Unmatched runs use "Whitespace". A class without a registered format makes `ef` null,
		// and Set then fails.
		string   ts = le != null ? le.klas : "Whitespace";
		ElementFormat ef = this.formats[ts] as ElementFormat;

		for(;index < i;index++)
		{
		    char ch = text[index];
		    // Stores the column and row counters and the pixel coordinates as they stand before
		    // this character advances them.
		    this.markup[index].Set(ef,ch,X,Y,x,y);
		    if(index == this.selectionStart)
		    {
			this.selectionRow = Y;
			this.selectionCol = X;
		    }
		    switch(ch)
		    {
			// A carriage return takes no space. The Text and SelectedText setters turn carriage
			// returns into newlines in any case.
			case '\r': break;
			case '\n':
			    if(x > this.widestLine) this.widestLine = x;
			    x = 0;
			    X = 0;
			    y += this.tallestChar;
			    Y++;
			    // The next row starts just after this newline.
			    tar.Add(index+1);
			    break;
			case '\t' : 
			{
			    // A tab advances to the next multiple of 4. For example, at column 5, c2 is 3 and
			    // the column becomes 8.
			    int c2 = 4 - X%4;
			    X += c2;
			    x += c2 * this.widestChar;
			    break;
			}
			default   : 
			{
			    x += this.widestChar;
			    X++;
			    break;
			}
		    }
			
		}
	    }
	    // Replaces `lines` only after the loop finishes.
	    this.lines = tar.ToArray(typeof(int)) as int[];
	}
	/// <summary>
	/// Reading returns the selected characters in text order. Writing replaces them, or inserts at
	/// the caret if nothing is selected.
	/// </summary>
	public string SelectedText
	{
	    get
	    {
		if(this.selectionLength == 0) return "";

		// The range is normalised so that l ≤ r whatever the sign of the length, then clamped to
		// the text.
		int l = this.selectionLength < 0 ? this.selectionStart + this.selectionLength : this.selectionStart;
		int r = this.selectionLength < 0 ? this.selectionStart : this.selectionStart + this.selectionLength;

		if(l  < 0             ) l = 0;
		if(r  > this.Text.Length) r = this.Text.Length;
		return base.Text.Substring(l,r - l);
	    }
	    set
	    {
		int l = this.selectionLength < 0 ? this.selectionStart + this.selectionLength : this.selectionStart;
		int r = this.selectionLength < 0 ? this.selectionStart : this.selectionStart + this.selectionLength;

		if(l  < 0             ) l = 0;
		if(r  > base.Text.Length) r = base.Text.Length;
		string L = l  > 0             ? base.Text.Substring(0,l)     : "";
		string R = r  < base.Text.Length ? base.Text.Substring(r)       : "";
		if(value == null) value = "";
		// If any character in the range is protected, the whole edit is dropped without notice.
		for(int i=l;i<r;i++) if(this.markup[i].readOnly) return;
		// Pasted line breaks are reduced to '\n'. For example, "a\r\nb" becomes "a\nb" and a lone
		// '\r' becomes '\n'.
		string str = value.Replace("\r\n","\n").Replace("\n\r","\n").Replace('\r','\n');
		// The old markup is kept only to carry the readOnly flags across Parse, which builds a
		// fresh array.
		TextInfo[] old = this.markup;
		// Assigns base.Text rather than Text, because the Text override would reparse and send the
		// caret back to 0.
		base.Text = L + str + R;
		this.selectionLength = 0;
		// The caret ends right after the inserted text, and the selection is empty.
		this.selectionStart  = l + str.Length;
		this.Parse();
		// Protected characters stay protected; those after the edit move with their text.
		for(int i=0;i<old.Length;i++) if(old[i].readOnly) this.markup[i < l ? i : i - r + l + str.Length].readOnly = true;
		// Assigning the property raises SelectionChanged and moves the caret to the new layout.
		this.SelectionStart  = this.selectionStart;
		this.Invalidate();
	    }
	}
	/// <summary>
	/// Gives the caret's column as recorded by the last Parse, with tabs expanded.
	/// </summary>
	public int SelectionCol
	{
	    get {return this.selectionCol;}
	}
	public int SelectionLength
	{
	    get
	    {
		return this.selectionLength;
	    }
	    set
	    {
		// Clamps the value to 0 through the characters remaining after selectionStart. For
		// example, start 8 in 10 characters turns 5 into 2.
		int old = this.selectionLength;
		this.selectionLength = value;
		if(this.selectionLength < 0)
		    this.selectionLength = 0;
		else if(this.selectionStart + this.selectionLength > this.Text.Length)
		    this.selectionLength = this.Text.Length - this.selectionStart;

		if(old != this.selectionLength) this.OnSelectionChanged();
	    }
	}
	public int SelectionRow
	{
	    get {return this.selectionRow;}
	}
	public int SelectionStart
	{
	    get
	    {
		return this.selectionStart; 
	    }
	    // Clamps to 0 through Text.Length and always raises SelectionChanged, even when the value
	    // is unchanged. It does not adjust selectionLength.
	    set
	    {
		this.selectionStart = value;
		if(this.selectionStart < 0)
		    this.selectionStart = 0;
		else if(this.selectionStart > this.Text.Length)
		    this.selectionStart = this.Text.Length;
		this.OnSelectionChanged();
		// The caret goes to the character's cell. At the end of the text it goes one cell right of
		// the last character on that character's row, and at (0,0) when the text is empty.
		if(this.selectionStart < this.markup.Length)
		{
		    TextInfo ti = this.markup[this.selectionStart];
		    caret.PointF= ti.pos ;
		}
		else if(this.markup.Length > 0)
		{
		    TextInfo ti = this.markup[this.markup.Length-1];
		    caret.Y       = (int)ti.pos.Y;
		    caret.X       = (int)ti.pos.X + (int)this.widestChar;
		}
		else
		    caret.Point = new Point(0,0);
	    }
	}
	/// <summary>
	/// Reading is true if any character in the normalised selection is protected. An empty
	/// selection gives false.
	/// </summary>
	public bool SelectionProtected
	{
	    get
	    {
		int l = this.selectionLength < 0 ? this.selectionStart+this.selectionLength : this.selectionStart;
		int r = this.selectionLength < 0 ? this.selectionStart : this.selectionStart+this.selectionLength;
		if(l  < 0              ) l = 0;
		if(r  > base.Text.Length) r = base.Text.Length;
		for(int i=l;i<r;i++) if(this.markup[i].readOnly) return true;
		return false;
	    }
	    set
	    {
		// Marks or clears every character in the selection. The flags are held in markup entries,
		// which the next Parse replaces with fresh ones; an edit through SelectedText carries
		// them over.
		int l = this.selectionLength < 0 ? this.selectionStart+this.selectionLength : this.selectionStart;
		int r = this.selectionLength < 0 ? this.selectionStart : this.selectionStart+this.selectionLength;
		if(l  < 0              ) l = 0;
		if(r  > base.Text.Length) r = base.Text.Length;
		for(int i=l;i<r;i++) this.markup[i].readOnly = value;
	    }
	}
	/// <summary>
	/// Replacing the text converts carriage returns to '\n', runs Parse again and puts the caret at
	/// 0. The value must not be null.
	/// </summary>
	public override string Text
	{
	    get{return base.Text;}
	    set
	    {
		base.Text    = value.Replace("\r\n","\n").Replace("\n\r","\n").Replace('\r','\n');
		this.Parse();
		this.SelectionStart  = 0;
		this.Invalidate();
	    }
	}

	/// <summary>
	/// Reading returns null for a class that has not been registered. Registering a format fills in
	/// missing brushes on the given object, then recomputes the cell size, runs Parse again and
	/// repaints.
	/// </summary>
	public ElementFormat this [string klas]
	{
	    get {return this.formats[klas] as ElementFormat;}  
	    set
	    {
		this.formats[klas] = value;
		if(value.backBrush == null)
		    value.backBrush = new SolidBrush(value.backColor);
		if(value.foreBrush == null)
		    value.foreBrush = new SolidBrush(value.foreColor);

		if(graphics == null)
		{
		    // Reading Handle creates the window handle if it does not exist yet.
		    this.graphics = Graphics.FromHwnd(this.Handle);
		}
		this.widestChar = 0;
		this.tallestChar= 0;
		// The cell size covers all registered formats, so a larger font anywhere widens every
		// cell. The width uses the font's size in points, so an 8 pt font gives 8.
		foreach(ElementFormat ef in this.formats.Values)
		{
		    float sif = ef.font.SizeInPoints;
		    if(sif > this.widestChar) widestChar = sif;
		    float hgt = ef.font.GetHeight();
		    if(hgt > this.tallestChar) tallestChar = hgt;
		}

		// This is done to keep chars from being partially clipped
		this.widestChar = (float)Math.Ceiling(this.widestChar);
		this.tallestChar= (float)Math.Ceiling(this.tallestChar);

		this.Parse();
		this.Invalidate();
	    }
	}

	/// <summary>
	/// Returns the start index of a row, or 0 for a row that is out of range.
	/// </summary>
	public int this[int row] 
	{
	    get
	    {
		if(row < 0) return 0;
		if(row < this.lines.Length) return this.lines[row];
		return 0;
	    }
	}

	/// <summary>
	/// Installs the SQL formats and tokens. Each format assignment runs Parse again, but the tokens
	/// added afterwards apply only from the next Parse, such as the next Text assignment.
	/// </summary>
	public void UseSQLGrammar()
	{
	    this["Text"] = new ElementFormat(this.Font,Color.Black,Color.LightYellow);
	    this["Reserved"] = new ElementFormat(this.Font,Color.Red);
	    this["Procedure"] = new ElementFormat(this.Font,Color.Magenta);
	    this["Operator"] = new ElementFormat(this.Font,Color.SkyBlue);
	    this["Keyword"] = new ElementFormat(this.Font,Color.Blue);
	    this["Identifier"] = new ElementFormat(new Font(this.Font.FontFamily, this.Font.SizeInPoints , FontStyle.Bold ), this.ForeColor);
	    this["Comparator"] = new ElementFormat(this.Font,Color.Gray);
	    this["Comment"] = new ElementFormat(this.Font,Color.Green);
	    this["Type"] = new ElementFormat(this.Font,Color.DarkCyan);

	    AddLanguageElement("!<",null,"Comparator");
	    AddLanguageElement("!=",null,"Comparator");
	    AddLanguageElement("!>",null,"Comparator");
	    // Quoted text runs from one quote to the next quote character, or to the end of the text
	    // if it is unclosed.
	    AddLanguageElement("'","'","Text");
	    // A line comment runs from "--" through the newline that ends it.
	    AddLanguageElement("--","\n","Comment");
	    AddLanguageElement("-",null,"Operator");
	    AddLanguageElement("%",null,"Operator");
	    AddLanguageElement("&",null,"Operator");
	    AddLanguageElement("*",null,"Operator");
	    AddLanguageElement(".",null,"Operator");
	    AddLanguageElement("/",null,"Operator");
	    AddLanguageElement("/*","*/","Comment");
	    AddLanguageElement("[","]","Identifier");
	    AddLanguageElement("\"","\"","Identifier");
	    AddLanguageElement("^",null,"Operator");
	    AddLanguageElement("|",null,"Operator");
	    AddLanguageElement("~",null,"Operator");
	    AddLanguageElement("+",null,"Operator");
	    AddLanguageElement("<",null,"Comparator");
	    AddLanguageElement("<=",null,"Comparator");
	    AddLanguageElement("<>",null,"Comparator");
	    AddLanguageElement("=",null,"Comparator");
	    AddLanguageElement(">",null,"Comparator");
	    AddLanguageElement(">=",null,"Comparator");
	    AddLanguageElement("ABSOLUTE",null,"Reserved");
	    AddLanguageElement("ACTION",null,"Reserved");
	    AddLanguageElement("ADD",null,"Keyword");
	    AddLanguageElement("ADMIN",null,"Reserved");
	    AddLanguageElement("AFTER",null,"Reserved");
	    AddLanguageElement("AGGREGATE",null,"Reserved");
	    AddLanguageElement("ALIAS",null,"Reserved");
	    AddLanguageElement("ALL",null,"Keyword");
	    AddLanguageElement("ALLOCATE",null,"Reserved");
	    AddLanguageElement("ALTER",null,"Keyword");
	    AddLanguageElement("AND",null,"Keyword");
	    AddLanguageElement("ANY",null,"Keyword");
	    AddLanguageElement("ARE",null,"Reserved");
	    AddLanguageElement("ARRAY",null,"Reserved");
	    AddLanguageElement("AS",null,"Keyword");
	    AddLanguageElement("ASC",null,"Keyword");
	    AddLanguageElement("ASSERTION",null,"Reserved");
	    AddLanguageElement("AT",null,"Reserved");
	    AddLanguageElement("AUTHORIZATION",null,"Keyword");
	    AddLanguageElement("BACKUP",null,"Keyword");
	    AddLanguageElement("BEFORE",null,"Reserved");
	    AddLanguageElement("BEGIN",null,"Keyword");
	    AddLanguageElement("BETWEEN",null,"Keyword");
	    AddLanguageElement("BINARY",null,"Reserved");
	    AddLanguageElement("BIT",null,"Reserved");
	    AddLanguageElement("BLOB",null,"Reserved");
	    AddLanguageElement("BOOLEAN",null,"Reserved");
	    AddLanguageElement("BOTH",null,"Reserved");
	    AddLanguageElement("BREADTH",null,"Reserved");
	    AddLanguageElement("BREAK",null,"Keyword");
	    AddLanguageElement("BROWSE",null,"Keyword");
	    AddLanguageElement("BULK",null,"Keyword");
	    AddLanguageElement("BY",null,"Keyword");
	    AddLanguageElement("CALL",null,"Reserved");
	    AddLanguageElement("CASCADE",null,"Keyword");
	    AddLanguageElement("CASCADED",null,"Reserved");
	    AddLanguageElement("CASE",null,"Keyword");
	    AddLanguageElement("CAST",null,"Reserved");
	    AddLanguageElement("CATALOG",null,"Reserved");
	    AddLanguageElement("CHAR",null,"Reserved");
	    AddLanguageElement("CHARACTER",null,"Reserved");
	    AddLanguageElement("CHECK",null,"Keyword");
	    AddLanguageElement("CHECKPOINT",null,"Keyword");
	    AddLanguageElement("CLASS",null,"Reserved");
	    AddLanguageElement("CLOB",null,"Reserved");
	    AddLanguageElement("CLOSE",null,"Keyword");
	    AddLanguageElement("CLUSTERED",null,"Keyword");
	    AddLanguageElement("COALESCE",null,"Keyword");
	    AddLanguageElement("COLLATE",null,"Keyword");
	    AddLanguageElement("COLLATION",null,"Reserved");
	    AddLanguageElement("COLUMN",null,"Keyword");
	    AddLanguageElement("COMMIT",null,"Keyword");
	    AddLanguageElement("COMPLETION",null,"Reserved");
	    AddLanguageElement("COMPUTE",null,"Keyword");
	    AddLanguageElement("CONNECT",null,"Reserved");
	    AddLanguageElement("CONNECTION",null,"Reserved");
	    AddLanguageElement("CONSTRAINT",null,"Keyword");
	    AddLanguageElement("CONSTRAINTS",null,"Reserved");
	    AddLanguageElement("CONSTRUCTOR",null,"Reserved");
	    AddLanguageElement("CONTAINS",null,"Keyword");
	    AddLanguageElement("CONTAINSTABLE",null,"Keyword");
	    AddLanguageElement("CONTINUE",null,"Keyword");
	    AddLanguageElement("CONVERT",null,"Keyword");
	    AddLanguageElement("CORRESPONDING",null,"Reserved");
	    AddLanguageElement("CREATE",null,"Keyword");
	    AddLanguageElement("CROSS",null,"Keyword");
	    AddLanguageElement("CUBE",null,"Reserved");
	    AddLanguageElement("CURRENT",null,"Keyword");
	    AddLanguageElement("CURRENT_DATE",null,"Keyword");
	    AddLanguageElement("CURRENT_PATH",null,"Reserved");
	    AddLanguageElement("CURRENT_ROLE",null,"Reserved");
	    AddLanguageElement("CURRENT_TIME",null,"Keyword");
	    AddLanguageElement("CURRENT_TIMESTAMP",null,"Keyword");
	    AddLanguageElement("CURRENT_USER",null,"Keyword");
	    AddLanguageElement("CURSOR",null,"Keyword");
	    AddLanguageElement("CYCLE",null,"Reserved");
	    AddLanguageElement("DATA",null,"Reserved");
	    AddLanguageElement("DATABASE",null,"Keyword");
	    AddLanguageElement("DATE",null,"Reserved");
	    AddLanguageElement("DATETIME",null,"Reserved");
	    AddLanguageElement("DAY",null,"Reserved");
	    AddLanguageElement("DBCC",null,"Keyword");
	    AddLanguageElement("DEALLOCATE",null,"Keyword");
	    AddLanguageElement("DEC",null,"Reserved");
	    AddLanguageElement("DECIMAL",null,"Reserved");
	    AddLanguageElement("DECLARE",null,"Keyword");
	    AddLanguageElement("DEFAULT",null,"Keyword");
	    AddLanguageElement("DEFERRABLE",null,"Reserved");
	    AddLanguageElement("DEFERRED",null,"Reserved");
	    AddLanguageElement("DELETE",null,"Keyword");
	    AddLanguageElement("DENY",null,"Keyword");
	    AddLanguageElement("DEPTH",null,"Reserved");
	    AddLanguageElement("DEREF",null,"Reserved");
	    AddLanguageElement("DESC",null,"Keyword");
	    AddLanguageElement("DESCRIBE",null,"Reserved");
	    AddLanguageElement("DESCRIPTOR",null,"Reserved");
	    AddLanguageElement("DESTROY",null,"Reserved");
	    AddLanguageElement("DESTRUCTOR",null,"Reserved");
	    AddLanguageElement("DETERMINISTIC",null,"Reserved");
	    AddLanguageElement("DIAGNOSTICS",null,"Reserved");
	    AddLanguageElement("DICTIONARY",null,"Reserved");
	    AddLanguageElement("DISCONNECT",null,"Reserved");
	    AddLanguageElement("DISK",null,"Keyword");
	    AddLanguageElement("DISTINCT",null,"Keyword");
	    AddLanguageElement("DISTRIBUTED",null,"Keyword");
	    AddLanguageElement("DOMAIN",null,"Reserved");
	    AddLanguageElement("DOUBLE",null,"Keyword");
	    AddLanguageElement("DROP",null,"Keyword");
	    AddLanguageElement("DUMMY",null,"Keyword");
	    AddLanguageElement("DUMP",null,"Keyword");
	    AddLanguageElement("DYNAMIC",null,"Reserved");
	    AddLanguageElement("EACH",null,"Reserved");
	    AddLanguageElement("ELSE",null,"Keyword");
	    AddLanguageElement("END",null,"Keyword");
	    AddLanguageElement("END-EXEC",null,"Reserved");
	    AddLanguageElement("EQUALS",null,"Reserved");
	    AddLanguageElement("ERRLVL",null,"Keyword");
	    AddLanguageElement("ESCAPE",null,"Keyword");
	    AddLanguageElement("EVERY",null,"Reserved");
	    AddLanguageElement("EXCEPT",null,"Keyword");
	    AddLanguageElement("EXCEPTION",null,"Reserved");
	    AddLanguageElement("EXEC",null,"Keyword");
	    AddLanguageElement("EXECUTE",null,"Keyword");
	    AddLanguageElement("EXISTS",null,"Keyword");
	    AddLanguageElement("EXIT",null,"Keyword");
	    AddLanguageElement("EXTERNAL",null,"Reserved");
	    AddLanguageElement("FALSE",null,"Reserved");
	    AddLanguageElement("FETCH",null,"Keyword");
	    AddLanguageElement("FILE",null,"Keyword");
	    AddLanguageElement("FILLFACTOR",null,"Keyword");
	    AddLanguageElement("FIRST",null,"Reserved");
	    AddLanguageElement("FLOAT",null,"Reserved");
	    AddLanguageElement("FOR",null,"Keyword");
	    AddLanguageElement("FOREIGN",null,"Keyword");
	    AddLanguageElement("FOUND",null,"Reserved");
	    AddLanguageElement("FREE",null,"Reserved");
	    AddLanguageElement("FREETEXT",null,"Keyword");
	    AddLanguageElement("FREETEXTTABLE",null,"Keyword");
	    AddLanguageElement("FROM",null,"Keyword");
	    AddLanguageElement("FULL",null,"Keyword");
	    AddLanguageElement("FUNCTION",null,"Keyword");
	    AddLanguageElement("GENERAL",null,"Reserved");
	    AddLanguageElement("GET",null,"Reserved");
	    AddLanguageElement("GLOBAL",null,"Reserved");
	    AddLanguageElement("GO",null,"Reserved");
	    AddLanguageElement("GOTO",null,"Keyword");
	    AddLanguageElement("GRANT",null,"Keyword");
	    AddLanguageElement("GROUP",null,"Keyword");
	    AddLanguageElement("GROUPING",null,"Reserved");
	    AddLanguageElement("HAVING",null,"Keyword");
	    AddLanguageElement("HOLDLOCK",null,"Keyword");
	    AddLanguageElement("HOST",null,"Reserved");
	    AddLanguageElement("HOUR",null,"Reserved");
	    AddLanguageElement("IDENTITY",null,"Keyword");
	    AddLanguageElement("IDENTITY_INSERT",null,"Keyword");
	    AddLanguageElement("IDENTITYCOL",null,"Keyword");
	    AddLanguageElement("IF",null,"Keyword");
	    AddLanguageElement("IGNORE",null,"Reserved");
	    AddLanguageElement("IMMEDIATE",null,"Reserved");
	    AddLanguageElement("IN",null,"Keyword");
	    AddLanguageElement("INDEX",null,"Keyword");
	    AddLanguageElement("INDICATOR",null,"Reserved");
	    AddLanguageElement("INITIALIZE",null,"Reserved");
	    AddLanguageElement("INITIALLY",null,"Reserved");
	    AddLanguageElement("INNER",null,"Keyword");
	    AddLanguageElement("INOUT",null,"Reserved");
	    AddLanguageElement("INPUT",null,"Reserved");
	    AddLanguageElement("INSERT",null,"Keyword");
	    AddLanguageElement("INT",null,"Reserved");
	    AddLanguageElement("INTEGER",null,"Reserved");
	    AddLanguageElement("INTERSECT",null,"Keyword");
	    AddLanguageElement("INTERVAL",null,"Reserved");
	    AddLanguageElement("INTO",null,"Keyword");
	    AddLanguageElement("IS",null,"Keyword");
	    AddLanguageElement("ISOLATION",null,"Reserved");
	    AddLanguageElement("ITERATE",null,"Reserved");
	    AddLanguageElement("JOIN",null,"Keyword");
	    AddLanguageElement("KEY",null,"Keyword");
	    AddLanguageElement("KILL",null,"Keyword");
	    AddLanguageElement("LANGUAGE",null,"Reserved");
	    AddLanguageElement("LARGE",null,"Reserved");
	    AddLanguageElement("LAST",null,"Reserved");
	    AddLanguageElement("LATERAL",null,"Reserved");
	    AddLanguageElement("LEADING",null,"Reserved");
	    AddLanguageElement("LEFT",null,"Keyword");
	    AddLanguageElement("LESS",null,"Reserved");
	    AddLanguageElement("LEVEL",null,"Reserved");
	    AddLanguageElement("LIKE",null,"Keyword");
	    AddLanguageElement("LIMIT",null,"Reserved");
	    AddLanguageElement("LINENO",null,"Keyword");
	    AddLanguageElement("LOAD",null,"Keyword");
	    AddLanguageElement("LOCAL",null,"Reserved");
	    AddLanguageElement("LOCALTIME",null,"Reserved");
	    AddLanguageElement("LOCALTIMESTAMP",null,"Reserved");
	    AddLanguageElement("LOCATOR",null,"Reserved");
	    AddLanguageElement("MAP",null,"Reserved");
	    AddLanguageElement("MATCH",null,"Reserved");
	    AddLanguageElement("MINUTE",null,"Reserved");
	    AddLanguageElement("MODIFIES",null,"Reserved");
	    AddLanguageElement("MODIFY",null,"Reserved");
	    AddLanguageElement("MODULE",null,"Reserved");
	    AddLanguageElement("MONTH",null,"Reserved");
	    AddLanguageElement("NAMES",null,"Reserved");
	    AddLanguageElement("NATIONAL",null,"Keyword");
	    AddLanguageElement("NATURAL",null,"Reserved");
	    AddLanguageElement("NCHAR",null,"Reserved");
	    AddLanguageElement("NCLOB",null,"Reserved");
	    AddLanguageElement("NEW",null,"Reserved");
	    AddLanguageElement("NEXT",null,"Reserved");
	    AddLanguageElement("NO",null,"Reserved");
	    AddLanguageElement("NOCHECK",null,"Keyword");
	    AddLanguageElement("NONCLUSTERED",null,"Keyword");
	    AddLanguageElement("NONE",null,"Reserved");
	    AddLanguageElement("NOT",null,"Keyword");
	    AddLanguageElement("NOTHING",null,"Keyword");
	    AddLanguageElement("NULLIF",null,"Keyword");
	    AddLanguageElement("NUMERIC",null,"Reserved");
	    AddLanguageElement("OBJECT",null,"Reserved");
	    AddLanguageElement("OF",null,"Keyword");
	    AddLanguageElement("OFF",null,"Keyword");
	    AddLanguageElement("OFFSETS",null,"Keyword");
	    AddLanguageElement("OLD",null,"Reserved");
	    AddLanguageElement("ON",null,"Keyword");
	    AddLanguageElement("ONLY",null,"Reserved");
	    AddLanguageElement("OPEN",null,"Keyword");
	    AddLanguageElement("OPENDATASOURCE",null,"Keyword");
	    AddLanguageElement("OPENQUERY",null,"Keyword");
	    AddLanguageElement("OPENROWSET",null,"Keyword");
	    AddLanguageElement("OPENXML",null,"Keyword");
	    AddLanguageElement("OPERATION",null,"Reserved");
	    AddLanguageElement("OPTION",null,"Keyword");
	    AddLanguageElement("OR",null,"Keyword");
	    AddLanguageElement("ORDER",null,"Keyword");
	    AddLanguageElement("ORDINALITY",null,"Reserved");
	    AddLanguageElement("OUT",null,"Reserved");
	    AddLanguageElement("OUTER",null,"Keyword");
	    AddLanguageElement("OUTPUT",null,"Reserved");
	    AddLanguageElement("OVER",null,"Keyword");
	    AddLanguageElement("PAD",null,"Reserved");
	    AddLanguageElement("PARAMETER",null,"Reserved");
	    AddLanguageElement("PARAMETERS",null,"Reserved");
	    AddLanguageElement("PARTIAL",null,"Reserved");
	    AddLanguageElement("PATH",null,"Reserved");
	    AddLanguageElement("PERCENT",null,"Keyword");
	    AddLanguageElement("PLAN",null,"Keyword");
	    AddLanguageElement("POSTFIX",null,"Reserved");
	    AddLanguageElement("PRECISION",null,"Keyword");
	    AddLanguageElement("PREFIX",null,"Reserved");
	    AddLanguageElement("PREORDER",null,"Reserved");
	    AddLanguageElement("PREPARE",null,"Reserved");
	    AddLanguageElement("PRESERVE",null,"Reserved");
	    AddLanguageElement("PRIMARY",null,"Keyword");
	    AddLanguageElement("PRINT",null,"Keyword");
	    AddLanguageElement("PRIOR",null,"Reserved");
	    AddLanguageElement("PRIVILEGES",null,"Reserved");
	    AddLanguageElement("PROC",null,"Keyword");
	    AddLanguageElement("PROCEDURE",null,"Keyword");
	    AddLanguageElement("PUBLIC",null,"Keyword");
	    AddLanguageElement("RAISERROR",null,"Keyword");
	    AddLanguageElement("READ",null,"Keyword");
	    AddLanguageElement("READS",null,"Reserved");
	    AddLanguageElement("READTEXT",null,"Keyword");
	    AddLanguageElement("REAL",null,"Reserved");
	    AddLanguageElement("RECONFIGURE",null,"Keyword");
	    AddLanguageElement("RECURSIVE",null,"Reserved");
	    AddLanguageElement("REF",null,"Reserved");
	    AddLanguageElement("REFERENCES",null,"Keyword");
	    AddLanguageElement("REFERENCING",null,"Reserved");
	    AddLanguageElement("RELATIVE",null,"Reserved");
	    AddLanguageElement("REPLICATION",null,"Keyword");
	    AddLanguageElement("RESTORE",null,"Keyword");
	    AddLanguageElement("RESTRICT",null,"Keyword");
	    AddLanguageElement("RESULT",null,"Reserved");
	    AddLanguageElement("RETURN",null,"Keyword");
	    AddLanguageElement("RETURNS",null,"Reserved");
	    AddLanguageElement("REVOKE",null,"Keyword");
	    AddLanguageElement("RIGHT",null,"Keyword");
	    AddLanguageElement("ROLE",null,"Reserved");
	    AddLanguageElement("ROLLBACK",null,"Keyword");
	    AddLanguageElement("ROLLUP",null,"Reserved");
	    AddLanguageElement("ROUTINE",null,"Reserved");
	    AddLanguageElement("ROW",null,"Reserved");
	    AddLanguageElement("ROWCOUNT",null,"Keyword");
	    AddLanguageElement("ROWGUIDCOL",null,"Keyword");
	    AddLanguageElement("ROWS",null,"Reserved");
	    AddLanguageElement("RULE",null,"Keyword");
	    AddLanguageElement("SAVE",null,"Keyword");
	    AddLanguageElement("SAVEPOINT",null,"Reserved");
	    AddLanguageElement("SCHEMA",null,"Keyword");
	    AddLanguageElement("SCOPE",null,"Reserved");
	    AddLanguageElement("SCROLL",null,"Reserved");
	    AddLanguageElement("SEARCH",null,"Reserved");
	    AddLanguageElement("SECOND",null,"Reserved");
	    AddLanguageElement("SECTION",null,"Reserved");
	    AddLanguageElement("SELECT",null,"Keyword");
	    AddLanguageElement("SEQUENCE",null,"Reserved");
	    AddLanguageElement("SESSION",null,"Reserved");
	    AddLanguageElement("SESSION_USER",null,"Keyword");
	    AddLanguageElement("SET",null,"Keyword");
	    AddLanguageElement("SETS",null,"Reserved");
	    AddLanguageElement("SETUSER",null,"Keyword");
	    AddLanguageElement("SHUTDOWN",null,"Keyword");
	    AddLanguageElement("SIZE",null,"Reserved");
	    AddLanguageElement("SMALLINT",null,"Reserved");
	    AddLanguageElement("SMALLDATETIME",null,"Reserved");
	    AddLanguageElement("SOME",null,"Keyword");
	    AddLanguageElement("SPACE",null,"Reserved");
	    AddLanguageElement("SPECIFIC",null,"Reserved");
	    AddLanguageElement("SPECIFICTYPE",null,"Reserved");
	    AddLanguageElement("PLAIN_TEXT",null,"Reserved");
	    AddLanguageElement("SQLEXCEPTION",null,"Reserved");
	    AddLanguageElement("SQLSTATE",null,"Reserved");
	    AddLanguageElement("SQLWARNING",null,"Reserved");
	    AddLanguageElement("START",null,"Reserved");
	    AddLanguageElement("STATE",null,"Reserved");
	    AddLanguageElement("STATEMENT",null,"Reserved");
	    AddLanguageElement("STATIC",null,"Reserved");
	    AddLanguageElement("STATISTICS",null,"Keyword");
	    AddLanguageElement("STRUCTURE",null,"Reserved");
	    AddLanguageElement("SYSTEM_USER",null,"Keyword");
	    AddLanguageElement("TABLE",null,"Keyword");
	    AddLanguageElement("TEMPORARY",null,"Reserved");
	    AddLanguageElement("TERMINATE",null,"Reserved");
	    AddLanguageElement("TEXTSIZE",null,"Keyword");
	    AddLanguageElement("THAN",null,"Reserved");
	    AddLanguageElement("THEN",null,"Keyword");
	    AddLanguageElement("TIME",null,"Reserved");
	    AddLanguageElement("TIMESTAMP",null,"Reserved");
	    AddLanguageElement("TIMEZONE_HOUR",null,"Reserved");
	    AddLanguageElement("TIMEZONE_MINUTE",null,"Reserved");
	    AddLanguageElement("TO",null,"Keyword");
	    AddLanguageElement("TOP",null,"Keyword");
	    AddLanguageElement("TRAILING",null,"Reserved");
	    AddLanguageElement("TRAN",null,"Keyword");
	    AddLanguageElement("TRANSACTION",null,"Keyword");
	    AddLanguageElement("TRANSLATION",null,"Reserved");
	    AddLanguageElement("TREAT",null,"Reserved");
	    AddLanguageElement("TRIGGER",null,"Keyword");
	    AddLanguageElement("TRUE",null,"Reserved");
	    AddLanguageElement("TRUNCATE",null,"Keyword");
	    AddLanguageElement("TSEQUAL",null,"Keyword");
	    AddLanguageElement("UNDER",null,"Reserved");
	    AddLanguageElement("UNION",null,"Keyword");
	    AddLanguageElement("UNIQUE",null,"Keyword");
	    AddLanguageElement("UNKNOWN",null,"Reserved");
	    AddLanguageElement("UNNEST",null,"Reserved");
	    AddLanguageElement("UPDATE",null,"Keyword");
	    AddLanguageElement("UPDATETEXT",null,"Keyword");
	    AddLanguageElement("USAGE",null,"Reserved");
	    AddLanguageElement("USE",null,"Keyword");
	    AddLanguageElement("USER",null,"Keyword");
	    AddLanguageElement("USING",null,"Reserved");
	    AddLanguageElement("VALUE",null,"Reserved");
	    AddLanguageElement("VALUES",null,"Keyword");
	    AddLanguageElement("VARCHAR",null,"Reserved");
	    AddLanguageElement("VARIABLE",null,"Reserved");
	    AddLanguageElement("VARYING",null,"Keyword");
	    AddLanguageElement("VIEW",null,"Keyword");
	    AddLanguageElement("WAITFOR",null,"Keyword");
	    AddLanguageElement("WHEN",null,"Keyword");
	    AddLanguageElement("WHENEVER",null,"Reserved");
	    AddLanguageElement("WHERE",null,"Keyword");
	    AddLanguageElement("WHILE",null,"Keyword");
	    AddLanguageElement("WITH",null,"Keyword");
	    AddLanguageElement("WITHOUT",null,"Reserved");
	    AddLanguageElement("WORK",null,"Reserved");
	    AddLanguageElement("WRITE",null,"Reserved");
	    AddLanguageElement("WRITETEXT",null,"Keyword");
	    AddLanguageElement("YEAR",null,"Reserved");
	    AddLanguageElement("ZONE",null, "Reserved");
	}
    }
}
