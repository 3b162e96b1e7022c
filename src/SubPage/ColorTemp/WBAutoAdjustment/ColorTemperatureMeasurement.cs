/*
 * Takes readings from the shared color meter and uses them to find the drive level at which a
 * single primary stops changing. ColorTemperatureMeasurement waits a set delay, reads the meter,
 * moves the old readings into the Prev properties and rounds sx, sy and Lv.
 * RGBSaturationPointMeasurement drives one channel to a level, holds the other two at BaseValue,
 * takes a reading, caches it per level, and binary-searches a range for the lowest level whose
 * reading matches the top of the range. Red is judged by sx, green by Lv and blue by sy.
 */
using System;
using System.Collections.Generic;
using Wpf_VideoWall.Color_Analyzer.Color_Adjust;
using Wpf_VideoWall.Model;
using Wpf_VideoWall.ViewModel;

namespace Wpf_VideoWall.SubPage.ColorTemp.WBAutoAdjustment
{
    /// <summary>
    /// 色温测量仪
    /// </summary>
    public class ColorTemperatureMeasurement
    {
        public IColorMeter ColorAnalyzer { get { return MainViewInfo.ColorMeter; } }

        /// <summary>
        /// 获取/获得 X轴
        /// </summary>
        public double Sx { get; private set; }

        /// <summary>
        /// 获取/获得 Y轴
        /// </summary>
        public double Sy { get; private set; }

        /// <summary>
        /// 获取/获得 亮度
        /// </summary>
        public double Lv { get; private set; }

        /// <summary>
        /// 获取/获得色温
        /// </summary>
        public int T { get; private set; }

        /// <summary>
        /// 获取/获得 上一次的X轴
        /// </summary>
        public double PrevSx { get; private set; }

        /// <summary>
        /// 获取/获得 上一次的Y轴
        /// </summary>
        public double PrevSy { get; private set; }

        /// <summary>
        /// 获取/获得 上一次的亮度
        /// </summary>
        public double PrevLv { get; private set; }

        /// <summary>
        /// 获取/获得 上一次的色温
        /// </summary>
        public int PrevT { get; private set; }

        /// <summary>
        /// 获取/获得 最新的测量数据
        /// </summary>
        public ColorMeasureData MeasureData { get; set; }

        /// <summary>
        /// 获取/设置 数字进位数
        /// </summary>
        public byte DigitCarryNum { get; set; }

        /// <summary>
        /// 获取/设置 Lv的判定精度
        /// </summary>
        public int LvMeasurementPrecision { get; set; }

        /// <summary>
        /// 获取/设置延迟测量的时间，毫秒为单位
        /// </summary>
        public int MeasurementDelay { get; set; }

        /// <summary>
        /// 构造一个色温测量仪
        /// </summary>
        public ColorTemperatureMeasurement()
        {
            // Fourth-decimal threshold for RoundSxSy: digits 7 to 9 round up, and 0 to 6 are cut
            // off.
            DigitCarryNum = 7;
        }

        /// <summary>
        /// 测量
        ///  
        /// 测量时可能发生的异常：
        ///   1. 测量仪未打开
        ///   2. 测量失败
        /// </summary>
        public void Measure()
        {
            if (!MainViewInfo.IsMeterOpen)
            {
                throw new Exception(CompoundSerivce.Instanse.GetCompoundString("Colormeter_notopened"));
            }

            // Blocks the calling thread before reading; MeasurementDelay is 0 unless set.
            System.Threading.Thread.Sleep(MeasurementDelay);

            try
            {
                MeasureData = ColorAnalyzer.GetMeterMeasure_Data();
            }
            catch (Exception ex)
            {
                throw new Exception(CompoundSerivce.Instanse.GetCompoundString("Measurement_fail"), ex);
            }

            // The previous values move over only after a successful read, so a failed measurement
            // leaves both current and previous readings unchanged.
            PrevSx = Sx;
            PrevSy = Sy;
            PrevLv = Lv;
            PrevT = T;

            try
            {
                // If RoundSxSy throws while formatting or parsing, the value falls back to
                // ordinary rounding to three decimals.
                Sx = RoundSxSy((float)MeasureData.sx);
            }
            catch (Exception)
            {
                Sx = Math.Round(MeasureData.sx, 3);
            }

            try
            {
                Sy = RoundSxSy((float)MeasureData.sy);
            }
            catch (Exception)
            {
                Sy = Math.Round(MeasureData.sy, 3);
            }

            // LvMeasurementPrecision defaults to 0, so Lv is rounded to a whole number unless it
            // is set.
            Lv = Math.Round(MeasureData.Lv, LvMeasurementPrecision);
        }

        /// <summary>
        /// 针对 Sx与Sy值的舍入
        ///  - 当小数点后第四位大于等于 DigitCarryNum 时四舍五入到第三位；反之截断到第三位
        /// </summary>
        private double RoundSxSy(float number)
        {
            // With one integer digit the text looks like "0.312700": characters 0 to 4 hold the
            // value to three decimals, and character 5 is the fourth decimal. For 0.3127 the digit
            // 7 reaches the default threshold and gives 0.313. For 0.3126 the digit 6 does not, so
            // "0.312" is parsed to 0.312.
            string strNumber = number.ToString("0.000000");

            if (byte.Parse(strNumber.Substring(5, 1)) >= DigitCarryNum)
            {
                return Math.Round(number, 3);
            }

            return double.Parse(strNumber.Substring(0, 5));
        }
    }

    /// <summary>
    /// 基色的枚举
    /// </summary>
    public static class RGB
    {
        /// <summary>
        /// 红基色
        /// </summary>
        public static int Red { get { return RED_COLOR; } }

        /// <summary>
        /// 绿基色
        /// </summary>
        public static int Green { get { return GREEN_COLOR; } }

        /// <summary>
        /// 蓝基色
        /// </summary>
        public static int Blue { get { return BLUE_COLOR; } }

        /// <summary>
        /// Channel indices that decide which SetRGB argument is varied and which reading is
        /// compared.
        /// </summary>
        private static readonly int RED_COLOR = 0;

        private static readonly int GREEN_COLOR = 1;

        private static readonly int BLUE_COLOR = 2;
    }

    #region RGBSaturationPointMeasurement

    /// <summary>
    /// 基色调整起始点/饱和点的测量
    /// </summary>
    public class RGBSaturationPointMeasurement
    {
        int _targetGain;
        int _baseValue;
        ColorTemperatureMeasurement _measurement;
        /// <summary>
        /// Readings are keyed by level only, so a cached value reflects the TargetGain and
        /// BaseValue in force when it was taken. Each level is measured at most once per instance.
        /// </summary>
        Dictionary<int, double> _cache;
        IAdjustController _device;
        string _body;
        string _suffix;

        /// <summary>
        /// 获取/设置目标的基色
        /// </summary>
        public int TargetGain
        {
            get { return _targetGain; }
            set
            {
                // Assigning the same channel again skips the string lookup.
                if (value == _targetGain) return;

                _targetGain = value;

                if (value == RGB.Red)
                {
                    _body = CompoundSerivce.Instanse.GetCompoundString("j_ainjhsq6");
                    _suffix = CompoundSerivce.Instanse.GetCompoundString("xcbjhjsq9");
                }
                else if (value == RGB.Green)
                {
                    _body = CompoundSerivce.Instanse.GetCompoundString("rbfvptax8");
                    _suffix = CompoundSerivce.Instanse.GetCompoundString("bmx6suf7Nw");
                }
                else if (value == RGB.Blue)
                {
                    _body = CompoundSerivce.Instanse.GetCompoundString("cekw9Twp1w");
                    _suffix = CompoundSerivce.Instanse.GetCompoundString("fk7cxMFGfx");
                }
                else
                {
                    throw new Exception(CompoundSerivce.Instanse.GetCompoundString("general_wrongparams_value"));
                }
            }
        }

        /// <summary>
        /// 获取/设置 另外两个基色的值
        /// </summary>
        public int BaseValue
        {
            get { return _baseValue; }
            set { _baseValue = value; }
        }

        /// <summary>
        /// 构造一个基色调整起始点/饱和点的测量
        /// </summary>
        public RGBSaturationPointMeasurement(IAdjustController device, int targetGain, int baseValue)
        {
            _cache = new Dictionary<int, double>();
            _device = device;
            _measurement = new ColorTemperatureMeasurement();
            // Measurement calls SetRGB and then Measure, which sleeps first, so each reading comes
            // 200 ms after the new level is applied.
            _measurement.MeasurementDelay = 200;

            TargetGain = targetGain;
            BaseValue = baseValue;
        }

        /// <summary>
        /// 测量x到y的某个数值对应的Sx、Lv或Sy数值
        /// </summary>
        public int Measure(int start, int end)
        {
            // Binary search that assumes readings change below the saturation level and stay
            // within IsEqual tolerance from there up to end; it returns the lowest such level. For
            // 0–255 it probes 127 and continues in 0–127 if that matches 255, otherwise in
            // 127–255, until two adjacent levels remain.
            if (start > end)
            {
                throw new ArgumentException(CompoundSerivce.Instanse.GetCompoundString("RGBSaturationPointMeasurement-Measure-Exception01"));
            }
            if (start == end)
            {
                return start;
            }

            if (start == end - 1)
            {
                // With two adjacent levels, start is returned when it already matches end;
                // otherwise end is the first matching level.
                if (this.IsEqual(Measurement(start), Measurement(end)))
                {
                    return start;
                }
                else
                {
                    return end;
                }
            }

            // The byte cast keeps middle correct only while levels stay within 0–255.
            var middle = (byte)(start + (end - start) / 2);
            double middleSxOrLv = Measurement(middle);

            // A match at middle means the flat region starts at or below middle, so the lower half
            // is kept with middle as its new top.
            if (this.IsEqual(middleSxOrLv, Measurement(end)))
            {
                return Measure(start, middle);
            }

            return Measure(middle, end);
        }

        /// <summary>
        /// 测量指定的数字对应的Sx、Lv或Sy数值，并缓存测量的结果
        /// </summary>
        private double Measurement(int level)
        {
            if (_cache.ContainsKey(level))
            {
                return _cache[level];
            }

            // Only the target channel takes level; the other two are held at BaseValue.
            if (TargetGain == RGB.Red)
            {
                _device.SetRGB(level, BaseValue, BaseValue);
            }
            else if (TargetGain == RGB.Green)
            {
                _device.SetRGB(BaseValue, level, BaseValue);
            }
            else if (TargetGain == RGB.Blue)
            {
                _device.SetRGB(BaseValue, BaseValue, level);
            }

            _measurement.Measure();

            double value;
            if (TargetGain == RGB.Red)
            {
                value = _measurement.Sx;
            }
            else if (TargetGain == RGB.Green)
            {
                value = _measurement.Lv;
            }
            else if (TargetGain == RGB.Blue)
            {
                value = _measurement.Sy;
            }
            else
            {
                throw new Exception(CompoundSerivce.Instanse.GetCompoundString("general_wrongparams_value"));
            }

            _cache[level] = value;
            return value;
        }

        /// <summary>
        /// 相等返回true
        /// </summary>
        private bool IsEqual(double prev, double current)
        {
            // Tolerances follow the reading precision: 0.001 is one step of the three-decimal sx
            // and sy, and 1 is one unit of Lv at the default whole-number rounding.
            if (TargetGain == RGB.Red)
            {
                return Math.Abs(prev - current) <= 0.001;
            }
            else if (TargetGain == RGB.Green)
            {
                return Math.Abs(prev - current) <= 1;
            }
            else if (TargetGain == RGB.Blue)
            {
                return Math.Abs(prev - current) <= 0.001;
            }

            throw new Exception(CompoundSerivce.Instanse.GetCompoundString("general_wrongparams_value"));
        }
    }

    #endregion RGBSaturationPointMeasurement
}
