/*
 * Keeps the working state for a color temperature adjustment. Target chromaticity and luminance
 * come from MainViewInfo.T_ColorTempStd, tolerances from the MainViewInfo error settings, and
 * readings, current and previous, from MainViewInfo.ColorMeter. getMeterMeasureData shifts the
 * current reading into the previous one and scales sx and sy by 10000, so targets and tolerances
 * use those units too. The check helpers test the current reading against a window of reference
 * plus or minus tolerance, or against the previous reading for stability. setxyref_cmp_method must
 * run before setxyRef, which reads the dst_Temp table it fills.
 */
using System;
using Wpf_VideoWall.Helper;
using Wpf_VideoWall.Model;
using Wpf_VideoWall.ViewModel;

namespace Wpf_VideoWall.Color_Analyzer.Color_Adjust
{
    public class ColorTempAdjust
    {
       
        int step_Temp1;
        /// <summary>
        /// Rows are the four temperature presets. Columns 0 and 1 hold target x and y, filled by
        /// setxyref_cmp_method.
        /// </summary>
        int[,] dst_Temp = new int[4, 3];
        int step_factor;
        float[,] colortempfactors = new float[4, 3];
        int[] pcPower = new int[5];
        int[] savedGain = new int[4];
        int port;

        int y0;

        byte TypeIdx;
        byte PanelMergin;
        byte PanelMergin2;

        int screen_master;
        int factor_key_counter;
        bool TC_meter_use;
        bool gRefWbTempPanel;

        int factor_key_reCheck;
        int k_DisChannel;
        /// <summary>
        /// Tolerances and references in the scaled units; setTargetError replaces the two limits.
        /// </summary>
        float tc_ary_sy_limit;
        float tc_ary_lv_limit;
        float tc_ary_sx_limit;
        float tc_ary_sx_ref;
        float tc_ary_sy_ref;
        float tc_ary_lv_ref;
        float tc_ary_lv_ref2;


        /// <summary>
        /// The current target for the window checks. setxyRef sets x and y only, and Lv keeps its
        /// last value.
        /// </summary>
        public float uCompare_Sx;
        public float uCompare_Sy;
        public float uCompare_Lv;
        /// <summary>
        /// The latest reading: x and y times 10000 and Lv as measured, so an x of 0.2600 becomes
        /// 2600.
        /// </summary>
        public float ucMeasure_Sx;
        public float ucMeasure_Sy;
        public float ucMeasure_Lv;
        /// <summary>
        /// The reading before the latest one, compared with it by the stability checks.
        /// </summary>
        public float ucPrevMeasure_Sx;
        public float ucPrevMeasure_Sy;
        public float ucPrevMeasure_Lv;


        TimeSpan span;
        TimeSpan span1;

        DateTime timer_StartTime;
        DateTime timer_LastTime;
        DateTime timer_DelayTime;
        DateTime timer_DelayTime2;

        EnumTypeData.InitValue g_mode;

        bool Init_send_sRGB;
        bool BUTTON_START_ON;
        bool CT_Started;
        byte[,] dst_redGain = new byte[4, 3] { { 128, 128, 128 }, { 128, 128, 128 }, { 128, 128, 128 }, { 128, 128, 128 } };
        byte[,] dst_blueGain = new byte[4, 3] { { 128, 128, 128 }, { 128, 128, 128 }, { 128, 128, 128 }, { 128, 128, 128 } };

        int[,] dst_xy = new int[4, 4];
        int[] dst_lv = new int[4];
        
        int save_bg_cnt;

        public ColorTempAdjust()
        {

            TypeIdx = 8;
            PanelMergin = 0x80;
            PanelMergin2 = 0x80;
            factor_key_counter = 1;
            factor_key_reCheck = 5;
            tc_ary_sy_limit = 250.0f;
            tc_ary_lv_limit = 20.0f;
            tc_ary_sx_limit = 50.0f;
            tc_ary_sx_ref = 210.0f;
            tc_ary_sy_ref = 210.0f;
            tc_ary_lv_ref = 210.0f;
            tc_ary_lv_ref2 = 210.0f;
            uCompare_Sx = 2600.0f;
            uCompare_Sy = 2400.0f;
            uCompare_Lv = 210.0f;
            ucMeasure_Sx = 2600.0f;
            ucMeasure_Sy = 2400.0f;
            ucMeasure_Lv = 210.0f;
            ucPrevMeasure_Sx = 2750.0f;
            ucPrevMeasure_Sy = 2880.0f;
            ucPrevMeasure_Lv = 250.0f;
        

        }

        /// <summary>
        /// Row r of T_ColorTempStd gives preset r's target x and y. Column 2 is read differently:
        /// the x reference comes from row 0, the y reference from row 1, and two luminance
        /// references from rows 2 and 3. Tolerances are then reset for the channel in k_DisChannel.
        /// </summary>
        void setxyref_cmp_method()
        {


            dst_Temp[0, 0] = MainViewInfo.T_ColorTempStd[0, 0];
            dst_Temp[0, 1] = MainViewInfo.T_ColorTempStd[0, 1];
            dst_Temp[1, 0] = MainViewInfo.T_ColorTempStd[1, 0];
            dst_Temp[1, 1] = MainViewInfo.T_ColorTempStd[1, 1];
            dst_Temp[2, 0] = MainViewInfo.T_ColorTempStd[2, 0];
            dst_Temp[2, 1] = MainViewInfo.T_ColorTempStd[2, 1];
            dst_Temp[3, 0] = MainViewInfo.T_ColorTempStd[3, 0];
            dst_Temp[3, 1] = MainViewInfo.T_ColorTempStd[3, 1];

            tc_ary_sx_ref = MainViewInfo.T_ColorTempStd[0, 2];
            tc_ary_sy_ref = MainViewInfo.T_ColorTempStd[1, 2];
            tc_ary_lv_ref = MainViewInfo.T_ColorTempStd[2, 2];
            tc_ary_lv_ref2 = MainViewInfo.T_ColorTempStd[3, 2];

            setTargetError(k_DisChannel);

            savedGain[0] = 0;

            return;
        }

        /// <summary>
        /// Clamps to the panel count H_Row*V_Colu. With 3 by 4 panels, 5 stays 5 and 15 becomes 12,
        /// the one value IsPCBPanel reports as not a panel.
        /// </summary>
        byte get_Panel_Index(byte b)
        {
            int panelCount = MainViewInfo.H_Row * MainViewInfo.V_Colu;
            if (b < panelCount)
            {
                return b;
            }
            return (byte)panelCount;
        }

        /// <summary>
        /// With custom error enabled for channel b, both limits come from settings clamped to
        /// 10..100, so 5 becomes 10 and 150 becomes 100. Otherwise the x/y tolerance is 40 and the
        /// Lv tolerance is 10. b must be a valid index into T_ColorError.
        /// </summary>
        void setTargetError(int b)
        {
            if (MainViewInfo.T_ColorError[b])
            {
                tc_ary_sx_limit = MainViewInfo.T_ColorErrorxy[b];
                tc_ary_lv_limit = MainViewInfo.T_ColorErrorlv[b];
                if (tc_ary_sx_limit < 10.0)
                {
                    tc_ary_sx_limit = 10.0f;
                }
                if (tc_ary_sx_limit > 100.0)
                {
                    tc_ary_sx_limit = 100.0f;
                }
                if (tc_ary_lv_limit < 10.0)
                {
                    tc_ary_lv_limit = 10.0f;
                }
                if (tc_ary_lv_limit > 100.0)
                {
                    tc_ary_lv_limit = 100.0f;
                }
            }
            else
            {
                tc_ary_sx_limit = 40.0f;
                tc_ary_lv_limit = 10.0f;
            }
            Init_send_sRGB = false;
        }

        void setMemoryIndex(int b)
        {
            step_Temp1 = b;
        }

        /// <summary>
        /// Any b outside 0..3 falls back to preset 0.
        /// </summary>
        void setxyRef(int b)
        {
            if (b == 0)
            {
                uCompare_Sx = dst_Temp[0, 0];
                uCompare_Sy = dst_Temp[0, 1];
                return;
            }
            if (b == 1)
            {
                uCompare_Sx = dst_Temp[1, 0];
                uCompare_Sy = dst_Temp[1, 1];
                return;
            }
            if (b == 2)
            {
                uCompare_Sx = dst_Temp[2, 0];
                uCompare_Sy = dst_Temp[2, 1];
                return;
            }
            if (b == 3)
            {
                uCompare_Sx = dst_Temp[3, 0];
                uCompare_Sy = dst_Temp[3, 1];
                return;
            }
            uCompare_Sx = dst_Temp[0, 0];
            uCompare_Sy = dst_Temp[0, 1];
        }

 

        int get_CT_mode()
        {

            return step_Temp1;
        }

        float asbs_num_calc(float _old_value, float _new_value)
        {
            if (_old_value >= _new_value)
            {
                return (_old_value - _new_value);
            }
            return (_new_value - _old_value);
        }

        float max_num_calc(float _old_value, float _new_value)
        {
            if (_old_value > _new_value)
            {
                return _old_value;
            }
            return _new_value;
        }

        float min_num_calc(float _old_value, float _new_value)
        {
            if (_old_value < _new_value)
            {
                return _old_value;
            }
            return _new_value;
        }

        bool IsPCBPanel(byte _new_value)
        {
            if ((MainViewInfo.H_Row * MainViewInfo.V_Colu) == _new_value)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// True when Master_value &lt;= Sync_value &lt;= Limit_value, with both ends inclusive.
        /// </summary>
        bool get_NewData_Check(float Master_value, float Limit_value, float Sync_value)
        {
            if ((Limit_value >= Sync_value) && (Master_value <= Sync_value))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The window is ref_value ± tg_value around the latest Lv, so ref 210 with tg 10 accepts
        /// 200 through 220.
        /// </summary>
        bool get_width_Check_lv(float ref_value, float tg_value)
        {
            if (get_NewData_Check(ref_value - tg_value, ref_value + tg_value, ucMeasure_Lv))
            {
                return true;
            }
            return false;
        }

        bool get_width_Check_sy(float ref_value, float tg_value)
        {
            if (get_NewData_Check(ref_value - tg_value, ref_value + tg_value, ucMeasure_Sy))
            {
                return true;
            }
            return false;
        }

        bool get_width_Check_sx(float ref_value, float tg_value)
        {
            if (get_NewData_Check(ref_value - tg_value, ref_value + tg_value, ucMeasure_Sx))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// x and y share one tolerance. Targets 2600 and 2400 with tolerance 40 need sx in
        /// 2560..2640 and sy in 2360..2440.
        /// </summary>
        bool get_StepOption_Check(float x_value, float y_value, float tg_value)
        {
            if (get_NewData_Check(y_value - tg_value, y_value + tg_value, ucMeasure_Sy) && get_NewData_Check(x_value - tg_value, x_value + tg_value, ucMeasure_Sx))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Adds an Lv window with its own tolerance, and all three windows must hold.
        /// </summary>
        bool get_sxsy_Check(float xx, float yy, float tg_xy, float lv, float tg_lv)
        {
            if (get_NewData_Check(yy - tg_xy, yy + tg_xy, ucMeasure_Sy) && get_NewData_Check(xx - tg_xy, xx + tg_xy, ucMeasure_Sx) && get_NewData_Check(lv - tg_lv, lv + tg_lv, ucMeasure_Lv))
            {
                return true;
            }
            return false;
        }   

        /// <summary>
        /// Compares Lv only, which must be within 2.0 of the previous reading.
        /// </summary>
        bool get_Stability_Check()
        {
            if (asbs_num_calc(ucPrevMeasure_Lv, ucMeasure_Lv) < 2.0f)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Stricter than the Lv-only check: Lv within 0.5, and x and y each within 5 scaled units,
        /// which is 0.0005 in chromaticity. Right after construction, one read leaves the previous
        /// reading at the constructor defaults, so a second read is needed before two real readings
        /// are compared.
        /// </summary>
        bool get_Stability_Check_2()
        {
            if ((asbs_num_calc(ucPrevMeasure_Lv, ucMeasure_Lv) < 0.5f) && (asbs_num_calc(ucPrevMeasure_Sy, ucMeasure_Sy) < 5.0f) && (asbs_num_calc(ucPrevMeasure_Sx, ucMeasure_Sx) < 5.0f))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Consumes the gRefWbTempPanel flag. It returns true at most once per setting, and only
        /// when factor_key_counter is 0 at that moment.
        /// </summary>
        bool fCTgRefWbTempPanel()
        {
            if (gRefWbTempPanel)
            {
                gRefWbTempPanel = false;
                if (factor_key_counter == 0)
                {
                    return true;
                }
                return false;
            }
            return false;
        }


        /// <summary>
        /// Expects a non-null reading, so the meter must be connected and measuring. The previous
        /// values are copied before the new ones overwrite them.
        /// </summary>
        void getMeterMeasureData()
        {
            ColorMeasureData CMD = MainViewInfo.ColorMeter.GetMeterMeasure_Data();

            ucPrevMeasure_Sx = ucMeasure_Sx;
            ucPrevMeasure_Sy = ucMeasure_Sy;
            ucPrevMeasure_Lv = ucMeasure_Lv;
            ucMeasure_Sx = (float)CMD.sx * 10000;
            ucMeasure_Sy = (float)CMD.sy * 10000;
            ucMeasure_Lv = (float)CMD.Lv;

        }



    }




}
