/*
 * Parser base that, while SetTokensCategory is on, gives each categorized token fetched by Get a
 * category from the subclass and appends it to SavedTokens.
 */
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.StructuralParser
{
    public abstract class TokenCategorizedParserBase : GeneratedParserBase
    {
        private TokenCollection _SavedTokens;
        private bool _SetTokensCategory;
        protected abstract TokenCategory GetTokenCategory(CategorizedToken token);
        protected override void Get()
        {
            base.Get();
            // The check runs after base.Get, so tokens read while the flag is off are never
            // categorized or saved, and turning it on later does not revisit them.
            if (_SetTokensCategory)
                if (la != null)
                    if (la is CategorizedToken)
                    {
                        CategorizedToken ct = la as CategorizedToken;
                        ct.Category = GetTokenCategory(ct);
                        SavedTokens.Add(ct);
                    }
        }
        public TokenCollection SavedTokens
        {
            get
            {
                // Created on first read, so SavedTokens never returns null.
                if (_SavedTokens == null)
                    _SavedTokens = new TokenCollection();
                return _SavedTokens;
            }
        }
        public bool SetTokensCategory
        {
            get { return _SetTokensCategory; }
            set { _SetTokensCategory = value; }
        }
    }
}
