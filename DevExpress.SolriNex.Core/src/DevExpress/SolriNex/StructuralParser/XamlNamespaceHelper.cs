/*
 * Supplies the CLR namespaces that a XAML file brings into scope through its namespace
 * declarations. A static constructor builds a table from known XAML namespace URIs to lists of CLR
 * namespace names, once for the type. GetNameSpacesBeforePoint enumerates the HTML attributes of a
 * file. It yields the mapped lists for the default declaration or for URI-valued declarations,
 * plus the namespace named in each prefixed clr-namespace declaration. Results are produced lazily
 * and are not deduplicated, so a namespace can be yielded more than once.
 */
using System;
using System.Collections.Specialized;
using System.Collections;
using System.Collections.Generic;

namespace DevExpress.SolriNex.StructuralParser
{
    static internal class XamlNamespaceHelper
    {
        /// <summary>
        /// Keys are matched as exact, case-sensitive strings. The values are StringCollection
        /// lists.
        /// </summary>
        static Hashtable _MappedNamespaces;
        static XamlNamespaceHelper()
        {
            _MappedNamespaces = GetMappedNamespaces();
        }
       
        private static Hashtable GetMappedNamespaces()
        {
            Hashtable mappedNamespaces = new Hashtable();
                // Each getter builds a new collection, so the two presentation URIs map to equal
                // but separate lists. All six keys differ, so Hashtable.Add does not throw here.
                mappedNamespaces.Add("http://schemas.microsoft.com/netfx/2007/xaml/presentation", GetNetfxNamespaces());
            mappedNamespaces.Add("http://schemas.microsoft.com/winfx/2006/xaml/presentation", GetNetfxNamespaces());
            mappedNamespaces.Add("http://schemas.microsoft.com/winfx/2006/xaml", GetWinfxNamespaces());
            mappedNamespaces.Add("http://schemas.microsoft.com/winfx/2006/xaml/composite-font", GetFontNamespaces());
            mappedNamespaces.Add("http://schemas.microsoft.com/xps/2005/06", GetXpsNamespaces());
            mappedNamespaces.Add("http://schemas.microsoft.com/xps/2005/06/documentstructure", GetXpsDocNamespaces());

            return mappedNamespaces;

        }

        private static StringCollection GetNetfxNamespaces()
        {
            StringCollection Netfx_Namespaces = new StringCollection();
            Netfx_Namespaces.Add("System.Windows");
            Netfx_Namespaces.Add("System.Windows.Automation");
            Netfx_Namespaces.Add("System.Windows.Controls");
            Netfx_Namespaces.Add("System.Windows.Controls.Primitives");
            Netfx_Namespaces.Add("System.Windows.Data");
            Netfx_Namespaces.Add("System.Windows.Documents");
            Netfx_Namespaces.Add("System.Windows.Ink");
            Netfx_Namespaces.Add("System.Windows.Input");
            Netfx_Namespaces.Add("System.Windows.Media");
            Netfx_Namespaces.Add("System.Windows.Media.Animation");
            Netfx_Namespaces.Add("System.Windows.Media.Effects");
            Netfx_Namespaces.Add("System.Windows.Media.Imaging");
            Netfx_Namespaces.Add("System.Windows.Media.Media3D");
            Netfx_Namespaces.Add("System.Windows.Media.TextFormatting");
            Netfx_Namespaces.Add("System.Windows.Navigation");
            Netfx_Namespaces.Add("System.Windows.Shapes");

            return Netfx_Namespaces;
        }

        private static StringCollection GetWinfxNamespaces()
        {
            StringCollection Winfx_Namespaces = new StringCollection();

            Winfx_Namespaces.Add("System.Windows.Markup");

            return Winfx_Namespaces;
        }

        private static StringCollection GetFontNamespaces()
        {
            StringCollection font_Namespaces = new StringCollection();

            font_Namespaces.Add("System.Windows.Media");

            return font_Namespaces;
        }

        /// <summary>
        /// The same list as the presentation set, except that System.Windows.Controls and
        /// System.Windows.Ink are absent.
        /// </summary>
        private static StringCollection GetXpsNamespaces()
        {
            StringCollection Xps_Namespaces = new StringCollection();
            Xps_Namespaces.Add("System.Windows");
            Xps_Namespaces.Add("System.Windows.Automation");
            Xps_Namespaces.Add("System.Windows.Controls.Primitives");
            Xps_Namespaces.Add("System.Windows.Data");
            Xps_Namespaces.Add("System.Windows.Documents");
            Xps_Namespaces.Add("System.Windows.Input");
            Xps_Namespaces.Add("System.Windows.Media");
            Xps_Namespaces.Add("System.Windows.Media.Animation");
            Xps_Namespaces.Add("System.Windows.Media.Effects");
            Xps_Namespaces.Add("System.Windows.Media.Imaging");
            Xps_Namespaces.Add("System.Windows.Media.Media3D");
            Xps_Namespaces.Add("System.Windows.Media.TextFormatting");
            Xps_Namespaces.Add("System.Windows.Navigation");
            Xps_Namespaces.Add("System.Windows.Shapes");

            return Xps_Namespaces;
        }

        private static StringCollection GetXpsDocNamespaces()
        {
            StringCollection XpsDoc_Namespaces = new StringCollection();
            XpsDoc_Namespaces.Add("System.Windows.Documents.DocumentStructures");
            return XpsDoc_Namespaces;
        }

        private static bool IsContainsClrNamespace(HtmlAttribute attr)
        {
            // Matches case-sensitively anywhere in the value.
            return (attr.Value.IndexOf("clr-namespace:") != -1);
        }

        private static bool IsContainsHttp(HtmlAttribute attr)
        {
            // Matches "http:" anywhere in the value, ignoring case. A value starting with "https:"
            // does not match.
            return (attr.Value.ToLower().Contains("http:")) ;
        }

        /// <summary>
        /// Takes the text after the first colon, up to the first semicolon if there is one. For
        /// "clr-namespace:A.B;assembly=C" the colon is at 13 and the semicolon at 17, so
        /// Substring(14, 3) gives "A.B". Without a semicolon, "clr-namespace:A.B" also gives "A.B".
        /// </summary>
        private static string GetNamespaceFromLink(string LinkValue)
        {
            if (LinkValue.IndexOf(";") == -1)
                return LinkValue.Substring(LinkValue.IndexOf(":") + 1);
            return LinkValue.Substring(LinkValue.IndexOf(":") + 1, LinkValue.IndexOf(";")-LinkValue.IndexOf(":")-1);
        }

        private static bool IsContainsXmlns(HtmlAttribute attr)
        {
            // Assumes the name has at least six characters. The caller first checks that it is
            // longer than six.
            return (attr.Name.Substring(0, 6).ToLower() == "xmlns:");
        }

        public static IEnumerable<string> GetNameSpacesBeforePoint(LanguageElement file)
        {
            // A null file yields nothing, because the iterator simply ends.
            if (file != null)
            {
                ElementEnumerable elements = new ElementEnumerable(file, LanguageElementType.HtmlAttribute, true);
                foreach (HtmlAttribute attr in elements)
                {
                    // A default xmlns, or any value containing "http:", is looked up with the raw
                    // value as key. A URI that differs in case or carries extra text therefore
                    // yields nothing.
                    if (attr.Name.ToLower() == "xmlns" ||
                       XamlNamespaceHelper.IsContainsHttp(attr))
                    {
                        StringCollection _namespaces = XamlNamespaceHelper._MappedNamespaces[attr.Value] as StringCollection;
                        if (_namespaces != null)
                        {
                            foreach (string Str in _namespaces)
                                yield return Str;
                        }
                    }

                    // A prefixed declaration with a clr-namespace value yields only the namespace
                    // part. A bare "xmlns:" of exactly six characters is left out.
                    if (attr.Name.Length > 6 && XamlNamespaceHelper.IsContainsXmlns(attr) && XamlNamespaceHelper.IsContainsClrNamespace(attr))
                    {
                        yield return XamlNamespaceHelper.GetNamespaceFromLink(attr.Value);
                    }
                }
            }
        }
    }
}
