using System.Collections.Generic;

namespace Wpf_VideoWall.SubPage.ColorTemp.WBAutoAdjustment
{
    /// <summary>
    /// Represent configuration data for White Balance adjustment.
    /// </summary>
    public class WbAdjustConfig
    {
        // ReSharper disable once InconsistentNaming
        public IEnumerable<int> _adjustIdList;

        /// <summary>
        /// Gets or sets the target color mode in which the adjustment will be performed.
        /// </summary>
        /// <value>
        /// The target color mode.
        /// </value>
        public int ColorMode { get; set; }

        /// <summary>
        /// Gets or sets list of attributes to be adjusted.
        /// </summary>
        /// <value>
        /// List of adjust item ids.
        /// </value>
        public IEnumerable<int> AdjustIdList
        {
            // Returns the same field the public _adjustIdList exposes, so a write through either
            // is seen by both.
            get => _adjustIdList;
            set => _adjustIdList = value;
        }

        /// <summary>
        /// Gets or sets the target color coordinate - Sx.
        /// </summary>
        /// <value>
        /// The target color coordinate - Sx.
        /// </value>
        public double Sx { get; set; }

        /// <summary>
        /// Gets or sets the target color coordinate - Sy.
        /// </summary>
        /// <value>
        /// The target color coordinate - Sy.
        /// </value>
        public double Sy { get; set; }

        /// <summary>
        /// Gets or sets the target luminosity (Lv).
        /// </summary>
        /// <value>
        /// The target luminosity (Lv).
        /// </value>
        public double Lv { get; set; }

        /// <summary>
        /// Gets or sets the target luminosity value mode - x or %.
        /// </summary>
        /// <value>
        /// The target luminosity mode.
        /// </value>
        public LvMode LvTargetMode { get; set; }

        /// <summary>
        /// Gets or sets the xy error range.
        /// </summary>
        /// <value>
        /// The error range of xy coordinate (already as diff value).
        /// </value>
        public double XYErrorRange { get; set; }

        /// <summary>
        /// Gets or sets the lv error range.
        /// </summary>
        /// <value>
        /// The error range of Lv (diff).
        /// </value>
        public double LvErrorRange { get; set; }

        /// <summary>
        /// Gets or sets the Lv error range mode - x or %.
        /// </summary>
        /// <value>
        /// The Lv error range mode.
        /// </value>
        public LvMode LvErrorRangeMode { get; set; }

        /// <summary>
        /// Gets or sets the color delta data. The default value will be set from color configuration parameters at runtime.
        /// </summary>
        /// <value>
        /// The color temperature delta data.
        /// </value>
        public ColorTemperatureDeltaData ColorDeltaData { get; set; }

        /// <summary>
        /// Gets or sets the options for this adjustment.
        /// </summary>
        /// <value>
        /// The WB adjustment options.
        /// </value>
        public WBAutoAdjustmentOptions Options { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="WbAdjustConfig"/> class.
        /// </summary>
        public WbAdjustConfig()
        {
            // -1 is outside the values defined in ColorMode (0 to 3), so a config built with this
            // constructor alone carries no usable colour mode until one is assigned.
            ColorMode = -1;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WbAdjustConfig"/> class.
        /// </summary>
        /// <param name="colorMode">The target color mode.</param>
        /// <param name="sx">The target Sx.</param>
        /// <param name="sy">The target Sy.</param>
        /// <param name="lv">The target Lv.</param>
        /// <param name="xyErrorRange">The error range of xy coordinate.</param>
        /// <param name="lvErrorRange">The error range of Lv.</param>
        /// <param name="lvTargetMode">The target Lv mode. x or % </param>
        /// <param name="lvErrorRangeMode">The Lv error range mode. x or %</param>
        public WbAdjustConfig(int colorMode, double sx, double sy, double lv, double xyErrorRange, double lvErrorRange,
            LvMode lvTargetMode, LvMode lvErrorRangeMode) :
            this()
        {
            // Sx, Sy and Lv are the target the adjustment aims for; XYErrorRange is already a
            // difference, so a measured x of 0.285 against a target of 0.280 with range 0.003 is
            // out of tolerance.
            ColorMode = colorMode;
            Sx = sx;
            Sy = sy;
            Lv = lv;
            XYErrorRange = xyErrorRange;
            LvErrorRange = lvErrorRange;
            // The two modes are independent: the Lv target can be given in one unit while its
            // error range is given in the other.
            LvTargetMode = lvTargetMode;
            LvErrorRangeMode = lvErrorRangeMode;

            // default value for _adjustIdList and ColorDeltaData
            _adjustIdList = new List<int>();
            // Both collections are created here rather than in the parameterless constructor, so a
            // config built with that one keeps AdjustIdList, ColorDeltaData and Options null and
            // callers must check them.
            ColorDeltaData = new ColorTemperatureDeltaData();
        }
    }
}
