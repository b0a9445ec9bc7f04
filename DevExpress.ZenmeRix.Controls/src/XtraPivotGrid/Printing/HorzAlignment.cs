namespace DevExpress.ZenmeRix.Controls.XtraPivotGrid.Printing {
  public enum HorzAlignment {
    /// <summary>
    /// As the zero value, Default is what an unset field holds.
    /// </summary>
    Default,
    Near,
    Center,
    Far
  }
}
