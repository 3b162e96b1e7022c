namespace Wpf_VideoWall.SubPage.ColorTemp.WBAutoAdjustment
{
    /// <summary>
    /// Represent the delta data;
    /// </summary>
    public class ColorTemperatureDeltaData
    {
        /// <summary>
        /// Gets or sets the delta sx.
        /// </summary>
        /// <value>
        /// The delta sx.
        /// </value>
        public double DeltaSx { get; set; }

        /// <summary>
        /// Gets or sets the delta sy.
        /// </summary>
        /// <value>
        /// The delta sy.
        /// </value>
        public double DeltaSy { get; set; }

        /// <summary>
        /// Gets or sets the delta lv.
        /// </summary>
        /// <value>
        /// The delta lv.
        /// </value>
        public double DeltaLv { get; set; }
    }
}
