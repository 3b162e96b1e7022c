/*
 * Turns video-wall operations into serial or LAN byte frames and writes them, mostly on worker
 * threads. SendCMDFunction is the entry point: it checks the connection and the shared run flag,
 * asks GoesOnceToAllScreens whether one frame addressed to all panels is enough, and otherwise
 * hands off to SendCMDNormal, which addresses panels one by one. CreateCMD picks one of two frame
 * builders from the configured Rs232Type and, for board type 6, adds a checksum with SetBoardData.
 * SendMatrixCMD writes raw ASCII matrix commands under the same run flag. All state is static, and
 * every setting is read from ViewModel.MainViewInfo at the moment of use.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Threading;
using MahApps.Metro.Controls.Dialogs;
using MetroUIMenu.Rs232Cmd;
using ToastNotification.Base;
using ToastNotification.View;
using ToastNotification.ViewModel;
using Wpf_VideoWall.Model;
using Wpf_VideoWall.ViewModel;

namespace Wpf_VideoWall.Rs232Cmd
{


    /// <summary>
    /// Only run, ShowNotification, SendCMDFunction and SendMatrixCMD are public; frame building and
    /// targeting stay private.
    /// </summary>
    public static class CMDCenter
    {
        /// <summary>
        /// Busy flag shared by every send path. While it is true, new commands are refused and the
        /// operator sees the standby warning instead. SendCMDFunction sets it true before it starts
        /// a send thread; the send paths set it false after their last write.
        /// </summary>
        public static bool run;

        /// <summary>
        /// Panel address for single-target sends in SendCMDNormal. It starts as PJBaseCMD.AllPanels
        /// and is overwritten with Send_Id or a random address on each such send.
        /// </summary>
        private static byte ID;
        /// <summary>
        /// Builder used by CreateCMDDataNew; its methods take the panel id themselves, and their
        /// results are sent as returned.
        /// </summary>
        private static PJBaseCMD pjbasecmd;
        /// <summary>
        /// Builder used by CreateCMDDataOldV59B9. Its methods take no panel id; the id is added
        /// when PJTypeCMD.Set_SendCmd or Get_SendCmd wraps the result.
        /// </summary>
        private static PJFunctionCMD pjfunctioncmd;

        #region 数据拆解
        /// <summary>
        /// Maps an operation to a frame built by pjbasecmd, used only when Rs232Type is
        /// GARREREL_Old. Most cases pass id through, so the frame reaches one panel or, with
        /// PJBaseCMD.AllPanels, all of them. value is used only by SN_SetNew, Set_Color_Pic and the
        /// two scene cases. Any key without a case, such as Source_DP1, Get_Power, OSD_Lock or the
        /// timer keys, returns null.
        /// </summary>
        private static byte[] CreateCMDDataNew(MainInfoModel.CmdOperate key, byte id, int value = 0)
        {
            byte[] cmdDatas;
            switch (key)
            {
                // Power on and off use the bool overload of Cmd_Power together with the panel id.
                case MainInfoModel.CmdOperate.Power_on:
                    cmdDatas = pjbasecmd.Cmd_Power(id, true);
                    return cmdDatas;
                case MainInfoModel.CmdOperate.Power_off:
                    cmdDatas = pjbasecmd.Cmd_Power(id, false);
                    return cmdDatas;
                // Power_osd uses the Cmd_Power overload that takes a byte code, while OSD_POWER
                // below sends the same 0xB7 through Cmd_OSD.
                case MainInfoModel.CmdOperate.Power_osd:
                    cmdDatas = pjbasecmd.Cmd_Power(id, (byte)0xB7);
                    return cmdDatas;
                // In this builder backlight on and off are plain OSD codes; the other builder has
                // a separate Cmd_BackLight.
                case MainInfoModel.CmdOperate.BackLight_on:
                    cmdDatas = pjbasecmd.Cmd_OSD(id, 0x73);
                    return cmdDatas;
                case MainInfoModel.CmdOperate.BackLight_off:
                    cmdDatas = pjbasecmd.Cmd_OSD(id, 0x72);
                    return cmdDatas;
                // The serial-number and address show/hide cases take no id, so their frame is the
                // same whichever panel was chosen.
                case MainInfoModel.CmdOperate.SN_show:
                    cmdDatas = pjbasecmd.Cmd_ShowSN(true);
                    return cmdDatas;
                case MainInfoModel.CmdOperate.SN_hide:
                    cmdDatas = pjbasecmd.Cmd_ShowSN(false);
                    return cmdDatas;
                // ID_SetNew always passes the fixed argument 0x13 and ignores both id and value.
                case MainInfoModel.CmdOperate.ID_SetNew:
                    cmdDatas = pjbasecmd.Cmd_UpdateAdd(0x13);
                    return cmdDatas;
                case MainInfoModel.CmdOperate.SN_SetNew:
                    cmdDatas = pjbasecmd.Cmd_UpdateSN(value);
                    return cmdDatas;
                case MainInfoModel.CmdOperate.Addr_show:
                    cmdDatas = pjbasecmd.Cmd_ShowAdd(true);
                    return cmdDatas;
                case MainInfoModel.CmdOperate.Addr_hide:
                    cmdDatas = pjbasecmd.Cmd_ShowAdd(false);
                    return cmdDatas;
                // Source selection passes an input index; HDMI1, HDMI2, OPS, DVI, DP and USB use 0
                // to 5 in that order.
                case MainInfoModel.CmdOperate.Source_HDMI1:
                    cmdDatas = pjbasecmd.Cmd_Source(id, 0);
                    return cmdDatas;
                case MainInfoModel.CmdOperate.Source_HDMI2:
                    cmdDatas = pjbasecmd.Cmd_Source(id, 1);
                    return cmdDatas;
                case MainInfoModel.CmdOperate.Source_OPS:
                    cmdDatas = pjbasecmd.Cmd_Source(id, 2);
                    return cmdDatas;
                case MainInfoModel.CmdOperate.Source_DVI:
                    cmdDatas = pjbasecmd.Cmd_Source(id, 3);
                    return cmdDatas;
                case MainInfoModel.CmdOperate.Source_DP:
                    cmdDatas = pjbasecmd.Cmd_Source(id, 4);
                    return cmdDatas;
                case MainInfoModel.CmdOperate.Source_USB:
                    cmdDatas = pjbasecmd.Cmd_Source(id, 5);
                    return cmdDatas;

                #region mu54
                // Source_VGA continues with 6, but Source_VGA_V59 through Source_YPbPr restart at
                // 0 and run to 8, so for example Source_HDMI and Source_HDMI2 both produce index
                // 1.
                case MainInfoModel.CmdOperate.Source_VGA:
                    cmdDatas = pjbasecmd.Cmd_Source(id, 6);
                    return cmdDatas;
                case MainInfoModel.CmdOperate.Source_VGA_V59:
                    cmdDatas = pjbasecmd.Cmd_Source(id, 0);
                    return cmdDatas;
                case MainInfoModel.CmdOperate.Source_HDMI:
                    cmdDatas = pjbasecmd.Cmd_Source(id, 1);
                    return cmdDatas;
                case MainInfoModel.CmdOperate.Source_DVI_V59:
                    cmdDatas = pjbasecmd.Cmd_Source(id, 2);
                    return cmdDatas;
                case MainInfoModel.CmdOperate.Source_AV1:
                    cmdDatas = pjbasecmd.Cmd_Source(id, 3);
                    return cmdDatas;
                case MainInfoModel.CmdOperate.Source_AV2:
                    cmdDatas = pjbasecmd.Cmd_Source(id, 4);
                    return cmdDatas;
                case MainInfoModel.CmdOperate.Source_AV3:
                    cmdDatas = pjbasecmd.Cmd_Source(id, 5);
                    return cmdDatas;
                case MainInfoModel.CmdOperate.Source_AV4:
                    cmdDatas = pjbasecmd.Cmd_Source(id, 6);
                    return cmdDatas;
                case MainInfoModel.CmdOperate.Source_SVIDEO:
                    cmdDatas = pjbasecmd.Cmd_Source(id, 7);
                    return cmdDatas;
                case MainInfoModel.CmdOperate.Source_YPbPr:
                    cmdDatas = pjbasecmd.Cmd_Source(id, 8);
                    return cmdDatas;

                #endregion

                // Splice_Display passes 0x1 to Cmd_Merge here, while the other builder passes
                // 0x20, and it takes no id.
                case MainInfoModel.CmdOperate.Splice_Display:
                    cmdDatas = pjbasecmd.Cmd_Merge(0x1);
                    return cmdDatas;
                // Each OSD key is one byte code; the digit keys 0 to 9 run consecutively from 0xB8
                // to 0xC1.
                case MainInfoModel.CmdOperate.OSD_KEYOK:
                    cmdDatas = pjbasecmd.Cmd_OSD(id, 0xB0);
                    return cmdDatas;
                case MainInfoModel.CmdOperate.OSD_UP:
                    cmdDatas = pjbasecmd.Cmd_OSD(id, 0xB2);
                    return cmdDatas;
                case MainInfoModel.CmdOperate.OSD_LEFT:
                    cmdDatas = pjbasecmd.Cmd_OSD(id, 0xB4);
                    return cmdDatas;
                case MainInfoModel.CmdOperate.OSD_RIGHT:
                    cmdDatas = pjbasecmd.Cmd_OSD(id, 0xB5);
                    return cmdDatas;
                case MainInfoModel.CmdOperate.OSD_DOWN:
                    cmdDatas = pjbasecmd.Cmd_OSD(id, 0xB3);
                    return cmdDatas;
                case MainInfoModel.CmdOperate.OSD_POWER:
                    cmdDatas = pjbasecmd.Cmd_OSD(id, 0xB7);
                    return cmdDatas;
                case MainInfoModel.CmdOperate.OSD_MENU:
                    cmdDatas = pjbasecmd.Cmd_OSD(id, 0xB1);
                    return cmdDatas;
                case MainInfoModel.CmdOperate.OSD_SOURCE:
                    cmdDatas = pjbasecmd.Cmd_OSD(id, 0xB6);
                    return cmdDatas;
                case MainInfoModel.CmdOperate.OSD_KEY0:
                    cmdDatas = pjbasecmd.Cmd_OSD(id, 0xB8);
                    return cmdDatas;
                case MainInfoModel.CmdOperate.OSD_KEY1:
                    cmdDatas = pjbasecmd.Cmd_OSD(id, 0xB9);
                    return cmdDatas;
                case MainInfoModel.CmdOperate.OSD_KEY2:
                    cmdDatas = pjbasecmd.Cmd_OSD(id, 0xBA);
                    return cmdDatas;
                case MainInfoModel.CmdOperate.OSD_KEY3:
                    cmdDatas = pjbasecmd.Cmd_OSD(id, 0xBB);
                    return cmdDatas;
                case MainInfoModel.CmdOperate.OSD_KEY4:
                    cmdDatas = pjbasecmd.Cmd_OSD(id, 0xBC);
                    return cmdDatas;
                case MainInfoModel.CmdOperate.OSD_KEY5:
                    cmdDatas = pjbasecmd.Cmd_OSD(id, 0xBD);
                    return cmdDatas;
                case MainInfoModel.CmdOperate.OSD_KEY6:
                    cmdDatas = pjbasecmd.Cmd_OSD(id, 0xBE);
                    return cmdDatas;
                case MainInfoModel.CmdOperate.OSD_KEY7:
                    cmdDatas = pjbasecmd.Cmd_OSD(id, 0xBF);
                    return cmdDatas;
                case MainInfoModel.CmdOperate.OSD_KEY8:
                    cmdDatas = pjbasecmd.Cmd_OSD(id, 0xC0);
                    return cmdDatas;
                case MainInfoModel.CmdOperate.OSD_KEY9:
                    cmdDatas = pjbasecmd.Cmd_OSD(id, 0xC1);
                    return cmdDatas;
                case MainInfoModel.CmdOperate.OSD_KEYFF:
                    cmdDatas = pjbasecmd.Cmd_OSD(id, 0xC3);
                    return cmdDatas;
                case MainInfoModel.CmdOperate.OSD_KEYPLAY:
                    cmdDatas = pjbasecmd.Cmd_OSD(id, 0xC4);
                    return cmdDatas;
                case MainInfoModel.CmdOperate.OSD_KEYRE:
                    cmdDatas = pjbasecmd.Cmd_OSD(id, 0xC2);
                    return cmdDatas;
                case MainInfoModel.CmdOperate.OSD_KEYPASE:
                    cmdDatas = pjbasecmd.Cmd_OSD(id, 0xC5);
                    return cmdDatas;
                case MainInfoModel.CmdOperate.OSD_KEYSMUTE:
                    cmdDatas = pjbasecmd.Cmd_OSD(id, 0xC9);
                    return cmdDatas;
                case MainInfoModel.CmdOperate.OSD_KEYSTOP:
                    cmdDatas = pjbasecmd.Cmd_OSD(id, 0xC6);
                    return cmdDatas;
                // Both volume keys send fixed OSD codes here and ignore value, whereas the other
                // builder passes value to Cmd_Volume.
                case MainInfoModel.CmdOperate.OSD_KEYVOL0:
                    cmdDatas = pjbasecmd.Cmd_OSD(id, 0xC7);
                    return cmdDatas;
                case MainInfoModel.CmdOperate.OSD_KEYVOL1:
                    cmdDatas = pjbasecmd.Cmd_OSD(id, 0xC8);
                    return cmdDatas;
                case MainInfoModel.CmdOperate.OSD_FAC_RESTORE:
                    cmdDatas = pjbasecmd.Cmd_OSD(id, 0xD0);
                    return cmdDatas;
                case MainInfoModel.CmdOperate.OSD_UPGRADE:
                    cmdDatas = pjbasecmd.Cmd_OSD(id, 0xE5);
                    return cmdDatas;
                case MainInfoModel.CmdOperate.OSD_EXIT:
                    cmdDatas = pjbasecmd.Cmd_OSD(id, 0xDB);
                    return cmdDatas;
                case MainInfoModel.CmdOperate.OSD_USER_RESTORE:
                    cmdDatas = pjbasecmd.Cmd_OSD(id, 0xEF);
                    return cmdDatas;
                case MainInfoModel.CmdOperate.OSD_ROTATE:
                    cmdDatas = pjbasecmd.Cmd_OSD(id, 0xDE);
                    return cmdDatas;
                case MainInfoModel.CmdOperate.OSD_BURNIN_ON:
                    cmdDatas = pjbasecmd.Cmd_OSD(id, 0xE1);
                    return cmdDatas;
                case MainInfoModel.CmdOperate.OSD_BURNIN_OFF:
                    cmdDatas = pjbasecmd.Cmd_OSD(id, 0xE2);
                    return cmdDatas;

                case MainInfoModel.CmdOperate.OSD_BLUE_SCREEN_ON:
                    cmdDatas = pjbasecmd.Cmd_OSD(id, 0xEA);
                    return cmdDatas;
                case MainInfoModel.CmdOperate.OSD_BLUE_SCREEN_OFF:
                    cmdDatas = pjbasecmd.Cmd_OSD(id, 0xEB);
                    return cmdDatas;
                case MainInfoModel.CmdOperate.OSD_LANGUAGE_CHINESE:
                    cmdDatas = pjbasecmd.Cmd_OSD(id, 0xEC);
                    return cmdDatas;
                case MainInfoModel.CmdOperate.OSD_LANGUAGE_ENGLISH:
                    cmdDatas = pjbasecmd.Cmd_OSD(id, 0xED);
                    return cmdDatas;
                case MainInfoModel.CmdOperate.OSD_FHD_EDID:
                    cmdDatas = pjbasecmd.Cmd_OSD(id, 0xF4);
                    return cmdDatas;
                case MainInfoModel.CmdOperate.OSD_4K_EDID:
                    cmdDatas = pjbasecmd.Cmd_OSD(id, 0xF5);
                    return cmdDatas;
                case MainInfoModel.CmdOperate.OSD_RUNTIME:
                    cmdDatas = pjbasecmd.Cmd_OSD(id, 0xF6);
                    return cmdDatas;
                // Software version and board queries use Cmd_Others here, not Cmd_OSD as in the
                // other builder.
                case MainInfoModel.CmdOperate.Get_SoftVer:
                    cmdDatas = pjbasecmd.Cmd_Others(id, 0x25);
                    return cmdDatas;
                case MainInfoModel.CmdOperate.Get_Borad:
                    cmdDatas = pjbasecmd.Cmd_Others(id, 0x10);
                    return cmdDatas;
                case MainInfoModel.CmdOperate.OSD_IDSET:
                    cmdDatas = pjbasecmd.Cmd_OSD(id, 0xE0);
                    return cmdDatas;
                // The colour getters take only id; Set_Color_Patch below also takes only id, while
                // Set_Color_Pic adds value as an int, not cast to byte.
                case MainInfoModel.CmdOperate.Get_Color_Balance:
                    cmdDatas = pjbasecmd.Cmd_Color_Temp_Get(id);
                    return cmdDatas;
                case MainInfoModel.CmdOperate.Get_Color_Patch:
                    cmdDatas = pjbasecmd.Cmd_Patch_Get(id);
                    return cmdDatas;
                case MainInfoModel.CmdOperate.Get_Color_Pic:
                    cmdDatas = pjbasecmd.Cmd_Pic_Get(id);
                    return cmdDatas;
                case MainInfoModel.CmdOperate.Set_Color_Pic:
                    cmdDatas = pjbasecmd.Cmd_Color_Pic_Set(id, value);
                    return cmdDatas;
                case MainInfoModel.CmdOperate.Set_Color_Patch:
                    cmdDatas = pjbasecmd.Cmd_Patch_Set(id);
                    return cmdDatas;
                // Both scene commands go through Cmd_Scene and differ only in the first argument.
                // value is cast to byte, so only its low 8 bits are sent: 300 becomes 44.
                case MainInfoModel.CmdOperate.Set_SaveScreen:
                    cmdDatas = pjbasecmd.Cmd_Scene(0xCC, (byte)value);
                    return cmdDatas;
                case MainInfoModel.CmdOperate.Set_ReadScreen:
                    cmdDatas = pjbasecmd.Cmd_Scene(0xCD, (byte)value);
                    return cmdDatas;
                // A key handled in only one of the two switches yields null when the other
                // Rs232Type is configured.
                default:
                    return null;

            }
        }
        /// <summary>
        /// Builds frames for every Rs232Type other than GARREREL_Old. Each case asks pjfunctioncmd
        /// for a payload and wraps it with PJTypeCMD: Set_SendCmd for commands, Get_SendCmd for
        /// queries such as Get_SoftVer, the colour getters, the status getters and OSD_RUNTIME. The
        /// wrapper receives id, except in the scene, timer, LAN-name and lock cases, which always
        /// address PJBaseCMD.AllPanels whatever id the caller gave. Unlisted keys return null.
        /// </summary>
        private static byte[] CreateCMDDataOldV59B9(MainInfoModel.CmdOperate key, byte id, int value = 0)
        {
            byte[] cmdDatas;
            switch (key)
            {
                case MainInfoModel.CmdOperate.Power_on:
                    cmdDatas = pjfunctioncmd.Cmd_Power(true);
                    return PJTypeCMD.Set_SendCmd(id, cmdDatas);
                case MainInfoModel.CmdOperate.Power_off:
                    cmdDatas = pjfunctioncmd.Cmd_Power(false);
                    return PJTypeCMD.Set_SendCmd(id, cmdDatas);
                case MainInfoModel.CmdOperate.Power_osd:
                    cmdDatas = pjfunctioncmd.Cmd_OSD(0xB7);
                    return PJTypeCMD.Set_SendCmd(id, cmdDatas);
                case MainInfoModel.CmdOperate.BackLight_on:
                    cmdDatas = pjfunctioncmd.Cmd_BackLight(true);
                    return PJTypeCMD.Set_SendCmd(id, cmdDatas);
                case MainInfoModel.CmdOperate.BackLight_off:
                    cmdDatas = pjfunctioncmd.Cmd_BackLight(false);
                    return PJTypeCMD.Set_SendCmd(id, cmdDatas);
                case MainInfoModel.CmdOperate.SN_show:
                    cmdDatas = pjfunctioncmd.Cmd_ShowSN(true);
                    return PJTypeCMD.Set_SendCmd(id, cmdDatas);
                case MainInfoModel.CmdOperate.SN_hide:
                    cmdDatas = pjfunctioncmd.Cmd_ShowSN(false);
                    return PJTypeCMD.Set_SendCmd(id, cmdDatas);
                case MainInfoModel.CmdOperate.ID_SetNew:
                    cmdDatas = pjfunctioncmd.Cmd_UpdateAdd(0x13);
                    return PJTypeCMD.Set_SendCmd(id, cmdDatas);
                // SN_SetNew is the one case that returns a pjbasecmd frame without the PJTypeCMD
                // wrapper; CreateCMD also leaves it out of SetBoardData.
                case MainInfoModel.CmdOperate.SN_SetNew:
                    cmdDatas = pjbasecmd.Cmd_UpdateSN(value);
                    return cmdDatas;
                case MainInfoModel.CmdOperate.Addr_show:
                    cmdDatas = pjfunctioncmd.Cmd_ShowAdd(true);
                    return PJTypeCMD.Set_SendCmd(id, cmdDatas);
                case MainInfoModel.CmdOperate.Addr_hide:
                    cmdDatas = pjfunctioncmd.Cmd_ShowAdd(false);
                    return PJTypeCMD.Set_SendCmd(id, cmdDatas);
                case MainInfoModel.CmdOperate.Source_HDMI1:
                    cmdDatas = pjfunctioncmd.Cmd_Source(0);
                    return PJTypeCMD.Set_SendCmd(id, cmdDatas);
                case MainInfoModel.CmdOperate.Source_HDMI2:
                    cmdDatas = pjfunctioncmd.Cmd_Source(1);
                    return PJTypeCMD.Set_SendCmd(id, cmdDatas);
                case MainInfoModel.CmdOperate.Source_OPS:
                    cmdDatas = pjfunctioncmd.Cmd_Source(2);
                    return PJTypeCMD.Set_SendCmd(id, cmdDatas);
                case MainInfoModel.CmdOperate.Source_DVI:
                    cmdDatas = pjfunctioncmd.Cmd_Source(3);
                    return PJTypeCMD.Set_SendCmd(id, cmdDatas);
                case MainInfoModel.CmdOperate.Source_DP:
                    cmdDatas = pjfunctioncmd.Cmd_Source(4);
                    return PJTypeCMD.Set_SendCmd(id, cmdDatas);
                // Source_DP1 and Source_DP2 reuse indexes 3 and 4, the same values as Source_DVI
                // and Source_DP.
                case MainInfoModel.CmdOperate.Source_DP1:
                    cmdDatas = pjfunctioncmd.Cmd_Source(3);
                    return PJTypeCMD.Set_SendCmd(id, cmdDatas);
                case MainInfoModel.CmdOperate.Source_DP2:
                    cmdDatas = pjfunctioncmd.Cmd_Source(4);
                    return PJTypeCMD.Set_SendCmd(id, cmdDatas);
                case MainInfoModel.CmdOperate.Source_USB:
                    cmdDatas = pjfunctioncmd.Cmd_Source(5);
                    return PJTypeCMD.Set_SendCmd(id, cmdDatas);
                #region mu54
                case MainInfoModel.CmdOperate.Source_VGA:
                    cmdDatas = pjfunctioncmd.Cmd_Source(6);
                    return PJTypeCMD.Set_SendCmd(id, cmdDatas);
                case MainInfoModel.CmdOperate.Source_VGA_V59:
                    cmdDatas = pjfunctioncmd.Cmd_Source(0);
                    return PJTypeCMD.Set_SendCmd(id, cmdDatas);
                case MainInfoModel.CmdOperate.Source_HDMI:
                    cmdDatas = pjfunctioncmd.Cmd_Source(1);
                    return PJTypeCMD.Set_SendCmd(id, cmdDatas);
                case MainInfoModel.CmdOperate.Source_DVI_V59:
                    cmdDatas = pjfunctioncmd.Cmd_Source(2);
                    return PJTypeCMD.Set_SendCmd(id, cmdDatas);
                case MainInfoModel.CmdOperate.Source_AV1:
                    cmdDatas = pjfunctioncmd.Cmd_Source(3);
                    return PJTypeCMD.Set_SendCmd(id, cmdDatas);
                case MainInfoModel.CmdOperate.Source_AV2:
                    cmdDatas = pjfunctioncmd.Cmd_Source(4);
                    return PJTypeCMD.Set_SendCmd(id, cmdDatas);
                case MainInfoModel.CmdOperate.Source_AV3:
                    cmdDatas = pjfunctioncmd.Cmd_Source(5);
                    return PJTypeCMD.Set_SendCmd(id, cmdDatas);
                case MainInfoModel.CmdOperate.Source_AV4:
                    cmdDatas = pjfunctioncmd.Cmd_Source(6);
                    return PJTypeCMD.Set_SendCmd(id, cmdDatas);
                case MainInfoModel.CmdOperate.Source_SVIDEO:
                    cmdDatas = pjfunctioncmd.Cmd_Source(7);
                    return PJTypeCMD.Set_SendCmd(id, cmdDatas);
                case MainInfoModel.CmdOperate.Source_YPbPr:
                    cmdDatas = pjfunctioncmd.Cmd_Source(8);
                    return PJTypeCMD.Set_SendCmd(id, cmdDatas);

                #endregion
                case MainInfoModel.CmdOperate.Splice_Display:
                    cmdDatas = pjfunctioncmd.Cmd_Merge(0x20);
                    return PJTypeCMD.Set_SendCmd(id, cmdDatas);
                case MainInfoModel.CmdOperate.OSD_KEYOK:
                    cmdDatas = pjfunctioncmd.Cmd_OSD(0xB0);
                    return PJTypeCMD.Set_SendCmd(id, cmdDatas);
                case MainInfoModel.CmdOperate.OSD_UP:
                    cmdDatas = pjfunctioncmd.Cmd_OSD(0xB2);
                    return PJTypeCMD.Set_SendCmd(id, cmdDatas);
                case MainInfoModel.CmdOperate.OSD_LEFT:
                    cmdDatas = pjfunctioncmd.Cmd_OSD(0xB4);
                    return PJTypeCMD.Set_SendCmd(id, cmdDatas);
                case MainInfoModel.CmdOperate.OSD_RIGHT:
                    cmdDatas = pjfunctioncmd.Cmd_OSD(0xB5);
                    return PJTypeCMD.Set_SendCmd(id, cmdDatas);
                case MainInfoModel.CmdOperate.OSD_DOWN:
                    cmdDatas = pjfunctioncmd.Cmd_OSD(0xB3);
                    return PJTypeCMD.Set_SendCmd(id, cmdDatas);
                case MainInfoModel.CmdOperate.OSD_POWER:
                    cmdDatas = pjfunctioncmd.Cmd_OSD(0xB7);
                    return PJTypeCMD.Set_SendCmd(id, cmdDatas);
                case MainInfoModel.CmdOperate.OSD_MENU:
                    cmdDatas = pjfunctioncmd.Cmd_OSD(0xB1);
                    return PJTypeCMD.Set_SendCmd(id, cmdDatas);
                case MainInfoModel.CmdOperate.OSD_SOURCE:
                    cmdDatas = pjfunctioncmd.Cmd_OSD(0xB6);
                    return PJTypeCMD.Set_SendCmd(id, cmdDatas);
                case MainInfoModel.CmdOperate.OSD_KEY0:
                    cmdDatas = pjfunctioncmd.Cmd_OSD(0xB8);
                    return PJTypeCMD.Set_SendCmd(id, cmdDatas);
                case MainInfoModel.CmdOperate.OSD_KEY1:
                    cmdDatas = pjfunctioncmd.Cmd_OSD(0xB9);
                    return PJTypeCMD.Set_SendCmd(id, cmdDatas);
                case MainInfoModel.CmdOperate.OSD_KEY2:
                    cmdDatas = pjfunctioncmd.Cmd_OSD(0xBA);
                    return PJTypeCMD.Set_SendCmd(id, cmdDatas);
                case MainInfoModel.CmdOperate.OSD_KEY3:
                    cmdDatas = pjfunctioncmd.Cmd_OSD(0xBB);
                    return PJTypeCMD.Set_SendCmd(id, cmdDatas);
                case MainInfoModel.CmdOperate.OSD_KEY4:
                    cmdDatas = pjfunctioncmd.Cmd_OSD(0xBC);
                    return PJTypeCMD.Set_SendCmd(id, cmdDatas);
                case MainInfoModel.CmdOperate.OSD_KEY5:
                    cmdDatas = pjfunctioncmd.Cmd_OSD(0xBD);
                    return PJTypeCMD.Set_SendCmd(id, cmdDatas);
                case MainInfoModel.CmdOperate.OSD_KEY6:
                    cmdDatas = pjfunctioncmd.Cmd_OSD(0xBE);
                    return PJTypeCMD.Set_SendCmd(id, cmdDatas);
                case MainInfoModel.CmdOperate.OSD_KEY7:
                    cmdDatas = pjfunctioncmd.Cmd_OSD(0xBF);
                    return PJTypeCMD.Set_SendCmd(id, cmdDatas);
                case MainInfoModel.CmdOperate.OSD_KEY8:
                    cmdDatas = pjfunctioncmd.Cmd_OSD(0xC0);
                    return PJTypeCMD.Set_SendCmd(id, cmdDatas);
                case MainInfoModel.CmdOperate.OSD_KEY9:
                    cmdDatas = pjfunctioncmd.Cmd_OSD(0xC1);
                    return PJTypeCMD.Set_SendCmd(id, cmdDatas);
                case MainInfoModel.CmdOperate.OSD_KEYFF:
                    cmdDatas = pjfunctioncmd.Cmd_OSD(0xC3);
                    return PJTypeCMD.Set_SendCmd(id, cmdDatas);
                case MainInfoModel.CmdOperate.OSD_KEYPLAY:
                    cmdDatas = pjfunctioncmd.Cmd_OSD(0xC4);
                    return PJTypeCMD.Set_SendCmd(id, cmdDatas);
                case MainInfoModel.CmdOperate.OSD_KEYRE:
                    cmdDatas = pjfunctioncmd.Cmd_OSD(0xC2);
                    return PJTypeCMD.Set_SendCmd(id, cmdDatas);
                case MainInfoModel.CmdOperate.OSD_KEYPASE:
                    cmdDatas = pjfunctioncmd.Cmd_OSD(0xC5);
                    return PJTypeCMD.Set_SendCmd(id, cmdDatas);
                case MainInfoModel.CmdOperate.OSD_KEYSMUTE:
                    cmdDatas = pjfunctioncmd.Cmd_OSD(0xC9);
                    return PJTypeCMD.Set_SendCmd(id, cmdDatas);
                case MainInfoModel.CmdOperate.OSD_KEYSTOP:
                    cmdDatas = pjfunctioncmd.Cmd_OSD(0xC6);
                    return PJTypeCMD.Set_SendCmd(id, cmdDatas);
                // Both volume keys call Cmd_Volume with the caller's value cast to byte, so which
                // of the two keys is used does not change the frame.
                case MainInfoModel.CmdOperate.OSD_KEYVOL0:
                    cmdDatas = pjfunctioncmd.Cmd_Volume((byte)value);
                    return PJTypeCMD.Set_SendCmd(id, cmdDatas);
                case MainInfoModel.CmdOperate.OSD_KEYVOL1:
                    cmdDatas = pjfunctioncmd.Cmd_Volume((byte)value);
                    return PJTypeCMD.Set_SendCmd(id, cmdDatas);
                case MainInfoModel.CmdOperate.OSD_FAC_RESTORE:
                    cmdDatas = pjfunctioncmd.Cmd_OSD(0xD0);
                    return PJTypeCMD.Set_SendCmd(id, cmdDatas);
                case MainInfoModel.CmdOperate.OSD_UPGRADE:
                    cmdDatas = pjfunctioncmd.Cmd_OSD(0xE5);
                    return PJTypeCMD.Set_SendCmd(id, cmdDatas);
                case MainInfoModel.CmdOperate.OSD_EXIT:
                    cmdDatas = pjfunctioncmd.Cmd_OSD(0xDB);
                    return PJTypeCMD.Set_SendCmd(id, cmdDatas);
                case MainInfoModel.CmdOperate.OSD_USER_RESTORE:
                    cmdDatas = pjfunctioncmd.Cmd_OSD(0xEF);
                    return PJTypeCMD.Set_SendCmd(id, cmdDatas);
                case MainInfoModel.CmdOperate.OSD_ROTATE:
                    cmdDatas = pjfunctioncmd.Cmd_OSD(0xDE);
                    return PJTypeCMD.Set_SendCmd(id, cmdDatas);
                case MainInfoModel.CmdOperate.OSD_BURNIN_ON:
                    cmdDatas = pjfunctioncmd.Cmd_OSD(0xE1);
                    return PJTypeCMD.Set_SendCmd(id, cmdDatas);
                case MainInfoModel.CmdOperate.OSD_BURNIN_OFF:
                    cmdDatas = pjfunctioncmd.Cmd_OSD(0xE2);
                    return PJTypeCMD.Set_SendCmd(id, cmdDatas);
                case MainInfoModel.CmdOperate.OSD_BLUE_SCREEN_ON:
                    cmdDatas = pjfunctioncmd.Cmd_OSD(0xEA);
                    return PJTypeCMD.Set_SendCmd(id, cmdDatas);
                case MainInfoModel.CmdOperate.OSD_BLUE_SCREEN_OFF:
                    cmdDatas = pjfunctioncmd.Cmd_OSD(0xEB);
                    return PJTypeCMD.Set_SendCmd(id, cmdDatas);
                case MainInfoModel.CmdOperate.OSD_LANGUAGE_CHINESE:
                    cmdDatas = pjfunctioncmd.Cmd_OSD(0xEC);
                    return PJTypeCMD.Set_SendCmd(id, cmdDatas);
                case MainInfoModel.CmdOperate.OSD_LANGUAGE_ENGLISH:
                    cmdDatas = pjfunctioncmd.Cmd_OSD(0xED);
                    return PJTypeCMD.Set_SendCmd(id, cmdDatas);
                case MainInfoModel.CmdOperate.OSD_FHD_EDID:
                    cmdDatas = pjfunctioncmd.Cmd_OSD(0xF4);
                    return PJTypeCMD.Set_SendCmd(id, cmdDatas);
                case MainInfoModel.CmdOperate.OSD_4K_EDID:
                    cmdDatas = pjfunctioncmd.Cmd_OSD(0xF5);
                    return PJTypeCMD.Set_SendCmd(id, cmdDatas);
                // OSD_RUNTIME and Get_SoftVer take their payloads from Cmd_OSD but are wrapped
                // with Get_SendCmd rather than Set_SendCmd.
                case MainInfoModel.CmdOperate.OSD_RUNTIME:
                    cmdDatas = pjfunctioncmd.Cmd_OSD(0xF6);
                    return PJTypeCMD.Get_SendCmd(id, cmdDatas);
                case MainInfoModel.CmdOperate.Get_SoftVer:
                    cmdDatas = pjfunctioncmd.Cmd_OSD(0x25);
                    return PJTypeCMD.Get_SendCmd(id, cmdDatas);
                case MainInfoModel.CmdOperate.OSD_IDSET:
                    cmdDatas = pjfunctioncmd.Cmd_OSD(0xE0);
                    return PJTypeCMD.Set_SendCmd(id, cmdDatas);
                case MainInfoModel.CmdOperate.Get_Color_Balance:
                    cmdDatas = pjfunctioncmd.Cmd_Color_Temp_Get();
                    return PJTypeCMD.Get_SendCmd(id, cmdDatas);
                case MainInfoModel.CmdOperate.Get_Color_Pic:
                    cmdDatas = pjfunctioncmd.Cmd_Pic_Get();
                    return PJTypeCMD.Get_SendCmd(id, cmdDatas);
                case MainInfoModel.CmdOperate.Get_Color_Patch:
                    cmdDatas = pjfunctioncmd.Cmd_Patch_Get();
                    return PJTypeCMD.Get_SendCmd(id, cmdDatas);
                case MainInfoModel.CmdOperate.Set_Color_Pic:
                    cmdDatas = pjfunctioncmd.Cmd_Color_Pic_Set(value);
                    return PJTypeCMD.Set_SendCmd(id, cmdDatas);
                // Set_Color_Patch ignores value and always passes 8.
                case MainInfoModel.CmdOperate.Set_Color_Patch:
                    cmdDatas = pjfunctioncmd.Cmd_Patch_Set(8);
                    return PJTypeCMD.Set_SendCmd(id, cmdDatas);
                // From here on several cases ignore id and address PJBaseCMD.AllPanels; value is
                // cast to byte, keeping only its low 8 bits.
                case MainInfoModel.CmdOperate.Set_SaveScreen:
                    cmdDatas = pjfunctioncmd.Cmd_Others(0xCC, (byte)value);
                    return PJTypeCMD.Set_SendCmd(PJBaseCMD.AllPanels, cmdDatas);
                case MainInfoModel.CmdOperate.Set_ReadScreen:
                    cmdDatas = pjfunctioncmd.Cmd_Others(0xCD, (byte)value);
                    return PJTypeCMD.Set_SendCmd(PJBaseCMD.AllPanels, cmdDatas);
                case MainInfoModel.CmdOperate.Set_TimePowerOn:
                    cmdDatas = pjfunctioncmd.Cmd_Others(0x31, (byte)value);
                    return PJTypeCMD.Set_SendCmd(PJBaseCMD.AllPanels, cmdDatas);
                case MainInfoModel.CmdOperate.Set_TimePowerOff:
                    cmdDatas = pjfunctioncmd.Cmd_Others(0x32, (byte)value);
                    return PJTypeCMD.Set_SendCmd(PJBaseCMD.AllPanels, cmdDatas);
                // Set_LanName builds its payload with Cmd_StringData using 0xCC. Get_LanName's
                // payload is built exactly like Set_SaveScreen's; only the Get_SendCmd wrapper
                // tells them apart.
                case MainInfoModel.CmdOperate.Set_LanName:
                    cmdDatas = pjfunctioncmd.Cmd_StringData(0xCC, (byte)value);
                    return PJTypeCMD.Set_SendCmd(PJBaseCMD.AllPanels, cmdDatas);
                case MainInfoModel.CmdOperate.Get_LanName:
                    cmdDatas = pjfunctioncmd.Cmd_Others(0xCC, (byte)value);
                    return PJTypeCMD.Get_SendCmd(PJBaseCMD.AllPanels, cmdDatas);
                // Status queries for power, source, volume, mute and board each send an OSD code
                // under Get_SendCmd; 0xC8 and 0xC9 are the codes the other builder sends for
                // OSD_KEYVOL1 and OSD_KEYSMUTE.
                case MainInfoModel.CmdOperate.Get_Power:
                    cmdDatas = pjfunctioncmd.Cmd_OSD(0xAD);
                    return PJTypeCMD.Get_SendCmd(id, cmdDatas);
                case MainInfoModel.CmdOperate.Get_Source:
                    cmdDatas = pjfunctioncmd.Cmd_OSD(0x50);
                    return PJTypeCMD.Get_SendCmd(id, cmdDatas);
                case MainInfoModel.CmdOperate.Get_Volume:
                    cmdDatas = pjfunctioncmd.Cmd_OSD(0xC8);
                    return PJTypeCMD.Get_SendCmd(id, cmdDatas);
                case MainInfoModel.CmdOperate.Get_Mute:
                    cmdDatas = pjfunctioncmd.Cmd_OSD(0xC9);
                    return PJTypeCMD.Get_SendCmd(id, cmdDatas);
                case MainInfoModel.CmdOperate.Get_Borad:
                    cmdDatas = pjfunctioncmd.Cmd_OSD(0x10);
                    return PJTypeCMD.Get_SendCmd(id, cmdDatas);
                // OSD_Lock sends sub-code 0x30 with value cast to byte, always to every panel.
                case MainInfoModel.CmdOperate.OSD_Lock:
                    cmdDatas = pjfunctioncmd.Cmd_Others(0x30,(byte)value);
                    return PJTypeCMD.Set_SendCmd(PJBaseCMD.AllPanels, cmdDatas);
                default:
                    return null;

            }
        }
        /// <summary>
        /// Adds a one-byte checksum to frames longer than 6 bytes; frames of 6 bytes or fewer come
        /// back unchanged. Byte 1 of the input is incremented, the array is copied into one a byte
        /// longer, every byte but the last is summed with wrap-around, 255 minus that sum goes into
        /// the second-to-last slot and the original last byte moves to the end. Example:
        /// {1,2,3,4,5,6,7} becomes {1,3,3,4,5,6,233,7}, since 1+3+3+4+5+6 = 22 and 255 - 22 = 233.
        /// cmdDatas must not be null, since its Length is read first.
        /// </summary>
        private static byte[] SetBoardData(byte[] cmdDatas)
        {
            if (cmdDatas.Length > 6)
            {
                byte[] newDatas = new byte[cmdDatas.Length + 1];
                // The increment comes before the copy and the sum, so both the new array and the
                // checksum use the raised value, and the caller's array is changed as well.
                cmdDatas[1]++;
                cmdDatas.CopyTo(newDatas, 0);
                byte sum = 0;
                // The loop stops before the last byte, so that byte takes no part in the checksum;
                // byte += wraps modulo 256, so 200 + 100 gives 44.
                for (int i = 0; i < cmdDatas.Length - 1; i++)
                {
                    sum += cmdDatas[i];
                }
                // sum is already a byte, so the mask changes nothing and this equals the bitwise
                // complement: a sum of 0 gives 255, a sum of 255 gives 0.
                sum = (byte)(255 - (sum & 255));
                // Both writes read from the unchanged source array: its last byte goes to the new
                // end, and the checksum takes the slot that byte used to occupy.
                newDatas[cmdDatas.Length] = cmdDatas[cmdDatas.Length - 1];
                newDatas[cmdDatas.Length - 1] = sum;
                return newDatas;
            }
            return cmdDatas;
        }
        /// <summary>
        /// Single place where frames are built. GARREREL_Old selects CreateCMDDataNew; every other
        /// Rs232Type selects CreateCMDDataOldV59B9, and then, for BoardType 6, SetBoardData adds
        /// the checksum. The result is null for a key the chosen builder does not list.
        /// </summary>
        private static byte[] CreateCMD(MainInfoModel.CmdOperate key, byte id,int  value=0)
        {
            byte[] cmdDatas;
            // Rs232Type and BoardType are read on every call, so changing them at run time affects
            // the very next frame built.
            if (ViewModel.MainViewInfo.Rs232Type==MainInfoModel.Rs232Type.GARREREL_Old)
            {
               cmdDatas=CreateCMDDataNew(key,id,value);
            }
            else
            {
                cmdDatas=CreateCMDDataOldV59B9(key, id, value);
                // SN_SetNew, the one frame in that builder returned straight from pjbasecmd
                // without the wrapper, is left as built.
                if (ViewModel.MainViewInfo.BoardType==6&&key!=MainInfoModel.CmdOperate.SN_SetNew)
                {
                      cmdDatas =SetBoardData(cmdDatas);
                }
            }
            return cmdDatas;
        }

        /// <summary>
        /// Shows the busy warning when a command arrives while run is set, then, for Splice_Display
        /// only, waits 500 ms, runs MainSet_SpliceDisplay and writes the merge frame to all panels
        /// twice. That write neither checks nor sets run. The default key Power_osd means callers
        /// that pass no key never trigger the resend.
        /// </summary>
        private static void ShowMessageNullPowerOn(MainInfoModel.CmdOperate key = MainInfoModel.CmdOperate.Power_osd)
        {
            // Pages 4 and 7 return at once, so on those pages a refused command shows nothing and
            // Splice_Display is not resent.
            if (ViewModel.MainViewInfo.CrrutenPage==4|| ViewModel.MainViewInfo.CrrutenPage==7)
            {
                return;
            }
            // SoftLanguage picks the text: 1 English, 2 French with the Chinese title, 3
            // traditional Chinese, any other value the simplified-Chinese defaults. The button
            // caption stays the same in every language.
            string title = "警告";
            string message = "大屏处于待机状态，该指令不支持！";
            if (ViewModel.MainViewInfo.SoftLanguage == 1)
            {
                message = "Monitor is in stanby mode. The command is not support!";
                title = "Warning";
            }
            if (ViewModel.MainViewInfo.SoftLanguage == 2)
            {
                message = "Attention : le moniteur en mode veille.Le Order ne fonctionne pas!";
                title = "警告";
            }
               if (ViewModel.MainViewInfo.SoftLanguage == 3)
            {
                message = "屏幕在待機中，該指令不支持！";
                title = "警告";
            }
            MetroDialogSettings mySettings = new MetroDialogSettings() { FirstAuxiliaryButtonText = "确定", ColorScheme = MetroDialogColorScheme.Theme, DialogButtonFontSize = 20 };
            // Dispatcher.Invoke runs the dialog on the window's UI thread whichever thread calls
            // this. The async lambda returns at its first await, so Invoke does not wait for the
            // dialog to close and the code below runs at once.
            ViewModel.MainViewInfo.metoWindow.Dispatcher.Invoke(DispatcherPriority.Background, new Action(async () => { await DialogManager.ShowMessageAsync(ViewModel.MainViewInfo.metoWindow, title, message, MessageDialogStyle.Affirmative, mySettings); }));
            if (key == MainInfoModel.CmdOperate.Splice_Display)
            {
                // Sleep blocks the calling thread for 500 ms before the layout update and the
                // resend; if that is the UI thread, the window stalls for that time.
                System.Threading.Thread.Sleep(500);
                ViewModel.MainViewInfo.mainWindow.MainSet_SpliceDisplay();
                byte[] data = CreateCMD(key, PJBaseCMD.AllPanels);
                ComLanViewModel.GetComLan().Send_PjCmdData(data, 2);
            }
        }
        /// <summary>
        /// Decides whether one frame addressed to PJBaseCMD.AllPanels replaces per-panel sends. It
        /// is true when select-all is on with page 0 or 3, when the key is one of the global
        /// operations in the first test, or on page 4 or 7 when both IsSelect and IsSelectAll are
        /// set, unless the key is Get_Color_Balance or Get_Color_Pic. In every other case it
        /// returns false, and SendCMDFunction hands the key to SendCMDNormal.
        /// </summary>
        private static bool GoesOnceToAllScreens(MainInfoModel.CmdOperate key)
        {
            // && binds tighter than ||. This test is true either when all screens are selected on
            // page 0, or, on any page, when the key is one of the listed address, serial, merge,
            // lock, scene, timer or LAN-name operations.
            if (ViewModel.MainViewInfo.IsSelectAll&&ViewModel.MainViewInfo.CrrutenPage==0||(key == MainInfoModel.CmdOperate.Splice_Display||key==MainInfoModel.CmdOperate.SN_show
                ||key==MainInfoModel.CmdOperate.SN_hide||key== MainInfoModel.CmdOperate.Addr_hide||key== MainInfoModel.CmdOperate.Addr_show
                ||key==MainInfoModel.CmdOperate.ID_SetNew||key==MainInfoModel.CmdOperate.SN_SetNew||key== MainInfoModel.CmdOperate.OSD_Lock
                ||key==MainInfoModel.CmdOperate.Set_SaveScreen||key==MainInfoModel.CmdOperate.Set_ReadScreen||key == MainInfoModel.CmdOperate.Set_TimePowerOn
                ||key == MainInfoModel.CmdOperate.Set_TimePowerOff||key == MainInfoModel.CmdOperate.Set_LanName||key == MainInfoModel.CmdOperate.Get_LanName))
            {
                return true;
            }
            // With select-all on, page 3 broadcasts every key, just as page 0 does through the
            // test above.
            if (ViewModel.MainViewInfo.IsSelectAll && ViewModel.MainViewInfo.CrrutenPage == 3)
            {
                return true;
            }
            if (ViewModel.MainViewInfo.CrrutenPage == 4 || ViewModel.MainViewInfo.CrrutenPage == 7)
            {
                if (ViewModel.MainViewInfo.IsSelect && ViewModel.MainViewInfo.IsSelectAll)
                {
                    // These two colour queries are kept off the broadcast; SendCMDNormal then
                    // sends them to Send_Id alone, since its first test names them.
                    if (key == MainInfoModel.CmdOperate.Get_Color_Balance || key == MainInfoModel.CmdOperate.Get_Color_Pic)
                    {
                        return false;
                    }
                    return true;
                }
            }
            // Example: page 5 with select-all and Power_on matches no test above, so this returns
            // false and SendCMDNormal sends the frame to Send_Id only.
            return false;
        }
        /// <summary>
        /// Shows a toast that closes by itself after 1600 ms. Only the header depends on
        /// SoftLanguage: 1 gives Notice, 3 a Chinese header, 2 and any other value Notification.
        /// The text is always Info: followed by the argument and a full stop, with an extra space
        /// before the colon for 2; info is concatenated as given, so null yields just Info: and the
        /// stop.
        /// </summary>
        public static void ShowNotification(string info)
        {
            string header = "Notification";
            string context = "Info: " + info + ".";
            if (ViewModel.MainViewInfo.SoftLanguage == 1)
            {
                header = "Notice";
                context = "Info: " + info + ".";
            }
            else if (ViewModel.MainViewInfo.SoftLanguage == 2)
            {
                header = "Notification";
                context = "Info : " + info + ".";
            }
            else if (ViewModel.MainViewInfo.SoftLanguage == 3)
            {
                header = "警告";
                context = "Info: " + info + ".";
            }
            NotifierViewModel notifierViewModel = new NotifierViewModel();
            notifierViewModel.Header = header;
            notifierViewModel.Context = context;
            ShowOptions options = new ShowOptions();
            options.IsAutoClose = true;
            options.IsFixedSizeOrContentToWH = false;
            options.AutoCloseShowTimeMS = 1600;
            Notifier.ShowView(new NotifierView(notifierViewModel), options, false);
        }
        /// <summary>
        /// Runs once before the first use of any member, so both builders exist before a frame is
        /// built and the busy flag starts cleared.
        /// </summary>
        static CMDCenter()
        {            
            run = false;
            ID = PJBaseCMD.AllPanels;
            pjbasecmd = new PJBaseCMD();
            pjfunctioncmd = new PJFunctionCMD();
        }
        /// <summary>
        /// 串口调屏命令。
        /// </summary>
        public static bool SendCMDFunction(MainInfoModel.CmdOperate key, int value = 0, int count = 1)
        {
            // The return value only reports whether a send was started: false when not connected
            // or when run is set, true as soon as a worker thread has been started, before
            // anything is written. count is the caller's repeat count and is adjusted below before
            // use.
            if (ViewModel.MainViewInfo.IsConnect)
            {
                // A set run flag means a send is still active; the new command is dropped rather
                // than queued, and the warning is shown instead.
                if (run)
                {
                    ShowMessageNullPowerOn(key);
                    return false;
                }
                else
                {
                    // Busy is claimed here, before the worker starts, so a second command issued
                    // at once is refused instead of writing alongside this one.
                    run = true;
                    // Broadcast path: the frame is built on the worker thread, addressed to
                    // PJBaseCMD.AllPanels, and written once with the repeat count worked out
                    // below.
                    if (GoesOnceToAllScreens(key))
                    {
                        System.Threading.Thread mThread = new System.Threading.Thread(sendData);
                       // The local function captures key, value and count, so the changes to count
                       // inside it happen on the worker thread; it can be named above because
                       // local functions are in scope throughout their block.
                       void sendData()
                        {
                            byte[] data = CreateCMD(key, PJBaseCMD.AllPanels,value);
                            // Power off and power on get one more repeat than other broadcast
                            // commands. With the default count of 1, that gives 4 instead of 3.
                            if (key== MainInfoModel.CmdOperate.Power_off||key== MainInfoModel.CmdOperate.Power_on)
                            {
                               count= count+ 3;
                            }
                            else
                            {
                               count= count + 2; 
                            }
                            // A serial link on board type 6 overrides both branches above and
                            // writes the frame once: Power_off with the default count gives 1 over
                            // serial on board 6 but 4 over LAN.
                            if (!ViewModel.MainViewInfo.IsComLan&& ViewModel.MainViewInfo.BoardType==6)
                            {
                                count = 1;
                            }
                            // run is set again though it is already true. It is cleared only after
                            // the write and a 100 ms pause, so a new command is refused until
                            // then.
                            run = true;
                            ComLanViewModel.GetComLan().Send_PjCmdData(data, count);
                            System.Threading.Thread.Sleep(100);
                            run = false;
                        }
                        // Threads created this way are foreground threads, so the process stays
                        // alive until the write finishes.
                        mThread.Start();
                    }
                    else
                    {
                        // Per-panel path: count is settled here on the calling thread. Serial on
                        // board 6 first resets it to 1 and the next test adds 2, giving 3; LAN on
                        // board 6 gives the caller's count plus 2, so 1 becomes 3; other boards
                        // keep the caller's value.
                        if (!ViewModel.MainViewInfo.IsComLan&&ViewModel.MainViewInfo.BoardType==6)
                        {
                            count = 1;
                        }
                        if (ViewModel.MainViewInfo.BoardType==6)
                        {
                            count = count + 2;
                        }
                        System.Threading.Thread mThread = new System.Threading.Thread(sendData);
                        void sendData()
                        {
                            // SendCMDNormal runs entirely on this worker thread and clears run
                            // when it has finished writing.
                            SendCMDNormal(key, value,count);
                        }
                        mThread.Start();
                    }
                }
            }
            else
            {
                // Not connected: the warning follows SoftLanguage like the busy warning, with the
                // same fixed button caption, nothing is sent, and run is left untouched.
                string title = "警告";
                string message = "尚未连接大屏成功，不能执行此操作！";
                if (ViewModel.MainViewInfo.SoftLanguage == 1)
                {
                    title = "Warning";
                    message = "Failure to connect to the Lcddisplay!";
                }
                if (ViewModel.MainViewInfo.SoftLanguage == 2)
                {
                    title = "警告";
                     message = "Le op ?ration ne fonctionne pas.L'écran n'est pas connecté avec succès! ";
                }
                if (ViewModel.MainViewInfo.SoftLanguage == 3)
                {
                    title = "警告";
                     message = "大屏未連接成功，無法執行操作！";
                }
                MetroDialogSettings mySettings = new MetroDialogSettings() { FirstAuxiliaryButtonText = "确定", ColorScheme = MetroDialogColorScheme.Theme, DialogButtonFontSize = 20 };
                ViewModel.MainViewInfo.metoWindow.Dispatcher.Invoke(DispatcherPriority.Background, new Action(async () => { await DialogManager.ShowMessageAsync(ViewModel.MainViewInfo.metoWindow, title, message, MessageDialogStyle.Affirmative, mySettings); }));
                return false;
            }            
            return true;
        }
        /// <summary>
        /// Writes one frame per addressed panel, then clears run and hides the progress indicator.
        /// A single target is used when pages 4 or 7 have no selection, on pages 5 and 8, or for
        /// Get_Borad, Get_Color_Pic and Get_Color_Balance on any page; otherwise every panel in the
        /// selected rectangle gets its own frame. Each write is followed by a 100 ms pause, so a 3
        /// by 4 selection takes at least 1.2 s.
        /// </summary>
        private static void SendCMDNormal(MainInfoModel.CmdOperate key, int value, int count = 1)
        {
            run = true;
            ViewModel.MainViewInfo.mainWindow.SetPorgVisble(true);
            // && binds tighter than ||, so the IsSelect test applies only to pages 4 and 7; the
            // other four conditions stand alone.
            if ((ViewModel.MainViewInfo.CrrutenPage == 4 || ViewModel.MainViewInfo.CrrutenPage == 7) && !ViewModel.MainViewInfo.IsSelect
                || key == MainInfoModel.CmdOperate.Get_Borad || key == MainInfoModel.CmdOperate.Get_Color_Pic || key == MainInfoModel.CmdOperate.Get_Color_Balance
                 || ViewModel.MainViewInfo.CrrutenPage == 5 || ViewModel.MainViewInfo.CrrutenPage == 8)
            {
                ID = ViewModel.MainViewInfo.Send_Id;
                if (key == MainInfoModel.CmdOperate.Get_Borad)
                {
                    // Seeding from a new Guid's hash gives each call its own seed, even for calls
                    // made within the same clock tick.
                    Random random = new System.Random(Guid.NewGuid().GetHashCode());
                    // max is the panel count capped at 10. Random.Next excludes its upper bound,
                    // so a 2 by 3 wall (max 6) yields IDs 1 to 5 and a 4 by 4 wall (max 10) yields
                    // 1 to 9; a single panel gives Next(1, 1), which returns 1.
                    int max = ViewModel.MainViewInfo.H_Row * ViewModel.MainViewInfo.V_Colu < 10 ? ViewModel.MainViewInfo.H_Row * ViewModel.MainViewInfo.V_Colu : 10;
                    ID = (byte)random.Next(1, max);
                }
                byte[] data = CreateCMD(key, ID, value);
                ComLanViewModel.GetComLan().Send_PjCmdData(data, count);
                System.Threading.Thread.Sleep(100);
            }
            else
            {
                // Panels are numbered row-major from 1: index = column + 1 + row × V_Colu. With
                // V_Colu = 4, row 1 column 2 gives 2 + 1 + 4 = 7. Both bounds are inclusive, and
                // the cast to byte wraps any index above 255.
                for (int rowIndex = ViewModel.MainViewInfo.rowStar; rowIndex <= ViewModel.MainViewInfo.rowEnd; rowIndex++)
                {
                    for (int colIndex = ViewModel.MainViewInfo.colStar; colIndex <= ViewModel.MainViewInfo.colEnd; colIndex++)
                    {
                        int index = colIndex + 1 + rowIndex * ViewModel.MainViewInfo.V_Colu;
                        byte[] data = CreateCMD(key, (byte)index, value);
                        ComLanViewModel.GetComLan().Send_PjCmdData(data, count);
                        System.Threading.Thread.Sleep(100);
                    }
                }
            }
            // run is cleared only here, after the last write, which is what lets SendCMDFunction
            // accept the next command.
            run = false;
            ViewModel.MainViewInfo.mainWindow.SetPorgVisble(false);
        }
        /// <summary>
        /// 发送矩阵切换指令
        /// </summary>
        public static bool SendMatrixCMD(byte[] data)
        {
            // Sends a matrix switching command on the calling thread. It returns false when run is
            // set or when an exception is caught, which is swallowed; otherwise true for the black
            // path and the write's own result for any other data. The connection state is not
            // checked here.
            try
            {
                if (run)
                {
                    // No key is passed, so the Power_osd default keeps the Splice_Display resend
                    // from running.
                    ShowMessageNullPowerOn();
                }
                else
                {
                    // ASCII decoding turns each byte above 127 into '?', so the text test sees
                    // only the 7-bit content; the else branch still sends the original bytes.
                    string text = Encoding.ASCII.GetString(data);

                    if (text.Contains("black"))
                    {
                        run = true;
                        ViewModel.MainViewInfo.mainWindow.SetPorgVisble(true);
                        // Split drops the '\r' separators, so each piece goes out without one; a
                        // trailing '\r' leaves an empty last piece, which is sent as an empty
                        // array. Each piece is written once, and the results of these writes do
                        // not affect the return value.
                        string[] pjcmds = text.Split('\r');
                        foreach (string pjcmd in pjcmds)
                        {
                            ComLanViewModel.GetComLan().Send_PjCmdData(Encoding.ASCII.GetBytes(pjcmd), 1);
                        }
                        run = false;
                        ViewModel.MainViewInfo.mainWindow.SetPorgVisble(false);
                        return true;
                    }
                    else
                    {
                        // Any other data is passed on unchanged with count 2, without setting run
                        // or showing progress.
                        return ComLanViewModel.GetComLan().Send_PjCmdData(data,2);
                    }
                }
            }
            catch
            {

            }
            // Reached after the busy warning or after an exception in the try block.
            return false;
        }
        #endregion
    }
}
