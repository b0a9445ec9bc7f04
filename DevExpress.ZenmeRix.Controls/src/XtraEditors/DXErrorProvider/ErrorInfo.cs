/*
 * Holds one error message and its severity for a named property; the text and severity can be
 * changed after construction, but the name cannot.
 */
namespace DevExpress.ZenmeRix.Controls.XtraEditors.DXErrorProvider {
	public class ErrorInfo {
		string errorText;
		ErrorType errorType;
		string propertyName;
		public ErrorInfo() {
			errorText = null;
			errorType = ErrorType.Default;
		}
		/// <summary>
		/// Chains to the parameterless constructor, so the error text starts null and the type
		/// starts as Default.
		/// </summary>
		public ErrorInfo(string propertyName) : this() {
			this.propertyName = propertyName;
		}
		public ErrorInfo(string propertyName, string errorText, ErrorType errorType) {
			this.propertyName = propertyName;
			this.errorText = errorText;
			this.errorType = errorType;
		}
		public string PropertyName { get { return propertyName; } }
		public string ErrorText {
			get { return errorText; }
			set { errorText = value; }
		}
		public ErrorType ErrorType {
			get { return errorType; }
			set { errorType = value; }
		}
	}
}
