namespace DevExpress.SolriNex.Common
{
	/// <summary>Progress shown while the loader walks its plug-ins (a splash screen or a console).</summary>
	public interface IFeedback
	{
		string SubTitle { get; set; }
		string Message { get; set; }
		void ClearSubTitle();
		void ClearMessage();
		void ClearProgress();
		void UpdateProgress(int position, int maximum);
	}
}
