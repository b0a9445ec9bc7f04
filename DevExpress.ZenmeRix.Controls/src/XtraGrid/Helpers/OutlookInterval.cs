namespace DevExpress.ZenmeRix.Controls.XtraGrid.Helpers {
	/// <summary>
	/// Date buckets ordered from the oldest past, through Yesterday, Today and Tomorrow, to the
	/// farthest future; implicit values run from 0 upward, so numeric comparison follows this
	/// order.
	/// </summary>
	public enum OutlookInterval {
		Older,
		LastMonth,
		EarlierThisMonth,
		ThreeWeeksAgo,
		TwoWeeksAgo,
		LastWeek,
		PD0,
		PD1,
		PD2,
		PD3,
		PD4,
		PD5,
		PD6,
		Yesterday,
		Today,
		Tomorrow,
		D0,
		D1,
		D2,
		D3,
		D4,
		D5,
		D6,
		NextWeek,
		TwoWeeksAway,
		ThreeWeeksAway,
		LaterThisMonth,
		NextMonth,
		BeyondNextMonth
	}
}
