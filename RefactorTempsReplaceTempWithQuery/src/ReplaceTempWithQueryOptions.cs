/*
 * Holds two boolean options for the replace-temp-with-query refactoring, stored in private fields
 * behind plain get/set properties, and both start as true.
 */
namespace Refactor_Temps.ReplaceTempWithQuery
{
    public class ReplaceTempWithQueryOptions
    {
        private bool _TypeScopeUniqueName;
        private bool _MemberScopeUniqueName;

        public ReplaceTempWithQueryOptions()
        {
            // Delegating to ResetToDefaults keeps a new instance and a later reset on the same
            // values.
            ResetToDefaults();
        }
        
        public void ResetToDefaults()
        {
            TypeScopeUniqueName = true;
            MemberScopeUniqueName = true;
        }

        public bool TypeScopeUniqueName
        {
            get { return _TypeScopeUniqueName; }
            set { _TypeScopeUniqueName = value; }
        }

        public bool MemberScopeUniqueName
        {
            get { return _MemberScopeUniqueName; }
            set { _MemberScopeUniqueName = value; }
        }
    }
}
