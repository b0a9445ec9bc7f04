/*
 * Compiles a small C# library from source into a fresh temporary folder, then checks that it reads
 * back correctly through two readers. The first is the reflection-like scopes from ScopeManager.
 * The second is the element tree of MetaDataAssemblyModel, which is checked together with its
 * binary cache and the cache's reuse under a solution. Each test gets its own class instance, so
 * the constructor builds a new library per test. Dispose clears every open scope before deleting
 * the folder, so no scope outlives the library it was opened from. The Dump helpers render an
 * element tree as indented text, so two models can be compared as plain strings.
 */
using System;
using System.CodeDom.Compiler;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.ZenmeRix.MetaData;
using Microsoft.CSharp;
using Xunit;

namespace ZenmeRix.Tests
{
    /// <summary>Library scopes are shared by the process: closing a solution, or its parse pass ending, closes them all.</summary>
    [CollectionDefinition("Scopes")]
    public class ScopesCollection
    {
    }

    /// <summary>
    /// Classes in one xunit collection never run in parallel, so these tests cannot interfere with
    /// others through the process-wide scopes.
    /// </summary>
    [Collection("Scopes")]
    public class MetaDataTests : IDisposable
    {
        /// <summary>
        /// Each declaration here feeds an assertion below. Examples include the assembly version, a
        /// const next to a static readonly field, a byte enum, attributes with positional and named
        /// arguments, a constrained generic method with ref, out and params parameters, an optional
        /// parameter, an indexer, an event, public and private nested types, and an internal type
        /// in another namespace.
        /// </summary>
        const string Source = @"
using System;
using System.Collections.Generic;
using System.ComponentModel;
[assembly: System.Reflection.AssemblyVersion(""1.2.3.4"")]
namespace Lib.Shapes
{
    public interface IShape { double Area { get; } }
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, Inherited = false)]
    public class TagAttribute : Attribute { public TagAttribute(string name) { } public int Weight; }
    [Description(""circle""), Tag(""round"", Weight = 3)]
    public class Circle : IShape, IComparable<Circle>
    {
        public const int Sides = 0;
        public static readonly string Kind = ""round"";
        public Circle(double radius) { Radius = radius; }
        public double Radius { get; private set; }
        public double Area { get { return Math.PI * Radius * Radius; } }
        public int CompareTo(Circle other) { return 0; }
        public event EventHandler Changed;
        [Obsolete(""old"", true)]
        public T Convert<T>(T value, ref int count, out string text, params object[] rest) where T : class, new() { text = null; return value; }
        public void Scale(double factor = 2.5) { }
        public int this[string key] { get { return 0; } }
        internal void Internal() { }
        public class Builder { private int count; protected void Reset() { } }
        private class Hidden { }
    }
    public enum Color : byte { Red = 1, Green = 2 }
    public struct Point { public int X; }
    public delegate void ShapeHandler(IShape shape);
    public abstract class Repository<TItem, TKey> : List<TItem> where TItem : IShape { protected abstract TKey KeyOf(TItem item); }
    public static class Helpers { }
}
namespace Lib { internal class Secret { } }
";

        /// <summary>
        /// A GUID in the name keeps concurrent or leftover runs from sharing a folder.
        /// </summary>
        readonly string _Folder = Path.Combine(Path.GetTempPath(), "metadata-" + Guid.NewGuid().ToString("N"));
        readonly string _Library;

        public MetaDataTests()
        {
            Directory.CreateDirectory(_Folder);
            _Library = Path.Combine(_Folder, "ShapesLib.dll");
            // Only System.dll is listed, which is where DescriptionAttribute lives; mscorlib is
            // referenced by the compiler anyway.
            CompilerParameters options = new CompilerParameters(new[] { "System.dll" }, _Library);
            CompilerResults results = new CSharpCodeProvider().CompileAssemblyFromSource(options, Source);
            StringBuilder errors = new StringBuilder();
            // Warnings are skipped, since the source knowingly has an unused event and an unused
            // private field.
            foreach (CompilerError error in results.Errors)
                if (!error.IsWarning)
                    errors.AppendLine(error.ToString());
            // A compile error fails the constructor, and so every test, with the compiler's
            // messages as the failure text.
            Assert.True(errors.Length == 0, errors.ToString());
        }

        public void Dispose()
        {
            // Scopes are cleared before the delete, so nothing opened by this test stays attached
            // to its library.
            ScopeManager.ClearAll();
            // An IOException on cleanup is swallowed so a leftover folder cannot fail a test whose
            // assertions passed.
            try { Directory.Delete(_Folder, true); } catch (IOException) { }
        }

        /// <summary>
        /// Single throws on a missing or repeated name, so a lookup also asserts the type occurs
        /// exactly once; nested types use reflection's '+' separator here.
        /// </summary>
        static ITypeInfo Type(IMetaDataScope scope, string fullName)
        {
            return scope.Module.Types.Single(t => t.FullName == fullName);
        }

        [Fact]
        public void ALibraryReadsAsWritten()
        {
            IMetaDataScope scope = ScopeManager.FromFile(_Library, ScopeOptions.None);
            Assert.Equal("ShapesLib", scope.Assembly.Name);
            Assert.Equal(new Version(1, 2, 3, 4), scope.Assembly.Version);
            // mscorlib is never listed in the compiler options, yet it must appear among the
            // references.
            Assert.Contains(scope.Assembly.ReferencedAssemblies, a => a.Name == "mscorlib" && a.PublicKeyToken == "b77a5c561934e089");
            // Distinct and OrderBy make the check independent of type order; Lib comes only from
            // the internal Secret type.
            Assert.Equal(new[] { "Lib", "Lib.Shapes" }, scope.Module.Types.Select(t => t.Namespace).Distinct().OrderBy(n => n).ToArray());

            ITypeInfo circle = Type(scope, "Lib.Shapes.Circle");
            Assert.Equal(MetaDataTypeKind.Class, circle.Kind);
            Assert.Equal(MetaDataTypeKind.Interface, Type(scope, "Lib.Shapes.IShape").Kind);
            Assert.Equal(MetaDataTypeKind.Enum, Type(scope, "Lib.Shapes.Color").Kind);
            Assert.Equal(MetaDataTypeKind.Struct, Type(scope, "Lib.Shapes.Point").Kind);
            Assert.Equal(MetaDataTypeKind.Delegate, Type(scope, "Lib.Shapes.ShapeHandler").Kind);
            Assert.True(Type(scope, "Lib.Shapes.Helpers").IsStatic);
            Assert.False(circle.IsStatic);
            Assert.Equal(MetaDataVisibility.Internal, Type(scope, "Lib.Secret").Visibility);
            Assert.Equal("System.Object", circle.BaseType.FullName);
            // Constructed generic interfaces are named with the backtick arity and the argument in
            // brackets.
            Assert.Equal(new[] { "Lib.Shapes.IShape", "System.IComparable`1[Lib.Shapes.Circle]" }, circle.Interfaces.Select(t => t.FullName).ToArray());

            // nested types: reflection's names, the outer type as parent
            ITypeInfo builder = Type(scope, "Lib.Shapes.Circle+Builder");
            Assert.True(builder.IsNested);
            // Assert.Same expects the scope to hand out one object per type, which the identity
            // checks further down also rely on.
            Assert.Same(circle, builder.ParentType);
            Assert.Equal("Lib.Shapes", builder.Namespace);
            // Nested types come back in declaration order, so Hidden is at index 1.
            Assert.Equal(new[] { "Builder", "Hidden" }, circle.NestedTypes.Select(t => t.Name).ToArray());
            Assert.Equal(MetaDataVisibility.Private, circle.NestedTypes[1].Visibility);

            // members
            IMethodInfo constructor = circle.Constructors.Single(c => !c.IsStatic);
            Assert.Equal("radius", constructor.Parameters.Single().Name);
            Assert.Equal("System.Double", constructor.Parameters.Single().ParameterType.FullName);
            IFieldInfo sides = circle.Fields.Single(f => f.Name == "Sides");
            Assert.True(sides.IsLiteral);
            Assert.Equal(0, sides.ConstantValue);
            IFieldInfo kind = circle.Fields.Single(f => f.Name == "Kind");
            // A static readonly field is init-only but carries no constant, unlike Sides.
            Assert.True(kind.IsStatic && kind.IsInitOnly && !kind.HasConstant);
            // The constant keeps the enum's underlying type, so Green reads back as the byte 2,
            // not the int 2.
            Assert.Equal((byte)2, Type(scope, "Lib.Shapes.Color").Fields.Single(f => f.Name == "Green").ConstantValue);
            IPropertyInfo radius = circle.Properties.Single(p => p.Name == "Radius");
            Assert.Equal("System.Double", radius.PropertyType.FullName);
            Assert.Equal(MetaDataVisibility.Public, radius.GetMethod.Visibility);
            Assert.Equal(MetaDataVisibility.Private, radius.SetMethod.Visibility);
            // The compiler names an indexer Item, and the test looks it up by that name.
            IPropertyInfo indexer = circle.Properties.Single(p => p.Name == "Item");
            Assert.Equal("key", indexer.Parameters.Single().Name);
            Assert.Null(indexer.SetMethod);
            IEventInfo changed = circle.Events.Single();
            Assert.Equal("System.EventHandler", changed.EventType.FullName);
            Assert.Equal("add_Changed", changed.AddMethod.Name);
            Assert.Equal(2.5, circle.Methods.Single(m => m.Name == "Scale").Parameters.Single().DefaultValue);
            // get_Area implicitly implements IShape.Area, so the compiler emits it as virtual and
            // final even though the source says neither.
            Assert.Contains(circle.Methods, m => m.Name == "get_Area" && m.IsSpecialName && m.IsVirtual && m.IsFinal);

            // a generic method: its parameter, constraints, by-ref, out and params parameters
            IMethodInfo convert = circle.Methods.Single(m => m.Name == "Convert");
            // The type parameter T is one object shared by the generic arguments, the return type
            // and the first parameter, as the Same checks below show.
            ITypeInfo typeParameter = convert.GenericArguments.Single();
            Assert.True(typeParameter.IsGenericParameter && typeParameter.HasReferenceTypeConstraint && typeParameter.HasDefaultConstructorConstraint);
            Assert.Same(convert, typeParameter.DeclaringMethod);
            Assert.Same(typeParameter, convert.ReturnType);
            IParameterInfo[] parameters = convert.Parameters;
            Assert.Equal(new[] { "value", "count", "text", "rest" }, parameters.Select(p => p.Name).ToArray());
            Assert.Same(typeParameter, parameters[0].ParameterType);
            Assert.True(parameters[1].IsRef && !parameters[1].IsOut);
            // A ref parameter's type is the by-ref type marked with '&'; its ElementType is the
            // plain Int32.
            Assert.Equal("System.Int32&", parameters[1].ParameterType.FullName);
            Assert.Equal("System.Int32", parameters[1].ParameterType.ElementType.FullName);
            Assert.True(parameters[2].IsOut);
            Assert.True(parameters[3].IsParams && parameters[3].ParameterType.IsArray);
            Assert.Equal("System.Object[]", parameters[3].ParameterType.FullName);

            // attributes with positional, named, enum and boolean arguments
            IAttributeInfo obsolete = convert.Attributes.Single();
            Assert.Equal("System.ObsoleteAttribute", obsolete.AttributeType.FullName);
            // Positional arguments come back in order as their values: the message, then the error
            // flag.
            Assert.Equal(new object[] { "old", true }, obsolete.Arguments.Select(a => a.Value).ToArray());
            // (the compiler names the indexer with DefaultMemberAttribute)
            Assert.Equal(new[] { "System.ComponentModel.DescriptionAttribute", "Lib.Shapes.TagAttribute", "System.Reflection.DefaultMemberAttribute" },
                circle.Attributes.Select(a => a.AttributeType.FullName).ToArray());
            IAttributeArgumentInfo[] tag = circle.Attributes[1].Arguments;
            Assert.Equal("round", tag[0].Value);
            // Weight is a field of TagAttribute, so its named argument reports IsField.
            Assert.True(tag[1].Name == "Weight" && tag[1].IsField && (int)tag[1].Value == 3);
            IAttributeArgumentInfo[] usage = Type(scope, "Lib.Shapes.TagAttribute").Attributes.Single().Arguments;
            // AttributeTargets lives in mscorlib: its size is read from there
            Assert.Equal((int)(AttributeTargets.Class | AttributeTargets.Method), usage[0].Value);
            Assert.Equal("System.AttributeTargets", usage[0].Type.FullName);
            // Inherited is a property of AttributeUsageAttribute, so IsField must be false; the
            // boxed false is compared with Equals.
            Assert.True(usage[1].Name == "Inherited" && !usage[1].IsField && false.Equals(usage[1].Value));

            // a generic type: its parameters, their constraints, a base built on them
            ITypeInfo repository = Type(scope, "Lib.Shapes.Repository`2");
            Assert.True(repository.IsGenericTypeDefinition && repository.IsAbstract);
            Assert.Equal(new[] { "TItem", "TKey" }, repository.GenericArguments.Select(a => a.Name).ToArray());
            Assert.Equal("Lib.Shapes.IShape", repository.GenericArguments[0].GenericParameterConstraints.Single().FullName);
            // The base type is a constructed generic over the type's own parameter, named TItem
            // rather than a concrete type.
            Assert.Equal("System.Collections.Generic.List`1[TItem]", repository.BaseType.FullName);
            Assert.Same(repository.GenericArguments[0], repository.BaseType.GenericArguments.Single());
            IMethodInfo keyOf = repository.Methods.Single();
            Assert.True(keyOf.IsAbstract && keyOf.Visibility == MetaDataVisibility.Protected);
            // KeyOf returns TKey, the second type parameter, hence position 1 (TItem is 0).
            Assert.Equal(1, keyOf.ReturnType.GenericParameterPosition);
        }

        /// <summary>
        /// Writes one line per element: its element type and name, then member visibility and
        /// flags, parameter direction and optionality, or array rank, each only when it applies.
        /// Children follow indented two more spaces. Two trees with equal output match in every
        /// detail this method prints.
        /// </summary>
        static void Dump(IElement element, StringBuilder text, string indent)
        {
            text.Append(indent).Append(element.ElementType).Append(' ').Append(element.Name);
            IMemberElement member = element as IMemberElement;
            if (member != null)
                text.Append(' ').Append(member.Visibility).Append(member.IsStatic ? " static" : "").Append(member.IsAbstract ? " abstract" : "").Append(member.IsVirtual ? " virtual" : "");
            if (element is IParameterElement)
                text.Append(' ').Append(((IParameterElement)element).Direction).Append(((IParameterElement)element).IsOptional ? " optional" : "");
            if (element is ITypeReferenceExpression && ((ITypeReferenceExpression)element).IsArrayType)
                text.Append(" rank ").Append(((ITypeReferenceExpression)element).Rank);
            text.AppendLine();
            // Elements without children report null here, so the recursion stops instead of
            // throwing.
            if (element.AllChildren != null)
                foreach (IElement child in element.AllChildren)
                    Dump(child, text, indent + "  ");
        }

        /// <summary>
        /// Attributes appear as children of the element they decorate and are picked out from
        /// AllChildren.
        /// </summary>
        static string[] AttributeNames(IElement element)
        {
            return element.AllChildren.Where(c => c.ElementType == LanguageElementType.Attribute).Select(c => c.Name).ToArray();
        }

        /// <summary>
        /// Dumps every root namespace in order, giving one string per model for whole-tree
        /// comparisons.
        /// </summary>
        static string Dump(MetaDataAssemblyModel model)
        {
            StringBuilder text = new StringBuilder();
            foreach (IElement element in model.RootElements)
                Dump(element, text, "");
            return text.ToString();
        }

        [Fact]
        public void ALibraryModelGivesItsNamespacesTypesAndMembersAndItsCacheReadsBackTheSame()
        {
            // The model is built from a bare reference with no solution, so Load reads the library
            // itself.
            MetaDataAssemblyModel model = new MetaDataAssemblyModel(new AssemblyReference(_Library));
            model.Load();

            // the namespaces as a tree; internal types are left out
            INamespaceElement lib = (INamespaceElement)model.RootElements.Cast<IElement>().Single();
            Assert.Equal("Lib", lib.Name);
            Assert.Empty(lib.Types);
            INamespaceElement shapes = (INamespaceElement)lib.Namespaces[0];
            Assert.Equal("Lib.Shapes", shapes.FullName);
            Assert.Equal(new[] { "Circle", "Color", "Helpers", "IShape", "Point", "Repository", "ShapeHandler", "TagAttribute" },
                shapes.Types.Cast<IElement>().Select(t => t.Name).OrderBy(n => n).ToArray());

            ITypeElement circle = (ITypeElement)model.FindElementByFullName("Lib.Shapes.Circle", true);
            Assert.Equal(LanguageElementType.Class, circle.ElementType);
            // Circle derives only from System.Object, which the model reports as no primary
            // ancestor.
            Assert.Null(circle.PrimaryAncestor);
            // Index 1 is IComparable<Circle>, after IShape. Its namespace hangs off BaseType, so
            // Lib.Shapes.Circle surfaces as Circle over Shapes.
            ITypeReferenceExpression comparable = circle.SecondaryAncestors[1];
            Assert.Equal("IComparable", comparable.Name);
            Assert.Equal("System", comparable.BaseType.Name);
            Assert.Equal("Circle", comparable.TypeArguments[0].Name);
            Assert.Equal("Shapes", comparable.TypeArguments[0].BaseType.Name);
            Assert.Equal(new[] { "DescriptionAttribute", "TagAttribute", "DefaultMemberAttribute" }, AttributeNames(circle));
            // accessors and internal members are left out, private ones of an inner type kept
            Assert.Equal(new[] { "Area", "Builder", "Changed", "Circle", "CompareTo", "Convert", "Item", "Kind", "Radius", "Scale", "Sides" },
                circle.Members.Cast<IElement>().Select(m => m.Name).OrderBy(n => n).ToArray());
            IMemberElement[] members = circle.Members.Cast<IMemberElement>().ToArray();
            Assert.True(((IMethodElement)members.Single(m => m.Name == "Circle")).IsConstructor);
            Assert.True(members.Single(m => m.Name == "Kind").IsStatic);
            Assert.Equal(LanguageElementType.Event, members.Single(m => m.Name == "Changed").ElementType);
            Assert.True(((IPropertyElement)members.Single(m => m.Name == "Item")).IsIndexed);
            ITypeElement builder = (ITypeElement)model.FindElementByFullName("Lib.Shapes.Circle.Builder", true);
            Assert.Same(circle, builder.Parent);
            // Adding an empty string turns a null name into "" before sorting. Ordinal order puts
            // capitals first: Builder (its constructor), Reset, then count.
            Assert.Equal(new[] { "Builder", "Reset", "count" }, builder.Members.Cast<IMemberElement>().Select(m => m.Name + "").OrderBy(n => n, StringComparer.Ordinal).ToArray());
            Assert.Equal(MemberVisibility.Protected, builder.Members.Cast<IMemberElement>().Single(m => m.Name == "Reset").Visibility);

            // a generic method: its type parameter, return type and parameters' directions and types
            IMethodElement convert = (IMethodElement)members.Single(m => m.Name == "Convert");
            Assert.Equal("T", convert.TypeParameters[0].Name);
            Assert.Equal("T", ((IHasType)convert).Type.Name);
            // Directions follow the parameters in order: plain, ref, out, then the params array.
            Assert.Equal(new[] { ArgumentDirection.In, ArgumentDirection.Ref, ArgumentDirection.Out, ArgumentDirection.ParamArray },
                Enumerable.Range(0, 4).Select(i => convert.Parameters[i].Direction).ToArray());
            Assert.Equal("Int32", convert.Parameters[1].Type.Name);
            ITypeReferenceExpression rest = convert.Parameters[3].Type;
            Assert.True(rest.IsArrayType);
            Assert.Equal("Object", rest.BaseType.Name);
            Assert.Equal(new[] { "ObsoleteAttribute" }, AttributeNames(convert));
            Assert.False(convert.IsExtensionMethod());
            Assert.True(((IMethodElement)members.Single(m => m.Name == "Scale")).Parameters[0].IsOptional);
            // The model does not treat get_Area as virtual, although reflection marks it virtual
            // and final.
            Assert.True(members.Single(m => m.Name == "Area").IsVirtual == false);

            // a generic type with a generic base built on its parameter; an abstract member
            ITypeElement repository = (ITypeElement)model.FindElementByFullName("Lib.Shapes.Repository`2", true);
            Assert.Equal(new[] { "TItem", "TKey" }, repository.TypeParameters.Cast<IElement>().Select(p => p.Name).ToArray());
            Assert.Equal("List", repository.PrimaryAncestor.Name);
            Assert.Equal("TItem", repository.PrimaryAncestor.TypeArguments[0].Name);
            Assert.True(repository.IsAbstract);
            IMemberElement keyOf = repository.Members.Cast<IMemberElement>().Single(m => m.Name == "KeyOf");
            Assert.True(keyOf.IsAbstract && keyOf.Visibility == MemberVisibility.Protected);
            Assert.Equal("TKey", ((IHasType)keyOf).Type.Name);

            // Only the declared values are listed; the enum's compiler-generated value field is
            // not a member.
            Assert.Equal(new[] { "Green", "Red" }, ((ITypeElement)model.FindElementByFullName("Lib.Shapes.Color", true)).Members.Cast<IElement>().Select(m => m.Name).OrderBy(n => n).ToArray());
            IDelegateElement handler = (IDelegateElement)model.FindElementByFullName("Lib.Shapes.ShapeHandler", true);
            Assert.Equal("shape", handler.Parameters[0].Name);
            Assert.Equal("IShape", handler.Parameters[0].Type.Name);
            // A delegate exposes its signature through Parameters, and none of its methods appear
            // as members.
            Assert.Empty(handler.Members);
            Assert.True(((IMemberElement)model.FindElementByFullName("Lib.Shapes.Helpers", true)).IsStatic);
            // Internal types cannot be found by name at all.
            Assert.Null(model.FindElementByFullName("Lib.Secret", true));

            // the binary cache (elements with a string table) reads back as the same tree
            string cache = Path.Combine(_Folder, "ShapesLib.cache");
            // The cache holds the elements with a string table. A second model reads it back
            // without calling Load.
            model.Write(cache);
            MetaDataAssemblyModel read = new MetaDataAssemblyModel(new AssemblyReference(_Library));
            read.Read(cache);
            string written = Dump(model);
            // This guards the comparison: an empty or shallow dump would make the equality below
            // trivially true.
            Assert.Contains("Parameter rest ParamArray", written);
            Assert.Equal(written, Dump(read));
        }

        [Fact]
        public void ASolutionsLibraryLoadsFromItsCacheUntilTheLibraryChanges()
        {
            SolutionElement solution = new SolutionElement(Path.Combine(_Folder, "Shapes.sln"));
            // The cache path depends on both the solution and the library, and the file is checked
            // for existence after the first load.
            string cache = AssemblyReferenceManager.Instance.GetAssemblyCachePath(solution, _Library);
            try
            {
                // Each call builds a fresh reference and parents it to the solution, so
                // AssemblyModel uses that solution's cache rather than a model from an earlier
                // call.
                Func<MetaDataAssemblyModel> load = () =>
                {
                    AssemblyReference reference = new AssemblyReference(_Library);
                    reference.SetParent(solution);
                    MetaDataAssemblyModel model = (MetaDataAssemblyModel)reference.AssemblyModel;
                    model.Load();
                    return model;
                };
                // the first load reads the library and writes the cache
                string first = Dump(load());
                Assert.True(File.Exists(cache), cache);
                // The cache's time is moved back an hour, so any rewrite becomes visible as a
                // changed write time.
                DateTime old = DateTime.Now.AddHours(-1);
                File.SetLastWriteTime(cache, old);
                // an unchanged library is served from the cache, which stays as it was
                Assert.Equal(first, Dump(load()));
                // An unchanged write time proves the second load only read the cache.
                Assert.Equal(old, File.GetLastWriteTime(cache));
                // a changed library is read again and its cache rewritten
                File.SetLastWriteTime(_Library, DateTime.Now.AddMinutes(1));
                Assert.Equal(first, Dump(load()));
                Assert.NotEqual(old, File.GetLastWriteTime(cache));
                // a cache cut short after its header is read again from the library
                using (FileStream stream = new FileStream(cache, FileMode.Open))
                    stream.SetLength(stream.Length / 2);
                Assert.Equal(first, Dump(load()));
                // so is a cache whose time was written under another culture
                File.SetLastWriteTime(_Library, new DateTime(2020, 12, 25, 10, 0, 0));
                // The thread culture is restored in finally so later tests are not affected.
                CultureInfo culture = Thread.CurrentThread.CurrentCulture;
                try
                {
                    Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
                    // This load writes the cache under one culture. The next load reads it under
                    // another, which must still give the same tree.
                    load();
                    Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                    Assert.Equal(first, Dump(load()));
                }
                finally
                {
                    Thread.CurrentThread.CurrentCulture = culture;
                }
            }
            finally
            {
                // Removes the solution's storage folder, which holds the cache, even when an
                // assertion fails.
                Directory.Delete(solution.GetStorageBasePath(), true);
            }
        }

        [Fact]
        public void ScopeOptionsLeaveOutWhatOtherAssembliesCannotReach()
        {
            // This option drops types and members that other assemblies cannot reach, such as the
            // internal Secret and the private Hidden. Private members inside a public nested type
            // are kept.
            IMetaDataScope scope = ScopeManager.FromFile(_Library, ScopeOptions.NoNonPublicElementsExceptInInner);
            Assert.DoesNotContain(scope.Module.Types, t => t.FullName == "Lib.Secret" || t.FullName == "Lib.Shapes.Circle+Hidden");
            ITypeInfo circle = Type(scope, "Lib.Shapes.Circle");
            Assert.DoesNotContain(circle.Methods, m => m.Name == "Internal");
            Assert.Equal(new[] { "Builder" }, circle.NestedTypes.Select(t => t.Name).ToArray());
            // inside an inner type private members stay
            Assert.Equal("count", Type(scope, "Lib.Shapes.Circle+Builder").Fields.Single().Name);
            // ... unless every non-public element goes
            IMetaDataScope strict = ScopeManager.FromFile(_Library, ScopeOptions.NoNonPublicElements);
            // With NoNonPublicElements, Builder's private field goes but its protected Reset
            // stays.
            ITypeInfo builder = Type(strict, "Lib.Shapes.Circle+Builder");
            Assert.Empty(builder.Fields);
            Assert.Equal("Reset", builder.Methods.Single().Name);
            // With no options even the internal method is present, so its absence above comes from
            // the option alone.
            Assert.Contains(Type(ScopeManager.FromFile(_Library, ScopeOptions.None), "Lib.Shapes.Circle").Methods, m => m.Name == "Internal");
        }

        [Fact]
        public void OpenScopesAreSharedUntilClosedAndAssembliesFoundByName()
        {
            IMetaDataScope first = ScopeManager.FromFile(_Library, ScopeOptions.None);
            // A second open of the same file with the same options returns the same scope object.
            Assert.Same(first, ScopeManager.FromFile(_Library, ScopeOptions.None));
            // The library is unsigned, so its display name carries PublicKeyToken=null, and the
            // lookup resolves it to the path it was opened from.
            Assert.Equal(_Library, ScopeManager.GetAssemblyPath("ShapesLib, Version=1.2.3.4, Culture=neutral, PublicKeyToken=null"));
            first.Close(true);
            Assert.True(first.IsClosed);
            // A closed scope throws ObjectDisposedException on use instead of returning stale
            // data.
            Assert.Throws<ObjectDisposedException>(() => first.Module.Types);
            IMetaDataScope second = ScopeManager.FromFile(_Library, ScopeOptions.None);
            Assert.NotSame(first, second);
            // a changed file is read afresh
            File.SetLastWriteTimeUtc(_Library, DateTime.UtcNow.AddMinutes(1));
            Assert.NotSame(second, ScopeManager.FromFile(_Library, ScopeOptions.None));

            // The core library's path is resolved from its full display name and must exist on
            // disk.
            string core = ScopeManager.GetAssemblyPath(typeof(object).Assembly.FullName);
            Assert.True(File.Exists(core), core);
            IMetaDataScope mscorlib = ScopeManager.FromFile(core, ScopeOptions.NoNonPublicElementsExceptInInner);
            ITypeInfo list = mscorlib.Module.FindType("System.Collections.Generic.List`1");
            // Types from one scope are shared objects, so List<T>'s base is the same instance that
            // FindType returns for Object.
            Assert.Same(mscorlib.Module.FindType("System.Object"), list.BaseType);
            Assert.Equal(MetaDataTypeKind.Struct, mscorlib.Module.FindType("System.Int32").Kind);
            // An unknown assembly name yields an empty string rather than an exception.
            Assert.Equal("", ScopeManager.GetAssemblyPath("No.Such.Library, Version=1.0.0.0"));

            string text = Path.Combine(_Folder, "notes.dll");
            File.WriteAllText(text, "not a library");
            // A file that is not a library fails with BadImageFormatException or a subclass, hence
            // ThrowsAny.
            Assert.ThrowsAny<BadImageFormatException>(() => ScopeManager.FromFile(text, ScopeOptions.None));
            Assert.Throws<FileNotFoundException>(() => ScopeManager.FromFile(Path.Combine(_Folder, "gone.dll"), ScopeOptions.None));
        }
    }
}
