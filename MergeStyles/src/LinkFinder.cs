/*
 * Decides whether a CSS selector, given as a class name, selector type and ancestor, is used
 * anywhere the active project can see. ParentHaveReferenses copies the selector into instance
 * fields, queues the project's other .aspx and .master pages plus the .skin files that set
 * CssClass to the name, and then searches the current document, the queued files and
 * _FilesOutsideProject in turn. The search stops at the first place whose link count is over the
 * limit. Every search method matches through IsSameCssSelector, so those fields must be set first.
 * The file lists are appended to and never cleared, so a reused instance keeps entries from
 * earlier calls.
 */
using DevExpress.SolriNex.StructuralParser;
using DevExpress.Refactor.Core.ASP;
using System;
using System.Collections;
using DevExpress.SolriNex.Core;
using System.IO;

namespace MergeStyles {

  internal class LinkFinder {
    /// <summary>
    /// Starts at the enum's zero value. It is handed to the attribute search and checked in
    /// IsSameCssSelector to decide whether ancestors must agree.
    /// </summary>
    private StyleScopes _StyleScopes = 0;
    private StyleScopes StyleScopes {
      get { return _StyleScopes; }
      set { _StyleScopes = value; }
    }
    /// <summary>
    /// Holds the paths searched after the current document: lower-cased page names and skin names
    /// as the project stores them. Entries accumulate across calls.
    /// </summary>
    ArrayList _FilesInsideProject = new ArrayList();
    ArrayList _FilesOutsideProject = new ArrayList();

    /// <summary>
    /// These three fields describe the selector being searched for and are copied from the rule's
    /// first selector; every matching method reads them.
    /// </summary>
    string _ClassName = string.Empty;
    CssSelectorType _SelectorType = CssSelectorType.Any;
    string _Ancestor = string.Empty;

    /// <summary>
    /// Returns the lower-cased names of .aspx and .master files in the active project, or null when
    /// there is no active project. Lowering the name first makes the extension test ignore case, so
    /// "Default.ASPX" comes back as "default.aspx".
    /// </summary>
    ArrayList GetAllWebforms() {
      ArrayList filesInsideProject = new ArrayList();
      ProjectElement p = SolriNex.Source.ActiveProject;
      if(p == null) return null;

      NodeList allFiles = p.AllFiles;
      int fileCount = allFiles.Count;
      for(int i = 0; i < fileCount; i++) {
        string smallFileName = ((SourceFile)allFiles[i]).Name.ToLower();
        if(smallFileName.EndsWith(".aspx") || smallFileName.EndsWith(".master"))
          filesInsideProject.Add(smallFileName);
      }
      return filesInsideProject;
    }
    SourceFile GetSourceFile(string filePath) {
      ProjectElement thisProject = SolriNex.Source.ActiveProject;
      // If the project resolves the path, that node is returned. Otherwise the file is read and
      // parsed with the CSS language parser, whatever its extension.
      SourceFile sourceFile = thisProject.FindDiskFile(filePath);
      if(sourceFile != null)
        return sourceFile;
      ParserBase parserCSS = SolriNex.Language.GetParserFromLanguageID("CSS");
      sourceFile = parserCSS.GetSourceFile(filePath);
      parserCSS.ParseFile(sourceFile);
      return sourceFile;
    }
    string GetAncestor(CssSelector selector) {
      CssSelector anc = selector.Ancestor;
      if(anc == null)
        return string.Empty;
      else {
        // For a class ancestor the name one level further up is used, so ".a .b" reports the
        // element above ".a" (none: empty), not "a".
        if(anc.CssElementType == CssLanguageElementType.Class)
          return anc.Ancestor == null ? string.Empty : anc.Ancestor.Name;
        // The ancestor's own name is used otherwise, so "div .b" reports "div".
        return anc.Name;
      }
    }
    /// <summary>
    /// Names are compared ignoring case and types must be equal. The ancestor only narrows the
    /// match when both sides have one and StyleScopes equals None. With _Ancestor "div", a selector
    /// ".WARN" that has no ancestor matches, while "p .warn" matches only when StyleScopes is not
    /// None.
    /// </summary>
    bool IsSameCssSelector(CssSelector selector) {
      if(string.Compare(selector.Name, _ClassName, true) != 0)
        return false;
      if(selector.SelectorType != _SelectorType)
        return false;
      if(SolriNex.StrUtil.IsNullOrEmpty(_Ancestor))
        return true;
      string selectorAncestor = GetAncestor(selector);
      if(SolriNex.StrUtil.IsNullOrEmpty(selectorAncestor))
        return true;
      if(StyleScopes != StyleScopes.None)
        return true;
      return string.Compare(selectorAncestor, _Ancestor, true) == 0;
    }

    /// <summary>
    /// Returns null when the page has no head element and an empty collection when nothing matches.
    /// </summary>
    CssSelectorCollection GetRelatedInlineStyleDefinitions(SourceFile fileNode) {
      HtmlElement headElement = AspHelper.GetHeadElement(fileNode);
      if(headElement == null)
        return null;
      CssSelectorCollection allMatchingDefinitions = new CssSelectorCollection();
      // Only direct children of head are scanned, so style blocks placed elsewhere in the page are
      // not counted.
      for(int i = 0; i < headElement.NodeCount; i++) {
        HtmlStyleDefinition inlineStyleDefinition = headElement.Nodes[i] as HtmlStyleDefinition;
        if(inlineStyleDefinition != null) {
          CssSelectorCollection allSelectors = AspHelper.GetCssSelectors(inlineStyleDefinition);
          if(allSelectors != null && allSelectors.Count > 0) {
            foreach(CssSelector anySelector in allSelectors) {
              // Only the leaf of each selector is compared; its ancestor comes from GetAncestor.
              CssSelector leafSelector = AspHelper.GetLeafSelector(anySelector);
              if(IsSameCssSelector(leafSelector))
                allMatchingDefinitions.Add(leafSelector);
            }
          }
        }
      }
      return allMatchingDefinitions;
    }
    bool HasRelatedInlineStyleDefinitions(SourceFile fileNode) {
      CssSelectorCollection allMatchingDefinitions = GetRelatedInlineStyleDefinitions(fileNode);
      if(allMatchingDefinitions != null && allMatchingDefinitions.Count > 0)
        return true;
      return false;
    }
    /// <summary>
    /// Every project webform other than the current page (searched on its own) that can be
    /// obtained is queued, whether or not it mentions the selector; the matching happens later,
    /// per file.
    /// </summary>
    void GetReferencedWebForms(SourceFile fileNode) {
      // Pages are skipped by file name alone, ignoring folder and case, so a page with the same
      // name in another folder is skipped as well.
      if(fileNode == null)
        return;
      ArrayList allFilesInsideProject = GetAllWebforms();
      if(allFilesInsideProject == null || allFilesInsideProject.Count == 0)
        return;
      string thisFileName = Path.GetFileName(fileNode.Name);

      SourceFile innerSourceFile;
      foreach(string innerFilePath in allFilesInsideProject) {
        if(string.Compare(Path.GetFileName(innerFilePath), thisFileName, true) == 0)
          continue;
        // Only paths that resolve to a SourceFile are queued.
        innerSourceFile = GetSourceFile(innerFilePath);
        if(innerSourceFile != null)
          _FilesInsideProject.Add(innerFilePath);
      }
    }
    void GetReferencedSkinFiles() {
      // Skin files are looked for only when the environment reports VisualStudioVersion.Whidbey or
      // later.
      if(!SolriNex.VSSettings.VersionAtLeast(VisualStudioVersion.Whidbey))
        return;
      ProjectElement p = SolriNex.Source.ActiveProject;
      if(p == null)
        return;
      NodeList allFiles = p.AllFiles;
      int fileCount = allFiles.Count;
      for(int i = 0; i < fileCount; i++) {
        string name = ((SourceFile)allFiles[i]).Name;
        if(name.ToLower().EndsWith(".skin")) {
          SourceFile innerSourceFile = GetSourceFile(name);
          // A skin is queued only when some server control in it sets CssClass to the searched
          // name.
          if(AspHelper.ServerControlAttributeWithValueExists(innerSourceFile.Nodes, "CssClass", _ClassName))
            _FilesInsideProject.Add(name);
        }
      }
    }
    /// <summary>
    /// Yields the leaf selector's name range, or SourceRange.Empty when the selector or its leaf is
    /// null.
    /// </summary>
    SourceRange GetSelectorRangeWithoutType(CssSelector selector) {
      if(selector == null)
        return SourceRange.Empty;
      CssSelector leafSelector = AspHelper.GetLeafSelector(selector);
      if(leafSelector != null) {
        return leafSelector.NameRange;
      }
      return SourceRange.Empty;
    }
    /// <summary>
    /// Used when the search starts from a stylesheet; each matching leaf selector in the file adds
    /// one link.
    /// </summary>
    void GetExternalStyleDefinitionRanges(FileSourceRangeCollection collection, SourceFile fileNode) {
      if(fileNode != null) {
        CssSelectorCollection allSelectors = AspHelper.GetCssSelectors(fileNode);
        foreach(CssSelector anySelector in allSelectors) {
          CssSelector leafSelector = AspHelper.GetLeafSelector(anySelector);
          if(IsSameCssSelector(leafSelector))
            collection.Add(new FileSourceRange(fileNode, GetSelectorRangeWithoutType(leafSelector)));
        }
      }
    }
    void GetRelatedInlineStyleDefinitionRanges(FileSourceRangeCollection collection, SourceFile fileNode) {
      CssSelectorCollection inlineStyleDefinitions = GetRelatedInlineStyleDefinitions(fileNode);
      if(inlineStyleDefinitions != null && inlineStyleDefinitions.Count > 0) {
        foreach(CssSelector anySelector in inlineStyleDefinitions) {
          SourceRange linkRange = GetSelectorRangeWithoutType(anySelector);
          FileSourceRange link = new FileSourceRange(fileNode, linkRange);
          collection.Add(link);
        }
      }
    }
    /// <summary>
    /// Only the single element FindByID returns is used, so an ID adds at most one link per file.
    /// </summary>
    void GetIDAttributeRange(FileSourceRangeCollection collection, SourceFile fileNode) {
      HtmlElement element = AspHelper.FindByID(fileNode, _ClassName);
      if(element == null)
        return;
      HtmlAttribute idAttribute = element.Attributes["id"];
      if(idAttribute == null)
        return;
      FileSourceRange link = new FileSourceRange(fileNode, idAttribute.ValueRange);
      collection.Add(link);
    }
    /// <summary>
    /// Inline style definitions count for any selector type. Class and CssClass attributes count
    /// only for class selectors, and the id attribute only for ID selectors.
    /// </summary>
    void SetUpLinksWebform(SourceFile fileNode, FileSourceRangeCollection collection) {
      GetRelatedInlineStyleDefinitionRanges(collection, fileNode);
      if(_SelectorType == CssSelectorType.Class) {
        AspHelper.GetAllAttributeRanges(collection, fileNode.Nodes, "class", _ClassName, fileNode, _Ancestor, StyleScopes);
        AspHelper.GetAllAttributeRanges(collection, fileNode.Nodes, "CssClass", _ClassName, fileNode, _Ancestor, StyleScopes);
      }
      if(_SelectorType == CssSelectorType.ID)
        GetIDAttributeRange(collection, fileNode);
    }
    /// <summary>
    /// Counts links in the page the search started from, treating it as a stylesheet or as a
    /// webform depending on initiatedFromCss.
    /// </summary>
    bool FindLinksInCurrentDocument(SourceFile fileNode, bool initiatedFromCss, int minLimit) {
      FileSourceRangeCollection links = new FileSourceRangeCollection();
      if(initiatedFromCss)
        GetExternalStyleDefinitionRanges(links, fileNode);
      else
        SetUpLinksWebform(fileNode, links);
      // The bar here is minLimit + 1, so with minLimit 0 this page needs two links, while any
      // other file needs only one.
      if(links.Count > minLimit + 1)
        return true;
      return false;
    }
    /// <summary>
    /// Runs the webform counting on any queued file, skins included, and is true once the links
    /// exceed minLimit.
    /// </summary>
    bool SetUpLinksWebforms(SourceFile fileNode, int minLimit) {
      FileSourceRangeCollection links = new FileSourceRangeCollection();
      if(fileNode != null) {
        SetUpLinksWebform(fileNode, links);
      }
      if(links.Count > minLimit)
        return true;
      return false;
    }
    /// <summary>
    /// Treats the file as a stylesheet and counts its matching leaf selectors against minLimit.
    /// </summary>
    bool SetUpLinksExternalStyleSheet(SourceFile fileNode, int minLimit) {
      FileSourceRangeCollection links = new FileSourceRangeCollection();
      if(fileNode != null) {
        CssSelectorCollection allSelectors = AspHelper.GetCssSelectors(fileNode);
        foreach(CssSelector anySelector in allSelectors) {
          CssSelector leafSelector = AspHelper.GetLeafSelector(anySelector);
          if(IsSameCssSelector(leafSelector))
            links.Add(new FileSourceRange(fileNode, GetSelectorRangeWithoutType(leafSelector)));
        }
      }
      if(links.Count > minLimit)
        return true;
      return false;
    }
    bool SetupLinksSkinFile(SourceFile fileNode, string filePath, int minLimit) {
      // Returns false for any file not ending in .skin, whatever the case of the extension.
      if(!SolriNex.VSSettings.VersionAtLeast(VisualStudioVersion.Whidbey) || !filePath.ToLower().EndsWith(".skin"))
        return false;
      FileSourceRangeCollection links = new FileSourceRangeCollection();
      if(_SelectorType == CssSelectorType.Class)
        AspHelper.GetAllAttributeRanges(links, fileNode.Nodes, "CssClass", _ClassName, fileNode, _Ancestor, StyleScopes);
      if(links.Count > minLimit)
        return true;
      return false;
    }
    bool FindLinksInProjectFiles(bool initiatedFromCss, int minLimit) {
      // Each queued file is tried as a webform, then as a stylesheet, then as a skin. The first
      // check over the limit ends the whole search.
      for(int i = 0; i < _FilesInsideProject.Count; i++) {
        string currentFile = _FilesInsideProject[i].ToString();
        if(currentFile == string.Empty)
          continue;
        SourceFile fileNode = GetSourceFile(currentFile);
        if(fileNode != null) {
          if(SetUpLinksWebforms(fileNode, minLimit))
            return true;
          if(SetUpLinksExternalStyleSheet(fileNode, minLimit))
            return true;
          if(SetupLinksSkinFile(fileNode, currentFile, minLimit))
            return true;
        }
      }
      return false;
    }

    bool FindLinksInNonProjectFiles(int minLimit) {
      for(int i = 0; i < _FilesOutsideProject.Count; i++) {
        string currentFile = _FilesOutsideProject[i].ToString();
        if(currentFile == string.Empty)
          continue;
        SourceFile fileNode = GetSourceFile(currentFile);
        if(fileNode != null) {
          if(SetUpLinksExternalStyleSheet(fileNode, minLimit))
            return true;
        }
      }
      return false;
    }
    /// <summary>
    /// Only the first selector of parent is searched, so for "a, .b" only "a" is looked for. The
    /// result is true as soon as any stage finds more links than the limit allows.
    /// </summary>
    public bool ParentHaveReferenses(string activeLang, SourceFile fileNode, CssStyleRule parent, int minLimit) {
      CssSelector selector = parent.Selectors[0];
      _ClassName = selector.Name;
      _SelectorType = selector.SelectorType;
      // The fields must be set before the lists are built, because GetReferencedSkinFiles filters
      // skins by _ClassName.
      _Ancestor = GetAncestor(selector);
      //compile a list of all webforms in the same project
      GetReferencedWebForms(fileNode);

      //compile a list of all skin files in the same project
      GetReferencedSkinFiles();

      // The search always runs in webform mode here, so the current document is scanned for usages
      // and inline definitions rather than as a stylesheet.
      bool initiatedFromCss = false;

      if(FindLinksInCurrentDocument(fileNode, initiatedFromCss, minLimit))
        return true;
      if(FindLinksInProjectFiles(initiatedFromCss, minLimit))
        return true;
      if(FindLinksInNonProjectFiles(minLimit))
        return true;
      return false;
    }
  }
}
