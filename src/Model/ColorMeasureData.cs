namespace Wpf_VideoWall.Model
{
    /// <summary>
    /// One meter reading: luminance and chromaticity x, y.
    /// </summary>
    public class ColorMeasureData
    {
        public double Lv { get; set; }
        public double sx { get; set; }
        public double sy { get; set; }
    }
}
