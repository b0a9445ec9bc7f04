/*
 * Moves server-side code from a script block in an ASP.NET web form into the form's code-behind
 * class. CheckAvailability finds the enclosing script element and records the ranges to preview.
 * The Apply handler gathers the code and language IDs into fields, then takes one of three paths:
 * it creates a code-behind file with the script embedded, inserts straight into an empty class, or
 * starts the target picker, whose TargetSelected handler finishes the move. The fields carry state
 * between these events, and CleanUpFields resets them at the end of each Apply path. The preview
 * handlers hook editor painting to strike through the text that will be removed.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Common;
using DevExpress.Refactor.Core;
using DevExpress.Refactor.Diagnostics;
using DevExpress.SolriNex.Interop.OLE;
using DevExpress.Refactor.Core.ASP;
using DevExpress.ZenmeRix.TextBuffers;
using UI = DevExpress.Refactor.Core.UI;

namespace Refactor_MoveToCodeBehind {
  public partial class MoveToCodeBehindPlugIn : StandardPlugIn {
    #region Fields...
    /// <summary>
    /// Records whether the paint handler is subscribed, so PreparePreview adds it only once and
    /// HidePreview removes it only if it was added.
    /// </summary>
    bool _HandlingEditorForegroundPaint;
    /// <summary>
    /// The range that was selected when availability was checked (or the whole script tag if
    /// nothing was selected); RestoreSelection puts it back when targeting is cancelled.
    /// </summary>
    SourceRange _SelectedRange = SourceRange.Empty;
    /// <summary>
    /// The range painted with a strikethrough during preview; while it is empty, PreparePreview
    /// draws nothing.
    /// </summary>
    SourceRange _StrikethroughRange = SourceRange.Empty;
    /// <summary>
    /// Set by CheckAvailability; later methods read its ranges and text without a null check, so
    /// they rely on availability having been checked first.
    /// </summary>
    HtmlScriptDefinition _Script;
    TextDocument _CodeBehindDoc;
    SourceFile _CodeBehindFile;
    String _CodeToMove;
    /// <summary>
    /// The web form's SourceFile, first set in CheckAvailability; EnsureCodeBehind may replace it
    /// with the node from the web form's TextDocument.
    /// </summary>
    SourceFile _FileNode;
    MoveToCodeBehindOptions _Options;
    TextDocument _InlineDoc;
    TextViewSelection _InlineSelection;
    /// <summary>
    /// Kept in fields so that the target picker's TargetSelected handler, which runs after the
    /// Apply handler has returned, can pass them on.
    /// </summary>
    String _AspLngID, _ScriptLngID;
    #endregion...
    /// <summary>
    /// Loads options lazily on first read; OptionsChanged reloads them when this plug-in's options
    /// page changes.
    /// </summary>
    MoveToCodeBehindOptions Options {
      get {
        if (_Options == null)
          LoadOptions();
        return _Options;
      }
    }
    #region MoveToCodeBehindPlugIn
    public MoveToCodeBehindPlugIn() {
      // Must run before LoadUserInterfaceText, which writes to the provider and hint objects this
      // creates.
      InitializeComponent();
      LoadUserInterfaceText();
    }
    #endregion
    #region LoadUserInterfaceText
    /// <summary>
    /// Replaces the designer's placeholder strings with UI text. Each action name passed to
    /// ChangeBehaviorDescription must match the ActionName of a ShortcutsHintRow built in
    /// InitializeComponent.
    /// </summary>
    void LoadUserInterfaceText() {
      rpMoveToCodeBehind.Description = UI.MoveToCodeBehind.Description;
      rpMoveToCodeBehind.ProviderName = UI.MoveToCodeBehind.Name;
      keyHntMoveToCodeBehind.ChangeBehaviorDescription("Refactor Target Move Up", SharedText.MoveTargetPickerUp);
      keyHntMoveToCodeBehind.ChangeBehaviorDescription("Refactor Target Move Down", SharedText.MoveTargetPickerDown);
      keyHntMoveToCodeBehind.ChangeBehaviorDescription("Refactor Accept", UI.MoveToCodeBehind.DeclareAtTarget);
      keyHntMoveToCodeBehind.ChangeBehaviorDescription("Refactor Cancel", SharedText.CancelChanges);
      keyHntMoveToCodeBehind.Key = UI.ShortCutHint.Key;
      keyHntMoveToCodeBehind.Behavior = UI.ShortCutHint.Behavior;
      keyHntMoveToCodeBehind.UndefinedText = UI.ShortCutHint.UndefinedText;
      keyHntMoveToCodeBehind.OrText = UI.ShortCutHint.OrText;
      keyHntMoveToCodeBehind.Title = UI.MoveToCodeBehind.TargetingTitle;
    }
    #endregion
    #region InitializePlugIn
    public override void InitializePlugIn() {
      base.InitializePlugIn();
    }
    #endregion
    #region FinalizePlugIn
    public override void FinalizePlugIn() {
      base.FinalizePlugIn();
    }
    #endregion
    /// <summary>
    /// With no selection, both ranges cover the whole script tag. A selection that lies inside the
    /// code strikes through just that selection. A selection that reaches outside the code keeps
    /// the selection but strikes through the whole tag.
    /// </summary>
    void DetermineRanges(TextViewSelection selection) {
      if (selection == null || !selection.Exists) {
        _SelectedRange = _Script.Range;
        _StrikethroughRange = _Script.Range.Clone();
      }
      else {
        _SelectedRange = selection.Range;
        _StrikethroughRange = _Script.CodeRange.Contains(selection.Range) ? _SelectedRange.Clone() : _Script.Range.Clone();
      }
    }
    /// <summary>
    /// Returns the element itself if it is a script definition, otherwise its nearest
    /// script-definition parent, or null when there is none.
    /// </summary>
    public HtmlScriptDefinition GetActiveScriptDefinition(LanguageElement active) {
      if (active == null) return null;
      HtmlScriptDefinition script = active as HtmlScriptDefinition;
      if (script != null) return script;
      return active.GetParent(LanguageElementType.HtmlScriptDefinition) as HtmlScriptDefinition;
    }
    /// <summary>
    /// Looks for runat="server" among the tag's detail nodes, ignoring case in both name and value,
    /// so RUNAT="Server" also counts.
    /// </summary>
    bool HasRunAtAttribute() {
      for (int i = 0; i < _Script.DetailNodes.Count; ++i) {
        HtmlAttribute attr = _Script.DetailNodes[i] as HtmlAttribute;
        if (String.Compare(attr.Name, "runat", true) == 0 && String.Compare(attr.Value, "server", true) == 0)
          return true;
      }
      return false;
    }
    #region IsServerTagAndCodeSelected
    /// <summary>
    /// Reports whether the selection crosses the code boundary, with one end inside the code and
    /// the other outside it. In that case CheckAvailability hides the refactoring.
    /// </summary>
    bool IsServerTagAndCodeSelected(TextViewSelection selection) {
      if (selection == null || !selection.Exists)
        return false;
      // A selection wholly inside the code is a normal partial move, not a boundary crossing.
      if (_Script.CodeRange.Contains(selection.Range))
        return false;
      SourcePoint start = selection.Range.LogicalRange.Start;
      SourcePoint end = selection.Range.LogicalRange.End;
      SourceRange codeRange = _Script.CodeRange.LogicalRange;
      SourcePoint startStart = codeRange.Start;
      SourcePoint startEnd = codeRange.End;
      // Shrinks the code range by one column at each end, so an endpoint sitting exactly on the
      // code's boundary counts as outside.
      SourcePoint adjStart = new SourcePoint(startStart.Line, startStart.Offset + 1);
      SourcePoint adjEnd = new SourcePoint(startEnd.Line, startEnd.Offset - 1);
      SourceRange adjRange = new SourceRange(adjStart, adjEnd);
      // Example: the code spans (3,10)-(8,2), so adjRange is (3,11)-(8,1). A selection (2,1)-(5,4)
      // starts outside and ends inside, which sets beforeTag. A selection wholly outside sets
      // neither flag and yields false.
      bool beforeTag = !adjRange.Contains(start) && adjRange.Contains(end);
      bool startsInTag = adjRange.Contains(start) && !adjRange.Contains(end);
      if (!beforeTag)
        return startsInTag;
      return true;
    }
    #endregion
    #region GetCodeBehindImports
    /// <summary>
    /// Collects only NamespaceReference nodes directly under the file node; references nested
    /// deeper are not seen.
    /// </summary>
    ArrayList GetCodeBehindImports(TextDocument doc) {
      ArrayList imports = new ArrayList();
      for (int i = 0; i < doc.FileNode.NodeCount; i++) {
        NamespaceReference nsr = doc.FileNode.Nodes[i] as NamespaceReference;
        if (nsr != null)
          imports.Add(nsr.Name);
      }
      return imports;
    }
    #endregion
    /// <summary>
    /// Keeps the web form imports that the code-behind lacks, comparing without case. Example: web
    /// form [System.Data, System.Xml] and code-behind [system.data] give [System.Xml]. Duplicates
    /// in the web form list are not merged.
    /// </summary>
    ArrayList GetNewImports(ArrayList webformImports, ArrayList codeBehindImports) {
      ArrayList newImports = new ArrayList();
      foreach (string webFormImport in webformImports) {
        bool exists = false;
        foreach (string codeBehindImport in codeBehindImports) {
          if (String.Compare(webFormImport, codeBehindImport, true) == 0) {
            exists = true;
            break;
          }
        }
        if (!exists)
          newImports.Add(webFormImport);
      }
      return newImports;
    }
    /// <summary>
    /// Returns null on newer versions; InsertImports treats null the same as an empty list.
    /// </summary>
    ArrayList DetermineNewImports(SourceFile fileNode, TextDocument doc) {
      
      // at version 8 imports are no longer needed... since the import directive is new and doesn't need to be carried over
      if (SolriNex.VSSettings.VersionAtLeast(VisualStudioVersion.VisualStudio2005))
        return null;
      
      // get imports
      ArrayList webformImports = AspHelper.GetImportDirectives(fileNode);
      ArrayList codeBehindImports = GetCodeBehindImports(doc);
      return GetNewImports(webformImports, codeBehindImports);
    }
    #region Create Code Behind File
    /// <summary>
    /// Adds seven common namespaces, then three more for VS2005 and later or two for older
    /// versions. A blank-line snippet at the end separates the usings from the namespace or class
    /// that follows.
    /// </summary>
    void AddUsings(SourceFile file, bool vs2005orLatest) {
      // add usings
      file.AddNode(new NamespaceReference("System"));
      file.AddNode(new NamespaceReference("System.Collections"));
      file.AddNode(new NamespaceReference("System.Data"));
      file.AddNode(new NamespaceReference("System.Web"));
      file.AddNode(new NamespaceReference("System.Web.UI"));
      file.AddNode(new NamespaceReference("System.Web.UI.WebControls"));
      file.AddNode(new NamespaceReference("System.Web.UI.HtmlControls"));
      if (vs2005orLatest) {
        file.AddNode(new NamespaceReference("System.Configuration"));
        file.AddNode(new NamespaceReference("System.Web.Security"));
        file.AddNode(new NamespaceReference("System.Web.UI.WebControls.WebParts"));
      }
      else {
        file.AddNode(new NamespaceReference("System.ComponentModel"));
        file.AddNode(new NamespaceReference("System.Web.SessionState"));
      }
      file.AddNode(new SnippetCodeElement("\r\n"));
    }
    /// <summary>
    /// Returns null for a missing name, which makes GetNewFileCode place the class at file level.
    /// </summary>
    Namespace AddNameSpace(SourceFile file, String namespaceName) {
      if (namespaceName == null || namespaceName.Length == 0)
        return null;
      Namespace nameSpace = new Namespace(namespaceName);
      file.AddNode(nameSpace);
      return nameSpace;
    }
    /// <summary>
    /// The class derives from UserControl for user controls and from Page otherwise. Script text
    /// goes in as a raw snippet, so it is emitted exactly as written rather than reparsed.
    /// </summary>
    Class GetClass(String className, String script, Boolean userControl) {
      if (className == null || className.Length == 0)
        return null;
      Class cls = new Class(className);
      if (userControl)
        cls.PrimaryAncestorType = new TypeReferenceExpression("System.Web.UI.UserControl");
      else
        cls.PrimaryAncestorType = new TypeReferenceExpression("System.Web.UI.Page");
      cls.SetVisibility(MemberVisibility.Public);

      if (script != null && script.Length > 0)
        cls.AddNode(new SnippetCodeElement(script));

      return cls;
    }
    /// <summary>
    /// Builds a syntax tree of usings, an optional namespace and the class, then renders it in
    /// codeLanguage. An empty class name gives an empty string.
    /// </summary>
    public String GetNewFileCode(String namespaceName, String className, String script, String codeLanguage, bool vsLatest2005, bool isUserControl) {
      // check for errors
      if (SolriNex.StrUtil.IsNullOrEmpty(className))
        return String.Empty;

      // create new file
      SourceFile file = new SourceFile();
      // add usings
      this.AddUsings(file, vsLatest2005);
      // add namespace, if namespaceName is specified
      Namespace nameSpace = this.AddNameSpace(file, namespaceName);
      // className is non-empty at this point, so GetClass does not return null.
      Class cls = GetClass(className, script, isUserControl);
      if (nameSpace != null)
        nameSpace.AddNode(cls);
      else
        file.AddNode(cls);
      // Newer projects get a partial class with an empty private void Page_Load.
      if (vsLatest2005) {
        cls.IsPartial = true;
        Method pageLoadMethod = new Method("Page_Load");
        pageLoadMethod.SetVisibility(MemberVisibility.Private);
        pageLoadMethod.MethodType = MethodTypeEnum.Void;
        cls.AddNode(pageLoadMethod);
      }
      return SolriNex.Language.GenerateElement(file, codeLanguage);
    }
    #endregion
    /// <summary>
    /// Takes the whole ScriptText when there is no selection or when the selection equals the tag
    /// or its code range; otherwise only the selected text. RemoveScriptCode uses the same test, so
    /// the text it deletes matches the text moved.
    /// </summary>
    String GetScriptCode(TextDocument doc, TextViewSelection selection) {
      if (doc == null) return String.Empty;

      string code = string.Empty;
      if (selection == null || !selection.Exists || selection.Range == _Script.Range.LogicalRange || selection.Range == _Script.CodeRange) {
        code = _Script.ScriptText;
      }
      else {
        code = selection.Text;
      }
      return code;
    }
    #region CodeBehindFile (handles detecting code behind file.  Also the backup plan if no code behind file can be found.)

    /// <summary>
    /// VS2005 and later use "CodeFile"; earlier versions use "CodeBehind".
    /// </summary>
    private String GetCodeBehindFileAttributeName() {
      String codeBehindFileAttributeName = "CodeBehind";
      if (SolriNex.VSSettings.VersionAtLeast(VisualStudioVersion.VisualStudio2005))
        codeBehindFileAttributeName = "CodeFile";
      return codeBehindFileAttributeName;
    }

    /// <summary>
    /// Get the code behind file for the specified SourceFile element.
    /// </summary>
    /// <param name="fileNode">SourceFile element</param>
    /// <returns>SourceFile element for the code behind file.  Can return null.</returns>
    SourceFile GetCodeBehindFile(SourceFile fileNode, String languageID) {
      // languageID is only checked for emptiness here.
      if (fileNode == null || SolriNex.StrUtil.IsNullOrEmpty(languageID))
        return null;

      ProjectElement project = fileNode.Project;
      if (project == null) {
        Log.SendErrorWithStackTrace("Active Project is null.");
        return null;
      }
      string path = Path.GetDirectoryName(fileNode.FilePath);
      string cbFileName = GetCodeBehindFilePath(fileNode);

      // check page/control directive for CodeBehind attribute
      AspDirective directive = fileNode.FindChildByElementType(LanguageElementType.PageDirective) as AspDirective;
      if (directive == null)
        directive = fileNode.FindChildByElementType(LanguageElementType.UserControlDirective) as AspDirective; 

      String codeBehindFileAttributeName = GetCodeBehindFileAttributeName();
      HtmlAttribute cbfNameAttr = null;
      if (directive != null)
        cbfNameAttr = directive.Attributes[codeBehindFileAttributeName];
      // Without the attribute, the expected code-behind name is looked up in the project.
      if (cbfNameAttr == null)
        return project.FindDiskFile(cbFileName);

      // go with the specified code behind file if exists
      cbFileName = cbfNameAttr.Value;
      // A relative attribute value is resolved against the project. If the named file is not on
      // disk, the result is null, even when a file with the expected name exists.
      if (!Path.IsPathRooted(cbFileName))
        cbFileName = project.GetFullPath(cbFileName);
      if (!File.Exists(cbFileName))
        return null;
      return project.FindDiskFile(cbFileName);
    }

    /// <summary>
    /// Get the expected code behind file path for the file node
    /// </summary>
    /// <param name="fileNode">SourceFile that represents the webform.</param>
    /// <returns></returns>
    String GetCodeBehindFilePath(SourceFile fileNode) {
      if (fileNode == null)
        return String.Empty;

      string filePath = fileNode.FilePath;
      // The result depends on the page's language, so the extension of the expected file follows
      // the page language.
      String language = AspHelper.GetAspPageLanguageID(fileNode.AspPageLanguage);
      return AspHelper.GetCodeBehindFileName(filePath, language, ".aspx");
    }


    /// <summary>
    /// True only when the active project has a disk file at this path.
    /// </summary>
    bool CodeBehindExists(String filePath) {
      if (String.IsNullOrEmpty(filePath))
        return false;
      ProjectElement project = SolriNex.Source.ActiveProject;
      if (project == null)
        return false;
      DiskFile df = project.FindDiskFile(filePath);
      return (df != null) ? true : false;
    }

    /// <summary>
    /// Makes sure the Page or Control directive names a code-behind file and that the file exists.
    /// initialCode is only used if a file has to be created. When script is non-empty it is
    /// embedded in the new class and null is returned; otherwise the code-behind is activated and
    /// its TextDocument returned.
    /// </summary>
    TextDocument EnsureCodeBehind(SourceFile fileNode, String aspLngID, String scriptLngID, String script) {
      if (fileNode == null)
        return null;

      string fileName;
      string className = fileNode.Name;
      AspDirective aspDirective = GetAspDirective(fileNode);
      string codeBehindClassName = AspHelper.GetClassName(Path.GetFileNameWithoutExtension(fileNode.FilePath));
      String codeBehindFileAttributeName = "CodeBehind";
      String initialCode = String.Empty;
      ProjectElement projectNode = fileNode.Project;
      if (projectNode == null) {
        Log.SendErrorWithStackTrace("Active Project is null.");
        return null;
      }
      string ns = projectNode.DefaultNamespace;
      // Picks the older layout (non-partial class, CodeBehind attribute) or the newer one (partial
      // class with Page_Load, CodeFile attribute). If neither version test passes, initialCode
      // stays empty.
      if (SolriNex.VSSettings.VersionAtMost(VisualStudioVersion.VisualStudio2003)) {
        initialCode = GetNewFileCode(ns, codeBehindClassName, script, scriptLngID, false, aspDirective is ControlDirective);
      }
      else if (SolriNex.VSSettings.VersionAtLeast(VisualStudioVersion.VisualStudio2005)) {
        codeBehindFileAttributeName = "CodeFile";
        initialCode = GetNewFileCode(ns, codeBehindClassName, script, scriptLngID, true, aspDirective is ControlDirective);
      }

      string path = Path.GetDirectoryName(fileNode.FilePath);
      string filePath = GetCodeBehindFilePath(fileNode);

      // check the Page/UserControl directive for existing code-behind
      HtmlAttribute codebehind = null;
      if (aspDirective != null)
        codebehind = aspDirective.Attributes[codeBehindFileAttributeName];
      // The attribute is missing, so Inherits is pointed at the namespace-qualified class.
      // Example: namespace WebApp and class Default give Inherits="WebApp.Default".
      if (codebehind == null) { // need to create code behind and add attribute

        // determine file name. 
        string className2 = codeBehindClassName;
        if (ns != null && ns.Length > 0)
          className2 = ns + "." + codeBehindClassName;

        HtmlAttribute inheritsAttribute = aspDirective.Attributes["Inherits"];
        if (inheritsAttribute == null) {
          aspDirective.AddAttribute("Inherits", className2);
        }
        else {
          inheritsAttribute.Value = className2;
        }
        if (codebehind == null) {
          // add and save and regenerate the web form
          fileName = Path.GetFileName(filePath);
          // The attribute stores only the file name. RegenerateElement then rewrites the
          // directive's text so the changed attributes appear in the document.
          aspDirective.AddAttribute(codeBehindFileAttributeName, fileName);
          RegenerateElement(aspDirective, aspLngID);

          // use project to find out what file it should go in
          if (!File.Exists(filePath)) {
            CreateCodeBehind(fileNode, codeBehindClassName, initialCode);
          }
        }
      }
      else { // need to create code behind if not there already
        // The attribute is present. If the file it names is missing, the attribute is repointed to
        // the expected file name and that file is created.
        filePath = codebehind.Value;
        if (!Path.IsPathRooted(filePath))
          filePath = projectNode.GetFullPath(filePath);

        bool createFile = !File.Exists(filePath);
        if (createFile) {
          filePath = GetCodeBehindFilePath(fileNode);
          if (!Path.IsPathRooted(filePath))
            filePath = projectNode.GetFullPath(filePath);
          codebehind.Value = Path.GetFileName(filePath);
        }
        RegenerateElement(aspDirective, aspLngID);

        if (createFile) {
          CreateCodeBehind(fileNode, codeBehindClassName, initialCode);
        }
      }

      // The script is already inside the created file, so there is no document to insert into;
      // ApplyAndCreateCodeBehind ignores the result.
      if (script != null && script.Length > 0) {
        return null;
      }
      // now actually find the code behind file and get the TextDocument from it.
      SolriNex.File.Activate(filePath);

      // Looks up the web form's document by the web form node's name, so that _FileNode reflects
      // the form after its directive was regenerated.
      TextDocument activeDocument = SolriNex.Documents.GetTextDocument(className);
      if (activeDocument == null) {
        Log.SendWarningWithStackTrace("Can't get a TextDocument for a WebForm file.");
      }
      else {
        _FileNode = (SourceFile)activeDocument.FileNode;
      }
      return SolriNex.Documents.GetTextDocument(filePath);
    }
    /// <summary>
    /// Writes initialCode to the expected path and adds undo units for creating the file and adding
    /// it to the project, so the surrounding compound action can reverse both. It then formats the
    /// new file through a text buffer.
    /// </summary>
    void CreateCodeBehind(SourceFile fileNode, string className, string initialCode) {
      if (fileNode == null)
        return;

      // create code behind file
      CreatedFileUndoUnit undoUnit = null;
      string cbFilePath = GetCodeBehindFilePath(fileNode);
      ProjectElement project = fileNode.Project;
      if (!Path.IsPathRooted(cbFilePath))
        cbFilePath = project.GetFullPath(cbFilePath);
      string projectName = project.Name;

      using (StreamWriter sw = File.CreateText(cbFilePath)) {
        sw.WriteLine(initialCode);
        undoUnit = new CreatedFileUndoUnit(cbFilePath, initialCode);
        SolriNex.UndoStack.Add(undoUnit);
      }

      SolriNex.Solution.AddFileToProject(projectName, cbFilePath);
      // add to the undo stack
      SolriNex.UndoStack.Add(new AddedProjectFileUndoUnit(projectName, cbFilePath));

      // format the new file
      ITextBuffer buf = SolriNex.TextBuffers.Open(cbFilePath);
      buf.Format(buf.Range);
    }

    #endregion
    void LoadOptions() {
      _Options = OptMoveToCodeBehind.LoadOptions();
    }

    #region CleanUpFields
    /// <summary>
    /// Resets per-invocation state. The paint flag, options and language IDs are not reset here.
    /// </summary>
    void CleanUpFields() {
      _SelectedRange = SourceRange.Empty;
      _StrikethroughRange = SourceRange.Empty;
      _Script = null;
      _CodeBehindDoc = null;
      _CodeBehindFile = null;
      _CodeToMove = null;
      _FileNode = null;
      _InlineDoc = null;
      _InlineSelection = null;
    }
    #endregion
    /// <summary>
    /// Deletes the moved text from the web form. When the whole script is moved, the entire tag
    /// goes, not just its code.
    /// </summary>
    void RemoveScriptCode(TextDocument doc, TextViewSelection selection) {
      if (doc == null)
        return;
      if (selection == null || !selection.Exists || selection.Range == _Script.Range.LogicalRange || selection.Range == _Script.CodeRange) {
          // if on line with nothing else... remove the whole line
          SourcePoint sp = _Script.Range.Start;
          int line = sp.Line;
          doc.DeleteText(_Script.Range);
          if (SolriNex.StrUtil.IsNullOrEmpty(doc.GetLine(line).Trim())) {
            doc.DeleteLine(line);
          }
      }
      else {
        doc.DeleteText(selection.Range);
      }
    }
    #region MoveToCodeBehind
    void MoveToCodeBehind(SourcePoint insertPoint) {
      MoveScriptToCodeBehind(_InlineDoc, _InlineSelection, insertPoint);
    }
    /// <summary>
    /// The code must be read before it is removed, because removal shifts the document's ranges.
    /// _CodeBehindDoc must already be set. The web form node is invalidated last, after both
    /// documents change.
    /// </summary>
    void MoveScriptToCodeBehind(TextDocument document, TextViewSelection selection, SourcePoint insertPoint) {
      string script = GetScriptCode(document,selection);
      RemoveScriptCode(document, selection);

      _CodeBehindDoc.InsertText(insertPoint, script);
      _CodeBehindDoc.Format();
      _FileNode.Invalidate();
    }

    #endregion
    /// <summary>
    /// Returns the last top-level namespace reference in the document, or null if there is none.
    /// </summary>
    NamespaceReference GetLastNamespaceReference(TextDocument doc) {
      NamespaceReference nsr = null;
      for (int i = 0; i < doc.FileNode.NodeCount; i++) {
        NamespaceReference lastNamespaceRef = doc.FileNode.Nodes[i] as NamespaceReference;
        if (lastNamespaceRef != null)
          nsr = lastNamespaceRef;
      }
      return nsr;
    }
    /// <summary>
    /// Declares each import the code-behind lacks; this does nothing on VS2005 and later.
    /// </summary>
    void InsertImports(SourceFile fileNode, TextDocument doc) {
      ArrayList newImports = DetermineNewImports(fileNode, doc);
      if (newImports == null || newImports.Count == 0)
        return;
      foreach (string newImport in newImports) {
        SolriNex.Source.DeclareNamespaceReference(newImport);
      }
    }
    /// <summary>
    /// Moves code into an existing code-behind at insertionPoint. All edits share one multi-file
    /// compound action, so a single undo reverses them. EnsureCodeBehind with an empty script
    /// returns the code-behind document. A warning marker is left at the selection start in the web
    /// form. The finally block clears state and deactivates the provider even if a step throws.
    /// </summary>
    void Apply(
      SourceFile fileNode, 
      String aspLngID, 
      String scriptLngID, 
      SourcePoint insertionPoint, 
      Boolean initiatedFromTargetPicker) {
      if (_CodeBehindFile == null)
        return;
      ICompoundAction compoundAction = SolriNex.TextBuffers.NewMultiFileCompoundAction(rpMoveToCodeBehind.DisplayName, true);
      try {
        SolriNex.UndoStack.Add(new FileActivateUndoUnit(_FileNode.FilePath));
        if (initiatedFromTargetPicker)
          SolriNex.Hints.HideShortcutsHint();
        _CodeBehindDoc  = EnsureCodeBehind(fileNode, aspLngID, scriptLngID, string.Empty);
        MoveToCodeBehind(insertionPoint);
        // Get new namespace references
        InsertImports(_FileNode, _CodeBehindDoc);
        // Drop a marker
        SolriNex.Markers.Drop(_InlineDoc, _InlineSelection.LogicalRange.Start, MarkerStyle.Warning, 0, false, true);
      }
      finally {
        compoundAction.Close();
        CleanUpFields();
        rpMoveToCodeBehind.Deactivate();
      }
    }
    /// <summary>
    /// Used when no code-behind file was found. The code is read first and passed to
    /// EnsureCodeBehind, which becomes the body of the new class; then it is deleted from the web
    /// form.
    /// </summary>
    void ApplyAndCreateCodeBehind(SourceFile fileNode, String aspLngID, String scriptLngID) {
      ICompoundAction compoundAction = SolriNex.TextBuffers.NewMultiFileCompoundAction(rpMoveToCodeBehind.DisplayName, true);
      try {
        SolriNex.UndoStack.Add(new FileActivateUndoUnit(_FileNode.FilePath));
        // move script code into code behind file
        String script = GetScriptCode(_InlineDoc, _InlineSelection);
        EnsureCodeBehind(fileNode, aspLngID, scriptLngID, script);
        RemoveScriptCode(_InlineDoc, _InlineSelection);
      }
      finally {
        compoundAction.Close();
        CleanUpFields();
        rpMoveToCodeBehind.Deactivate();
      }
    }
    /// <summary>
    /// Prefers the Page directive and falls back to the Control directive.
    /// </summary>
    AspDirective GetAspDirective(SourceFile fileNode) {
      if (fileNode == null)
        return null;

      AspDirective directive = AspHelper.GetPageDirective(fileNode);
      if (directive == null) {
        directive = AspHelper.GetControlDirective(fileNode);
        if (directive == null) { return null; }
      }
      return directive;
    }
    string GetInheritsValue(SourceFile fileNode) {
      AspDirective directive = GetAspDirective(fileNode);
      if (directive == null)
        return null;
      HtmlAttribute inheritsAttr = directive.Attributes["Inherits"];
      if (inheritsAttr == null)
        return null;

      return inheritsAttr.Value;
    }
    /// <summary>
    /// Uses the script tag's language first and falls back to the page's language when that is
    /// empty.
    /// </summary>
    string GetScriptLanguageID(SourceFile fileNode, HtmlScriptDefinition script) {
      string scriptLngID = string.Empty;
      if (fileNode == null || script == null)
        return scriptLngID;
      scriptLngID = AspHelper.GetAspPageLanguageID(script.Language);
      if (SolriNex.StrUtil.IsNullOrEmpty(scriptLngID))
        scriptLngID = AspHelper.GetAspPageLanguageID(fileNode.AspPageLanguage);

      return scriptLngID;
    }
    /// <summary>
    /// Finds the code-behind class named by the directive's Inherits value, or null if there is no
    /// such value.
    /// </summary>
    Class GetCodeBehindClass(SourceFile fileNode, SourceFile codeBehind) {
      if (fileNode == null || codeBehind == null)
        return null;

      string inherits = GetInheritsValue(fileNode);
      if (SolriNex.StrUtil.IsNullOrEmpty(inherits))
        return null;

      Class cls = AspHelper.GetClassElement(codeBehind, inherits);

      return cls;
    }
    /// <summary>
    /// Flags the RefactoringProvider as available.
    /// </summary>
    void rpMoveToCodeBehind_LanguageSupported(DevExpress.SolriNex.Core.LanguageSupportedEventArgs ea) {
      // Offers the refactoring only in ASP languages.
      ea.Handled = AspHelper.IsAspLanguage(ea.LanguageID);
    }
    /// <summary>
    /// Each early return leaves Availability unset, which hides the refactoring. _FileNode and
    /// _Script are assigned on the way through, even when the check then fails.
    /// </summary>
    void rpMoveToCodeBehind_CheckAvailability(object sender, CheckAvailabilityEventArgs ea) {

      if (ea.Element == null || ea.TextDocument == null || ea.TextView == null)
        return;

      _FileNode = ea.Element.FileNode;
      if (_FileNode == null)
        return;

      string inherits = GetInheritsValue(_FileNode);
      if (SolriNex.StrUtil.IsNullOrEmpty(inherits))
        return;

      _Script = GetActiveScriptDefinition(ea.Element);
      TextViewSelection selection = ea.TextView.Selection;
      if (_Script == null || _Script.NodeCount == 0 || !HasRunAtAttribute() || IsServerTagAndCodeSelected(selection))
        return;

      DetermineRanges(selection);

      ea.Availability = RefactoringAvailability.Obscure;

    }
    /// <summary>
    /// Empty code returns before activation. With no code-behind file, one is created. An empty
    /// class receives the code at its block start. A class with members starts the target picker,
    /// leaving the provider active until the picker finishes. If no class is found, the provider is
    /// deactivated.
    /// </summary>
    void rpMoveToCodeBehind_Apply(object sender, ApplyRefactoringEventArgs ea) {
      _InlineDoc = ea.TextDocument;
      _InlineSelection = ea.TextView.Selection;
      _AspLngID = ea.ActiveLanguage;

      _CodeToMove = GetScriptCode(_InlineDoc, _InlineSelection);
      if (SolriNex.StrUtil.IsNullOrEmpty(_CodeToMove))
        return;

      _ScriptLngID = GetScriptLanguageID(_FileNode, _Script);
      _CodeBehindFile = GetCodeBehindFile(ea.Element.FileNode, _ScriptLngID);

      rpMoveToCodeBehind.Activate();

      if (_CodeBehindFile == null) {
        ApplyAndCreateCodeBehind(ea.Element.FileNode, _AspLngID, _ScriptLngID);
        return;
      }
      else {
        Class cls = GetCodeBehindClass(_FileNode, _CodeBehindFile);
        if (cls != null) {
          if (cls.NodeCount == 0) {
            Apply(ea.Element.FileNode, _AspLngID, _ScriptLngID, cls.BlockCodeRange.Start, false);
          }
          else { // launch target picker
            ShowTargetPicker(cls);
          }
          return;
        }
      }

      rpMoveToCodeBehind.Deactivate();

    }
    /// <summary>
    /// Subscribes the strikethrough painter once, then repaints the affected area.
    /// </summary>
    void rpMoveToCodeBehind_PreparePreview(object sender, PrepareRefactoringPreviewEventArgs ea) {
      if (_StrikethroughRange.IsEmpty)
        return;
      if (!_HandlingEditorForegroundPaint) {
        _HandlingEditorForegroundPaint = true;
        EventNexus.EditorPaintForeground += new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
      }
      InvalidatePreviews(ea);
    }
    /// <summary>
    /// Unsubscribes the painter only if it was subscribed, then repaints so the strikethrough
    /// disappears.
    /// </summary>
    void rpMoveToCodeBehind_HidePreview(object sender, HideRefactoringPreviewEventArgs ea) {
      if (_HandlingEditorForegroundPaint) {
        _HandlingEditorForegroundPaint = false;
        EventNexus.EditorPaintForeground -= new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
      }
      InvalidatePreviews(ea);
    }
    void rpMoveToCodeBehind_Cancelled(object sender, RefactoringCancelledEventArgs ea) {
      CancelTargetPicker();
    }
    /// <summary>
    /// Applies at the chosen location; the insertion point is cleaned up even if Apply throws.
    /// </summary>
    void tpMoveToCodeBehind_TargetSelected(object sender, TargetSelectedEventArgs ea) {
      
      try {
        Apply(_FileNode, _AspLngID, _ScriptLngID, ea.Location.SourcePoint, true);
      }
      finally {
        SolriNex.Refactoring.CleanUpInsertionPoint();
      }
    }
    /// <summary>
    /// Puts the user's selection back, then deactivates the provider even if restoring fails.
    /// </summary>
    void tpMoveToCodeBehind_Canceled(object sender, EventArgs e) {
      try {
        RestoreSelection();
      }
      finally {
        rpMoveToCodeBehind.Deactivate();
      }
    }
    void MoveToCodeBehindPlugIn_OptionsChanged(OptionsChangedEventArgs ea) {
      if (ea.OptionsPages.Contains(typeof(OptMoveToCodeBehind)))
        LoadOptions();
    }
    /// <summary>
    /// Stops targeting when either document involved closes. Both fields are set only once a move
    /// into an existing code-behind is under way.
    /// </summary>
    void MoveToCodeBehindPlugIn_DocumentClosing(DocumentEventArgs ea) {
      if (_InlineDoc == null || _CodeBehindDoc == null)
        return;
      if (_InlineDoc == ea.Document || _CodeBehindDoc == ea.Document)
        StopTargetPicker();
    }
    /// <summary>
    /// Any edit to either document during targeting stops the picker, since the target location
    /// could be stale.
    /// </summary>
    void MoveToCodeBehindPlugIn_TextChanged(TextChangedEventArgs ea) {
      if (_InlineDoc == null || _CodeBehindDoc == null)
        return;
      if (_InlineDoc == ea.TextDocument || _CodeBehindDoc == ea.TextDocument)
        StopTargetPicker();
    }
    /// <summary>
    /// Runs on each foreground paint while subscribed, striking through _StrikethroughRange in the
    /// painted view.
    /// </summary>
    void EventNexus_EditorPaintForeground(EditorPaintEventArgs ea) {
      using (StrikeThrough strikeThrough = new StrikeThrough()) {
        strikeThrough.TextView = ea.TextView;
        strikeThrough.FillColor = RefactorColors.StrikeThrough;
        strikeThrough.Range = _StrikethroughRange;
        strikeThrough.Paint(ea.Graphics);
      }
    }
    /// <summary>
    /// Grows the rectangle on every side before invalidating. Example: a space width of 7 and a
    /// line height of 16 widen it by 14 pixels left and right and 16 pixels above and below.
    /// </summary>
    void InvalidatePreviews(RefactoringPreviewEventArgs ea) {
      Rectangle rect = ea.TextView.GetRectangleFromRange(_StrikethroughRange);
      int extraWidth = ea.TextView.SpaceWidth * 2;
      int extraHeight = ea.TextView.LineHeight;
      rect.Inflate(extraWidth, extraHeight);
      ea.TextView.Invalidate(rect);
    }
    /// <summary>
    /// Opens the code-behind and uses its first view. The picker starts on the class's first child,
    /// or on the class itself when it has none.
    /// </summary>
    void ShowTargetPicker(Class codeBehindClass) {
      SolriNex.File.Activate(_CodeBehindFile.Name);
      _CodeBehindDoc = SolriNex.Documents.GetTextDocument(_CodeBehindFile.Name);
      if (_CodeBehindDoc == null)
        return;
      TextView textView = SolriNex.TextViews.Get(_CodeBehindDoc)[0];
      LanguageElement firstChild = codeBehindClass.FirstChild;
      if (firstChild == null)
        tpMoveToCodeBehind.Start(textView, codeBehindClass);
      else
        tpMoveToCodeBehind.Start(textView, firstChild);
    }
    /// <summary>
    /// Used when the refactoring is cancelled; exceptions are logged rather than passed up.
    /// </summary>
    void CancelTargetPicker() {
      try {
        if (tpMoveToCodeBehind != null && tpMoveToCodeBehind.IsActive)
          tpMoveToCodeBehind.Cancel();
      }
      catch (Exception ex) {
        Log.SendException(ex);
      }
    }
    /// <summary>
    /// Used when a document closes or changes; it stops the picker instead of cancelling it, and
    /// logs any exception.
    /// </summary>
    void StopTargetPicker() {
      try {
        if (tpMoveToCodeBehind != null && tpMoveToCodeBehind.IsActive)
          tpMoveToCodeBehind.Stop();
      }
      catch (Exception ex) {
        Log.SendException(ex);
      }
    }
    void RestoreSelection() {
      if (_InlineDoc == null)
        return;
      _InlineDoc.ActiveView.Selection.Set(_SelectedRange, true);
    }
    #region RegenerateElement
    /// <summary>
    /// Renders the element afresh in lngID and replaces its old text; the start point is taken
    /// before deletion, since deleting moves the range.
    /// </summary>
    public void RegenerateElement(LanguageElement element, String lngID) {
      if (element == null || element.Document == null)
        return;
      IDocument doc = element.Document;
      string code = SolriNex.Language.GenerateElement(element, lngID);
      SourcePoint start = element.Range.Start;
      doc.DeleteText(element.Range);
      doc.InsertText(start, code);
    }
    #endregion
  }
}
