namespace Wpf_VideoWall.SubPage.ColorTemp.WBAutoAdjustment
{
    /// <summary>
    /// Color temperature.
    /// </summary>
    public class ColorTemperature
    {
        /// <summary>
        /// Gets or sets the sx coordinate.
        /// </summary>
        /// <value>
        /// The sx coordinate.
        /// </value>
        public double Sx { get; set; }

        /// <summary>
        /// Gets or sets the sy coordinate.
        /// </summary>
        /// <value>
        /// The sy coordinate.
        /// </value>
        public double Sy { get; set; }

        /// <summary>
        /// Gets or sets the Lv (Luminance Value).
        /// </summary>
        /// <value>
        /// The Lv.
        /// </value>
        public double Lv { get; set; }

        /// <summary>
        /// Gets or sets the Temperature.
        /// </summary>
        /// <value>
        /// The T.
        /// </value>
        public int T { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ColorTemperature"/> class.
        /// </summary>
        public ColorTemperature()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ColorTemperature"/> class.
        /// </summary>
        /// <param name="sx">The sx.</param>
        /// <param name="sy">The sy.</param>
        /// <param name="lv">The lv.</param>
        /// <param name="t">The t.</param>
        public ColorTemperature(double sx, double sy, double lv, int t)
        {
            // The constructor stores its values as given and does not check that Sx and Sy fall in
            // a valid coordinate range.
            Sx = sx;
            Sy = sy;
            Lv = lv;
            // T is kept as an integer, so any fractional temperature is lost before it gets here.
            T = t;
        }
    }
}
