/*
 * Stores four version parts, which no member changes after construction, so they can be shown as
 * text.
 */
namespace DevExpress.SolriNex.Common
{
	/// <summary>A product version; ToString gives "major.minor.build.revision".</summary>
	public class Version
	{
		int _Major;
		int _Minor;
		int _Build;
		int _Revision;

		public Version(int major, int minor, int build, int revision)
		{
			_Major = major;
			_Minor = minor;
			_Build = build;
			_Revision = revision;
		}
		public override string ToString()
		{
			// Parts print without padding, so new Version(1, 0, 12, 5) gives 1.0.12.5.
			return string.Format("{0}.{1}.{2}.{3}", _Major, _Minor, _Build, _Revision);
		}
	}
}
