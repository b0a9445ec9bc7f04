namespace Refactor_ExtractScript
{
    partial class ExractScriptPlugIn
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.rpExtractScript = new DevExpress.Refactor.Core.RefactoringProvider(this.components);            
            ((System.ComponentModel.ISupportInitialize)(this.rpExtractScript)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
             // 
            // rpExtractScript
            // 
            this.rpExtractScript.ActionHintText = "";
            this.rpExtractScript.AutoActivate = true;
            this.rpExtractScript.AutoUndo = false;
            this.rpExtractScript.Description = "$Extracts Java script code to external file.";
            this.rpExtractScript.ProviderName = "$Extract Script";
            this.rpExtractScript.Register = true;
            this.rpExtractScript.LanguageSupported += new DevExpress.SolriNex.Core.LanguageSupportedEventHandler(this.rpExtractScript_LanguageSupported);
            this.rpExtractScript.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpExtractScript_Apply);
            this.rpExtractScript.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.rpExtractScript_HidePreview);
            this.rpExtractScript.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpExtractScript_CheckAvailability);
            this.rpExtractScript.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpExtractScript_PreparePreview);  
            base.EditorPaintForeground += new DevExpress.SolriNex.Core.EditorPaintEventHandler(this.ExractScriptPlugIn_EditorPaintForeground);

            ((System.ComponentModel.ISupportInitialize)(this.rpExtractScript)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }
        #endregion

        private DevExpress.Refactor.Core.RefactoringProvider rpExtractScript;
    }
}
