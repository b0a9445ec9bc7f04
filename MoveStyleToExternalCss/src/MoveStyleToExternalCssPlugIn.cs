/*
 * Moves the style attributes of an ASP.NET server control into a CSS class rule, puts a class
 * attribute on the control in their place, and makes sure the page's head links the stylesheet.
 * CheckAvailability offers the action only when the caret, selection and attributes allow it.
 * PreparePreview works out the same attributes and class name for preview windows, and subscribes
 * a paint handler that strikes the attributes through; HidePreview removes both. Apply repeats
 * that work and edits the control, appends a rule to the project's first .css file unless an
 * identical rule exists, and adds the link, all in one compound action. _AttributesToMove carries
 * the previewed attributes from PreparePreview to the paint handler.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.UserControls;
using DevExpress.SolriNex.Core.Replacement;
using DevExpress.Refactor.Core;
using DevExpress.Refactor.Core.ASP;
using DevExpress.ZenmeRix.TextBuffers;

namespace MoveStyleToExternalCss
{
	public class MoveStyleToExternalCssPlugIn : StandardPlugIn
	{
		private IContainer components;
		private RefactoringProvider rpMoveStyleToExternalCss;
		/// <summary>
		/// Decides which attribute name and value pairs count as style attributes, and turns a set
		/// of them into CSS code; availability, preview and apply all use it.
		/// </summary>
		StyleProperties styleprops = new StyleProperties();

		#region Constructor

		public MoveStyleToExternalCssPlugIn()
		{
			// Needed for Dev Express Component Designer support
			InitializeComponent();
			// Must follow InitializeComponent, because the provider it writes to is only created
			// there; swapping the two calls would throw a null reference.
			LoadUserInterfaceText();
		}

		public void LoadUserInterfaceText()
		{
			// Replaces the "$" placeholder texts set in InitializeComponent with the texts from
			// the UI resource class.
			rpMoveStyleToExternalCss.Description = DevExpress.Refactor.Core.UI.MoveStyleToExternalCss.Description;

			// The Name of the plug-in provider
			rpMoveStyleToExternalCss.ProviderName = DevExpress.Refactor.Core.UI.MoveStyleToExternalCss.Name;
			rpMoveStyleToExternalCss.ActionHintText = DevExpress.Refactor.Core.UI.MoveStyleToExternalCss.ActionHintText;

		}
		#endregion
		#region Component Designer generated code

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			components = new Container();
			rpMoveStyleToExternalCss = new RefactoringProvider(components);
			((ISupportInitialize)rpMoveStyleToExternalCss).BeginInit();
			((ISupportInitialize)this).BeginInit();
			rpMoveStyleToExternalCss.ActionHintText = "$MoveStyleToExternalCss";
			rpMoveStyleToExternalCss.AutoActivate = true;
			rpMoveStyleToExternalCss.AutoUndo = false;
			rpMoveStyleToExternalCss.Description = "$Moves style attributes to external CSS file.";
			rpMoveStyleToExternalCss.ProviderName = "$MoveStyleToExternalCss";
			rpMoveStyleToExternalCss.Register = true;
			rpMoveStyleToExternalCss.LanguageSupported += new LanguageSupportedEventHandler(rpMoveStyleToExternalCss_LanguageSupported);
			rpMoveStyleToExternalCss.Apply += new ApplyRefactoringEventHandler(rpMoveStyleToExternalCss_Apply);
			rpMoveStyleToExternalCss.HidePreview += new HideRefactoringPreviewEventHandler(rpMoveStyleToExternalCss_HidePreview);
			rpMoveStyleToExternalCss.CheckAvailability += new CheckAvailabilityEventHandler(rpMoveStyleToExternalCss_CheckAvailability);
			rpMoveStyleToExternalCss.PreparePreview += new PrepareRefactoringPreviewEventHandler(rpMoveStyleToExternalCss_PreparePreview);
			((ISupportInitialize)rpMoveStyleToExternalCss).EndInit();
			((ISupportInitialize)this).EndInit();
		}
		#endregion
		#region PlugIn Overrides

		public override void InitializePlugIn()
		{
			base.InitializePlugIn();
		}

		public override void FinalizePlugIn()
		{
			base.FinalizePlugIn();
		}
		#endregion
		#region private Methods

		/// <summary>
		/// Appends the rule text on the line after the CSS file's last line, at the file's start
		/// offset. SetLinks depends on this layout: the rule's "." sits at StartOffset and the
		/// class name begins one column later.
		/// </summary>
		private void ApplyChanges(SourceFile cssSourse, StyleDefinition styleDef)
		{
			if (cssSourse == null || styleDef == null)
				return;

			SourceRange srcRange = new SourceRange(cssSourse.EndLine + 1, cssSourse.StartOffset);
			FileChangeCollection mrChanges = new FileChangeCollection();

			string strToInsert = PrepareCode(styleDef.StyleValue, styleDef.StyleName);
			FileChange mrChange = new FileChange(cssSourse.Name, srcRange, strToInsert);
			mrChanges.Add(mrChange);
			SolriNex.File.ApplyChanges(mrChanges);			
		}														  

		/// <summary>
		/// Resolves the element at the caret to its server control: the element itself if it is
		/// one, or else the HtmlAttribute it is or lies inside, whose parent must be a server
		/// control. Any other case, such as an attribute of a plain HTML tag, gives null.
		/// </summary>
		private ServerControlElement GetServerControl(LanguageElement element)
		{
			if (element == null)
				return null;
			ServerControlElement srvControl = element as ServerControlElement;
			if (srvControl != null)
				return srvControl as ServerControlElement;

			HtmlAttribute htmlAttr = element as HtmlAttribute;

			if (htmlAttr == null)
				htmlAttr = element.GetParent(LanguageElementType.HtmlAttribute) as HtmlAttribute;
			if (htmlAttr == null)
				return null;
			return htmlAttr.Parent as ServerControlElement;	
		}

		private AttributeDefinition GetAttributeDefinition(StyleDefinition styleDef, string similarStyle)
		{
			if (styleDef == null)
				return null;

			// When StyleDefinitionExists found a rule with the same properties, the control reuses
			// that rule's name instead of the new one.
			string styleName = SolriNex.StrUtil.IsNullOrEmpty(similarStyle) ? styleDef.StyleName : similarStyle;
			AttributeDefinition result = CreateAttributeDefinition(styleName);
			return result;
		}

		/// <summary>
		/// Takes the first file in the active project's file list whose lowercased name ends in
		/// ".css". With several stylesheets, list order alone decides which one is used. Returns
		/// null when there is no active project or no such file.
		/// </summary>
		private SourceFile GetCssFileSource()
		{
			ProjectElement prj = SolriNex.Source.ActiveProject;
			if (prj == null)
				return null;
			NodeList allFiles = prj.AllFiles;

			for (int i = 0, count = allFiles.Count; i < count; i++) 
			{
				string fileName = (allFiles[i] as SourceFile).Name.ToLower();
				if (fileName.EndsWith(".css"))
				{
					return (allFiles[i] as SourceFile);					  
				}
			}
			return null;
		}

		private bool HasCssClassAttribute(ServerControlElement control)
		{
			if (control == null)
			{
				return false;
			}
			// Controls that already have a CssClass attribute are refused by CheckAvailability.
			return !(control.Attributes["CssClass"] == null);

		}

		/// <summary>
		/// Stops at the first attribute that styleprops recognises; null entries are skipped.
		/// </summary>
		private bool ServerControlHasStyleAttributes(ServerControlElement control)
		{
			if (control == null)
			{
				return false;
			}
			for (int i = 0; i < control.Attributes.Count; i++)
			{
				HtmlAttribute htmlAttribute = control.Attributes[i];
				if (htmlAttribute != null)
				{
					if (styleprops.Contains(htmlAttribute.Name, htmlAttribute.Value) == true)
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// With no selection, collects every style attribute of the control. With a selection,
		/// collects the style attributes lying wholly inside it. It returns null when any other
		/// attribute starts or ends strictly inside the selection, for example a half-selected
		/// attribute or a non-style attribute within it. Attributes outside the selection are
		/// skipped. Callers read null as an unusable selection and an empty collection as nothing
		/// to move.
		/// </summary>
		private HtmlAttributeCollection GetAttributesToMove(ServerControlElement control, TextViewSelection selection)
		{
			if (control == null || selection == null)
			{
				return null;
			}
			HtmlAttributeCollection attributesToMove = new HtmlAttributeCollection();
			for (int i = 0; i < control.Attributes.Count; i++)
			{ 
				HtmlAttribute attr = control.Attributes[i];
				if (attr != null)
				{
					if (selection.Exists)
					{
						SourceRange range = selection.Range;
						if (range.Contains(attr.Range) && styleprops.Contains(attr.Name, attr.Value))
						{
							attributesToMove.Add(attr);
						}
						else
							if ((attr.Range.Start > selection.Range.LogicalRange.Start 
								&& attr.Range.Start < selection.Range.LogicalRange.End)
								|| (attr.Range.End > selection.Range.LogicalRange.Start
								&& attr.Range.End < selection.Range.LogicalRange.End))
							{
								return null;
							}
							else
							{
								continue;
							}
						
					}
					else
					if (styleprops.Contains(attr.Name, attr.Value))
					{
						attributesToMove.Add(attr);
					}
				}
			}
			return attributesToMove;
		}

		/// <summary>
		/// No selection is valid, because then all style attributes move. A selection must lie
		/// inside the control's range and yield at least one attribute to move.
		/// </summary>
		private bool ValidSelection(ServerControlElement control, TextViewSelection selection)
		{
			if (control == null)
			{
				return false;
			}
			if (selection == null || selection.Exists == false)
			{
				return true;
			}
			if (control.Range.Contains(selection.Range) == false)
			{
				return false;
			}
			HtmlAttributeCollection attributesToMove = GetAttributesToMove(control, selection);
			return attributesToMove != null && attributesToMove.Count > 0;
		}

		/// <summary>
		/// Fails when the caret is past the end of the last attribute, for example inside the tag's
		/// content. On a control without attributes, the caret must be on the line where the tag
		/// name ends and not past that name.
		/// </summary>
		private bool IsValidCaretPosition(SourcePoint caret, ServerControlElement active)
		{
			if (active == null)
			{
				return false;
			}
			HtmlAttributeCollection attributes = active.Attributes;
			int line = caret.Line;
			int offset = caret.Offset;
			if (attributes.Count > 0) 
			{
				if (caret > attributes[attributes.Count - 1].Range.End)
					return false;
			}
			else
				if (offset > active.NameRange.End.Offset || line != active.NameRange.End.Line)
					return false;
			return true; 	
		}

		/// <summary>
		/// Drops digits anywhere in the name, not only at the end: "Label12" becomes "Label", and
		/// "La1bel2" becomes "Label".
		/// </summary>
		private string GetNameWithoutNumbers(string name)
		{
			if (string.IsNullOrEmpty(name))
			{
				return string.Empty;
			}
			string num = "1234567890";
			string result = "";
			foreach (char c in name)
			{
				if (num.Contains(c.ToString()) == false)
				{
					result += c;
				}
			}
			return result;
		}

		/// <summary>
		/// Makes a rule name unique against the file's selectors. With selectors "Label1" and
		/// "Label3", the sorted numbers are 1 and 3, so the result is "Label" + (3 + 1) = "Label4".
		/// When no selector with a numeric suffix matches, the name is returned unchanged.
		/// </summary>
		private string GetValidName(string styleName, SourceFile file)
		{
			if (String.IsNullOrEmpty(styleName) || file == null)
			{
				return string.Empty;
			}
			ArrayList itemData = new ArrayList();		
			string primary = GetNameWithoutNumbers(styleName);
			foreach (LanguageElement node in file)
			{
				if (node is CssSelector && GetNameWithoutNumbers(node.Name) == primary)
				{
					// The suffix left after the digit-free name is parsed as the number. For
					// example, with existing selectors "Label1" and "Label3", the name "Label"
					// maps to 1 and 3. An empty or non-numeric suffix ("Label", "La1bel") is skipped.
					int number;
					if (int.TryParse(node.Name.Substring(primary.Length), out number))
						itemData.Add(number);
				}
			}
			if (itemData.Count > 0)
			{
				itemData.Sort();
				// The last element after sorting is the largest number in use.
				return primary + Convert.ToString((int)itemData[itemData.Count - 1] + 1);
			}
			return styleName;
		}

		/// <summary>
		/// The rule name comes from AspHelper.GetStyleName for the control's name and the rule body
		/// from styleprops. GetValidName then adjusts the name against the CSS file's selectors.
		/// </summary>
		private StyleDefinition CreateCssStyleDefinition(TextDocument doc, ServerControlElement control, HtmlAttributeCollection attributesToMove, SourceFile file)
		{
			if (doc == null || control == null || attributesToMove == null)
			{
				return null;
			}
			string styleNames = control.Name;

			StyleCssClassDefinition styleDef = new StyleCssClassDefinition(doc,
					AspHelper.GetStyleName(doc, styleNames),
					styleprops.GetStyleCode(attributesToMove), styleNames);

			styleDef.StyleName = GetValidName(styleDef.StyleName, file);
			return styleDef;
		}
	
		/// <summary>
		/// Splits on ';', drops blank entries and trims around the first colon of each. For
		/// example, "color: red; font-size : 10px;" gives "color:red" and "font-size:10px", a form
		/// that can be compared with existing selectors.
		/// </summary>
		private ArrayList GetNewPropertiesTrimmed(string styleValue)
		{
			if (String.IsNullOrEmpty(styleValue))
			{
				return null;
			}
			string[] strs = styleValue.Split(';');
			ArrayList properties = new ArrayList();
			for (int i = 0; i < strs.Length; i++)
			{
				string str = strs[i].Trim();
				if (str != string.Empty)
				{
					string[] strings = str.Split(':'); 
					properties.Add(strings[0].Trim() + ":" + strings[1].Trim());
				}
			}
			return properties;
		}
		
		/// <summary>
		/// Returns the name of the first CSS selector whose values AspHelper considers equal to the
		/// normalised new properties. An empty string means no match, and Apply then writes a new
		/// rule.
		/// </summary>
		private string StyleDefinitionExists(string styleValue, SourceFile fileNode)
		{
			if (String.IsNullOrEmpty(styleValue) || fileNode == null)
			{
				return string.Empty;
			}
			ArrayList styleProp = GetNewPropertiesTrimmed(styleValue);
			if (styleProp == null || styleProp.Count == 0)
			{
				return string.Empty;
			}
			CssSelectorCollection sels = new CssSelectorCollection();
			foreach (LanguageElement node in fileNode)
			{
				if (node is CssSelector)
				{
					sels.Add(node as CssSelector);
				}
			}
			if (sels == null || sels.Count == 0)
			{
				return string.Empty;
			}
			foreach (CssSelector node in sels)
			{
			  ArrayList selector = AspHelper.GetSelectorValues(node);
			  if (AspHelper.AreEqualArrayLists(selector, styleProp))
			  {
				return node.Name;
			  }
			}
			return string.Empty;
		}

		/// <summary>
		/// Gives one range per attribute, in the same order; used to repaint and strike through the
		/// previewed attributes.
		/// </summary>
		private SourceRangeCollection GetAttributeRanges(HtmlAttributeCollection attributesToMove)
		{
			if (attributesToMove == null)
				return null;

			SourceRangeCollection srcRanges = new SourceRangeCollection();

			foreach (HtmlAttribute attr in attributesToMove)
				srcRanges.Add(attr.Range);

			return srcRanges;
		}

		private AttributeDefinition CreateAttributeDefinition(string Value)
		{
			AttributeDefinition attrDef = new AttributeCssClassDefinition(Value);
			return attrDef;
		}

		/// <summary>
		/// Cuts the range off two characters before the end of the control, so a selection that
		/// runs to the end of the tag leaves its last two characters (such as "/&gt;") alone when
		/// deleting or striking through.
		/// </summary>
		private SourceRange GetRangeWithoutClosingTag(ServerControlElement control, SourceRange range)
		{
			if (control == null)
			{
				return range;
			}
			SourcePoint untilPoint = control.Range.End.OffsetPoint(0, -2);
			if (range.End > untilPoint)
			{
				range.End = untilPoint;
			}
			return range;
		}

		/// <summary>
		/// With a selection, removes one span, from the selection's start to one character before
		/// the attribute after the last moved one, cut off before the closing characters. Without
		/// one, removes each attribute on its own.
		/// </summary>
		private void DeleteAttributes(TextDocument doc, HtmlAttributeCollection attributesToMove, TextViewSelection selection)
		{
			if (doc == null || attributesToMove == null || attributesToMove.Count == 0 || selection == null)
			{
				return;
			}
			if (selection.Exists)
			{
				SourceRange range = selection.Range;
				HtmlAttribute lastAttr = attributesToMove[attributesToMove.Count - 1];
				if (lastAttr != null)
				{
					LanguageElement node = lastAttr.NextSibling;
					if (node != null && node is HtmlAttribute)
					{
						range.End = node.Range.Start.OffsetPoint(0, -1);
					}
					ServerControlElement server = GetServerControl(lastAttr);
					doc.DeleteText(GetRangeWithoutClosingTag(server, range));
				}				
			}
			else
			{
				// From the last attribute back, so that the earlier ranges stay where they are.
				for (int i = attributesToMove.Count - 1; i >= 0; i--)
				{
					HtmlAttribute attr = attributesToMove[i];
					SourceRange range = attr.Range.Clone();
					LanguageElement node = attr.NextSibling;
					if (node != null && node is HtmlAttribute)
					{
						// Extending the range to the next attribute's start also removes the
						// whitespace between them. The last attribute has no such neighbour, so
						// only its own range is removed.
						range.End = node.Range.Start;
					}
				    doc.DeleteText(range);
				}
			}
		}

		/// <summary>
		/// Gives the range of the class name inside the newly inserted attribute: a fixed 10
		/// columns after the insertion point, spanning the name's length. Inserted at column 12,
		/// "Label4" covers columns 22 to 28 on that line.
		/// </summary>
		private SourceRange GetIDNameRange(AttributeDefinition attributeDef, SourcePoint NewAttributeSourcePoint)
		{
			if (attributeDef == null || NewAttributeSourcePoint == SourcePoint.Empty)
				return SourceRange.Empty;

			int RowNum = NewAttributeSourcePoint.Line;
			int startOffset = NewAttributeSourcePoint.Offset + 10;

			return new SourceRange(RowNum, startOffset, RowNum, startOffset + attributeDef.Value.Length);
		}	  

		private string PrepareCode(string styleValue, string attributeString)
		{
			if (string.IsNullOrEmpty(styleValue) || string.IsNullOrEmpty(attributeString))
			{
				return string.Empty;
			}
			// For example, "Label4" and "color:red;" give ".Label4{color:red;}" followed by a
			// newline.
			return "." + attributeString + "{" + styleValue + "}" + Environment.NewLine;
		}

		/// <summary>
		/// Links the class name in the page with the name in the newly appended rule, so that
		/// editing one edits the other, then selects the page's name. It must run after
		/// ApplyChanges, since the CSS range points at the new rule's line. The reparse makes the
		/// active file node match the edited text.
		/// </summary>
		private static void SetLinks(TextDocument doc, SourceFile cssSourse, AttributeDefinition attributeDef, SourceRange styleNameRange)
		{
			if (doc == null || cssSourse == null || attributeDef == null)
				return;
			IMultiDocumentLinkedIdentifierContainter LinkedIdentifiers = SolriNex.LinkedIdentifiers.NewMultiDocumentContainer();
			SolriNex.Source.ParseIfTextChanged();
			SourceFile aspsource = SolriNex.Source.ActiveFileNode as SourceFile;

			if (aspsource == null)
				return;
			
			LinkedIdentifiers.Add(new FileSourceRange(aspsource, styleNameRange));

			int offset = cssSourse.StartOffset + 1;
			// Starts one column past StartOffset, just after the "." that PrepareCode writes, and
			// spans the name's length.
			SourceRange idRange = new SourceRange(cssSourse.EndLine + 1, offset, cssSourse.EndLine + 1, attributeDef.Value.Length + offset);
			LinkedIdentifiers.Add(new FileSourceRange(cssSourse, idRange));
			doc.Selection.Select(styleNameRange);
			TextDocument activeTxtBuff = SolriNex.Documents.ActiveTextDocument;
			SolriNex.LinkedIdentifiers.Invalidate(activeTxtBuff);
		}

		private string GetStylesheetName()
		{
			SourceFile cssSourse = GetCssFileSource();
			// Only the file's name is kept, because the link's href uses the bare file name.
			return System.IO.Path.GetFileName(cssSourse.Name);
		}

		/// <summary>
		/// Builds an empty link element with rel, type and an href set to the stylesheet's bare
		/// file name.
		/// </summary>
		private HtmlElement GenerateNewLink()
		{
			HtmlElement newLink = new HtmlElement();
			newLink.IsEmptyTag = true;
			newLink.Name = "link";
			newLink.AddFooter(string.Empty);
			newLink.AddAttribute("rel", "stylesheet");
			newLink.AddAttribute("type", "text/css");
			newLink.AddAttribute("href", GetStylesheetName());					   
			return newLink;
		}

		/// <summary>
		/// Used only when the page has no head element; the new head holds just the stylesheet
		/// link.
		/// </summary>
		private HtmlElement GenerateNewHead()
		{
			HtmlElement head = new HtmlElement();
			head.Name = "head";
			head.AddNode(GenerateNewLink());			
			return head;
		}

		private void InsertElement(string curText, SourcePoint insPoint)
		{
			TextDocument doc = SolriNex.Source.Active.FileNode.Document as TextDocument;
			if(doc == null)
			{
				return;
			}
			doc.InsertText(insPoint, curText);
		    // Formatting and reparsing follow the insert, so later lookups such as SetLinks see
		    // the new element.
		    doc.Format();
			doc.ParseIfTextChanged();
		}

		/// <summary>
		/// Applying form, used by Apply.
		/// </summary>
		private SourcePoint UpdateLinkTag(out string linkText)
		{
			bool doApply = true;
			return UpdateLinkTag(out linkText, doApply);
		}

		/// <summary>
		/// Has three outcomes. With no head, it builds a head holding the link and places it on the
		/// line after the html element's inner start, at the html tag's column; with no html
		/// element it gives Empty. With a head that already links the stylesheet (href compared
		/// trimmed and case-insensitively), it gives Empty and empty text. Otherwise it places a
		/// new link on the line after the head's inner start. When doApply is false, nothing is
		/// inserted; the preview uses only the point and the text.
		/// </summary>
		private SourcePoint UpdateLinkTag(out string linkText, bool doApply)
		{
			linkText = string.Empty;
			SourceFile file = SolriNex.Source.Active.FileNode;
			HtmlElement head = AspHelper.GetHeadElement(file);
			SourcePoint result = new SourcePoint();
			if (head == null)
			{
				head = GenerateNewHead();
				HtmlElement html = AspHelper.GetHtmlElement(file);
				if (html == null)
				{
					return SourcePoint.Empty;
				}
				result = new SourcePoint(html.InnerRange.Start.Line + 1, html.Range.Start.Offset);
				linkText = SolriNex.Language.GenerateElement(head);
				if (doApply)
				{
					InsertElement(linkText, result);
				}
				return result;
			}
			HtmlElement link = null;
			foreach (LanguageElement node in head.Nodes)
			{
				HtmlElement child = node as HtmlElement;
				if (child != null && child.Name == "link" && child.Attributes["href"] != null 
					&& child.Attributes["href"].Value.ToLower().Trim() == GetStylesheetName().ToLower().Trim())
				{
					return SourcePoint.Empty;
				}
			}
			link = GenerateNewLink();
			result = new SourcePoint(head.InnerRange.Start.Line + 1, head.Range.Start.Offset);
			linkText = SolriNex.Language.GenerateElement(link);
			if (doApply)
			{
				InsertElement(linkText, result);
			}
			return result;
		}

		/// <summary>
		/// Takes the insertion point from the first attribute's start before anything is deleted.
		/// Attributes[0] exists because callers pass a non-empty set taken from this control. The
		/// control's range is bound to the document so that it follows the deletions. The class
		/// attribute and a space go in at the saved point, and a marker is dropped there.
		/// </summary>
		private SourcePoint UpdateControl(ApplyRefactoringEventArgs ea, HtmlAttributeCollection attributesToMove, AttributeDefinition attributeDef)
		{
			if (ea == null || attributesToMove == null || attributeDef == null)
			{
				return SourcePoint.Empty;
			}
			TextDocument doc = ea.TextDocument;
			ServerControlElement activeControl = GetServerControl(ea.Element);
			SourcePoint insPoint = ((HtmlAttribute)activeControl.Attributes[0]).Range.Start;
			activeControl.Range.BindToCode(doc);

			DeleteAttributes(doc, attributesToMove, ea.TextView.Selection);

			doc.InsertText(insPoint, attributeDef.AttributeString + " ");
			SolriNex.Markers.Drop(doc, insPoint, MarkerStyle.Find, 0, false, true);
			return insPoint;
		}
		#endregion
		#region Preview Methods		

		private void CreateCssClassPreviewWindow(TextView view, SourcePoint cssClassInsertionPoint, string previewCode)
		{
			if (view == null || SolriNex.StrUtil.IsNullOrEmpty(previewCode))
				return;
			string linkText;
			SourcePoint result = UpdateLinkTag(out linkText, false);
			// The link preview appears only when UpdateLinkTag, run without applying, reports
			// something to add.
			if(string.IsNullOrEmpty(linkText) == false || result.IsEmpty == false)
			{
				_LinkPreviewWindow = new CodePreviewWindow(view, result);
				// An empty character array makes TrimEnd remove trailing whitespace, such as the
				// generated element's final newline.
				_LinkPreviewWindow.AddCode(linkText.TrimEnd(new char[] { })); 
				_LinkPreviewWindow.ShowPreview();
			}			
			_AttributePreviewWindow = new CodePreviewWindow(view, cssClassInsertionPoint);
			_AttributePreviewWindow.AddCode(previewCode);
			_AttributePreviewWindow.ShowPreview();
		}

		/// <summary>
		/// Repaints the area around each moved attribute so that strike-through marks are drawn or
		/// erased. Each rectangle grows by two space widths on each side and by one line height
		/// above and below.
		/// </summary>
		private void InvalidatePreviews(RefactoringPreviewEventArgs ea)
		{
			ServerControlElement server = GetServerControl(ea.Element);
			if(server == null)
			{
				return;
			}
			HtmlAttributeCollection attributesToMove = GetAttributesToMove(server, ea.TextView.Selection);
			if(attributesToMove == null || attributesToMove.Count == 0)
			{
				return;
			}
			SourceRangeCollection srcRanges = GetAttributeRanges(attributesToMove);
			foreach(SourceRange range in srcRanges)
			{
				Rectangle rect = ea.TextView.GetRectangleFromRange(range);
				int spaceWidth = ea.TextView.SpaceWidth * 2;
				int lineHeight = ea.TextView.LineHeight;
				rect.Inflate(spaceWidth, lineHeight);
				ea.TextView.Invalidate(rect);
			}
		}

		#endregion
		/// <summary>
		/// Tracks whether the paint handler is subscribed, so it is added at most once and removed
		/// only when added.
		/// </summary>
		private bool _HandlingEditorForegroundPaint;
		/// <summary>
		/// Set by PreparePreview and read by EventNexus_EditorPaintForeground.
		/// </summary>
		private HtmlAttributeCollection _AttributesToMove;
		private CodePreviewWindow _AttributePreviewWindow;
		private CodePreviewWindow _LinkPreviewWindow;
		#region Refactor event handlers

		private void rpMoveStyleToExternalCss_HidePreview(object sender, DevExpress.Refactor.Core.HideRefactoringPreviewEventArgs ea)
		{
			if (_AttributePreviewWindow != null)
			{
				_AttributePreviewWindow.HidePreview();
				_AttributePreviewWindow = null;
			}
			if (_LinkPreviewWindow != null)
			{
				_LinkPreviewWindow.HidePreview();
				_LinkPreviewWindow = null;
			}
			if (_HandlingEditorForegroundPaint)
			{
				_HandlingEditorForegroundPaint = false;
				DevExpress.SolriNex.Core.EventNexus.EditorPaintForeground -= new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
			}
			// Invalidating after unsubscribing repaints the attribute areas without the
			// strike-through.
			InvalidatePreviews(ea);											 
		}

		/// <summary>
		/// Every failed check returns without setting Availability, so the action stays
		/// unavailable. All of these must hold: a server control at the caret, a CSS file in the
		/// project, a valid caret position, no CssClass attribute, at least one style attribute and
		/// a usable selection.
		/// </summary>
		private void rpMoveStyleToExternalCss_CheckAvailability(object sender, DevExpress.Refactor.Core.CheckAvailabilityEventArgs ea)
		{
			ServerControlElement activeControl = GetServerControl(ea.Element);
			if (activeControl == null)
			{
				return;
			}

			SourceFile sourceFileCss = GetCssFileSource();
			if (sourceFileCss == null)
			{
				return;
			}
			string fileName = sourceFileCss.Name;

			TextViewSelection selection = ea.TextView.Selection;
			if(IsValidCaretPosition(ea.Caret, activeControl) == false)
			{
				return;
			}
			if (HasCssClassAttribute(activeControl) == false 
				&& ServerControlHasStyleAttributes(activeControl) == true
				&& ValidSelection(activeControl, selection) == true
				&& string.IsNullOrEmpty(fileName) == false)
			{
				ea.Availability = RefactoringAvailability.Available;
			}
		}
															
		private void rpMoveStyleToExternalCss_Apply(object sender, DevExpress.Refactor.Core.ApplyRefactoringEventArgs ea)
		{										
			TextDocument doc = ea.TextDocument;
			ServerControlElement activeControl = GetServerControl(ea.Element);
			if (activeControl == null)
				return;
			HtmlAttributeCollection attributesToMove = GetAttributesToMove(activeControl, ea.TextView.Selection);
			if(attributesToMove == null || attributesToMove.Count == 0)
			{
				return;
			}
			SourceFile cssSourse = GetCssFileSource();
			StyleDefinition styleDef = CreateCssStyleDefinition(doc, activeControl, attributesToMove, cssSourse);
			if(styleDef == null)
			{
				return;
			}
			string similarStyle = StyleDefinitionExists(styleDef.StyleValue, cssSourse);
			AttributeDefinition attributeDef = GetAttributeDefinition(styleDef, similarStyle);

			if (attributeDef == null)
			{
				return;
			}

			// Edits to the page and to the CSS file form one undo step. The finally block closes
			// it even after an exception or an early return.
			ICompoundAction numberAction = SolriNex.TextBuffers.NewMultiFileCompoundAction(rpMoveStyleToExternalCss.DisplayName, true);

			try
			{
				SourcePoint NewAttributeSourcePoint = UpdateControl(ea, attributesToMove, attributeDef);
				
				string linkText;
				// When an identical class already exists, the control now refers to it, and no
				// rule or linked names are added, only the head link. This early return still
				// closes the compound action in the finally block.
				if (SolriNex.StrUtil.IsNullOrEmpty(similarStyle) == false)
				{
					UpdateLinkTag(out linkText);
					return;
				}
				SourceRange srcRange = GetIDNameRange(attributeDef, NewAttributeSourcePoint);
				// Binding the name range to the document keeps it on the class name while the rule
				// and link edits that follow change the text.
				srcRange.BindToCode(doc);
				ApplyChanges(cssSourse, styleDef);
				SetLinks(doc, cssSourse, attributeDef, srcRange);
				UpdateLinkTag(out linkText);										
			}
			finally
			{
				numberAction.Close();
			}	
		}

		/// <summary>
		/// Repeats Apply's computation without editing, and chooses the class name the same way
		/// GetAttributeDefinition does. The paint handler is subscribed only after a non-empty set
		/// of attributes has been stored in _AttributesToMove.
		/// </summary>
		private void rpMoveStyleToExternalCss_PreparePreview(object sender, DevExpress.Refactor.Core.PrepareRefactoringPreviewEventArgs ea)
		{
			ServerControlElement activeControl = GetServerControl(ea.Element);
			if (activeControl == null)
				return;
			_AttributesToMove = GetAttributesToMove(activeControl, ea.TextView.Selection);
			if(_AttributesToMove == null || _AttributesToMove.Count == 0)
			{
				return;
			}
			SourceFile cssSourse = GetCssFileSource();
			StyleDefinition styleDef = CreateCssStyleDefinition(ea.TextDocument, activeControl, _AttributesToMove, cssSourse);
			if (styleDef == null)
			{
				return;
			}

			string similarStyle = StyleDefinitionExists(styleDef.StyleValue, cssSourse);
			string result = SolriNex.StrUtil.IsNullOrEmpty(similarStyle) ? styleDef.StyleName : similarStyle;
			AttributeDefinition attributeDef = CreateAttributeDefinition(result);
			if (attributeDef == null)
				return;
			
			if (!_HandlingEditorForegroundPaint)
			{
				_HandlingEditorForegroundPaint = true;
				DevExpress.SolriNex.Core.EventNexus.EditorPaintForeground += new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
			}
			
			SourcePoint cssClassInsertionPoint = ((HtmlAttribute)activeControl.Attributes[0]).Range.Start;
			CreateCssClassPreviewWindow(ea.TextView, cssClassInsertionPoint, attributeDef.AttributeString);
			InvalidatePreviews(ea);
		}
		/// <summary>
		/// With a selection, paints one strike over the selection, cut off before the control's
		/// closing characters; the control is found through _AttributesToMove[0]. Without one, each
		/// moved attribute is struck through on its own.
		/// </summary>
		private void EventNexus_EditorPaintForeground(EditorPaintEventArgs ea)
		{																				 
			TextViewSelection selection = ea.TextView.Selection;
			if (selection.Exists)
			{
				ServerControlElement server = GetServerControl(_AttributesToMove[0]);
				using (StrikeThrough striker = new StrikeThrough()) 
				{
					striker.TextView = ea.TextView;
					striker.FillColor = RefactorColors.StrikeThrough;  
					striker.Range = GetRangeWithoutClosingTag(server, selection.Range);
					striker.Paint(ea.Graphics);
				}                 
			}
			else
			{
				SourceRangeCollection srcRanges = GetAttributeRanges(_AttributesToMove);
				foreach (SourceRange range in srcRanges)
				{
					using (StrikeThrough striker = new StrikeThrough())
					{
						striker.TextView = ea.TextView;
						striker.FillColor = RefactorColors.StrikeThrough;
						striker.Range = range;
						striker.Paint(ea.Graphics);
					}
				}										 
			}
		}

		#endregion

		private void rpMoveStyleToExternalCss_LanguageSupported(DevExpress.SolriNex.Core.LanguageSupportedEventArgs ea)
		{
			// Offers the refactoring for the HTML, HTML/XML and CSS language IDs.
			ea.Handled = ea.LanguageID == "HTML" || ea.LanguageID == "HTML/XML" || ea.LanguageID == "CSS";
		}
	}
}
