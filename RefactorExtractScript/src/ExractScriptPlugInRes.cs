using DevExpress.SolriNex.Core;

namespace Refactor_ExtractScript
{
    partial class ExractScriptPlugIn
    {
        /// <summary>
        /// InitializeComponent must run first, since it creates rpExtractScript before the lines
        /// below use it.
        /// </summary>
        public ExractScriptPlugIn()
        {
            // Required for Visual Studio's Component Designer support
            InitializeComponent();
            rpExtractScript.EarlyExperience = true;            
            // Replaces the placeholder "$" captions set in the designer with the localized texts.
            LoadUserInterfaceText();
        }
        /// <summary>
        /// This function loads the User Interface Text (captions, descriptions, etc.)
        /// according the current ui language into plugin elements.
        /// </summary>
        public void LoadUserInterfaceText()
        {
            rpExtractScript.ProviderName = DevExpress.Refactor.Core.UI.ExtractScript.Name;
            this.rpExtractScript.Description = DevExpress.Refactor.Core.UI.ExtractScript.Description;
            rpExtractScript.ActionHintText = DevExpress.Refactor.Core.UI.ExtractScript.Name;
        }
    }
}
