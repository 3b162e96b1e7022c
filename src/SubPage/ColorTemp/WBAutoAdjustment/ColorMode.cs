namespace Wpf_VideoWall.SubPage.ColorTemp.WBAutoAdjustment 
{
    /// <summary>
    /// Represent the color mode in which the white balance will be performned.
    /// </summary>
    public static class ColorMode 
    {
        /// <summary>
        /// Gets the cool color mode.
        /// </summary>
        /// <value>
        /// The cool.
        /// </value>
        public static int Cool { get; } = 0;

        /// <summary>
        /// Gets the normal.
        /// </summary>
        /// <value>
        /// The normal.
        /// </value>
        public static int Normal { get; } = 1;

        /// <summary>
        /// Gets the warm.
        /// </summary>
        /// <value>
        /// The warm.
        /// </value>
        public static int Warm { get; } = 2;

        /// <summary>
        /// Gets the user.
        /// </summary>
        /// <value>
        /// The user.
        /// </value>
        public static int User { get; } = 3;
    }
}
