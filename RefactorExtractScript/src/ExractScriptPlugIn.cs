/*
 * Moves inline JavaScript out of an HTML script element into a .js file and replaces the block
 * with a script tag whose src points at that file. CheckAvailability decides whether the element
 * under the caret qualifies and lists the project's script files as submenu targets.
 * PreparePreview and HidePreview toggle a strike-through over the script while the paint handler
 * draws it. Apply then either writes a newly named file or appends to the chosen existing one. The
 * fields are shared across these events, so Apply resets the script, its range and the document
 * before any helper reads them.
 */
using System;
using System.IO;
using System.Drawing;
using System.Collections.Specialized;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.Refactor.Core;
using DevExpress.Refactor.Core.UI;
using DevExpress.ZenmeRix.TextBuffers;

namespace Refactor_ExtractScript
{
	public partial class ExractScriptPlugIn : StandardPlugIn
	{
        /// <summary>
        /// Caption of the first submenu item. ApplyRefactoring compares the chosen caption against
        /// it, so both must stay the same text.
        /// </summary>
        const string STR_CreateNewFile = "Create new file...";

        /// <summary>
        /// Document being edited, set by ApplyRefactoring and used by LinkScriptFile and
        /// RemoveScript.
        /// </summary>
        DevExpress.SolriNex.Core.TextDocument _Document;
        HtmlScriptDefinition _Script;
        bool _ShowPreview;
        /// <summary>
        /// Range of the script element captured before editing. Preview painting, the replacement
        /// and the delete all work on this range.
        /// </summary>
        SourceRange _ScriptRange;

        public override void InitializePlugIn()
		{
			base.InitializePlugIn();
        }
        public override void FinalizePlugIn()
		{
			base.FinalizePlugIn();
        }
        /// <summary>
        /// Recursive check: a null or empty list counts as comments only, and every element and its
        /// children must be comments for the result to be true.
        /// </summary>
        bool IsNodesOnlyComents(NodeList node) {
            if (node == null)
                return true;
            foreach (LanguageElement element in node) {
                if (!(element is Comment))
                    return false;
                if (element.NodeCount != 0 && !IsNodesOnlyComents(element.Nodes))
                    return false;
            }
            return true;
        }
        /// <summary>
        /// Rejects server-side scripts (runat), scripts already external (src), non-JavaScript
        /// scripts, and empty or comment-only bodies, since none of these has inline client code
        /// worth moving.
        /// </summary>
        bool ShouldExtractScript(HtmlScriptDefinition script) {
            if (script == null)
                return false;
            if (script.Attributes["runat"] != null)
                return false;
            if (script.Attributes["src"] != null)
                return false;
            if (script.Language != DotNetLanguageType.JavaScript)
                return false;
            if (string.IsNullOrEmpty(script.ScriptText) || script.NodeCount == 0)
                return false;
            if (IsNodesOnlyComents(script.Nodes))
                return false;
            return true;
        }
        /// <summary>
        /// Accepts the caret on either the script element itself or one of its attributes; anything
        /// else yields null.
        /// </summary>
        HtmlScriptDefinition GetScript(LanguageElement element) { 
            if(element == null)
                return null;
            if(element is HtmlScriptDefinition)
                return element as HtmlScriptDefinition;
            if(element is HtmlAttribute && element.Parent is HtmlScriptDefinition)
                return element.Parent as HtmlScriptDefinition;
            return null;
        }
        bool IsAvailable(LanguageElement element) { 
            if(element == null)
                return false;
            HtmlScriptDefinition script = GetScript(element);
            return ShouldExtractScript(script);
        }
        /// <summary>
        /// Invalidating the range makes the editor repaint it, which triggers
        /// PaintForegroundExtracted to strike the script through while the flag is set.
        /// </summary>
        void PreparePreview(LanguageElement activeElement, TextView textView) {
            if (activeElement == null || textView == null)
                return;
            _ShowPreview = true;
            _Script = GetScript(activeElement);
            if(_Script == null)
                return;
            _ScriptRange = _Script.Range;
            textView.Invalidate(_ScriptRange);
        }
        /// <summary>
        /// Invalidates the same range again so the strike-through is erased; does nothing if no
        /// preview is showing.
        /// </summary>
        void HidePreview(TextView textView) {
            if (!_ShowPreview)
                return;
            _ShowPreview = false;
            textView.Invalidate(_ScriptRange);
        }
        /// <summary>
        /// Matches ".js" anywhere in the name, ignoring case, so "lib.JS" counts.
        /// </summary>
        bool IsJavaScriptFile(LanguageElement currentItem) {
            if (currentItem == null ||
                string.IsNullOrEmpty(currentItem.Name))
                return false;
            return currentItem.Name.IndexOf(".js", StringComparison.InvariantCultureIgnoreCase) != -1;
        }
        string GetRelativeName(string name, string projectName) {
            if(string.IsNullOrEmpty(name) || string.IsNullOrEmpty(projectName))
                return name;
            // For example, "C:\p\app.csproj" and "C:\p\js\a.js" give "js\a.js".
            return GetNameInFolder(name, Path.GetDirectoryName(projectName));
        }
        // Cuts the folder and one separator off the full name of a file under it; a file outside
        // it keeps its full name.
        static string GetNameInFolder(string name, string folder) {
            // The separator is part of the prefix test, so folder "C:\p" matches "c:\p\js\a.js"
            // (giving "js\a.js") but not "C:\pp\x.js". Case is ignored, and a null folder leaves
            // the name as it is.
            if (folder == null || !name.StartsWith(folder + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
                return name;
            return name.Remove(0, folder.Length + 1);
        }
        /// <summary>
        /// Collects only JavaScript files that exist on disk, named relative to the project folder;
        /// these names become submenu captions.
        /// </summary>
        StringCollection GetProjectScriptFiles(ProjectElement project) { 
            if(project == null)
                return null;
            ProjectElement prjElement = project;
            StringCollection result = new StringCollection();
            for (int i = 0; i < prjElement.AllFilesCount; i++)
            {
                LanguageElement element = prjElement.AllFiles[i] as LanguageElement;
                if (element == null)
                    continue;
                if(IsJavaScriptFile(element) && File.Exists(element.Name)) {
                    string rName = GetRelativeName(element.Name, prjElement.FilePath);
                    result.Add(rName);
                }
            }
            return result;
        }
        /// <summary>
        /// If the project has no script files, no submenu is added, so Apply gets no selected item
        /// and falls through to creating a new file.
        /// </summary>
        void FillSubMenu(CheckContentAvailabilityEventArgs ea, LanguageElement activeElement) {
            StringCollection scriptFiles = GetProjectScriptFiles(activeElement.FileNode.Parent as ProjectElement);
            if (scriptFiles == null || scriptFiles.Count == 0)
                return;
            ea.AddSubMenuItem(STR_CreateNewFile);
            for (int i = 0; i < scriptFiles.Count; i++) {
                ea.AddSubMenuItem(scriptFiles[i]);
            }
        }
        /// <summary>
        /// Runs on every editor foreground paint but draws only while a preview is active.
        /// </summary>
        void PaintForegroundExtracted(EditorPaintEventArgs ea) {
            if (!_ShowPreview)
                return;
            using (StrikeThrough painter = new StrikeThrough()) {
                painter.TextView = ea.TextView;
                painter.FillColor = RefactorColors.StrikeThrough;
                painter.Range = _ScriptRange;
                painter.Paint(ea.Graphics);
            }
        }
        /// <summary>
        /// Tries JavaScriptFile.js, then JavaScriptFile1.js, JavaScriptFile2.js and so on in the
        /// project folder. The loop stops once the index passes 1000, returning the last name
        /// tried.
        /// </summary>
        string GenerateFileName(string projectPath) {
            const string ext = ".js";
            const string fileRadix = "JavaScriptFile";
            string result = Path.Combine(projectPath, fileRadix + ext);
            int index = 0;
            while (File.Exists(result)) {
                index++;
                result = Path.Combine(projectPath, fileRadix + index.ToString() + ext);
                if(index > 1000)
                    break;
            }
            return result;
        }
        /// <summary>
        /// Any existing file of that name is deleted first, so the result always holds exactly the
        /// given code.
        /// </summary>
        void CreateFile(string name, string code) {     
            if (File.Exists(name))
                File.Delete(name);
            using (StreamWriter sw = new StreamWriter(name)) {
                sw.Write(code);
            }
        }
        void AddFileToProject(string name, string projectName) { 
            SolriNex.Solution.AddFileToProject(projectName, name);    
        }
        /// <summary>
        /// Appends a line break and the code after the current end of the target buffer. It returns
        /// silently if the buffer cannot be opened.
        /// </summary>
        void MoveCodeToFile(string name, string code) {           
            ITextBuffer buf = SolriNex.TextBuffers.Open(name);
            if(buf == null)
                return;
            SourcePoint endPont = buf.Range.End;  
            buf.SetText(endPont, endPont, "\r\n" + code);           
        }
        /// <summary>
        /// Here the folder is passed directly, unlike GetRelativeName, which takes the project file
        /// name.
        /// </summary>
        void LinkScriptFile(string fileName, string projectPath) {
            // Makes the src value relative to the project folder.
            string name = GetNameInFolder(fileName, projectPath);
            // A clone is edited so the parsed script element is left untouched. Adding src and
            // clearing both the text and child nodes makes the generated HTML an empty
            // external-script tag.
            HtmlScriptDefinition def = _Script.Clone() as HtmlScriptDefinition;
            def.AddAttribute("src", name);                    
            def.ScriptText = string.Empty;
            def.Nodes.Clear();
            string text = SolriNex.Language.GenerateElement(def, "HTML");
            // Replaces the old block; the returned range covers the new text and is the one
            // formatted.
            SourceRange newScriptRange = _Document.SetText(_ScriptRange, text);
            _Document.Format(newScriptRange);
            // Leaves a marker at the position where the script block started.
            SolriNex.Markers.Drop(_Document, _ScriptRange.Start, MarkerStyle.Error, 0, false, true);
        }
        string GetProjectName() {
            ProjectElement prj = _Script.Project;
            if (prj == null)
                return string.Empty;
            return prj.Name;
        }
        /// <summary>
        /// Folder of the project file, for example "C:\p\app.csproj" gives "C:\p". Empty when the
        /// script belongs to no project.
        /// </summary>
        string GetProjectPath(){ 
            ProjectElement prj = _Script.Project;
            if (prj == null)
                return string.Empty;
            return Path.GetDirectoryName(prj.FilePath);
        }
        /// <summary>
        /// All steps run inside one multi-file compound action so they undo together. File creation
        /// and the project addition are not text-buffer edits, so each gets its own undo unit. The
        /// file is written before it is added to the project, and the page is rewritten last. The
        /// finally block closes the action even if a step throws.
        /// </summary>
        void MoveCodeToNewFile(string projectPath)
        {
            ICompoundAction ca = SolriNex.TextBuffers.NewMultiFileCompoundAction(rpExtractScript.DisplayName, true);
            try
            { 
                string prjName = GetProjectName();
                string fileName = GenerateFileName(projectPath);
                string scriptCode = GenerateScriptCode();
                CreateFile(fileName, scriptCode);
                CreatedFileUndoUnit cu = new CreatedFileUndoUnit(fileName, scriptCode);
                SolriNex.UndoStack.Add(cu);
                AddFileToProject(fileName, prjName);
                //добавить в стек undo
                SolriNex.UndoStack.Add(new AddedProjectFileUndoUnit(prjName, fileName));
                
                LinkScriptFile(fileName, projectPath);
            }
            finally
            {
                if(ca != null)
                    ca.Close();
            }
        }
        /// <summary>
        /// Compares with exact, case-sensitive ordinal equality against the page's included script
        /// files.
        /// </summary>
        bool ScriptFileAlreadyUsed(StringCollection includedScriptFiles, string fullName) {
            if (includedScriptFiles == null || string.IsNullOrEmpty(fullName))
                return false;
            for (int i = 0; i < includedScriptFiles.Count; i++) {
                if (string.Equals(includedScriptFiles[i], fullName))
                    return true;
            }
            return false;
        }
        void RemoveScript() { 
            _Document.DeleteText(_ScriptRange);
        }
        /// <summary>
        /// Regenerates each child node as JavaScript and concatenates the results, skipping
        /// children that are not language elements. Returns an empty string when there are none.
        /// </summary>
        string GenerateScriptCode() { 
            if(_Script == null || _Script.NodeCount == 0)
                return string.Empty;
            string result = string.Empty;
            
            for (int i = 0; i < _Script.NodeCount; i++){
                LanguageElement node = _Script.Nodes[i] as LanguageElement;
                if(node == null)
                    continue;
                string nodeText = SolriNex.Language.GenerateElement(node, "JavaScript");
                result += nodeText;
            }           
            return result;
        }
        void MoveCodeToExistingFile(string projectPath, string shortName)
        {
            ICompoundAction ca = SolriNex.TextBuffers.NewMultiFileCompoundAction(rpExtractScript.DisplayName, true);
            try{
                // The submenu caption is the project-relative name, so it is joined back to the
                // project folder to form the full path.
                string fileName = Path.Combine(projectPath, shortName);
                string scriptCode = GenerateScriptCode();                   
                MoveCodeToFile(fileName, scriptCode);
                SourceFile sourceFile = _Script.FileNode;               
                // If the page already includes this file, the inline block is simply deleted
                // instead of adding a second src reference to the same file.
                if(ScriptFileAlreadyUsed(sourceFile.IncludedScriptFiles, fileName)){
                    RemoveScript();
                }else{
                    LinkScriptFile(fileName, projectPath);
                }
                // Opens the target file so the appended code is visible.
                SolriNex.File.Activate(fileName);
            }finally {
                ca.Close();
            }
        }
        /// <summary>
        /// Re-reads the script, range and document from the event, because the fields may hold
        /// values from an earlier element. A missing caption or the create caption both lead to a
        /// new file.
        /// </summary>
        void ApplyRefactoring(ApplyContentEventArgs ea) {          
           _Script = GetScript(ea.Element);
            _ScriptRange = _Script.Range;
            _Document = ea.TextDocument;
            string selectedSubMenu = string.Empty;
            if (ea.SelectedSubMenuItem != null)
                selectedSubMenu = ea.SelectedSubMenuItem.Caption;
            string projectPath = GetProjectPath();
            if (string.IsNullOrEmpty(selectedSubMenu) || selectedSubMenu == STR_CreateNewFile) {
                MoveCodeToNewFile(projectPath);
            } else {
                MoveCodeToExistingFile(projectPath, selectedSubMenu);
            }
        }

        private void rpExtractScript_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
        {
            // Clears the cached script so a failed check leaves no stale element from a previous
            // caret position.
            _Script = null;
            LanguageElement element = ea.Element;
            ea.Available = IsAvailable(element);
            if (!ea.Available)
                return;
            FillSubMenu(ea, element);
        }

        private void rpExtractScript_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
        {
            PreparePreview(ea.Element, ea.TextView);
        }

        private void rpExtractScript_HidePreview(object sender, HideContentPreviewEventArgs ea)
        {
            HidePreview(ea.TextView);
        }

        private void ExractScriptPlugIn_EditorPaintForeground(EditorPaintEventArgs ea)
        {
            PaintForegroundExtracted(ea);
        }

#region RefactorProvider's members
        /// <summary>
        /// Accepts every language; the real filtering happens in CheckAvailability, which requires
        /// an HTML JavaScript script element.
        /// </summary>
        private void rpExtractScript_LanguageSupported(LanguageSupportedEventArgs ea)
        {
            ea.Handled = true;
        }
        private void rpExtractScript_Apply(object sender, ApplyContentEventArgs ea)
        {            
            ApplyRefactoring(ea);
        }
#endregion        
    }
}
