/*
 * Holds shared constants and enumerations: the name part of the stored scene files, the board
 * types, the full set of command operations and the serial protocol variants. MainSetModel keeps
 * the chosen protocol as a Rs232Type value, but it keeps its board type as a plain int. None of
 * these enums assigns explicit values, so each member's number is its position in the declaration.
 */
namespace Wpf_VideoWall.Model
{
    public class MainInfoModel
    {
        /// <summary>
        /// Name part of the stored scene files that polling recalls: ViewGridControl.Set_SaveScreen
        /// writes scene n to %AppData%/MatrixCustomData{n}.xml.
        /// </summary>
        public const string TempScreenName = "MatrixCustomData";

        /// <summary>
        /// K6A_mini is 0 and NT68292 is 6; because MainSetModel.BoardType holds an int, a stored
        /// number maps back to a member only through this order.
        /// </summary>
        public enum BoardType
        {
            K6A_mini, K6A_big, K6C,V59_big,BNC_mini,V53, NT68292
        }

        /// <summary>
        /// Numbering runs through all groups in order: Power_on is 0, Addr_hide is 10 and
        /// Source_HDMI1 is 11, so adding a member anywhere but the end shifts every later number,
        /// including all OSD_ and Get_ members.
        /// </summary>
        public enum CmdOperate
        {
            Power_on,
            Power_off,
            Power_osd,
            BackLight_on,
            BackLight_off,
            SN_show,
            SN_hide,
            ID_SetNew,
            SN_SetNew,
            Addr_show,
            Addr_hide,

            //信源
            Source_HDMI1,
            Source_HDMI2,
            Source_DVI,
            Source_OPS,
            Source_DP,
            Source_DP1,
            Source_DP2,
            Source_USB,
            Source_VGA,//K6单元用
            Source_VGA_V59,
            Source_HDMI,  //V59单元用
            Source_DVI_V59,
            Source_AV1,
            Source_AV2,
            Source_AV3,
            Source_AV4,
            
            Source_SVIDEO,
            Source_YPbPr,

            Splice_Display, //拼接显示

            //OSD参数
            OSD_MENU,
            OSD_SOURCE,
            OSD_UP,
            OSD_DOWN,
            OSD_LEFT,
            OSD_RIGHT,
            OSD_POWER,
            OSD_KEY0,
            OSD_KEY1,
            OSD_KEY2,
            OSD_KEY3,
            OSD_KEY4,
            OSD_KEY5,
            OSD_KEY6,
            OSD_KEY7,
            OSD_KEY8,
            OSD_KEY9,
            OSD_KEYOK,
            OSD_KEYRE,
            OSD_KEYFF,
            OSD_KEYPLAY,
            OSD_KEYPASE,
            OSD_KEYSTOP,
            OSD_KEYVOL1,
            OSD_KEYVOL0,
            OSD_KEYSMUTE,
            OSD_FAC_RESTORE,
            OSD_EXIT,
            OSD_ROTATE,
            OSD_USER_RESTORE,
            OSD_BURNIN_ON,
            OSD_BURNIN_OFF,
            OSD_UPGRADE,
            OSD_LANGUAGE_CHINESE,
            OSD_LANGUAGE_ENGLISH,
            OSD_BLUE_SCREEN_ON,
            OSD_BLUE_SCREEN_OFF,
            OSD_FHD_EDID,
            OSD_4K_EDID,
            OSD_RUNTIME,
            OSD_IDSET,


            //颜色调节参数
            Get_Color_Pic,
            Get_Color_Balance,
            Get_Color_Patch,
            Set_Color_Pic,
            Set_Color_Patch,


            //获取固件版本号
            Get_SoftVer,

            //结构参数
            Set_SaveScreen, //存储子母画面
            Set_ReadScreen, //读取子母画面

            //定时开关机
            Set_TimePowerOn,  //设置开机时间
            Set_TimePowerOff, //设置关机时间

            Set_LanName, //设置网络设备名称
            Get_LanName, //获取网络设备名称

            OSD_Lock,
            Get_Power,//获取单元显示电源
            Get_Source, //获取单元当前信源通道
            Get_Volume, //获取单元音量大小
            Get_Mute, //获取单元是否静音
            Get_Borad, //获取墙单元主板类型
        }
        /// <summary>
        /// GARREREL_Old is 0, GARREREL_New is 1 and _9600 is 2; this is the type of
        /// MainSetModel.Rs232Type.
        /// </summary>
        public enum Rs232Type
        {
            GARREREL_Old, GARREREL_New, _9600
        }
    }
}
