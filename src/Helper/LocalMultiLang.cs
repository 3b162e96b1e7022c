/*
 * Turns a text key into the calibration or meter message for the current program language, read
 * from a fixed in-memory table; CompoundSerivce.GetCompoundString passes its keys straight through
 * to here.
 */
using System.Collections.Generic;
using Wpf_VideoWall.ViewModel;

namespace Wpf_VideoWall.Helper
{
    /// <summary>
    /// Calibration texts in the language of MainViewInfo.SoftLanguage
    /// (0 zh-CN, 1 en-US, 2 zh-HK, 3 ru-RU). An unknown key is given back as it is.
    /// </summary>
    public static class LocalMultiLang
    {
        /// <summary>
        /// Each array holds one text per language, indexed by the SoftLanguage value. A new key
        /// therefore needs its four entries in that order, or the languages it lacks fall back to
        /// the key.
        /// </summary>
        private static readonly Dictionary<string, string[]> texts = new Dictionary<string, string[]>
        {
            { "Status_Connect", new[] { "色彩分析仪已连接", "Meter connected", "色彩分析儀已連接", "Измеритель подключён" } },
            { "Status_NotConnect", new[] { "色彩分析仪未连接", "Meter not connected", "色彩分析儀未連接", "Измеритель не подключён" } },
            { "Cal_Display_Mode", new[] { "目标 x, y: ", "Target x, y: ", "目標 x, y: ", "Цель x, y: " } },
            { "Cal_Display_Lv", new[] { "  亮度: ", "  Lv: ", "  亮度: ", "  Lv: " } },
            { "Cal_Floating_Lv", new[] { " cd/m²", " cd/m²", " cd/m²", " кд/м²" } },
            { "Cal_File_Error", new[] { "色温标准文件读写失败", "Colour target file could not be read or written", "色溫標準文件讀寫失敗", "Ошибка файла целей" } },
            { "Colormeter_notopened", new[] { "色彩分析仪未打开", "The meter is not open", "色彩分析儀未打開", "Измеритель не открыт" } },
            { "Measurement_fail", new[] { "测量失败", "Measurement failed", "測量失敗", "Ошибка измерения" } },
            { "general_wrongparams_value", new[] { "参数值错误", "Wrong parameter value", "參數值錯誤", "Неверное значение" } },
            { "RGBSaturationPointMeasurement-Measure-Exception01", new[] { "饱和点测量参数错误", "Wrong saturation point parameters", "飽和點測量參數錯誤", "Неверные параметры точки насыщения" } },
        };

        public static string GetLocalLang(string key)
        {
            string[] text;
            // Both tests must pass. With SoftLanguage 1, "Measurement_fail" gives "Measurement
            // failed"; with SoftLanguage 4 or -1, or a key not in the table, the key itself comes
            // back. A null key makes TryGetValue throw.
            if (texts.TryGetValue(key, out text) && MainViewInfo.SoftLanguage >= 0 && MainViewInfo.SoftLanguage < text.Length)
            {
                return text[MainViewInfo.SoftLanguage];
            }
            return key;
        }
    }
}
