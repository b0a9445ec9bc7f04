/*###################################################*/
/* enumration of image list included in a solrinex package  LoaderWindow.GetImage() */
/*###################################################*/

namespace DevExpress.ZenmeRix.Diagnostics.Loader
{
	/// <summary>
	/// Список констант для получения томиков из пакетного листа
	/// </summary>
	public enum ImageType
	{
		Info = 0,
		Note,
		Warning,
		Error,
		Image,
		PlugIn,
		Options,
		Window,
		Assembly,
		Class,
		Enumeration,
		Blue,
		Cyan,
		Green,
		Lime,
		Magenta,
		Red,
		Violet,
		Yellow,
		Clock,
		CallStack,
		Method,
		Success,
		Failure,
		Font,
		SpecialEvent,
		RedArrowUp,
		FileVer,
		CloudVer,
		SecurityError,
		OptionsPage,
		ToolWindow,
		ViewPane
	}
}
