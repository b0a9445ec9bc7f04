/*
 * Unit tests for the element model, each building a small tree by hand and checking what it
 * reports. One test binds a range to an in-memory text and replays inserts, so the range first
 * moves and then stops moving once unbound. The others check enumeration order, deep cloning with
 * re-parenting, cloning a using declaration, and conversion to the lite tree. The lite tree is
 * compared through a sorted walk of kinds, names, ranges and parents.
 */
using System.Collections;
using System.Collections.Generic;
using DevExpress.SolriNex.StructuralParser;
using Xunit;

namespace ZenmeRix.Tests
{
    public class ParserModelTests
    {
        /// <summary>A text that tells its bound ranges about each insert, as an editor does.</summary>
        class Text : ISourceRangeBinder
        {
            public readonly List<SourceRange> Bound = new List<SourceRange>();
            public void AddBinding(SourceRange range) { Bound.Add(range); }
            public void RemoveBinding(SourceRange range) { Bound.Remove(range); }
            public void Insert(SourcePoint at, SourcePoint newEnd)
            {
                // Iterates a snapshot, so the loop still works if a range adds or removes a
                // binding during the edit; changing the list itself mid-loop would throw. Start
                // and old end are the same point, so each call is a pure insertion that ends at
                // newEnd.
                foreach (SourceRange range in Bound.ToArray())
                    range.ApplyEdit(at, at, newEnd);
            }
        }

        [Fact]
        public void BoundRangeFollowsEditsUntilUnbound()
        {
            Text text = new Text();
            SourceRange range = new SourceRange(2, 5, 3, 10);
            SourceRange copy = range.Clone();
            range.BindToCode(text);
            // Binding alone moves nothing, so the copy still equals the range by both Equals and
            // the == operator.
            Assert.Equal(copy, range);
            Assert.True(copy == range);

            // four characters typed before it on its first line move its start only
            text.Insert(new SourcePoint(2, 1), new SourcePoint(2, 5));
            Assert.Equal(new SourceRange(2, 9, 3, 10), range);
            // a line break typed before it moves both ends one line down
            text.Insert(new SourcePoint(1, 3), new SourcePoint(2, 1));
            Assert.Equal(new SourceRange(3, 9, 4, 10), range);
            // an edit after it changes nothing
            text.Insert(new SourcePoint(9, 1), new SourcePoint(12, 1));
            Assert.Equal(new SourceRange(3, 9, 4, 10), range);
            Assert.NotEqual(copy, range);

            // After unbinding, even a line break inserted at the very top leaves the range where
            // it was.
            range.RemoveBinding();
            text.Insert(new SourcePoint(1, 1), new SourcePoint(2, 1));
            Assert.Equal(new SourceRange(3, 9, 4, 10), range);
        }

        [Fact]
        public void EnumeratingASourceFileVisitsAllDescendants()
        {
            SourceFile file = new SourceFile(@"C:\p\a.cs");
            Statement outer = new Statement();
            outer.Name = "outer";
            Attribute attribute = new Attribute("Obsolete");
            outer.AddAttribute(attribute);
            Statement inner = new Statement();
            inner.Name = "inner";
            outer.AddNode(inner);
            Statement second = new Statement();
            second.Name = "second";
            file.AddNode(outer);
            file.AddNode(second);

            List<string> names = new List<string>();
            // Enumeration is depth-first and yields an element's attribute before its child nodes,
            // giving outer, Obsolete, inner, second.
            foreach (LanguageElement element in file)
                names.Add(element.Name);
            Assert.Equal(new[] { "outer", "Obsolete", "inner", "second" }, names);
            // an attribute stands both in Attributes and in DetailNodes
            Assert.Same(attribute, outer.Attributes[0]);
            Assert.Same(attribute, outer.DetailNodes[0]);
            // FileNode and IsParentedBy reach the file through outer, two levels up.
            Assert.Same(file, inner.FileNode);
            Assert.True(inner.IsParentedBy(file));
        }

        [Fact]
        public void CloneCopiesTheSubtreeWithOwnRangesParentsAndMembers()
        {
            Namespace ns = new Namespace("N");
            Class type = new Class("C");
            type.SetRange(new SourceRange(2, 1, 9, 2));
            type.PrimaryAncestorType = new TypeReferenceExpression("Base");
            Attribute attribute = new Attribute("Serializable");
            type.AddAttribute(attribute);
            ns.AddNode(type);
            Variable field = new Variable("int", "count");
            type.AddNode(field);
            Method method = new Method("int", "Sum");
            method.AddParameter(new Param("int", "a"));
            method.AddParameter(new Param("int", "b"));
            Statement body = new Statement();
            body.SetRange(new SourceRange(5, 3, 5, 20));
            method.AddNode(body);
            type.AddNode(method);

            // The class is cloned while still inside namespace N, yet the copy comes back with no
            // parent.
            Class clone = (Class)type.Clone(ElementCloneOptions.Default);
            Assert.Null(clone.Parent);
            Assert.Equal("C", clone.Name);
            Assert.Equal(type.Range, clone.Range);
            // The ranges have equal values but are distinct objects, so moving one cannot shift
            // the other.
            Assert.NotSame(type.Range, clone.Range);
            // properties name the copied children, which are parented to the copy
            Assert.Same(clone.DetailNodes[clone.DetailNodes.IndexOf(clone.PrimaryAncestorType)], clone.PrimaryAncestorType);
            Assert.Equal("Base", clone.PrimaryAncestorType.Name);
            Assert.NotSame(type.PrimaryAncestorType, clone.PrimaryAncestorType);
            Assert.Same(clone, clone.Attributes[0].Parent);
            Assert.NotSame(attribute, clone.Attributes[0]);
            // The method is at index 1 because the field was added before it.
            Method methodClone = (Method)clone.Nodes[1];
            Assert.Equal("Sum", methodClone.Name);
            Assert.Equal("int", methodClone.MemberType);
            Assert.Equal(2, methodClone.ParameterCount);
            Assert.Equal("b", methodClone.Parameters[1].Name);
            Assert.Same(methodClone, methodClone.Parameters[1].Parent);
            Assert.NotSame(method.Parameters[1], methodClone.Parameters[1]);
            Assert.Equal(body.Range, ((Statement)methodClone.Nodes[0]).Range);
            Assert.True(((Param)methodClone.Parameters[0]).IsLocal);
            Assert.False(((Variable)clone.Nodes[0]).IsLocal);

            // the copy is independent: changing it leaves the original alone
            methodClone.Parameters[0].Name = "x";
            Assert.Equal("a", method.Parameters[0].Name);
            // The original keeps its namespace prefix. The detached copy has no namespace above
            // it, so its full name is just C.
            Assert.Equal("N.C", type.FullName);
            Assert.Equal("C", clone.FullName);
        }

        [Fact]
        public void CloneOfAUsingDeclarationNamesItsOwnCopyOfTheDeclaration()
        {
            // as a parser builds it: the declaration is held by the property and as a detail node
            ElementReferenceExpression target = new ElementReferenceExpression("System");
            UsingDeclaration declaration = new UsingDeclaration(target);
            declaration.AddDetailNode(target);

            UsingDeclaration clone = (UsingDeclaration)declaration.Clone(ElementCloneOptions.Default);
            Assert.Equal("System", clone.Name);
            Assert.NotSame(target, clone.Declaration);
            // The copy's property and its first detail node are one object, so the declaration was
            // cloned once, not twice.
            Assert.Same(clone.DetailNodes[0], clone.Declaration);
            Assert.Same(clone, clone.Declaration.Parent);

            // replacing the copied child moves the property with it, and leaves the source alone
            ElementReferenceExpression other = new ElementReferenceExpression("Other");
            // ReplaceDetailNode reports success and rebinds Declaration to the replacement,
            // because both named the same node.
            Assert.True(clone.ReplaceDetailNode(clone.Declaration, other));
            Assert.Same(other, clone.Declaration);
            Assert.Same(target, declaration.Declaration);
        }

        /// <summary>
        /// The kinds, names and parents of a full tree and of its lite copy, with the ranges of the
        /// declarations (lite statements and parameters keep none), sorted.
        /// </summary>
        static void Walk(IElement element, IElement parent, List<string> into)
        {
            Assert.Same(parent, element.Parent);
            // Statements and parameters get an empty range string, because the lite copy keeps no
            // range for them.
            bool solid = element is Statement || element is IStatement || element is Param || element is IParameterElement;
            string range = solid ? "" : element is LanguageElement ? ((LanguageElement)element).Range.ToString() : element.FirstRange.ToString();
            into.Add(element.ElementType + " " + element.Name + " " + range);
            List<object> children = new List<object>();
            // A full element holds its parameters among its detail nodes, so only Param detail
            // nodes are taken, ahead of the ordinary nodes. A lite element lists everything in
            // Children.
            if (element is LanguageElement)
            {
                foreach (object node in ((LanguageElement)element).DetailNodes)
                    if (node is Param)
                        children.Add(node);
                foreach (object node in ((LanguageElement)element).Nodes)
                    children.Add(node);
            }
            else
                foreach (object node in element.Children)
                    children.Add(node);
            // Type references are skipped on both sides, so they never enter the comparison.
            foreach (IElement child in children)
                if (!(child is ITypeReferenceExpression))
                    Walk(child, element, into);
            // Sorting after every level leaves the whole list sorted, so the comparison ignores
            // child order.
            into.Sort();
        }

        [Fact]
        public void LiteConverterGivesTheLiteTreeWithTheSameNamesKindsRangesAndParents()
        {
            SourceFile file = new SourceFile("a.cs");
            Namespace ns = new Namespace("N");
            ns.SetRange(new SourceRange(1, 1, 12, 2));
            file.AddNode(ns);
            Class type = new Class("C");
            type.SetRange(new SourceRange(2, 1, 11, 2));
            ns.AddNode(type);
            Variable field = new Variable("int", "count");
            field.SetRange(new SourceRange(3, 3, 3, 14));
            type.AddNode(field);
            Method method = new Method("int", "Sum");
            method.SetRange(new SourceRange(4, 3, 10, 4));
            Param a = new Param("int", "a");
            a.SetRange(new SourceRange(4, 11, 4, 16));
            method.AddParameter(a);
            type.AddNode(method);
            Return ret = new Return();
            ret.SetRange(new SourceRange(6, 5, 6, 14));
            method.AddNode(ret);

            // The namespace is converted while still inside the file, yet the lite root has no
            // parent, which is why the two walks start from different parents.
            IElement lite = new LiteConverter().ConvertElement(ns);

            Assert.IsNotType<Namespace>(lite);
            List<string> full = new List<string>(), converted = new List<string>();
            Walk(ns, file, full);
            Walk(lite, null, converted);
            Assert.Equal(full, converted);
            IMethodElement liteMethod = (IMethodElement)((ITypeElement)lite.Children[0]).Members[1];
            Assert.Equal("a", liteMethod.Parameters[0].Name);
            Assert.Same(liteMethod, liteMethod.Parameters[0].Parent);
            // The lite method's full name still carries the namespace and class above it.
            Assert.Equal("N.C.Sum", liteMethod.FullName);
        }
    }
}
