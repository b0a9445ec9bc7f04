/*
 * Names the scheduler skin elements and two offset options, and gets the Scheduler skin by passing
 * the provider to SkinManager.Default with SkinProductId.Scheduler. Each field holds a plain
 * static string whose value is the field name without its Skin or Opt prefix.
 */
namespace DevExpress.Skins {
	/// <summary>
	/// Summary description for SchedulerSkins.
	/// </summary>
	public class SchedulerSkins {
		public static Skin GetSkin(ISkinProvider provider) { return SkinManager.Default.GetSkin(SkinProductId.Scheduler, provider); }

		#region skins
		public static string SkinHeader = "Header";
		public static string SkinHeaderVertical = "HeaderVertical";
		public static string SkinHeaderSelected = "HeaderSelected";
		public static string SkinHeaderAlternate = "HeaderAlternate";
		public static string SkinHeaderAlternateSelected = "HeaderAlternateSelected";
		public static string SkinDefaultTimeLine = "DefaultTimeLine";
		public static string SkinRulerHeader = "RulerHeader";
		public static string SkinRuler = "Ruler";
		public static string SkinRulerHourLine = "RulerHourLine";
		public static string SkinRulerMinLine = "RulerMinLine";
		public static string SkinGroupSeparatorVertical = "GroupSeparatorVertical";
		public static string SkinGroupSeparatorHorizontal = "GroupSeparatorHorizontal";
		public static string SkinAllDayArea = "AllDayArea";
		public static string SkinAllDayAreaSelected = "AllDayAreaSelected";
		public static string SkinAppointmentBorder = "AppointmentBorder";
		public static string SkinAppointment = "Appointment";
		public static string SkinCurrentTimeIndicator = "CurrentTimeIndicator";
		public static string SkinBorder = "Border";
		public static string SkinMoreButton = "MoreButton";
		public static string SkinUpperLeftCorner = "UpperLeftCorner";
		public static string SkinCellBorder = "CellBorder";

		/// <summary>
		/// These two share the region with the element names, but their Opt prefix sets them apart,
		/// and they differ from each other only in Horz and Vert.
		/// </summary>
		public static string OptHeaderRequireHorzOffset = "HeaderRequireHorzOffset";
		public static string OptHeaderRequireVertOffset = "HeaderRequireVertOffset";
		#endregion
	}
}
