/*
 * Declares the enumerations nested in EnumTypeData for gain channels, color temperature presets,
 * initial values, measure modes and serial commands, so callers name them as
 * EnumTypeData.MeasureMode and so on.
 */
namespace Wpf_VideoWall.Model
{
    public class EnumTypeData
    {
        public enum ColorTempGain
        {
            Red, Green, Blue
        }
        public enum ColorTempNCW
        {
            Cool, Normal, Warm, User
        }

        public enum InitValue
        {
            DefaultValue, AverageVaule,            
        }

        /// <summary>
        /// Calibration of one panel, or of panel after panel toward a target (M_ModelType 0/1).
        /// </summary>
        public enum MeasureMode
        {
            Single, Target
        }

        /// <summary>
        /// No member sets an explicit value, so each takes its position in the declaration:
        /// INPUT_SOURCE_com is 0 and AUTO_ADJUST_MODE_com is 16, and inserting a member renumbers
        /// every one after it.
        /// </summary>
        public enum RS232_CMD
        {
            INPUT_SOURCE_com,
            TEMPERATURE_com,
            R_GAIN_com,
            G_GAIN_com,
            B_GAIN_com,
            R_OFFSET_com,
            G_OFFSET_com,
            B_OFFSET_com,
            COPY_TO_All_SOURCE_com,
            ADC_CALIBRATION_com,
            WHITE_PATTERN_com,
            GET_RGB_GAIN_DATA_com,
            SET_RGB_GAIN_VALUE_com,
            R_GAIN_VALUE_com,
            G_GAIN_VALUE_com,
            B_GAIN_VALUE_com,
            AUTO_ADJUST_MODE_com,
        }
    }
}
