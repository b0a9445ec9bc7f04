using System;
using System.Collections;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace Refactor_Temps.ReplaceTempWithQuery
{
    /// <summary>
    /// Drives the Replace Temp with Query edit: inserts the query method, rewrites the valid
    /// references to the temp, then rebuilds or removes the declaration while keeping linked
    /// identifiers in their lists.
    /// </summary>
    public class RefactoringLogic
    {
        public RefactoringLogic()
        {
        }
        
        private string GetQueryExpansion(RefactoringInfo info, DevExpress.SolriNex.PlugInCore.TargetPickerLocation location)
        {
            return GetQueryExpansion(info, location, false);
        }

        /// <summary>
        /// Builds the text-expansion string that jumps to the insertion point and formats the
        /// method code. With a null info it returns an empty string and inserts nothing.
        /// </summary>
        private string GetQueryExpansion(RefactoringInfo info, DevExpress.SolriNex.PlugInCore.TargetPickerLocation location, bool isScript)
        {
            using (SharedStringBuilder expansion = SolriNex.StrUtil.GetSharedStringBuilder())
            {
                if (info != null)
                {
                    expansion.Append(DevExpress.ZenmeRix.Constants.TextCommands.GotoInsertionPoint);
                    expansion.Append(DevExpress.ZenmeRix.Constants.TextCommands.BeginFormat);

                    string code = info.Code;
                    if (SolriNex.StrUtil.EndsWithLineTerminator(code))
                    {
                        // Remove the last newline character, because it can distort formatting.
                        code = SolriNex.StrUtil.RemoveLastLineTerminator(code);
                    }
                    // In a web page script area the method is wrapped in a server-side script
                    // block so it lands inside executable code.
                    if (isScript)
                    {
                        expansion.Append("<script runat=\"server\">" + "\r\n");
                    }
                    expansion.Append(location.AdjustExpansion(code));
                    if (isScript)
                    {
                        expansion.Append("</script>" + "\r\n");
                        // The script case closes the formatted block with a parameterized EndFormat
                        // with both flags set.
                        expansion.Append(SolriNex.TextCommands.Format("EndFormat", "true", "true"));
                    }
                    else
                    {
                        expansion.Append(DevExpress.ZenmeRix.Constants.TextCommands.EndFormat);
                    }
                }
                return expansion.ToString();
            }
        }

        /// <summary>
        /// Returns the declaration's initializer text with every reference to the target replaced
        /// by the calling code. A variable without an initializer yields an empty string.
        /// </summary>
        private string GetInitExpansion(TextDocument document, RefactoringInfo info, Variable variable)
        {
            if (variable == null)
            {
                return string.Empty;
            }

            if (!(variable is InitializedVariable))
            {
                return string.Empty;
            }

            InitializedVariable initVariable = variable as InitializedVariable;

            SourceRange initRange = initVariable.InitValue.Expression.Range;
            string initText = document.GetText(initRange);
            SmartTextBuffer initBuffer = new SmartTextBuffer(initText);

            Variable targetVariable = info.Target as Variable;

            // Only references inside the initializer's range are collected, so the rewrite stays
            // local to that text.
            ArrayList references = targetVariable.GetReferencesInRange(initRange);

            int referencesCount = references.Count;
            if (referencesCount > 0)
            {
                // All buffer references are created before any text is changed, so each one tracks
                // its position as earlier replacements shift the text.
                TextReference[] textRefs = new TextReference[referencesCount];
                for (int r = 0; r < referencesCount; r++)
                {
                    LanguageElement element = (LanguageElement)references[r];
                    // Document ranges are made relative to the start of the initializer, which is
                    // offset zero in the buffer.
                    SourceRange textRange = element.Range.ExtractFromDocument(initRange.Start);
                    textRefs[r] = initBuffer.CreateReference(textRange);
                }
                for (int r = 0; r < textRefs.Length; r++)
                {
                    textRefs[r].Text = info.CallingCodeExpansion;
                }
            }

            return initBuffer.Text;
        }

        /// <summary>
        /// Regenerates one declaration from the list. With useInit, the initializer is kept after
        /// rewriting; without it, only the name and type are emitted.
        /// </summary>
        private string BuildDeclaration(TextDocument document, RefactoringInfo info, Variable variable, bool useInit)
        {
            if (variable == null)
            {
                return string.Empty;
            }
            // Type tags protect the type text during element generation and are removed again once
            // the declaration text is produced.
            string typeExpression = SolriNex.StrUtil.AddTypeTagsToText(variable.MemberType);
            Variable v = null;
            if (useInit)
            {
                Expression init = null;
                string initExpansion = GetInitExpansion(document, info, variable);
                // An empty rewritten initializer produces an InitializedVariable with a null init.
                if (initExpansion != null && initExpansion != string.Empty)
                {
                    init = new SnippetExpression(initExpansion);
                }

                v = new InitializedVariable(typeExpression, variable.Name, init);
            }
            else
            {
                v = new Variable(variable.Name);
            }

            v.MemberTypeReference = new TypeReferenceExpression(typeExpression);
            string expansion = SolriNex.Language.GenerateElement(v);
            SolriNex.StrUtil.RemoveTypeTags(ref expansion);
            return expansion;
        }

        /// <summary>
        /// Builds the temp's own declaration, initialized with the calling code, so the variable
        /// keeps its value but is now computed by the query.
        /// </summary>
        private string BuildTempDeclaration(TextDocument document, RefactoringInfo info, Variable variable)
        {
            if (variable == null)
            {
                return string.Empty;
            }
            string typeExpression = SolriNex.StrUtil.AddTypeTagsToText(variable.MemberType);
            Variable v = null;
            string tempExpansion = info.CallingCodeExpansion;
            if (tempExpansion != null && tempExpansion != string.Empty)
            {
                Expression temp = new SnippetExpression(tempExpansion);
                v = new InitializedVariable(typeExpression, variable.Name, temp);
            }
            else
            {
                v = new Variable(variable.Name);
            }

            v.MemberTypeReference = new TypeReferenceExpression(typeExpression);
            string expansion = SolriNex.Language.GenerateElement(v);
            SolriNex.StrUtil.RemoveTypeTags(ref expansion);
            return expansion;
        }

        /// <summary>
        /// True only when every child node of the element is a variable that is also in the
        /// declaration list. A null element returns false, and an element with no child nodes
        /// returns true.
        /// </summary>
        private bool HasOnlyVariableNodes(LanguageElement element, ArrayList declarationList)
        {
            if (element == null)
            {
                return false;
            }
            NodeList nl = element.Nodes;
            for (int i = 0; i < nl.Count; i++)
            {
                LanguageElement le = nl[i] as LanguageElement;
                if (le != null)
                {
                    if (!(le is BaseVariable) || !declarationList.Contains(le))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        // creates a list containing all variable declarations for the method, either
        // with or without assignments of the target variable
        private string CreateVariablesListExpansion(TextDocument document, ArrayList declarationList, RefactoringInfo info, bool exclude)
        {
            System.Text.StringBuilder expansion = new System.Text.StringBuilder(string.Empty);
            expansion.Append(DevExpress.ZenmeRix.Constants.TextCommands.BeginFormat);

            Variable target = info.Target as Variable;
            LanguageElement parent = target.GetParentMethodOrPropertyAccessor();

            ArrayList list = declarationList;

            // A newline separates declarations by default. In Basic, when the last declaration
            // shares its line with the next statement, a colon keeps that statement on the same
            // line.
            string trailer = "\n";
            bool addNewLine = true;
            if (list.Count > 0)
            {
                if (SolriNex.Language.IsBasic)
                {
                    LanguageElement last = list[list.Count - 1] as LanguageElement;
                    if (last.NextCodeSibling != null && last.NextCodeSibling.StartLine == last.StartLine)
                    {
                        trailer = ":";
                    }
                }

                for (int i = 0; i < list.Count; i++)
                {
                    Variable v = list[i] as Variable;
                    // Reference comparison: only the target's own entry is skipped or rebuilt with
                    // the call; every other entry keeps its initializer.
                    if (v == target)
                    {
                        if (!exclude)
                        {
                            // add Temp to list
                            string expansionTemp = BuildTempDeclaration(document, info, v);
                            expansionTemp = SolriNex.StrUtil.RemoveLastLineTerminator(expansionTemp);
                            expansion.Append(expansionTemp + trailer);
                            addNewLine = true;
                        }
                    }
                    else
                    {
                        // add other declarations to list
                        string itemExpansion = BuildDeclaration(document, info, v, true);
                        itemExpansion = SolriNex.StrUtil.RemoveLastLineTerminator(itemExpansion);
                        expansion.Append(itemExpansion + trailer);
                        addNewLine = true;
                    }
                }
            }
            else if (!exclude)
            {
                // only variable is the temp
                string tempExpansion = BuildDeclaration(document, info, (Variable)target, false);
                tempExpansion = SolriNex.StrUtil.RemoveLastLineTerminator(tempExpansion);
                expansion.Append(tempExpansion + trailer);
                addNewLine = true;
            }

            // basically add a new line at the end of the declarations,
            // unless there are things in the Method Body
            if (!HasOnlyVariableNodes(parent, declarationList))
            {
                addNewLine = false;
            }
            if (addNewLine)
            {
                expansion.Append("\n");
            }

            expansion.Append(DevExpress.ZenmeRix.Constants.TextCommands.EndFormat);
            return expansion.ToString();
        }

        // fetch all LIDs so they can be preserved after delete/insert
        private Hashtable GetLIDLists(SourceRange range)
        {
            Hashtable hashLists = new Hashtable();
            TextDocument document = SolriNex.Documents.ActiveTextDocument;

            ILinkedIdentifier[] lids = SolriNex.LinkedIdentifiers.Find(document, range);
            if (lids.Length > 0)
            {
                for (int i = 0; i < lids.Length; i++)
                {
                    if (!hashLists.Contains(lids[i].Text))
                    {
                        lids[i].List.Options = LinkedIdentifierListOptions.CreateLIDAndDestroy;
                        hashLists.Add(lids[i].Text, lids[i].List);
                    }
                    lids[i].List.Remove(lids[i]);
                }
            }
            return hashLists;
        }

        // relink the LIDs that were retrieved before the delete
        private void RelinkLIDs(SourceRange lExpansionRange, Hashtable lLIDLists)
        {
            TextDocument document = SolriNex.Documents.ActiveTextDocument;

            ILinkedIdentifier[] lids = SolriNex.LinkedIdentifiers.Find(document, lExpansionRange);
            if (lids.Length <= 0)
            {
                return;
            }
            for (int i = 0; i < lids.Length; i++)
            {
                string symbol = lids[i].Text;
                if (lLIDLists.Contains(symbol))
                {
                    lids[i].List.Options = LinkedIdentifierListOptions.CreateLIDAndDestroy;
                    ILinkedIdentifierList list = lLIDLists[symbol] as ILinkedIdentifierList;
                    list.Add(lids[i].Range);
                    lids[i].List.Remove(lids[i]);
                }
            }
        }

        // find the first assignment for the variable
        private LanguageElement GetFirstAssignment(LanguageElement local)
        {
            ArrayList assignments = SolriNex.Refactoring.CollectAssignments(local);
            if (assignments.Count > 0)
            {
                return assignments[0] as LanguageElement;
            }
            else
            {
                return null;
            }
        }

        // checks position relative to the element it is reference for
        private bool IsBeforeAssignment(LanguageElement reference, LanguageElement assignment)
        {
            LanguageElement element = null;
            if (assignment is DevExpress.SolriNex.StructuralParser.Assignment)
            {
                element = ((DevExpress.SolriNex.StructuralParser.Assignment)assignment).LeftSide;
            }
            else if (assignment is AssignmentExpression)
            {
                element = ((AssignmentExpression)assignment).LeftSide;
            }

            if (element == null)
            {
                return false;
            }

            // the entire reference occurs before
            if (reference.EndsBefore(assignment))
            {
                return true;
            }

            // or the reference is inside the assignment as the right hand var,
            // but not the left hand var
            if (assignment.Contains(reference) && !element.Contains(reference))
            {
                return true;
            }

            return false;
        }

        // just checks if the reference should be replaced... if the first assignment
        //  of the target variable occurs before the reference then it should not
        private bool IsReferenceForReplace(LanguageElement target, LanguageElement reference)
        {
            LanguageElement firstAssignment = GetFirstAssignment(target);
            if (firstAssignment != null && !IsBeforeAssignment(reference, firstAssignment))
            {
                // it's for the un-initialized temp so we do not want to replace it
                return false;
            }

            return true;
        }

        // Creates an array containing the ranges of all references to the variable
        // that we must replace
        public ArrayList GetRangesToReplace(TextDocument doc, RefactoringInfo info)
        {
            if (info == null || doc == null)
            {
                return new ArrayList();
            }

            LanguageElement target = info.Target;
            if (target == null)
            {
                return new ArrayList();
            }

            ArrayList references = info.References;
            ArrayList tempRefRanges = new ArrayList();

            // figure out the valid refs to replace and store their ranges
            for (int i = 0; i < references.Count; i++)
            {
                LanguageElement reference = references[i] as LanguageElement;

                if (IsReferenceForReplace(target, reference))
                {
                    SourceRange refRange = reference.Range;

                    // Ranges are bound to the document so they follow the text as earlier edits
                    // shift positions. The caller must remove these bindings.
                    refRange.BindToCode(doc);
                    tempRefRanges.Add(refRange);
                }
            }

            return tempRefRanges;
        }

        private string GetVariablesExpansion(TextDocument document, ArrayList variables, SourceRange range, RefactoringInfo info)
        {
            if (variables == null || range == SourceRange.Empty || info == null)
            {
                return string.Empty;
            }

            string expansion = string.Empty;

            // this is a pain... we take in the declaration list which has several things we don't want
            //  so we need to remove/add stuff to get to a Declaration List that looks like:
            //     int a, b = blah;
            Variable local = info.Target as Variable;
            LanguageElement firstAssignment = GetFirstAssignment(local);

            // exclude is true when the temp is never assigned, so the temp is dropped from the
            // rebuilt list instead of being redeclared.
            expansion = CreateVariablesListExpansion(document, variables, info, (firstAssignment == null));

            return expansion;
        }

        /// <summary>
        /// Deletes the original declaration list and inserts the rebuilt one. The new linked
        /// identifiers go into the query list, and the saved lists are relinked afterward.
        /// </summary>
        private void RemoveLocal(TextDocument document, ILinkedIdentifierList lids, SourceRange deleteRange, string expansion)
        {
            if (document == null || deleteRange == SourceRange.Empty)
            {
                return;
            }

            TextView view = document.ActiveView;
            SourceRange prevSelRange = view.Selection.Range;
            prevSelRange.BindToCode(document);
            // Linked-identifier lists must be captured before the delete removes the identifiers
            // inside the range.
            Hashtable hashLists = GetLIDLists(deleteRange);

            SolriNex.Caret.Active.CreateEditPoint();

            // delete the declaration line
            // couldn't just delete because it might move the ^
            TextViewSelection selection = view.Selection;
            selection.Set(deleteRange);
            selection.Delete();
            string line = document.GetLine(selection.LogicalRange.Start.Line);
            if (line != null) line = line.Trim();
            // When the deletion leaves a blank line, the whole line is removed so no empty line
            // remains.
            if (line == null || line.Length == 0)
            {
                selection.ExtendToWholeLines();
                selection.Delete();
            }

            // Deleting linked identifiers is locked during the insert, and the finally block
            // always releases the lock.
            SolriNex.LinkedIdentifiers.LockDelete();

            try
            {
                SourceRange rangeExpansion = SolriNex.TextExpansions.Insert(expansion);

                // add LIDs to our list
                ILinkedIdentifier[] newLids = SolriNex.LinkedIdentifiers.Find(document, rangeExpansion);
                foreach (ILinkedIdentifier lid in newLids)
                {
                    ILinkedIdentifierList list = lid.List;
                    lids.Add(lid.Range);
                    if (list != null)
                    {
                        list.Remove(lid);
                    }
                }

                RelinkLIDs(rangeExpansion, hashLists);
            }
            finally
            {
                SolriNex.LinkedIdentifiers.UnlockDelete();
            }

            // Restores the selection from before the edit, using the bound range so it reflects
            // the changed text.
            view.Selection.Set(prevSelRange);
            prevSelRange.RemoveAllBindings();
        }

        // based on Declaration List create the range to delete
        private SourceRange GetVariableDeleteRange(ArrayList variables, RefactoringInfo info)
        {
            if (variables == null || info == null)
            {
                return SourceRange.Empty;
            }

            Variable target = info.Target as Variable;
            if (target == null)
            {
                return SourceRange.Empty;
            }

            // With an empty list, only the target's own range is deleted. Otherwise the range runs
            // from the first declaration to the last, such as the whole of int a, b, c.
            SourceRange deleteRange = target.Range;
            if (variables.Count > 0)
            {
                LanguageElement first = variables[0] as LanguageElement;
                LanguageElement last = variables[variables.Count - 1] as LanguageElement;

                deleteRange = new SourceRange(first.Range.Start, last.Range.End);
            }

            return deleteRange;
        }

        private void ReplaceLocalReferences(TextDocument document, ArrayList ranges, ILinkedIdentifierList list, RefactoringInfo info)
        {
            if (document == null || ranges == null || ranges.Count == 0 || info == null)
            {
                return;
            }

            ILinkedIdentifierList queryList = list;
            if (queryList == null)
            {
                // Without a list from the inserted method, a new list still links the calls to
                // each other.
                queryList = SolriNex.LinkedIdentifiers.ActiveStorage.NewList();
            }

            for (int i = 0; i < ranges.Count; i++)
            {
                SourceRange range = (SourceRange)ranges[i];
                // SetText returns the new range, and the link covers only the query name at its
                // start. For Calc() the link spans the first four characters.
                range = document.SetText(range, info.CallingCode);

                // insert a link to the query name
                SourceRange tempRange = new SourceRange(range.Start.Line, range.Start.Offset, range.Start.Line, range.Start.Offset + info.QueryName.Length);
                queryList.Add(tempRange);
            }
        }

        private ILinkedIdentifierList InsertQueryExpansion(TextDocument document, RefactoringInfo info, DevExpress.SolriNex.PlugInCore.TargetPickerLocation location)
        {
            return InsertQueryExpansion(document, info, location, false);
        }

        private ILinkedIdentifierList InsertQueryExpansion(TextDocument document, RefactoringInfo info, DevExpress.SolriNex.PlugInCore.TargetPickerLocation location, bool isScript)
        {
            string expansion = GetQueryExpansion(info, location, isScript);

            ILinkedIdentifierList queryList = null;

            // If at GotoInsertionPoint, this returns insertion point
            EnvDTE.EditPoint editPoint = SolriNex.Refactoring.GetInsertionPoint();
            int iStartLine = editPoint.Line;
            int iStartLineCharOffset = editPoint.LineCharOffset;

            // The range is rebuilt from the insertion point captured before Insert, so it covers
            // the whole inserted method.
            SourceRange insertRange = SolriNex.TextExpansions.Insert(expansion);
            SourceRange queryRange = new SourceRange(iStartLine, iStartLineCharOffset, insertRange.End.Line, insertRange.End.Offset);
            ILinkedIdentifier[] lids = SolriNex.LinkedIdentifiers.Find(document, queryRange);
            foreach (ILinkedIdentifier lid in lids)
            {
                // Only the list whose text equals the query name is returned. When none matches,
                // null is returned.
                if (lid.Text == info.QueryName)
                {
                    queryList = lid.List;
                    break;
                }
            }
            return queryList;
        }

        /// <summary>
        /// This method adds a prototype of the method after the refactoring is complete.
        /// </summary>
        private void AddPrototype(RefactoringInfo info)
        {
            // Prototypes are only added for targets inside implementation methods. Elsewhere this
            // does nothing.
            if (info == null || !info.IsInsideImplementationMethod)
            {
                return;
            }
            Method method = info.Target.GetParentMethod();

            MethodPrototype prototype = info.Method.CreateMethodPrototype();
            if (prototype == null)
            {
                return;
            }

            // The prototype is cloned before its names are multi-linked, so the method's own
            // generated prototype is left unchanged.
            prototype = prototype.Clone() as MethodPrototype;
            prototype.Name = DevExpress.ZenmeRix.Constants.TextCommands.MultiLink(prototype.Name);

            // make the param names multilinkable as well
            for (int i = 0; i < prototype.Parameters.Count; i++)
            {
                prototype.Parameters[i].Name = DevExpress.ZenmeRix.Constants.TextCommands.MultiLink(prototype.Parameters[i].Name);
            }

            string expansion = SolriNex.Language.GenerateElement(prototype);
            SolriNex.Source.AddPrototype(method, expansion);
        }

        /**
         * document   - document in which the refactoring is occuring
         * target     - the code element being refactored (i.e. the variable to replace with a query)
         * location   - in an ASP.NET web page, location refers to Top, Code Behind, or Script area
         **/
        public void Apply(TextDocument document, LanguageElement target, DevExpress.SolriNex.PlugInCore.TargetPickerLocation location)
        {
            RefactoringInfoBuilder infoBuilder = new RefactoringInfoBuilder(document, target);
            Apply(document, target, location, infoBuilder.BuildRefactoringInfo(true));
        }

        /**
         * document   - document in which the refactoring is occuring
         * target     - the code element being refactored (i.e. the variable to replace with a query)
         * location   - in an ASP.NET web page, location refers to Top, Code Behind, or Script area
         * info       - computed refactoring information, (query expansion code, dependencies, types, etc)
         ***/
        public void Apply(TextDocument document, LanguageElement target, DevExpress.SolriNex.PlugInCore.TargetPickerLocation location, RefactoringInfo info)
        {
            Apply(document, target, location, info, false);
        }

        /**
         * document   - document in which the refactoring is occuring
         * target     - the code element being refactored (i.e. the variable to replace with a query)
         * location   - in an ASP.NET web page, location refers to Top, Code Behind, or Script area
         * info       - computed refactoring information, (query expansion code, dependencies, types, etc)
         ***/
        public void Apply(TextDocument document, LanguageElement target, DevExpress.SolriNex.PlugInCore.TargetPickerLocation location, RefactoringInfo info, bool isScript)
        {
            if (document == null || target == null || location == null || info == null)
            {
                return;
            }

            Variable local = (Variable)info.Target;

            // Ranges are collected and bound before any edit, because the edits below move the
            // text.
            ArrayList ranges = GetRangesToReplace(document, info);

            // get all DeclarationLists in case we are removing a comma-separated list
            //  we need to construct one without the temp which we are replacing
            ArrayList prev = local.GetDeclarationList();
            // Both the delete range and the rebuilt declaration text are computed from the
            // unchanged tree, before the document is modified.
            SourceRange range = GetVariableDeleteRange(prev, info);
            string varExpansion = GetVariablesExpansion(document, prev, range, info);

            if (range != SourceRange.Empty)
            {
                // An Empty range is never bound. RemoveLocal returns early for it, so no
                // declaration is changed.
                range.BindToCode(document);
            }

            // if the target is inside an implementation method, add a prototype to represent
            // the refactored method.
            AddPrototype(info);

            // insert the new method -- certain things need to be made link-able, namely params and the method name
            // returns LIDList if LIDs are in place. Passed to delete/insert for method list later
            ILinkedIdentifierList methList = InsertQueryExpansion(document, info, location, isScript);
            if (methList == null)
            {
                methList = SolriNex.LinkedIdentifiers.ActiveStorage.NewList();
            }

            // delete the temporary and insert reference to new method
            ReplaceLocalReferences(document, ranges, methList, info);
            RemoveLocal(document, methList, range, varExpansion);

            for (int i = 0; i < ranges.Count; i++)
            {
                ((SourceRange)ranges[i]).RemoveAllBindings();
            }
            range.RemoveAllBindings();
        }
    }
}
