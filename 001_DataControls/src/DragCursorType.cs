/*
 * Kinds of drag cursor, with explicit integer values fixed by the declaration.
 */
namespace DataControls
{
	using System;
	using System.Windows.Forms;
	
	[Serializable]
	public enum DragCursorType
	{
		None=0,
		DragIcon=1,
		Custom=2,
		Preset=3
	}
}
