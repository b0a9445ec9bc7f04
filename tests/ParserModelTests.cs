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
            foreach (LanguageElement element in file)
                names.Add(element.Name);
            Assert.Equal(new[] { "outer", "Obsolete", "inner", "second" }, names);
            // an attribute stands both in Attributes and in DetailNodes
            Assert.Same(attribute, outer.Attributes[0]);
            Assert.Same(attribute, outer.DetailNodes[0]);
            Assert.Same(file, inner.FileNode);
            Assert.True(inner.IsParentedBy(file));
        }

        [Fact]
        public void CloneCopiesTheSubtreeWithOwnRangesAndParents()
        {
            Statement outer = new Statement();
            outer.Name = "outer";
            outer.SetRange(new SourceRange(1, 1, 5, 2));
            Attribute attribute = new Attribute("A");
            outer.AddAttribute(attribute);
            Statement inner = new Statement();
            inner.SetRange(new SourceRange(2, 1, 2, 9));
            outer.AddNode(inner);

            Statement clone = (Statement)outer.Clone(ElementCloneOptions.Default);
            Assert.Equal("outer", clone.Name);
            Assert.Equal(outer.Range, clone.Range);
            Assert.NotSame(outer.Range, clone.Range);
            Statement innerClone = (Statement)clone.Nodes[0];
            Assert.NotSame(inner, innerClone);
            Assert.Same(clone, innerClone.Parent);
            Assert.Equal(inner.Range, innerClone.Range);
            // the attribute list of the copy names the copied attribute, not the original
            Assert.Same(clone.DetailNodes[0], clone.Attributes[0]);
            Assert.NotSame(attribute, clone.Attributes[0]);
            Assert.Null(clone.Parent);
        }
    }
}
