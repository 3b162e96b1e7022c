/*
 * Plain data with public get/set properties and an implicit parameterless constructor, the shape
 * XmlSerializer needs to write each target row and read it back.
 */
namespace Wpf_VideoWall.Model
{
    /// <summary>
    /// One colour-temperature target row of ColorCal_Std.xml.
    /// </summary>
    public class ColorAdjustModel
    {
        public int ID { get; set; }
        public int C_ColorTemp_x { get; set; }
        public int C_ColorTemp_y { get; set; }
        public int C_ColorTemp_lv { get; set; }
        public string C_ColorError_xy { get; set; }
        public string C_ColorError_lv { get; set; }
        public bool C_ColorError { get; set; }
    }
}
