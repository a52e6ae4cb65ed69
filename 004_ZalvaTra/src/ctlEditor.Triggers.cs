/*
 * Fills the syntax editor's shared IntelliPrompt member list with completion items, chosen by the
 * document's language key and then by the trigger key, and shows the list only when it holds
 * items. For a C# member-list trigger it walks tokens backward from the caret to rebuild a dotted
 * expression. A lone C# keyword type is swapped for its System name. The expression is then looked
 * up by reflection among the loaded assemblies, with a fallback to matching public non-abstract
 * classes and namespaces. XML doc-comment and HTML tag triggers fill fixed lists instead. Split
 * events are logged, and a helper switches off the language and commenting buttons.
 */
using System;
using System.Drawing.Printing;
using System.Drawing.Design;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows.Forms;
using System.Reflection;
using ActiproSoftware.SyntaxEditor;
using DevExpress.XtraPrinting;
using DevExpress.XtraBars;


namespace ZalvaTra
{
	/// <summary>
	/// Summary description for ctlEditor.
	/// </summary>
	public partial class ctlEditor : System.Windows.Forms.UserControl
	{
		#region Editor Events

		/// <summary>
		/// Dispatches in two levels, first on the language key and then on the trigger key. A
		/// language or trigger with no matching case only gets logged, and the member list is left
		/// as it was.
		/// </summary>
		private void editor_Trigger(object sender, TriggerEventArgs e)
		{
			// Runs before any dispatch, so WriteLine receives every trigger, including ones that
			// no case below handles.
			WriteLine("Trigger: " + e.ToString());

			// The language keys are compared as exact, case-sensitive strings, so only "C#" and
			// "HTML" reach a member list here.
			switch ( editor.Document.Language.Key )
			{
					#region Language is C#
				case "C#":
				{
					switch (e.Trigger.Key)
					{
						// Rebuilds the expression left of the caret, resolves it to a type or a
						// set of type and namespace names, and shows what was found.
						case "MemberListTrigger":
						{
							#region MemberListTrigger
							// Obtain the token stream at the current caret position
							TokenStream tokens = editor.Document.GetTokenStream(editor.Document.Tokens.IndexOf(editor.SelectedView.Selection.EndOffset - 1));
						
							// The token stream starts at the token ending just before the caret's
							// selection end. Text is prepended as tokens are read in reverse, so
							// the result comes out in source order. For example, reading "Text",
							// "." and then "System" gives "Text", then ".Text", then
							// "System.Text".
							string identifierText = String.Empty;
							// Counts the periods joined into the expression. Zero means a single
							// bare word, which is the only case eligible for the
							// keyword-to-System-name mapping below.
							int periodCount = 0;
							// The loop ends at the start of the document or when a case sets
							// Position to 0. Setting Position to 0 makes the while condition
							// false, so it acts as the loop's break.
							while (tokens.Position > 0) 
							{
								Token token = tokens.ReadReverse();
								switch (token.Key)
								{
									// Identifiers and native type keywords such as "int" are both
									// joined into the expression, so "int" can reach the keyword
									// mapping.
									case "IdentifierToken":
									case "NativeTypeToken":
										identifierText = editor.Document.GetTokenText(token) + identifierText;
										break;
									case "PunctuationToken":
										// Only a one-character "." continues the chain. Any other
										// punctuation ends it, so for "Foo()." the ")" read first
										// stops the scan with empty text, and no list is shown.
										if ((token.Length == 1) && (editor.Document.GetTokenText(token) == ".")) 
										{
											identifierText = editor.Document.GetTokenText(token) + identifierText;
											periodCount++;
										}
										else
											// Done with an expression
											tokens.Position = 0;
										break;
									// Any other token kind ends the expression, leaving the text
									// gathered so far as the name to look up.
									default:
										// Done with an expression
										tokens.Position = 0;
										break;
								}
							}

							// Check for a native type name
							if ((identifierText.Length > 0) && (periodCount == 0)) 
							{
								// Maps a bare C# keyword to the CLR type name that
								// Assembly.GetType needs, for example "int" becomes
								// "System.Int32". Words not listed, such as a class name, pass
								// through unchanged.
								switch (identifierText) 
								{
									case "bool":
										identifierText = "System.Boolean";
										break;
									case "byte":
										identifierText = "System.Byte";
										break;
									case "char":
										identifierText = "System.Char";
										break;
									case "decimal":
										identifierText = "System.Decimal";
										break;
									case "double":
										identifierText = "System.Double";
										break;
									case "short":
										identifierText = "System.Int16";
										break;
									case "int":
										identifierText = "System.Int32";
										break;
									case "long":
										identifierText = "System.Int64";
										break;
									case "object":
										identifierText = "System.Object";
										break;
									case "sbyte":
										identifierText = "System.SByte";
										break;
									case "float":
										identifierText = "System.Single";
										break;
									case "string":
										identifierText = "System.String";
										break;
									case "ushort":
										identifierText = "System.UInt16";
										break;
									case "uint":
										identifierText = "System.UInt32";
										break;
									case "ulong":
										identifierText = "System.UInt64";
										break;
									case "void":
										identifierText = "System.Void";
										break;
								}
							}
							
							// Empty text means there is nothing to look up. In that case the
							// member list is neither cleared nor shown.
							if (identifierText.Length > 0) 
							{
								// Obtain the member list control
								IntelliPromptMemberList memberList = editor.IntelliPrompt.MemberList;

								// Set the member list imagelist to the built-in reflection imagelist
								memberList.ImageList = ActiproSoftware.SyntaxEditor.SyntaxEditor.ReflectionImageList;

								// Clear the member list control
								memberList.Clear();

								// Retrieve the array of assemblies that have been loaded into the application context.
								Assembly[] loadedAssemblies = AppDomain.CurrentDomain.GetAssemblies();


								// The first assembly that defines the type wins. GetType needs the
								// full, namespace-qualified name, so a short class name or a
								// namespace such as "System.Text" finds no type here and falls to
								// the fallback below.
								foreach (Assembly loadedAssembly in loadedAssemblies) 
								{
									// throwOnError is false, so a missing type gives null instead
									// of an exception. ignoreCase is false, so "system.string" is
									// not found.
									Type type = loadedAssembly.GetType(identifierText, false, false);
									if (type != null)
									{
										// Add members to the member list control
										memberList.AddReflectionForTypeMembers(type, IntelliPromptTypeMemberFlags.AllMember);
										// Stops after the first match, so a type name defined in
										// several assemblies does not add its members more than
										// once.
										break;
									}
								}
								
								// If we couldn't find the type, allow this class to be instantiated with the "new" keyword!
								if (memberList.Count == 0) 
								{
									// The fallback passes the gathered expression as its only name
									// filter, searching every loaded assembly for names that match
									// it.
									StringCollection nameFilters = new StringCollection();
									nameFilters.Add(identifierText);

									// One flag per assembly, paired with loadedAssemblies by
									// index. Every entry asks for public non-abstract classes
									// only, so enums, interfaces and abstract types are excluded
									// by the flags.
									IntelliPromptNamespaceAndTypeFlags[] namespaceAndTypeFlags = new IntelliPromptNamespaceAndTypeFlags[loadedAssemblies.Length];
									for (int i = 0; i < namespaceAndTypeFlags.Length; i++)
										namespaceAndTypeFlags[i] = IntelliPromptNamespaceAndTypeFlags.PublicNonAbstractClass;

									try 
									{
										// Any exception from the reflection scan is discarded, and
										// the code goes on with whatever the list then holds. If
										// the list is empty, nothing is shown.
										memberList.AddReflectionForAssemblyNamespacesAndTypes(loadedAssemblies, namespaceAndTypeFlags, nameFilters, null, false);
									}
									catch
									{
									}

									// Gives each fallback item a bold-markup description.
									// Namespace items are recognised by their icon index and use
									// their Tag text, and type items use the Type stored in Tag.
									foreach (IntelliPromptMemberListItem memberListItem in memberList) 
									{
										// Relies on the list having assigned the Namespace icon to
										// namespace entries. An item with another icon and a
										// non-Type Tag keeps its description unchanged.
										if (memberListItem.ImageIndex == (int)IconResource.Namespace) 
										{
											memberListItem.Description = String.Format("namespace <b>{0}</b>", memberListItem.Tag.ToString());
										}
										else if (memberListItem.Tag is Type)
										{
											// The order of the checks matters. Enums are value
											// types, so IsEnum must come before IsValueType or
											// enums would be labelled "struct". Delegates are
											// classes, so the delegate check must come before the
											// final "class" case.
											Type type = (Type)memberListItem.Tag;
											if (type.IsEnum)
												memberListItem.Description = String.Format("enum <b>{0}</b>", type.FullName);
											else if (type.IsInterface)
												memberListItem.Description = String.Format("interface <b>{0}</b>", type.FullName);
											else if (type.IsValueType)
												memberListItem.Description = String.Format("struct <b>{0}</b>", type.FullName);
											else if (type.IsSubclassOf(typeof(Delegate)))
												memberListItem.Description = String.Format("delegate <b>{0}</b>", type.FullName);
											else
												memberListItem.Description = String.Format("class <b>{0}</b>", type.FullName);
										}
									}
								}

								// Only display if there are items
								if (memberList.Count > 0) 
								{
									// Activate the statement completion control at the current caret position
									memberList.Show();
								}
							}
							#endregion
							
							break;
						}
						// Offers a fixed set of twenty XML documentation tags. Tags that take an
						// attribute carry two extra strings that split the tag around where the
						// attribute value goes.
						case "XMLCommentTagListTrigger":
						{
							// Obtain the member list control
							IntelliPromptMemberList memberList = editor.IntelliPrompt.MemberList;

							// Set the member list imagelist to the built-in reflection imagelist
							memberList.ImageList = ActiproSoftware.SyntaxEditor.SyntaxEditor.ReflectionImageList;

							// Specify the image index to use for these items
							int imageIndex = (int)IconResource.XMLElement;
							
							// Clear the member list control
							memberList.Clear();
							
							// Add items
							memberList.Add(new IntelliPromptMemberListItem("c", imageIndex, "Indicates that text within the tag should be marked as code.  Use &lt;code&gt; to indicate multiple lines as code."));
							// The descriptions are HTML-escaped (&lt; &gt;) because the
							// description text is shown as markup.
							memberList.Add(new IntelliPromptMemberListItem("code", imageIndex, "Indicates multiple lines as code. Use &lt;c&gt; to indicate that text within a description should be marked as code."));
							memberList.Add(new IntelliPromptMemberListItem("example", imageIndex, "Specifies an example of how to use a method or other library member."));
							// Here "exception cref=\"" opens the attribute and the second string
							// "\"" closes its quote. Tags without the extra strings, such as
							// "summary", insert only their name.
							memberList.Add(new IntelliPromptMemberListItem("exception", imageIndex, "Specifies which exceptions a class can throw.", "exception cref=\"", "\""));
							// The include item carries a longer second string that completes the
							// path attribute and closes the element with "/>".
							memberList.Add(new IntelliPromptMemberListItem("include", imageIndex, "Refers to comments in another file that describe the types and members in your reportTable code.", "include file='", "' path='[@name=\"\"]'/>"));
							memberList.Add(new IntelliPromptMemberListItem("list", imageIndex, "Provides a container for list items.", "list type=\"", "\""));
							memberList.Add(new IntelliPromptMemberListItem("listheader", imageIndex, "Defines the heading row of either a table or definition list."));
							memberList.Add(new IntelliPromptMemberListItem("item", imageIndex, "Defines an item in a table or definition list."));
							memberList.Add(new IntelliPromptMemberListItem("term", imageIndex, "A term to define, which will be defined in text."));
							memberList.Add(new IntelliPromptMemberListItem("description", imageIndex, "Either an item in a bullet or numbered list or the definition of a term."));
							memberList.Add(new IntelliPromptMemberListItem("para", imageIndex, "Provides a paragraph container."));
							memberList.Add(new IntelliPromptMemberListItem("param", imageIndex, "Describes one of the parameters for the method.", "param name=\"", "\"/>"));
							memberList.Add(new IntelliPromptMemberListItem("paramref", imageIndex, "Indicates that a word is a parameter.", "paramref name=\"", "\"/>"));
							memberList.Add(new IntelliPromptMemberListItem("permission", imageIndex, "Documents the access of a member.", "permission cref=\"", "\""));
							memberList.Add(new IntelliPromptMemberListItem("remarks", imageIndex, "Specifies overview information about a class or other type."));
							memberList.Add(new IntelliPromptMemberListItem("returns", imageIndex, "Describes the return value for a method declaration."));
							memberList.Add(new IntelliPromptMemberListItem("see", imageIndex, "Specifies a link from within text.", "see cref=\"", "\"/>"));
							memberList.Add(new IntelliPromptMemberListItem("seealso", imageIndex, "Specifies the text that you might want to appear in a See Also section.", "seealso cref=\"", "\"/>"));
							memberList.Add(new IntelliPromptMemberListItem("summary", imageIndex, "Describes a member for a type."));
							memberList.Add(new IntelliPromptMemberListItem("value", imageIndex, "Describes the value for a property declaration."));

							// Only display if there are items
							if (memberList.Count > 0) 
							{
								// Activate the statement completion control at the current caret position
								memberList.Show();
							}
							// The list was filled just above, so the count check before it always
							// passes and the list is always shown.
							break;
						}
					}
					// The C# trigger switch has no default, so an unrecognised trigger key for C#
					// falls to this break and does nothing.
					break;
				}
					#endregion

					#region Language is HTML
				case "HTML":
				{
					switch (e.Trigger.Key)
					{
						// Offers a fixed list of HTML tags plus a comment item. Every entry has a
						// null description, so the items show only their names.
						case "TagListTrigger":
						{
							// Obtain the member list control
							IntelliPromptMemberList memberList = editor.IntelliPrompt.MemberList;

							// Set the member list imagelist to the built-in reflection imagelist
							memberList.ImageList = ActiproSoftware.SyntaxEditor.SyntaxEditor.ReflectionImageList;

							// Specify the image index to use for these items
							int imageIndex = (int)IconResource.HTMLTag;
							// The comment item uses its own icon so it stands apart from the tag
							// entries.
							int commentImageIndex = (int)IconResource.CodeComment;
							
							// Clear the member list control
							memberList.Clear();
							
							// Add items
							memberList.Add(new IntelliPromptMemberListItem("<!-- -->", commentImageIndex, null, "!-- ", " -->"));
							// For a paired tag, the first string completes the opening tag ("a>")
							// and the second supplies the closing tag ("</a>").
							memberList.Add(new IntelliPromptMemberListItem("a", imageIndex, null, "a>", "</a>"));
							memberList.Add(new IntelliPromptMemberListItem("acronym", imageIndex, null, "acronym>", "</acronym>"));
							memberList.Add(new IntelliPromptMemberListItem("address", imageIndex, null, "address>", "</address>"));
							memberList.Add(new IntelliPromptMemberListItem("applet", imageIndex, null, "applet>", "</applet>"));
							memberList.Add(new IntelliPromptMemberListItem("area", imageIndex, null, "area>", "</area>"));
							memberList.Add(new IntelliPromptMemberListItem("b", imageIndex, null, "b>", "</b>"));
							// Empty elements such as base, img or input leave out the ">" in the
							// first string and use "/>" as the second, so the tag is closed in the
							// self-closing form.
							memberList.Add(new IntelliPromptMemberListItem("base", imageIndex, null, "base", "/>"));
							memberList.Add(new IntelliPromptMemberListItem("basefont", imageIndex, null, "basefont", "/>"));
							memberList.Add(new IntelliPromptMemberListItem("bdo", imageIndex, null, "bdo>", "</bdo>"));
							memberList.Add(new IntelliPromptMemberListItem("bgsound", imageIndex, null, "bgsound", "/>"));
							memberList.Add(new IntelliPromptMemberListItem("big", imageIndex, null, "big>", "</big>"));
							memberList.Add(new IntelliPromptMemberListItem("blockquote", imageIndex, null, "blockquote>", "</blockquote>"));
							memberList.Add(new IntelliPromptMemberListItem("body", imageIndex, null, "body>", "</body>"));
							// br and hr put the whole self-closing form "br />" in the first
							// string, with a null second string, so the tag needs no closing part.
							memberList.Add(new IntelliPromptMemberListItem("br", imageIndex, null, "br />", null));
							memberList.Add(new IntelliPromptMemberListItem("button", imageIndex, null, "button>", "</button>"));
							memberList.Add(new IntelliPromptMemberListItem("caption", imageIndex, null, "caption>", "</caption>"));
							memberList.Add(new IntelliPromptMemberListItem("center", imageIndex, null, "center>", "</center>"));
							memberList.Add(new IntelliPromptMemberListItem("cite", imageIndex, null, "cite>", "</cite>"));
							memberList.Add(new IntelliPromptMemberListItem("code", imageIndex, null, "code>", "</code>"));
							memberList.Add(new IntelliPromptMemberListItem("column", imageIndex, null, "column", "/>"));
							memberList.Add(new IntelliPromptMemberListItem("colgroup", imageIndex, null, "colgroup>", "</colgroup>"));
							memberList.Add(new IntelliPromptMemberListItem("dd", imageIndex, null, "dd>", "</dd>"));
							memberList.Add(new IntelliPromptMemberListItem("del", imageIndex, null, "del>", "</del>"));
							memberList.Add(new IntelliPromptMemberListItem("dfn", imageIndex, null, "dfn>", "</dfn>"));
							memberList.Add(new IntelliPromptMemberListItem("dir", imageIndex, null, "dir>", "</dir>"));
							memberList.Add(new IntelliPromptMemberListItem("div", imageIndex, null, "div>", "</div>"));
							memberList.Add(new IntelliPromptMemberListItem("dl", imageIndex, null, "dl>", "</dl>"));
							memberList.Add(new IntelliPromptMemberListItem("dt", imageIndex, null, "dt>", "</dt>"));
							memberList.Add(new IntelliPromptMemberListItem("em", imageIndex, null, "em>", "</em>"));
							memberList.Add(new IntelliPromptMemberListItem("embed", imageIndex, null, "embed", "/>"));
							memberList.Add(new IntelliPromptMemberListItem("fieldset", imageIndex, null, "fieldset>", "</fieldset>"));
							memberList.Add(new IntelliPromptMemberListItem("form", imageIndex, null, "form>", "</form>"));
							memberList.Add(new IntelliPromptMemberListItem("frame", imageIndex, null, "frame", "/>"));
							memberList.Add(new IntelliPromptMemberListItem("frameset", imageIndex, null, "frameset>", "</frameset>"));
							memberList.Add(new IntelliPromptMemberListItem("h1", imageIndex, null, "h1>", "</h1>"));
							memberList.Add(new IntelliPromptMemberListItem("h2", imageIndex, null, "h2>", "</h2>"));
							memberList.Add(new IntelliPromptMemberListItem("h3", imageIndex, null, "h3>", "</h3>"));
							memberList.Add(new IntelliPromptMemberListItem("h4", imageIndex, null, "h4>", "</h4>"));
							memberList.Add(new IntelliPromptMemberListItem("h5", imageIndex, null, "h5>", "</h5>"));
							memberList.Add(new IntelliPromptMemberListItem("h6", imageIndex, null, "h6>", "</h6>"));
							memberList.Add(new IntelliPromptMemberListItem("head", imageIndex, null, "head>", "</head>"));
							memberList.Add(new IntelliPromptMemberListItem("hr", imageIndex, null, "hr />", null));
							memberList.Add(new IntelliPromptMemberListItem("html", imageIndex, null, "html>", "</html>"));
							memberList.Add(new IntelliPromptMemberListItem("i", imageIndex, null, "i>", "</i>"));
							memberList.Add(new IntelliPromptMemberListItem("iframe", imageIndex, null, "iframe", "/>"));
							memberList.Add(new IntelliPromptMemberListItem("img", imageIndex, null, "img", "/>"));
							memberList.Add(new IntelliPromptMemberListItem("input", imageIndex, null, "input", "/>"));
							memberList.Add(new IntelliPromptMemberListItem("ins", imageIndex, null, "ins>", "</ins>"));
							memberList.Add(new IntelliPromptMemberListItem("isindex", imageIndex, null, "isindex>", "</isindex>"));
							memberList.Add(new IntelliPromptMemberListItem("kbd", imageIndex, null, "kbd>", "</kbd>"));
							memberList.Add(new IntelliPromptMemberListItem("label", imageIndex, null, "label>", "</label>"));
							memberList.Add(new IntelliPromptMemberListItem("legend", imageIndex, null, "legend>", "</legend>"));
							memberList.Add(new IntelliPromptMemberListItem("li", imageIndex, null, "li>", "</li>"));
							memberList.Add(new IntelliPromptMemberListItem("link", imageIndex, null, "link", "/>"));
							memberList.Add(new IntelliPromptMemberListItem("listing", imageIndex, null, "listing>", "</listing>"));
							memberList.Add(new IntelliPromptMemberListItem("map", imageIndex, null, "map>", "</map>"));
							memberList.Add(new IntelliPromptMemberListItem("marquee", imageIndex, null, "marquee>", "</marquee>"));
							memberList.Add(new IntelliPromptMemberListItem("menu", imageIndex, null, "menu>", "</menu>"));
							memberList.Add(new IntelliPromptMemberListItem("meta", imageIndex, null, "meta", "/>"));
							memberList.Add(new IntelliPromptMemberListItem("nobr", imageIndex, null, "nobr>", "</nobr>"));
							memberList.Add(new IntelliPromptMemberListItem("noframes", imageIndex, null, "noframes>", "</noframes>"));
							memberList.Add(new IntelliPromptMemberListItem("noscript", imageIndex, null, "noscript>", "</noscript>"));
							memberList.Add(new IntelliPromptMemberListItem("object", imageIndex, null, "object>", "</object>"));
							memberList.Add(new IntelliPromptMemberListItem("ol", imageIndex, null, "ol>", "</ol>"));
							memberList.Add(new IntelliPromptMemberListItem("option", imageIndex, null, "option>", "</option>"));
							memberList.Add(new IntelliPromptMemberListItem("p", imageIndex, null, "p>", "</p>"));
							memberList.Add(new IntelliPromptMemberListItem("param", imageIndex, null, "param", "/>"));
							memberList.Add(new IntelliPromptMemberListItem("plaintext", imageIndex, null, "plaintext>", "</plaintext>"));
							memberList.Add(new IntelliPromptMemberListItem("pre", imageIndex, null, "pre>", "</pre>"));
							memberList.Add(new IntelliPromptMemberListItem("q", imageIndex, null, "q>", "</q>"));
							memberList.Add(new IntelliPromptMemberListItem("s", imageIndex, null, "s>", "</s>"));
							memberList.Add(new IntelliPromptMemberListItem("samp", imageIndex, null, "samp>", "</samp>"));
							memberList.Add(new IntelliPromptMemberListItem("script", imageIndex, null, "script>", "</script>"));
							memberList.Add(new IntelliPromptMemberListItem("select", imageIndex, null, "select>", "</select>"));
							memberList.Add(new IntelliPromptMemberListItem("small", imageIndex, null, "small>", "</small>"));
							memberList.Add(new IntelliPromptMemberListItem("span", imageIndex, null, "span>", "</span>"));
							memberList.Add(new IntelliPromptMemberListItem("strike", imageIndex, null, "strike>", "</strike>"));
							memberList.Add(new IntelliPromptMemberListItem("strong", imageIndex, null, "strong>", "</strong>"));
							memberList.Add(new IntelliPromptMemberListItem("style", imageIndex, null, "style>", "</style>"));
							memberList.Add(new IntelliPromptMemberListItem("sub", imageIndex, null, "sub>", "</sub>"));
							memberList.Add(new IntelliPromptMemberListItem("sup", imageIndex, null, "sup>", "</sup>"));
							memberList.Add(new IntelliPromptMemberListItem("table", imageIndex, null, "table>", "</table>"));
							memberList.Add(new IntelliPromptMemberListItem("tbody", imageIndex, null, "tbody>", "</tbody>"));
							memberList.Add(new IntelliPromptMemberListItem("td", imageIndex, null, "td>", "</td>"));
							memberList.Add(new IntelliPromptMemberListItem("textarea", imageIndex, null, "textarea>", "</textarea>"));
							memberList.Add(new IntelliPromptMemberListItem("tfoot", imageIndex, null, "tfoot>", "</tfoot>"));
							memberList.Add(new IntelliPromptMemberListItem("th", imageIndex, null, "th>", "</th>"));
							memberList.Add(new IntelliPromptMemberListItem("thead", imageIndex, null, "thead", "</thead>"));
							memberList.Add(new IntelliPromptMemberListItem("title", imageIndex, null, "title>", "</title>"));
							memberList.Add(new IntelliPromptMemberListItem("tr", imageIndex, null, "tr>", "</tr>"));
							memberList.Add(new IntelliPromptMemberListItem("tt", imageIndex, null, "tt>", "</tt>"));
							memberList.Add(new IntelliPromptMemberListItem("u", imageIndex, null, "u>", "</u>"));
							memberList.Add(new IntelliPromptMemberListItem("ul", imageIndex, null, "ul>", "</ul>"));
							memberList.Add(new IntelliPromptMemberListItem("var", imageIndex, null, "var>", "</var>"));
							memberList.Add(new IntelliPromptMemberListItem("xml", imageIndex, null, "xml>", "</xml>"));
							memberList.Add(new IntelliPromptMemberListItem("xmp", imageIndex, null, "xmp>", "</xmp>"));

							// The list was filled above, so this check always passes here.
							if (memberList.Count > 0) 
							{
								memberList.Show();
							}
							break;
						}
					}
					// As with C#, an HTML trigger key other than TagListTrigger falls through to
					// this break without touching the member list.
					break;
				}
					#endregion
			}
		}

		/// <summary>
		/// Logs only. Neither this handler nor the removal handler changes editor state.
		/// </summary>
		private void editor_ViewSplitAdded(object sender, SyntaxEditorSplitEventArgs e)
		{
			WriteLine("ViewSplitAdded: " + e.ToString());
		}

		/// <summary>
		/// Deliberately does nothing; moving a split produces no log line, unlike adding or
		/// removing one.
		/// </summary>
		private void editor_ViewSplitMoved(object sender, SyntaxEditorSplitEventArgs e)
		{
		}
		
		/// <summary>
		/// Logs the removed split's event data through the same WriteLine used for triggers.
		/// </summary>
		private void editor_ViewSplitRemoved(object sender, SyntaxEditorSplitEventArgs e)
		{
			WriteLine("ViewSplitRemoved: " + e.ToString());
		}
		#endregion
		
		#region Miscellaneous Methods

		/// <summary>
		/// Disables the language selection and comment selection buttons.
		/// </summary>
		private void DynamicallyCreateLanguageDefinition() 
		{
			#region Feature Availability
			// Despite its name, it builds no language definition. It only sets Enabled to false on
			// eighteen controls: fourteen language buttons and four comment and uncomment buttons.
			// Nothing in this method turns them back on.
			btnBatchFile.Enabled = false;
			btnC.Enabled = false;
			btnCSS.Enabled = false;
			btnHTML.Enabled = false;
			btnINIFile.Enabled = false;
			btnJava.Enabled = false;
			btnJScript.Enabled = false;
			btnPerl.Enabled = false;
			btnPHP.Enabled = false;
			btnPython.Enabled = false;
			btnSQL.Enabled = false;
			btnVBNET.Enabled = false;
			btnVBScript.Enabled = false;
			btnXML.Enabled = false;
			// The comment and uncomment commands each exist as two controls, and both of each pair
			// are disabled so the command cannot be reached through either one.
			editCommentSelectionButton.Enabled = false;
			btnCommentSelection.Enabled = false;
			editUncommentSelectionButton.Enabled = false;
			btnUncommentSelection.Enabled = false;
			#endregion
		}
		#endregion

	}
}
