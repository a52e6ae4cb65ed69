using System.Collections.Generic;
using ActiproSoftware.SyntaxEditor;

namespace ZalvaTra
{
	/// <summary>
	/// The semantic parser of the C# language: besides the braces that the document outlines,
	/// each #region ... #endregion becomes a node that can be collapsed.
	/// </summary>
	public class SemanticCSharpParser : SemanticParser
	{
		public override void Parse(Document document)
		{
			if (document.Outlining.Mode != OutliningMode.Automatic)
				return;
			Stack<int> regions = new Stack<int>();
			foreach (DocumentLine line in document.Lines)
			{
				string text = line.Text.Trim();
				if (text.StartsWith("#region"))
					regions.Push(line.StartOffset);
				else if (text.StartsWith("#endregion") && regions.Count > 0)
					document.Outlining.Add(regions.Pop(), line.EndOffset);
			}
		}
	}
}
