/*
 * Registers a refactoring provider that merges the selected CSS style rules in an HTML or CSS
 * document into one new class rule. It is available when more than one rule is selected, the
 * selection's letters and digits form a run within the generated text of those rules, and
 * LinkFinder finds no references for the selected selectors. Applying builds a rule from the
 * distinct property declarations of the selected nodes. It names the rule divStyle1, divStyle2 and
 * so on until a name has no use, inserts the generated text at the selection start and then
 * deletes the selection. The preview builds the same rule and shows it until the provider hides
 * it.
 */
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.UserControls;
using DevExpress.Refactor.Core;
using DevExpress.Refactor.Core.UI;
using System.Collections;
using System.ComponentModel;

namespace MergeStyles {
  public class MergeStylesPlugIn : StandardPlugIn {
    #region InitPlugIn
    public override void InitializePlugIn() {
      base.InitializePlugIn();
    }
    #endregion

    #region FinalizePlugIn
    public override void FinalizePlugIn() {
      base.FinalizePlugIn();
    }
    #endregion

    IContainer components;
    /// <summary>
    /// Holds the window shown between PreparePreview and HidePreview; it is null when no preview is
    /// open.
    /// </summary>
    private CodePreviewWindow _MergePreview = null;
    private RefactoringProvider rpMergeStyles;

    #region ChangeName
    /// <summary>
    /// Makes the rule's first selector a class and tries names from divStyle1 upward, searching
    /// from the active document with limit 0. If divStyle1 appears twice in the page, or once in
    /// another project file, then divStyle2 is tried next.
    /// </summary>
    private void GetValidName(CssStyleRule rule) {
      if(rule == null)
        return;
      // Define class name
      ArrayList arrName = new ArrayList();
      string _sClassPrefix = "divStyle";
      // One finder serves every candidate name, so its queued file lists grow with each attempt.
      LinkFinder lf = new LinkFinder();
      int i = 0;
      do {
        i++;
        rule.Selectors[0].Name = _sClassPrefix + i.ToString();
        rule.Selectors[0].SelectorType = CssSelectorType.Class;
      } while(lf.ParentHaveReferenses("", SolriNex.Source.Active.FileNode, rule, 0));
    }
    #endregion

    #region GetNewStyleDefenition
    /// <summary>
    /// Returns true when no declaration in collection has the same name and the same first value,
    /// compared case-sensitively, and false for a null element. So color:red twice is kept once,
    /// while color:red and color:blue are both kept.
    /// </summary>
    private bool PropertyNotAdded(CssPropertyDeclaration element, CssPropertyDeclarationCollection collection) {
      if(element == null)
        return false;
      bool notAdd = true;
      foreach(CssPropertyDeclaration prop in collection) {
        if(prop.Name == element.Name && prop.Values[0].Name == element.Values[0].Name) {
          notAdd = false;
          break;
        }
      }
      return notAdd;
    }
    /// <summary>
    /// Copies declarations from each selected node's direct children in selection order, so the
    /// first occurrence of a duplicate is the one kept. Children that are not declarations are
    /// ignored.
    /// </summary>
    private LanguageElement GetNewStyleDefenition(LanguageElement[] selectedNodes) {
      if(selectedNodes == null)
        return null;
      CssStyleRule newDef = new CssStyleRule();
      for(int i = 0; i <= selectedNodes.Length - 1; i++) {
        foreach(LanguageElement childProp in selectedNodes[i].Nodes) {
          if(childProp is CssPropertyDeclaration && PropertyNotAdded(childProp as CssPropertyDeclaration, newDef.Properties))
            newDef.Properties.Add(childProp);
        }
      }
      // Define selector for this class
      newDef.Selectors.Add(new CssSelector());

      // get available name for new class
      GetValidName(newDef);

      return newDef;
    }
    /// <summary>
    /// Removes every control character, line breaks and tabs included, so the generated rule
    /// becomes one line. DoMergeStyles then reformats the inserted range.
    /// </summary>
    private string FormatCode(string code) {
      if(string.IsNullOrEmpty(code))
        return string.Empty;
      string sResult = string.Empty;
      foreach(char ch in code) {
        if(!char.IsControl(ch))
          sResult += ch;
      }
      return sResult;
    }
    #endregion

    #region RefactoringPart

    #region MergeStyles
    private void DoMergeStyles(TextDocument document, LanguageElement[] selectedNodes, TextViewSelection selection) {
      if(selectedNodes == null || selection == null)
        return;
      // Define new style
      LanguageElement newStyleDef = GetNewStyleDefenition(selectedNodes);
      if(newStyleDef == null)
        return;

      LanguageElement newClassNode = GetNewStyleDefenition(selectedNodes);
      //Insert new style
      string sNewStyle = FormatCode(SolriNex.Language.GenerateElement(newClassNode));
      SourceRange range = document.InsertText(selection.Range.Start, sNewStyle);
      document.Format(range);

      // Delete selected styles
      document.DeleteText(selection.Range);
    }
    /// <summary>
    /// Keeps only the letters and digits of both strings and checks, ignoring case, that the
    /// selection's run lies inside the rules' run. For example, ".a{color:red}" becomes
    /// "acolorred". A selection with no letters or digits always passes.
    /// </summary>
    private bool IsValidSelection(string selectedText, string selectedStyleText) {
      string sSelText = string.Empty;
      string sSelStyleText = string.Empty;
      foreach(char ch in selectedStyleText) {
        if(char.IsLetterOrDigit(ch))
          sSelStyleText += ch;
      }
      foreach(char ch in selectedText) {
        if(char.IsLetterOrDigit(ch))
          sSelText += ch;
      }
      return sSelStyleText.ToLower().Contains(sSelText.ToLower());
    }
    #region GetAvailability
    /// <summary>
    /// 
    /// Merge styles
    ///   Main rules (available when)
    ///     - active text document is html/xml
    ///     - minimum one style declaration is marked
    ///     - there is no external stylesheet file linked to selected html document that has reference to classes that are going to be deleted     
    /// 
    ///   When combining class definitions in document
    ///     - result class needs to have unique name
    ///     - result class needs to be added in multiline format
    ///     - result class name should not be added if chunck is in partial mode
    ///    
    /// </summary>
    /// <param name="ea"></param>
    private RefactoringAvailability GetAvailability(CheckAvailabilityEventArgs ea) {
      LanguageElement[] selectedNodes = ea.SelectedNodes;
      if(selectedNodes == null)
        return RefactoringAvailability.None;

      // Counts the selected CssStyleRule nodes; a merge needs at least two.
      int styles = 0;
      TextSelection sel = SolriNex.Selection.Active;
      string newStyle = string.Empty;
      if(sel.IsEmpty)
        return RefactoringAvailability.None;
      CssSelectorCollection selectedSelectors = new CssSelectorCollection();

      LinkFinder finder = new LinkFinder();

      foreach(LanguageElement node in selectedNodes) {
        // Save selected css selectors
        if(node is CssSelector)
          selectedSelectors.Add((CssSelector)node);

        if(node is CssStyleRule) {
          styles++;
          newStyle += SolriNex.Language.GenerateElement(node);
        }
        // Check if document has references
        if(node.GetParent(LanguageElementType.Document) == null && !node.FileNode.Name.EndsWith(".css"))
          return RefactoringAvailability.None;
        // The reference check starts once a second rule has been seen and repeats for every later
        // node over all the selectors gathered so far. Any hit makes the refactoring unavailable.
        if(styles > 1) {
          foreach(CssSelector selector in selectedSelectors) {
            // Any use blocks the merge (the current document's check already leaves room for the
            // rule's own definition).
            if(finder.ParentHaveReferenses(ea.ActiveLanguage, ea.CodeActive.FileNode, selector.Parent as CssStyleRule, 0))
              return RefactoringAvailability.None;
          }
        }
      }
      // The text check ties the editor selection to the generated text of the selected rules.
      if(IsValidSelection(sel.Text, newStyle) && styles > 1)
        return RefactoringAvailability.Satisfied;
      return RefactoringAvailability.None;
    }
    #endregion GetAvailability

    #endregion

    #region Preview
    /// <summary>
    /// Does nothing when no preview is open, and clearing the field turns a repeated call into a
    /// no-op.
    /// </summary>
    private void HidePreview() {
      if(_MergePreview != null) {
        _MergePreview.HidePreview();
        _MergePreview = null;
      }
    }
    private void PreparePreview(PrepareRefactoringPreviewEventArgs ea) {
      TextDocument doc = ea.TextDocument;
      TextViewSelection selection = doc.ActiveView.Selection;

      LanguageElement newDef = GetNewStyleDefenition(ea.SelectedNodes);
      string newClassCode = FormatCode(SolriNex.Language.GenerateElement(newDef));

      _MergePreview = new CodePreviewWindow();
      // Unlike the apply step, the previewed code is not reformatted, so it appears as one line.
      _MergePreview.InsertionPoint = selection.LogicalRange.Start;
      _MergePreview.AddCode(newClassCode);
      _MergePreview.ShowPreview();
    }
    #endregion

    #endregion RefactoringPart

    #region UserInterfaceTexts

    public MergeStylesPlugIn() {
      InitializeComponent();
      LoadUserInterfaceText();
    }
    /// <summary>
    /// Overwrites the placeholder texts set in InitializeComponent, so it has to run after it, as
    /// the constructor does.
    /// </summary>
    public void LoadUserInterfaceText() {
      rpMergeStyles.Description = DevExpress.Refactor.Core.UI.MergeStyles.Description;
      rpMergeStyles.ProviderName = DevExpress.Refactor.Core.UI.MergeStyles.Name;
      rpMergeStyles.ActionHintText = DevExpress.Refactor.Core.UI.MergeStyles.ActionHintText;
    }
    #endregion UserInterfaceTexts

    #region AvailabilityProvider

    #region Provider Events
    private void rpMergeStyles_CheckAvailability(object sender, CheckAvailabilityEventArgs ea) {
      ea.Availability = GetAvailability(ea);
    }
    private void rpMergeStyles_Apply(object sender, ApplyRefactoringEventArgs ea) {
      DoMergeStyles(ea.TextDocument, ea.SelectedNodes, ea.TextView.Selection);
    }
    #endregion Provider Events

    #region Preview
    private void rpMergeStyles_PreparePreview(object sender, PrepareRefactoringPreviewEventArgs ea) {
      PreparePreview(ea);
    }
    private void rpMergeStyles_HidePreview(object sender, HideRefactoringPreviewEventArgs ea) {
      HidePreview();
    }
    #endregion Preview
    #endregion

    #region Common Events
    // langage is supported if selected element is part of css style definition
    private void rpMergeStyles_LanguageSupported(LanguageSupportedEventArgs ea) {
      // CSS is accepted alongside the HTML IDs. GetAvailability allows nodes outside a document
      // only when their file ends in .css.
      ea.Handled = ea.LanguageID == "HTML" || ea.LanguageID == "HTML/XML" || ea.LanguageID == "CSS";
    }
    #endregion Common Events

    #region Component Designer generated code
    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing) {
      if(disposing && components != null) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent() {

      components = new Container();
      rpMergeStyles = new RefactoringProvider(components);
      ((ISupportInitialize)rpMergeStyles).BeginInit();
      ((ISupportInitialize)this).BeginInit();

      // 
      // rpMergeStyles
      // 
      rpMergeStyles.ActionHintText = "$MergeStyles";
      rpMergeStyles.AutoActivate = true;
      rpMergeStyles.AutoUndo = true;
      rpMergeStyles.Description = "$Combines selected styles into a single style.";
      rpMergeStyles.ProviderName = "$MergeStyles";
      rpMergeStyles.Register = true;
      rpMergeStyles.LanguageSupported +=
                      new LanguageSupportedEventHandler(
                          this.rpMergeStyles_LanguageSupported);

      rpMergeStyles.Apply +=
                  new ApplyRefactoringEventHandler(
                      this.rpMergeStyles_Apply);

      rpMergeStyles.HidePreview +=
                  new HideRefactoringPreviewEventHandler(
                      this.rpMergeStyles_HidePreview);

      rpMergeStyles.CheckAvailability +=
                      new CheckAvailabilityEventHandler(
                          this.rpMergeStyles_CheckAvailability);
      rpMergeStyles.PreparePreview +=
                      new PrepareRefactoringPreviewEventHandler(
                          this.rpMergeStyles_PreparePreview);

      ((ISupportInitialize)rpMergeStyles).EndInit();
      ((ISupportInitialize)this).EndInit();
    }
    #endregion
  }
}
