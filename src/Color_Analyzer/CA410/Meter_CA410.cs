/*
 * Wraps a CA410 meter through the CASDK2 library as an IColorMeter. Every SDK call returns an
 * integer code, which Check_CASDK2Cmd logs and turns into a bool that is true on failure. Most
 * setup errors are therefore only printed, and the probe lookup alone decides whether a connect
 * succeeds. A successful connect sets TC_meter_Use, which gates GetMeterMeasure_Data. Each
 * measurement first registers a zero-calibration callback, selects memory channel 1 and reads Lv,
 * sx and sy from the single probe.
 */
using CASDK2;
using System;
using Wpf_VideoWall.Color_Analyzer.Color_Adjust;
using Wpf_VideoWall.Helper;
using Wpf_VideoWall.Model;
using Wpf_VideoWall.ViewModel;

namespace Wpf_VideoWall.Color_Analyzer.CA410
{
    public class Meter_CA410 : IColorMeter
    {

        CASDK2Ca200 Ca200 = null;
        CASDK2Ca _ca = null;
        CASDK2Probe _probe = null;
        CASDK2Memory _memory = null;
        int KKO_ERROR_CODE;
        bool bUsePower_Meter;
        bool TC_meter_Use;


        /// <summary>
        /// Connect succeeds only when the single-probe lookup returns code 0. Failures in
        /// AutoConnect or the earlier lookups are logged but do not stop the sequence. Any
        /// exception, or a failed probe lookup, falls through to the shared warning and returns
        /// false.
        /// </summary>
        bool ControlPower()
        {
            if (bUsePower_Meter)
            {
                try
                {
                    Ca200 = new CASDK2Ca200();


                    Check_CASDK2Cmd(Ca200.AutoConnect());

                    Check_CASDK2Cmd(Ca200.get_SingleCa(ref _ca));
                    Check_CASDK2Cmd(_ca.get_Memory(ref _memory));

                    if (!Check_CASDK2Cmd(_ca.get_SingleProbe(ref _probe)))
                    {

                        TC_meter_Use = true;
                        bUsePower_Meter = true;

                        CA410SetUp();

                        return true;
                    }

                }
                catch (Exception)
                {


                }
            }

            String showmsg = "Please check CA410 connection or check CS2000 setting !!";
            if (MainViewInfo.SoftLanguage == 1)
            {
                showmsg = "CA410 연결 또는 CS2000 설정을 확인해 주세요 !!";
            }

            new MessageHelper().TipMessage(showmsg);
            return false;
        }

        /// <summary>
        /// Disconnects with AutoDisconnect while bUsePower_Meter is set, else with DisconnectAll.
        /// On a nonzero code or an exception, such as when no connect ever created Ca200,
        /// TC_meter_Use is left unchanged and a warning is shown.
        /// </summary>
        bool PowerDown()
        {

            String showmsg;
            try
            {
                bool failed = false;
                if (bUsePower_Meter)
                {
                    failed = Check_CASDK2Cmd(Ca200.AutoDisconnect());
                }
                else
                {
                    failed = Check_CASDK2Cmd(Ca200.DisconnectAll());
                }

                if (failed == false)
                {
                    TC_meter_Use = false;
                    return true;
                }

            }
            catch
            {

            }

            showmsg = "Please check CA410 !!";
            if (MainViewInfo.SoftLanguage == 1)
            {
                showmsg = "CA410을 확인해 주세요 !!";
            }

            new MessageHelper().TipMessage(showmsg);
            return false;
        }

        /// <summary>
        /// Each setting's result is only logged, so a rejected value does not stop the remaining
        /// settings from being sent.
        /// </summary>
        void CA410SetUp()
        {
            int MeasurementMode = 4;
            double MeasurementIntervalTime = 60;
            int AveragingMode = 1;
            int BrightnessUnit = 1;

            Check_CASDK2Cmd(_ca.CalZero());
            Check_CASDK2Cmd(_ca.put_DisplayProbe("A"));


            Check_CASDK2Cmd(_ca.put_SyncMode(MeasurementMode, MeasurementIntervalTime));

            Check_CASDK2Cmd(_ca.put_AveragingMode(AveragingMode));

            Check_CASDK2Cmd(_ca.put_BrightnessUnit(BrightnessUnit));

        }


        ColorMeasureData getColor_measure()
        {

            // Registering the callback on every measurement leaves zero calibration to the SDK.
            // Its return code does not enter the failed flag below.
            ExeCalZero_CA410();

            int nMemChannel = 1;
            Check_CASDK2Cmd(_memory.put_ChannelNO(nMemChannel));

            double lv = 0.0;
            double sx = 0.0;
            double sy = 0.0;

            Check_CASDK2Cmd(_ca.put_DisplayMode(0));
            bool failed = Check_CASDK2Cmd(_ca.Measure());

            // The |= keeps any earlier failure, so one bad result among the four calls yields
            // null.
            failed |= Check_CASDK2Cmd(_probe.get_Lv(ref lv));
            failed |= Check_CASDK2Cmd(_probe.get_sx(ref sx));
            failed |= Check_CASDK2Cmd(_probe.get_sy(ref sy));

            Console.WriteLine("Measurement result (Lv)=" + lv.ToString() + " (sx)=" + sx.ToString() + " (sy)=" + sy.ToString());
            Check_CASDK2Cmd(_ca.put_DisplayMode(0));

            // A failed measurement or read gives no reading, as a closed meter does.
            return failed ? null : new ColorMeasureData() { Lv = lv, sx = sx, sy = sy };
        }

        /// <summary>
        /// Returns true on failure, the inverse of a success flag. A nonzero code is stored in
        /// KKO_ERROR_CODE, converted to text with 0 as the first argument, and printed.
        /// </summary>
        bool Check_CASDK2Cmd(int nResult)
        {
            String message = "";
            if (nResult != 0)
            {
                KKO_ERROR_CODE = nResult;
                GlobalFunctions.CASDK2_GetLocalizedErrorMsgFromErrorCode(0, nResult, ref message);
                Console.WriteLine(message);
                return true;
            }
            return false;
        }


        /// <summary>
        /// The callback returns 0 when CalZero succeeds, else the error code it stored.
        /// </summary>
        int _ExeCalZero_CA410(int result)
        {

            if (!Check_CASDK2Cmd(_ca.CalZero())) return 0;

            return (KKO_ERROR_CODE);

        }

        void ExeCalZero_CA410()
        {

            Check_CASDK2Cmd(_ca.SetExeCalZeroCallback(_ExeCalZero_CA410));
        }

        #region==========IColorMeter Override==========

        public bool StartConnect_Meter()
        {
            return ControlPower();
        }

        public bool CloseConnect_Meter()
        {
            return PowerDown();
        }

        /// <summary>
        /// Returns null until a connect has succeeded, or when a measurement fails, so callers must
        /// check for it.
        /// </summary>
        public ColorMeasureData GetMeterMeasure_Data()
        {
            if (TC_meter_Use)
            {
                return getColor_measure();
            }
            return null;
        }

        public bool GetMeter_Connect()
        {
            return TC_meter_Use;
        }


        #endregion

        public Meter_CA410()
        {
            // With this set, ControlPower attempts a connection and PowerDown uses AutoDisconnect.
            bUsePower_Meter = true;
        }

    }

   
}
