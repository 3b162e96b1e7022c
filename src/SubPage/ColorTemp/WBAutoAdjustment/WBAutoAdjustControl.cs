/*
 * Automatically tunes a display panel's white balance by changing its red, green and blue gains
 * through an IAdjustController and reading x, y and Lv from a ColorTemperatureMeasurement after
 * each change. BeginAdjust walks the configured panel ids: for each it enters adjustment mode,
 * measures the full-white level, measures how far x, Lv and y move per gain step (once per
 * instance), runs BeginAdjustCore for the configured color mode, copies the result to all sources
 * and leaves adjustment mode. AdjustToColorTemperature adjusts brightness with green, then y with
 * blue, then x with red, repeating until all three are within tolerance. The adjustment steps
 * share the working gains in _red_cool, _green_cool and _blue_cool, write them with SetRGB and
 * raise DeviceRGBChanged after each change. The class is a singleton, so the step sizes and the
 * lazily measured saturation point stay cached from run to run.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using Wpf_VideoWall.Model;

namespace Wpf_VideoWall.SubPage.ColorTemp.WBAutoAdjustment
{
    public class WBAutoAdjustControl
    {
        /// <summary>
        ///     色溫量測物件。
        /// </summary>
        private readonly ColorTemperatureMeasurement _measurement;

        /// <summary>
        ///     底層調整控制器。
        /// </summary>
        private IAdjustController _device;

        /// <summary>
        ///     一次 WB 調整流程中因色彩飽和而重調的次數。
        /// </summary>
        private int _wbIterateCounter;

        /// <summary>
        ///     進階白平衡調整毎一階段開始時的色溫 x 值。
        /// </summary>
        private double _xStart;

        /// <summary>
        ///     進階白平衡調整毎一階段開始時的色溫 y 值。
        /// </summary>
        private double _yStart;

        /// <summary>
        ///     進階白平衡調整毎一階段開始時的亮度值。
        /// </summary>
        private double _LvStart;

        /// <summary>
        ///     面板的 x, y, Lv 每 LSB（gray scale 可調整範圍的邏輯最小值）的變化量。
        /// </summary>
        private ColorTemperatureDeltaData _colorTemperatureDeltaData;

        /// <summary>
        ///     調整時的原始亮度值。
        /// </summary>
        private double _originalLv;

        /// <summary>
        ///     進行彩色溫度調整前色輸出模式。
        /// </summary>
        private int _originalColorTemperature;

        /// <summary>
        ///     進行彩色溫度調整前的 RGB 值。
        /// </summary>
        private byte[,] _originalRGBValues;

        /// <summary>
        ///     紅(0)綠(1)藍(2)三色是否已經到達飽和的標追陣例。
        /// </summary>
        private byte[,] _saturationFlags = new byte[4, 3];

        /// <summary>
        ///     預設為 per-panel 調整之 Cool 的 Red 值。
        /// </summary>
        private int _red_cool;

        /// <summary>
        ///     預設為 per-panel 調整之 Cool 的 Green 值。
        /// </summary>
        private int _green_cool;

        /// <summary>
        ///     預設為 per-panel 調整之 Cool 的 Blue 值。
        /// </summary>
        private int _blue_cool;

        /// <summary>
        ///     三原色灰姑根據亮度差異所算出來的調整百分比。
        /// </summary>
        private double _errorPercentage = 0.05;

        /// <summary>
        ///     用來儲存「飽和 RGB 值判斷」步驟所計數的次數的變數。
        /// </summary>
        private int? _countOfRGBSaturationDeterminationStep;

        /// <summary>
        /// Created on the first GetInstance call and kept afterwards, so _colorTemperatureDeltaData
        /// and the cached saturation point survive from one BeginAdjust call to the next and are
        /// measured only the first time they are needed.
        /// </summary>
        private static WBAutoAdjustControl _instance;

        /// <summary>
        ///     進行 WB 調整時的每一階段調整前準備工作的事件。
        /// </summary>
        public event Action WBAdjustmentProcessBegin;

        /// <summary>
        ///     進行 WB 調整後每一階段調整完成工作的事件。
        /// </summary>
        public event Action WBAdjustmentProcessComplete;

        /// <summary>
        ///     已完成最大亮度量測時，所發生的事件。
        /// </summary>
        public event Action<double> MaxLvMeasurementComplete;

        /// <summary>
        ///     開始三原色灰姑資料量測訣竅。
        /// </summary>
        public event Action StepLengthDataMeasurementBegin;

        /// <summary>
        ///     三原色灰姑資料量測訣竅已完成。
        /// </summary>
        public event Action StepLengthDataMeasurementComplete;

        /// <summary>
        ///     開始從來源將資料複製到其他來源接收端的訣竅。
        /// </summary>
        public event Action CopySourceRGBDataBegin;

        /// <summary>
        ///     從來源將資料複製到其他來源接收端的訣竅已完成。
        /// </summary>
        public event Action CopySourceRGBDataComplete;

        /// <summary>
        ///     裝置的 RGB 校正值改變時，所發生的事件。
        /// </summary>
        public event Action<int, int, int, int> DeviceRGBChanged;

        /// <summary>
        ///     每次調整的開始事件。
        /// </summary>
        public event Action<int> WBAdjustmentPhaseBegin;

        /// <summary>
        ///     目前是否已在進行彩色溫度調整？
        /// </summary>
        public bool AutoAdjusting { get; private set; }

        /// <summary>
        ///     最後一次量測所得的 x, y, Lv。
        /// </summary>
        public ColorMeasureData LastMeasureData { get { return _measurement.MeasureData; } }

        /// <summary>
        ///     進行調整時一次 WB 調整流程中因色彩飽和而重調的次數上限。
        /// </summary>
        public int SaturationCountUpperLimit { get; set; } = 2;

        /// <summary>
        ///     量測白色亮度時開關 Pattern 的延遲時間。
        /// </summary>
        public int ToggleWhitePatternDelay { get; set; } = 500;

        /// <summary>
        ///     進行 RGB 三原色灰姑量測時所使用的参考下限值。
        /// </summary>
        public int RGBStepLengthMeasurement_LowerBound { get; set; } = 118;

        /// <summary>
        ///     進行 RGB 三原色灰姑量測時所使用的参考上限值。
        /// </summary>
        public int RGBStepLengthMeasurement_UpperBound { get; set; } = 128;

        /// <summary>
        ///     進行「飽和 RGB 值判斷」時，若目前按下的值比此值還大則進行步驟而不量測。
        /// </summary>
        public int RGBSaturationCalculationTriggerPoint { get; set; } = 135;

        /// <summary>
        ///     進行「飽和 RGB 值判斷」時，初始與最後的按鍵量測的基礎值。
        /// </summary>
        public int RGBSaturationPointMeasurementBaseValue { get; set; } = 128;

        /// <summary>
        ///     進行「飽和 RGB 值判斷」時，進行步驟時的間隔起始值。
        /// </summary>
        public int RGBSaturationPointMeasurementIntervalStartValue { get; set; } = 130;

        /// <summary>
        ///     進行「飽和 RGB 值判斷」時，進行步驟時的間隔終止值。
        /// </summary>
        public int RGBSaturationPointMeasurementIntervalEndValue { get; set; } = 145;

        /// <summary>
        /// Returns the single shared instance, creating it on the first call.
        /// </summary>
        public static WBAutoAdjustControl GetInstance()
        {
            if (_instance == null)
            {
                _instance = new WBAutoAdjustControl();
            }

            return _instance;
        }

        /// <summary>
        /// Private, so GetInstance is the only way to get an instance. Only the measurement object
        /// is made here; _device is set by BeginAdjust, so the public
        /// MeasureColorTemperatureDeltaData relies on an earlier BeginAdjust having stored a
        /// device.
        /// </summary>
        private WBAutoAdjustControl()
        {
            _measurement = new ColorTemperatureMeasurement();
        }

        /// <summary>
        ///     進行 WB 調整，達到所設定的條件。
        /// </summary>
        /// <param name="config">當前彩色溫度調整的配置。</param>
        /// <param name="adjustTargetLv">調整的目標亮度值。</param>
        /// <param name="adjustmentOptions">調整選項。</param>
        [SuppressMessage("ReSharper", "RedundantAlwaysMatchSubpattern")]
        private void BeginAdjustCore(WbAdjustConfig config, double adjustTargetLv, WBAutoAdjustmentOptions adjustmentOptions)
        {
            // The stored gains come back as a table indexed [color mode, channel]; the row for the
            // configured mode supplies the starting working gains.
            var rgbValues = _device.GetRGB();
            // A null config returns before any mode switch or measurement, so no event is raised
            // and no gain is written.
            if (config == null)
            {
                return;
            }

            // _originalColorTemperature holds the color mode number, not a temperature; it is the
            // first argument of every DeviceRGBChanged event raised during this run.
            _originalColorTemperature = config.ColorMode;
            // Listeners learn which mode is about to be tuned before the panel is switched or
            // measured.
            WBAdjustmentPhaseBegin?.Invoke(_originalColorTemperature);

            // Target point for the run: x and y are checked against XYErrorRange, and Lv against
            // the band from CalculateErrorRange.
            var colorTemperatureValue = new ColorTemperature()
            {
                Sx = config.Sx,
                Sy = config.Sy,
                Lv = config.Lv
            };

            // Each branch switches the panel to its mode, takes a reading and loads that mode's
            // stored gains into the working fields. The Normal, Warm and User branches also write
            // them back with SetRGB, while the Cool branch only reports them. Despite the _cool
            // suffix, the working fields hold the gains of whichever mode is being tuned.
            if (config.ColorMode == ColorMode.Cool)
            {
                _device.SwitchColorMode(ColorMode.Cool);
                _measurement.Measure();
                _red_cool = rgbValues[ColorMode.Cool, RGB.Red];
                _green_cool = rgbValues[ColorMode.Cool, RGB.Green];
                _blue_cool = rgbValues[ColorMode.Cool, RGB.Blue];
                this.DeviceRGBChanged?.Invoke(this._originalColorTemperature, this._red_cool, this._green_cool, this._blue_cool);
            }
            else if (config.ColorMode == ColorMode.Normal)
            {
                _device.SwitchColorMode(ColorMode.Normal);
                _measurement.Measure();
                _red_cool = rgbValues[ColorMode.Normal, RGB.Red];
                _green_cool = rgbValues[ColorMode.Normal, RGB.Green];
                _blue_cool = rgbValues[ColorMode.Normal, RGB.Blue];
                _device.SetRGB(_red_cool, _green_cool, _blue_cool);
                this.DeviceRGBChanged?.Invoke(this._originalColorTemperature, this._red_cool, this._green_cool, this._blue_cool);
            }
            else if (config.ColorMode == ColorMode.Warm)
            {
                _device.SwitchColorMode(ColorMode.Warm);
                _measurement.Measure();
                _red_cool = rgbValues[ColorMode.Warm, RGB.Red];
                _green_cool = rgbValues[ColorMode.Warm, RGB.Green];
                _blue_cool = rgbValues[ColorMode.Warm, RGB.Blue];
                _device.SetRGB(_red_cool, _green_cool, _blue_cool);
                this.DeviceRGBChanged?.Invoke(this._originalColorTemperature, this._red_cool, this._green_cool, this._blue_cool);
            }
            else if (config.ColorMode == ColorMode.User)
            {
                _device.SwitchColorMode(ColorMode.User);
                _measurement.Measure();
                _red_cool = rgbValues[ColorMode.User, RGB.Red];
                _green_cool = rgbValues[ColorMode.User, RGB.Green];
                _blue_cool = rgbValues[ColorMode.User, RGB.Blue];
                _device.SetRGB(_red_cool, _green_cool, _blue_cool);
                this.DeviceRGBChanged?.Invoke(this._originalColorTemperature, this._red_cool, this._green_cool, this._blue_cool);
            }

            // regardlessOfLv counts the retries made so far. At 0 the brightness target is part of
            // the goal; above 0 only x and y must converge.
            var isMeasurementComplete = false;
            var regardlessOfLv = 0;

            // Each pass measures and exits if x, y and Lv are all in tolerance. Otherwise it runs
            // one AdjustToColorTemperature attempt and leaves the loop on success, or throws once
            // retries are used up.
            while (true)
            {
                // The reading reflects the gains left by the previous pass, so a retry that
                // already converged ends here without adjusting again.
                _measurement.Measure();

                var allOpIsCompleted = true;

                if (!IsInRange(
                    _measurement.Sx, colorTemperatureValue.Sx, config.XYErrorRange))
                {
                    allOpIsCompleted = false;
                }

                if (!IsInRange(
                    _measurement.Sy, colorTemperatureValue.Sy, config.XYErrorRange))
                {
                    allOpIsCompleted = false;
                }

                // The Lv band is derived from adjustTargetLv, but the target is config.Lv.
                // Example: Percentage mode, LvErrorRange 0.05 and adjustTargetLv 400 give a band
                // of 20, so with config.Lv 300 readings from 280 to 320 pass.
                if (!IsInRange(
                        _measurement.Lv, colorTemperatureValue.Lv, CalculateErrorRange(config, adjustTargetLv), adjustmentOptions))
                {
                    allOpIsCompleted = false;
                }

                if (allOpIsCompleted)
                {
                    isMeasurementComplete = true;
                    break;
                }

                if (IsAdjustmentOptionEnabled(adjustmentOptions, WBAutoAdjustmentOptions.OptimizeGGain) && regardlessOfLv == 0)
                {
                    isMeasurementComplete = AdjustGreenGain(colorTemperatureValue, config.XYErrorRange, CalculateErrorRange(config, adjustTargetLv), adjustmentOptions);
                    if (isMeasurementComplete)
                    {
                        break;
                    }

                    _red_cool = rgbValues[config.ColorMode, RGB.Red];
                    _green_cool = rgbValues[config.ColorMode, RGB.Green];
                    _blue_cool = rgbValues[config.ColorMode, RGB.Blue];
                    _device.SetRGB(_red_cool, _green_cool, _blue_cool);
                    this.DeviceRGBChanged?.Invoke(this._originalColorTemperature, this._red_cool, this._green_cool, this._blue_cool);
                    _measurement.Measure();
                }

                // The first pass chases the brightness target as well. Later passes add
                // RegardlessOfLv, which skips AdjustToTargetBrightness and makes every Lv range
                // check return true.
                if (regardlessOfLv == 0)
                {
                    isMeasurementComplete = AdjustToColorTemperature(colorTemperatureValue, config.XYErrorRange, CalculateErrorRange(config, adjustTargetLv), adjustmentOptions);
                }
                else
                {
                    // The OR adds RegardlessOfLv while keeping every other option that was set.
                    var adjOpts = adjustmentOptions | WBAutoAdjustmentOptions.RegardlessOfLv;
                    isMeasurementComplete = AdjustToColorTemperature(colorTemperatureValue, config.XYErrorRange, CalculateErrorRange(config, adjustTargetLv), adjOpts);
                }

                if (isMeasurementComplete)
                {
                    break;
                }

                // A failure in Specific brightness mode ends the whole run through an exception,
                // which BeginAdjust passes on. Any other mode retries without the brightness target,
                // at most SaturationCountUpperLimit times.
                if (config.LvTargetMode == LvMode.Specific || regardlessOfLv >= SaturationCountUpperLimit)
                {
                    throw new Exception();
                }

                // Before the retry the current working gains are written back and reported. They
                // are not reset to the stored values, so the next pass starts where the failed one
                // stopped. With the default limit of 2, a non-Specific run makes at most three
                // attempts.
                regardlessOfLv += 1;
                _device.SetRGB(_red_cool, _green_cool, _blue_cool);
                this.DeviceRGBChanged?.Invoke(this._originalColorTemperature, this._red_cool, this._green_cool, this._blue_cool);
            }
        }

        /// <summary>
        ///     調整到目標的色溫。
        /// </summary>
        /// <param name="colorTemperatureValue">指定的 x, y 及 Lv 色溫資料。</param>
        /// <param name="xyErrorRange">x 與 y 所允許的误差范围</param>
        /// <param name="deltaLv"></param>
        /// <param name="adjustmentOptions">調整選項</param>
        /// <returns>若調整作業成功完成則傳回 true，否則傳回 false。</returns>
        private bool AdjustToColorTemperature(ColorTemperature colorTemperatureValue, double xyErrorRange, double deltaLv, WBAutoAdjustmentOptions adjustmentOptions)
        {
            // The order matters: brightness via green, then y via blue, then x via red. Each later
            // change can shift the quantities set earlier, so the do-while measures all three
            // again and repeats the sequence until they are in range together. This loop has no
            // count limit of its own; it ends only on convergence or when a step returns false.
            var retryCounter = 0;

            do
            {
                retryCounter += 1;

                // With RegardlessOfLv set the brightness step is skipped, and the Lv part of the
                // while condition is always true.
                if (!IsAdjustmentOptionEnabled(adjustmentOptions, WBAutoAdjustmentOptions.RegardlessOfLv) &&
                    !AdjustToTargetBrightness(colorTemperatureValue.Lv, deltaLv, adjustmentOptions))
                {
                    // A brightness failure ends the attempt before y or x are touched;
                    // BeginAdjustCore decides whether to retry or throw.
                    return false;
                }

                // y is tuned before x, and both run with the green gain left by the brightness
                // step.
                if (!AdjustToY(colorTemperatureValue.Sy, xyErrorRange))
                {
                    return false;
                }

                if (!AdjustToX(colorTemperatureValue.Sx, xyErrorRange))
                {
                    return false;
                }

                // A fresh reading checks all three values together, because the y and x steps each
                // looked at only one coordinate.
                _measurement.Measure();
            }
            while (!IsInRange(
                _measurement.Sx, colorTemperatureValue.Sx, xyErrorRange) ||
                !IsInRange(
                _measurement.Sy, colorTemperatureValue.Sy, xyErrorRange) ||
                !IsInRange(
                _measurement.Lv, colorTemperatureValue.Lv, deltaLv, adjustmentOptions));

            return true;
        }

        [SuppressMessage("ReSharper", "UnusedParameter.Local")]
        private bool AdjustGreenGain(ColorTemperature colorTemperatureValue, double xyErrorRange, double deltaLv, WBAutoAdjustmentOptions adjustmentOptions)
        {
            return true;
        }

        /// <summary>
        ///     將亮度值調整到所指定的亮度值。
        /// </summary>
        /// <param name="Lv">指定的亮度值。</param>
        /// <param name="deltaLv">指定的亮度值誤差在 <paramref name="deltaLv"/> 之內。</param>
        /// <param name="adjustmentOptions">調整選項。</param>
        /// <returns>亮度調整完畢則傳回 true，否則傳回 false。</returns>
        private bool AdjustToTargetBrightness(double Lv, double deltaLv, WBAutoAdjustmentOptions adjustmentOptions)
        {
            // adjState records the direction of the last green change (1 up, -1 down). isReset
            // marks the first pass, so the stall check only compares readings taken after an
            // upward step within this call.
            var adjState = 0;
            var measureSaturationCount = 0;
            var isReset = true;

            _measurement.Measure();

            // Each pass moves green by an estimated number of gain steps: the Lv gap divided by
            // DeltaLv (luminance per step), rounded. Example: reading 300, target 320 and DeltaLv
            // 4 give round(20 / 4) = 5, so green rises by 5.
            while (!IsInRange(_measurement.Lv, Lv, deltaLv, adjustmentOptions))
            {
                var deltaValueBrightness = 1;

                // The panel is too bright, so green is lowered. The stall counter is cleared
                // because stalls are only counted while raising.
                if (_measurement.Lv > Lv)
                {
                    measureSaturationCount = 0;

                    // A gap smaller than one DeltaLv still moves one step, and a rounded result of
                    // 0 is raised to 1, so every pass changes the gain.
                    if (Math.Abs(_measurement.Lv - Lv) < this._colorTemperatureDeltaData.DeltaLv)
                    {
                        deltaValueBrightness = 1;
                    }
                    else
                    {
                        deltaValueBrightness = (int)Math.Round(Math.Abs(_measurement.Lv - Lv) / this._colorTemperatureDeltaData.DeltaLv);
                        if (deltaValueBrightness == 0)
                        {
                            deltaValueBrightness = 1;
                        }
                    }

                    _green_cool = _green_cool - deltaValueBrightness;
                    adjState = -1;

                    _device.SetRGB(_red_cool, _green_cool, _blue_cool);
                    this.DeviceRGBChanged?.Invoke(this._originalColorTemperature, this._red_cool, this._green_cool, this._blue_cool);
                }
                else
                {
                    // Before raising, a green gain already at or past the saturation point means
                    // brightness can't go higher, and the step fails.
                    if (this.RGBSaturationDeterminationStep(this._green_cool))
                    {
                        return false;
                    }

                    // After an upward step, a reading that rose by 1 or less, or fell, counts as a
                    // stall. SaturationCountUpperLimit stalls in a row (2 by default) end the step
                    // with false; a clear rise resets the count.
                    if (!isReset && adjState == 1)
                    {
                        if (Math.Abs(_measurement.Lv - _measurement.PrevLv) <= 1 || _measurement.Lv < _measurement.PrevLv)
                        {
                            measureSaturationCount++;

                            if (measureSaturationCount == this.SaturationCountUpperLimit)
                            {
                                return false;
                            }
                        }
                        else
                        {
                            measureSaturationCount = 0;
                        }
                    }

                    if (Math.Abs(_measurement.Lv - Lv) < _colorTemperatureDeltaData.DeltaLv)
                    {
                        deltaValueBrightness = 1;
                    }
                    else
                    {
                        deltaValueBrightness = (int)Math.Round(Math.Abs(_measurement.Lv - Lv) / this._colorTemperatureDeltaData.DeltaLv);
                        if (deltaValueBrightness == 0)
                        {
                            deltaValueBrightness = 1;
                        }
                    }

                    // If the planned gain would reach the saturation point, green is set to
                    // exactly that point instead. Example: green 140, step 8, saturation point 143
                    // gives 148 ≥ 143, so green becomes 143 and the step becomes 3.
                    if (RGBSaturationDeterminationStep(_green_cool + deltaValueBrightness))
                    {
                        deltaValueBrightness = _countOfRGBSaturationDeterminationStep.Value - _green_cool;
                        _green_cool = _countOfRGBSaturationDeterminationStep.Value;
                    }
                    else
                    {
                        _green_cool += deltaValueBrightness;
                    }

                    adjState = 1;

                    _device.SetRGB(_red_cool, _green_cool, _blue_cool);
                    this.DeviceRGBChanged?.Invoke(this._originalColorTemperature, this._red_cool, this._green_cool, this._blue_cool);
                }

                // Reading after each change; the next pass compares it with the previous one
                // through PrevLv in the stall test.
                _measurement.Measure();
                if (deltaValueBrightness != 0)
                {
                    var absResult = Math.Abs((_measurement.Lv - _measurement.PrevLv) / deltaValueBrightness);
                }

                // From the second pass on, the stall check is active.
                isReset = false;
            }

            return true;
        }

        /// <summary>
        ///     將 y 值調整到所指定的 y 值。
        /// </summary>
        /// <param name="y">指定的色溫 y 值。</param>
        /// <param name="errorRange">指定的色溫 y 值誤差在 <paramref name="errorRange"/> 之內。</param>
        /// <returns>y 值調整完畢則傳回 true，否則傳回 false。</returns>
        private bool AdjustToY(double y, double errorRange)
        {
            // Same pattern as the brightness step, but on y with the blue gain. When y reads high,
            // blue is raised, with saturation and stall checks. When y reads low, blue is lowered.
            // The step count is the y gap divided by DeltaSy, rounded, with a minimum of 1.
            var adjState = 0;
            var measureSaturationCount = 0;
            var measureCount = 0;
            int deltaValueY;
            var isReset = true;
            _measurement.Measure();

            while (!IsInRange(_measurement.Sy, y, errorRange))
            {
                if (_measurement.Sy > y)
                {
                    // Blue already at or past the saturation point can't be raised any more, so y
                    // can't be corrected and the step fails.
                    if (this.RGBSaturationDeterminationStep(this._blue_cool))
                    {
                        return false;
                    }

                    // Stall rule for y: after an upward blue step, a change under 0.001 or a y
                    // that went up counts as a stall; SaturationCountUpperLimit stalls in a row
                    // fail the step.
                    if (!isReset && adjState == 1)
                    {
                        if (Math.Abs(_measurement.Sy - _measurement.PrevSy) < 0.001 ||
                            _measurement.Sy > _measurement.PrevSy)
                        {
                            measureSaturationCount++;

                            if (measureSaturationCount == this.SaturationCountUpperLimit)
                            {
                                return false;
                            }
                        }
                        else
                        {
                            measureSaturationCount = 0;
                        }
                    }

                    // Example: y 0.3350, target 0.3290 and DeltaSy 0.0015 give round(0.006 /
                    // 0.0015) = 4 blue steps.
                    if (Math.Abs(_measurement.Sy - y) < _colorTemperatureDeltaData.DeltaSy)
                    {
                        measureCount = 1;
                    }
                    else
                    {
                        measureCount = (int)Math.Round(Math.Abs(_measurement.Sy - y) / _colorTemperatureDeltaData.DeltaSy);
                        if (measureCount == 0)
                        {
                            measureCount = 1;
                        }
                    }

                    // If the planned blue gain would reach the saturation point, blue is set to
                    // that point, and deltaValueY records the smaller step actually taken.
                    if (RGBSaturationDeterminationStep(_blue_cool + measureCount))
                    {
                        deltaValueY = this._countOfRGBSaturationDeterminationStep.Value - _blue_cool;
                        this._blue_cool = this._countOfRGBSaturationDeterminationStep.Value;
                    }
                    else
                    {
                        _blue_cool += measureCount;
                        deltaValueY = measureCount;
                    }

                    adjState = 1;

                    _device.SetRGB(_red_cool, _green_cool, _blue_cool);
                    this.DeviceRGBChanged?.Invoke(this._originalColorTemperature, this._red_cool, this._green_cool, this._blue_cool);
                }
                else
                {
                    // Lowering blue clears the stall counter, since stalls are only counted while
                    // raising.
                    measureSaturationCount = 0;

                    if (Math.Abs(_measurement.Sy - y) < _colorTemperatureDeltaData.DeltaSy)
                    {
                        measureCount = 1;
                    }
                    else
                    {
                        measureCount = (int)Math.Round(Math.Abs(_measurement.Sy - y) / _colorTemperatureDeltaData.DeltaSy);
                        if (measureCount == 0)
                        {
                            measureCount = 1;
                        }
                    }

                    _blue_cool -= measureCount;

                    adjState = -1;
                    deltaValueY = measureCount;

                    _device.SetRGB(_red_cool, _green_cool, _blue_cool);
                    this.DeviceRGBChanged?.Invoke(this._originalColorTemperature, this._red_cool, this._green_cool, this._blue_cool);
                }

                // Reading after the change; PrevSy then holds the value from before it for the
                // next stall test.
                _measurement.Measure();
                if (deltaValueY != 0)
                {
                    var absResult = Math.Abs((_measurement.Sy - _measurement.PrevSy) / deltaValueY);
                }

                isReset = false;
            }

            return true;
        }

        /// <summary>
        ///     將 x 值調整到所指定的 x 值。
        /// </summary>
        /// <param name="x">指定的 x 值。</param>
        /// <param name="errorRange">指定的 x 值誤差在 <paramref name="errorRange"/> 之內。</param>
        /// <returns>x 值調整完畢則傳回 true，否則傳回 false。</returns>
        private bool AdjustToX(double x, double errorRange)
        {
            // Mirror of AdjustToY on x with the red gain, but with the directions swapped: x above
            // target lowers red without checks, and x below target raises red toward the
            // saturation point with stall detection.
            var adjState = 0;
            var measureSaturationCount = 0;
            var measureCount = 0;
            int deltavalueX;
            var isReset = true;
            _measurement.Measure();

            while (!IsInRange(_measurement.Sx, x, errorRange))
            {
                if (_measurement.Sx > x)
                {
                    measureSaturationCount = 0;

                    if (Math.Abs(_measurement.Sx - x) < _colorTemperatureDeltaData.DeltaSx)
                    {
                        measureCount = 1;
                    }
                    else
                    {
                        measureCount = (int)Math.Round(Math.Abs(_measurement.Sx - x) / _colorTemperatureDeltaData.DeltaSx);
                        if (measureCount == 0)
                        {
                            measureCount = 1;
                        }
                    }

                    _red_cool -= measureCount;
                    adjState = -1;
                    deltavalueX = measureCount;

                    _device.SetRGB(_red_cool, _green_cool, _blue_cool);
                    this.DeviceRGBChanged?.Invoke(this._originalColorTemperature, this._red_cool, this._green_cool, this._blue_cool);
                }
                else
                {
                    // Red already at or past the saturation point can't raise x, so the step
                    // fails.
                    if (this.RGBSaturationDeterminationStep(this._red_cool))
                    {
                        return false;
                    }

                    if (!isReset && adjState == 1)
                    {
                        // Stall rule for x: after an upward red step, a change of 0.0005 or less,
                        // or a drop in x, counts as a stall.
                        if (Math.Abs(_measurement.Sx - _measurement.PrevSx) <= 0.0005 || _measurement.Sx < _measurement.PrevSx)
                        {
                            measureSaturationCount++;

                            if (measureSaturationCount == this.SaturationCountUpperLimit)
                            {
                                return false;
                            }
                        }
                        else
                        {
                            measureSaturationCount = 0;
                        }
                    }

                    if (Math.Abs(_measurement.Sx - x) < _colorTemperatureDeltaData.DeltaSx)
                    {
                        measureCount = 1;
                    }
                    else
                    {
                        // Example: x 0.2700, target 0.2800 and DeltaSx 0.0025 give round(0.01 /
                        // 0.0025) = 4 red steps.
                        measureCount = (int)Math.Round(Math.Abs(_measurement.Sx - x) / _colorTemperatureDeltaData.DeltaSx);
                        if (measureCount == 0)
                        {
                            measureCount = 1;
                        }
                    }

                    // A planned red gain that would reach the saturation point is clamped to that
                    // point, and the smaller step is recorded in deltavalueX.
                    if (RGBSaturationDeterminationStep(_red_cool + measureCount))
                    {
                        deltavalueX = _countOfRGBSaturationDeterminationStep.Value - _red_cool;
                        _red_cool = _countOfRGBSaturationDeterminationStep.Value;
                    }
                    else
                    {
                        _red_cool += measureCount;
                        deltavalueX = measureCount;
                    }

                    adjState = 1;

                    _device.SetRGB(_red_cool, _green_cool, _blue_cool);
                    this.DeviceRGBChanged?.Invoke(this._originalColorTemperature, this._red_cool, this._green_cool, this._blue_cool);
                }

                // Reading after the change; it is compared with PrevSx in the next stall test.
                _measurement.Measure();
                if (deltavalueX != 0)
                {
                    var absResult = Math.Abs((_measurement.Sx - _measurement.PrevSx) / deltavalueX);
                }

                isReset = false;
            }

            return true;
        }

        /// <summary>
        ///     量測色溫度的增量資料。
        /// </summary>
        public ColorTemperatureDeltaData MeasureColorTemperatureDeltaData()
        {
            // The stored gains are read first so that the Normal mode gains can be restored at the
            // end; the probe itself runs in Normal mode.
            var rgbValues = _device.GetRGB();

            // 設定色溫模式。
            _device.SwitchColorMode(ColorMode.Normal);
            var isMeasurementComplete = false;
            var steadyPasses = 0;
            var colorTemperatureDeltaData = new ColorTemperatureDeltaData();

            // Sets all gains to the lower bound and measures. The loop ends when the reading
            // shifted noticeably, or when it stayed steady and the stored Normal gains already
            // equal the lower bound, or on a second steady pass, which reads only the lower bound.
            while (!isMeasurementComplete)
            {
                _measurement.Measure();
                _device.SetRGB(RGBStepLengthMeasurement_LowerBound, RGBStepLengthMeasurement_LowerBound, RGBStepLengthMeasurement_LowerBound);
                _measurement.Measure();
                var shiftSx = _measurement.PrevSx - _measurement.Sx;
                var shiftSy = _measurement.PrevSy - _measurement.Sy;
                var shiftLv = _measurement.PrevLv - _measurement.Lv;

                // Steady means x and y moved no more than 0.0005, and Lv no more than 3, between
                // the readings taken before and after the write.
                if (Math.Abs(shiftSx) <= 0.0005 &&
                    Math.Abs(shiftSy) <= 0.0005 &&
                    Math.Abs(shiftLv) <= 3)
                {
                    if (++steadyPasses > 1 ||
                        rgbValues[ColorMode.Normal, RGB.Red] == RGBStepLengthMeasurement_LowerBound &&
                        rgbValues[ColorMode.Normal, RGB.Green] == RGBStepLengthMeasurement_LowerBound &&
                        rgbValues[ColorMode.Normal, RGB.Blue] == RGBStepLengthMeasurement_LowerBound)
                    {
                        isMeasurementComplete = true;
                    }
                }
                else
                {
                    isMeasurementComplete = true;
                }
            }

            // The baseline with all gains at the lower bound (118 by default) is the point that
            // each per-step delta is measured from.
            _xStart = _measurement.Sx;
            _yStart = _measurement.Sy;
            _LvStart = _measurement.Lv;

            var colorTemperatureValue = new ColorTemperature(_measurement.Sx, _measurement.Sy, _measurement.Lv, _measurement.T);

            isMeasurementComplete = false;
            while (!isMeasurementComplete)
            {
                // Only red goes to the upper bound. The write and the reading repeat until x
                // differs from the baseline by more than 0.003.
                _device.SetRGB(RGBStepLengthMeasurement_UpperBound, RGBStepLengthMeasurement_LowerBound, RGBStepLengthMeasurement_LowerBound);
                _measurement.Measure();

                var shiftSx = colorTemperatureValue.Sx - _measurement.Sx;
                if (Math.Abs(shiftSx) > 0.003)
                {
                    isMeasurementComplete = true;
                    colorTemperatureValue.Sx = _measurement.Sx;
                    colorTemperatureValue.Sy = _measurement.Sy;
                    colorTemperatureValue.Lv = _measurement.Lv;
                    colorTemperatureValue.T = _measurement.T;
                }
            }

            // Example: baseline x 0.2800 and 0.2950 after red rose from 118 to 128 give 0.015 / 10
            // = 0.0015 of x per red step.
            colorTemperatureDeltaData.DeltaSx = Math.Abs((_measurement.Sx - _xStart) / (RGBStepLengthMeasurement_UpperBound - RGBStepLengthMeasurement_LowerBound));

            isMeasurementComplete = false;
            while (!isMeasurementComplete)
            {
                // Red goes back to the lower bound and only green is raised. The loop waits for an
                // Lv change of at least 5 or a y change of at least 0.002 against the red-step
                // reading.
                _device.SetRGB(RGBStepLengthMeasurement_LowerBound, RGBStepLengthMeasurement_UpperBound, RGBStepLengthMeasurement_LowerBound);
                _measurement.Measure();

                var shiftLv = Math.Abs(colorTemperatureValue.Lv - _measurement.Lv);
                var shiftSy = colorTemperatureValue.Sy - _measurement.Sy;

                if (shiftLv >= 5 || Math.Abs(shiftSy) >= 0.002)
                {
                    isMeasurementComplete = true;
                    colorTemperatureValue.Sx = _measurement.Sx;
                    colorTemperatureValue.Sy = _measurement.Sy;
                    colorTemperatureValue.Lv = _measurement.Lv;
                    colorTemperatureValue.T = _measurement.T;
                }
            }

            // DeltaLv is taken from the baseline Lv, even though the loop above compared against
            // the red-step reading. Example: 250 to 290 over 10 steps gives 4 Lv per green step.
            colorTemperatureDeltaData.DeltaLv = Math.Abs((_measurement.Lv - _LvStart) / (RGBStepLengthMeasurement_UpperBound - RGBStepLengthMeasurement_LowerBound));

            isMeasurementComplete = false;
            while (!isMeasurementComplete)
            {
                // Only blue is raised, and the loop waits for y to move by at least 0.003 from the
                // green-step reading; DeltaSy is then taken from the baseline y.
                _device.SetRGB(RGBStepLengthMeasurement_LowerBound, RGBStepLengthMeasurement_LowerBound, RGBStepLengthMeasurement_UpperBound);
                _measurement.Measure();

                var shiftSy = colorTemperatureValue.Sy - _measurement.Sy;
                if (Math.Abs(shiftSy) >= 0.003)
                {
                    isMeasurementComplete = true;
                    colorTemperatureValue.Sx = _measurement.Sx;
                    colorTemperatureValue.Sy = _measurement.Sy;
                    colorTemperatureValue.Lv = _measurement.Lv;
                    colorTemperatureValue.T = _measurement.T;
                }
            }

            colorTemperatureDeltaData.DeltaSy = Math.Abs((_measurement.Sy - _yStart) / (RGBStepLengthMeasurement_UpperBound - RGBStepLengthMeasurement_LowerBound));

            // Restores the stored Normal gains, so the probe leaves the panel on its original
            // Normal values.
            _device.SetRGB(rgbValues[ColorMode.Normal, RGB.Red], rgbValues[ColorMode.Normal, RGB.Green], rgbValues[ColorMode.Normal, RGB.Blue]);

            return colorTemperatureDeltaData;
        }

        /// <summary>
        ///     開始色溫度調整作業。
        /// </summary>
        /// <param name="device">指定的色溫調整裝置控制物件。</param>
        /// <param name="config">指定的色溫調整配置設定。</param>
        public void BeginAdjust(IAdjustController device, WbAdjustConfig config)
        {
            // The device is kept in a field for the helper methods and stays there after this call
            // returns.
            _device = device;
            // AutoAdjusting stays true across all panels until the finally block clears it.
            this.AutoAdjusting = true;
            try
            {
                // Each id in turn is written to CommandId and that panel is adjusted.
                foreach (var adjId in config.AdjustIdList)
                {
                    // The (byte) cast keeps only the low 8 bits of each id.
                    _device.CommandId = (byte)adjId;

                    // Each panel enters adjustment mode before its gains are read. The normal path
                    // and the catch block both call LeaveWBAdjustmentMode.
                    device.EnterWBAdjustMode();

                    _originalRGBValues = device.GetRGB();

                    // Array.Copy treats both 2-D arrays as flat row-major sequences, so GetRGB
                    // must return no more than the 12 elements (4 × 3) of _saturationFlags.
                    Array.Copy(_originalRGBValues, _saturationFlags, _originalRGBValues.Length);

                    // The white pattern is measured after a settle delay to get the panel's full white
                    // level. That level is the base for a percentage tolerance.
                    device.TurnWhitePatternOn();
                    Thread.Sleep(ToggleWhitePatternDelay);

                    _measurement.Measure();
                    _originalLv = _measurement.Lv;
                    device.TurnWhitePatternOff();

                    // A full-white reading of 100 or less aborts the whole run with an exception,
                    // and the catch block then leaves adjustment mode.
                    if (_originalLv <= 100)
                    {
                        throw new Exception();
                    }

                    // A second delay after the pattern is switched off, before any further
                    // measurement.
                    Thread.Sleep(ToggleWhitePatternDelay);
                    // Reports the full-white level, the same value kept in _originalLv.
                    MaxLvMeasurementComplete?.Invoke(_measurement.Lv);

                    // This event is raised for every panel, even when cached step sizes mean no
                    // probe runs.
                    StepLengthDataMeasurementBegin?.Invoke();

                    // Step sizes are probed only once per instance. Later panels and later runs
                    // reuse the cached values, and each config receives them in ColorDeltaData.
                    if (_colorTemperatureDeltaData == null)
                    {
                        _colorTemperatureDeltaData = MeasureColorTemperatureDeltaData();
                        _wbIterateCounter = 0;
                        config.ColorDeltaData = _colorTemperatureDeltaData;
                    }

                    // The full-white level becomes adjustTargetLv, which only feeds the Percentage
                    // tolerance; the Lv target itself is config.Lv.
                    this.BeginAdjustCore(config, _originalLv, config.Options);

                    CopySourceRGBDataBegin?.Invoke();
                    // After tuning, the data is copied to all sources, followed by a fixed
                    // 2-second pause before leaving adjustment mode.
                    device.CopyDataToAllSource();

                    Thread.Sleep(2000);

                    device.LeaveWBAdjustmentMode();

                    // Raised once per panel after it has left adjustment mode.
                    WBAdjustmentProcessComplete?.Invoke();
                }
            }
            catch
            {
                // A failed run takes the panel out of adjustment mode and passes the error on.
                device.LeaveWBAdjustmentMode();
                throw;
            }
            finally
            {
                // Runs on success and on any exception.
                this.AutoAdjusting = false;
            }
        }

        /// <summary>
        ///     進行飽和 RGB 值判斷步驟。
        /// </summary>
        /// <param name="curRGB">目前的值。</param>
        /// <returns>若飽和則傳回 true，否則傳回 false。</returns>
        [SuppressMessage("ReSharper", "AssignNullToNotNullAttribute")]
        private bool RGBSaturationDeterminationStep(int curRGB)
        {
            // With no cached saturation point and a value at or below the trigger point (135 by
            // default), the value counts as unsaturated without measuring. Otherwise the point is
            // obtained, measured only once, and the value is saturated when it reaches it.
            // Example: cached 143 gives 142 false and 143 true; uncached, 130 gives false with no
            // measurement.
            if (!this._countOfRGBSaturationDeterminationStep.HasValue && curRGB <= this.RGBSaturationCalculationTriggerPoint)
            {
                return false;
            }

            var aSaturationRGBValue = this.CalculateCountOfRGBSaturationDeterminationStep();
            return curRGB >= aSaturationRGBValue;
        }

        /// <summary>
        ///     算出進行「飽和 RGB 值判斷」步驟的計數。
        /// </summary>
        /// <returns>「飽和 RGB 值判斷」步驟的計數。</returns>
        private int CalculateCountOfRGBSaturationDeterminationStep()
        {
            // The cached point is shared by the red, green and blue checks, so only the first
            // caller above the trigger point pays for the measurement.
            if (_countOfRGBSaturationDeterminationStep.HasValue)
            {
                return _countOfRGBSaturationDeterminationStep.Value;
            }

            var stopwatch = new Stopwatch();
            stopwatch.Start();

            // The measurement is built on the green channel with base value 128 by default and
            // given the interval ends, 130 and 145 by default.
            var rgbSaturationPointMeasurement = new RGBSaturationPointMeasurement(
                _device, RGB.Green, RGBSaturationPointMeasurementBaseValue);

            _countOfRGBSaturationDeterminationStep = rgbSaturationPointMeasurement.Measure(
                RGBSaturationPointMeasurementIntervalStartValue, RGBSaturationPointMeasurementIntervalEndValue);

            stopwatch.Stop();

            // The measurement was handed the device, so the working gains are written again before
            // returning; no DeviceRGBChanged is raised for this write.
            _device.SetRGB(_red_cool, _green_cool, _blue_cool);
            return _countOfRGBSaturationDeterminationStep.Value;
        }

        /// <summary>
        ///     計算亮度值所允許的誤差範圍。
        /// </summary>
        /// <param name="config">彩色溫度調整配置設定。</param>
        /// <param name="originalLv">調整前的亮度值。</param>
        /// <returns>亮度值所允許的誤差範圍。</returns>
        private double CalculateErrorRange(WbAdjustConfig config, double originalLv)
        {
            // Percentage multiplies the reference level by LvErrorRange, for example 450 × 0.05 =
            // 22.5. Specific uses LvErrorRange as an absolute Lv band. Any other mode throws.
            if (config.LvErrorRangeMode == LvMode.Percentage)
            {
                return originalLv * config.LvErrorRange;
            }
            else if (config.LvErrorRangeMode == LvMode.Specific)
            {
                return config.LvErrorRange;
            }
            else
            {
                throw new ArgumentOutOfRangeException(nameof(config));
            }
        }

        /// <summary>
        ///     判斷 <paramref name="currentValue"/> 是否存在於 <paramref name="targetValue"/> - <paramref name="errorRange"/> ~ <paramref name="targetValue"/> + <paramref name="errorRange"/> 範圍之間。
        /// </summary>
        /// <param name="currentValue">目前的值。</param>
        /// <param name="targetValue">預期的值。</param>
        /// <param name="errorRange">誤差範圍。</param>
        /// <returns>若值在目標範圍之內則傳回 true，否則傳回 false。</returns>
        private bool IsInRange(double currentValue, double targetValue, double errorRange)
        {
            // The gap is rounded to 3 decimals before the comparison. Example: a gap of 0.0024
            // rounds to 0.002, so it passes a tolerance of 0.002.
            return Math.Round(Math.Abs(currentValue - targetValue), 3) <= errorRange;
        }

        /// <summary>
        ///     判斷 Lv 相關值是否存在於允許的範圍內。
        /// </summary>
        /// <param name="currentValue">目前的值。</param>
        /// <param name="targetValue">預期的值。</param>
        /// <param name="errorRange">誤差範圍。</param>
        /// <param name="adjustmentOptions">進行調整所使用的選項。</param>
        /// <returns></returns>
        private bool IsInRange(double currentValue, double targetValue, double errorRange, WBAutoAdjustmentOptions adjustmentOptions)
        {
            // RegardlessOfLv wins when both flags are set, and the check always passes. With
            // OptimizeGGain alone the check is one-sided: any value at or above target minus range
            // passes, so overshoot is accepted.
            if (IsAdjustmentOptionEnabled(adjustmentOptions, WBAutoAdjustmentOptions.RegardlessOfLv))
            {
                return true;
            }
            else if (IsAdjustmentOptionEnabled(adjustmentOptions, WBAutoAdjustmentOptions.OptimizeGGain))
            {
                return currentValue >= targetValue - errorRange;
            }
            else
            {
                return Math.Round(Math.Abs(currentValue - targetValue), 3) <= errorRange;
            }
        }

        public static bool IsAdjustmentOptionEnabled(WBAutoAdjustmentOptions adjustmentOptions, WBAutoAdjustmentOptions targetOption)
        {
            // Returns true if any bit of targetOption is set in adjustmentOptions; with a combined
            // targetOption, one shared bit is enough.
            return (adjustmentOptions & targetOption) != 0;
        }
    }
}
