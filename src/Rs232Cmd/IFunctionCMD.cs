/*
 * Contract that builds serial command frames: each method returns the byte array for one set or
 * get command, and the implementer encodes any argument.
 */
namespace Wpf_VideoWall.Rs232Cmd
{
    public interface IFunctionCMD
    {

        byte[]  Cmd_Power(bool swich);
        byte[]  Cmd_BackLight(bool swich);
        byte[]  Cmd_Source(byte source);
        byte[]  Cmd_Merge(byte type);
        byte[]  Cmd_Volume(byte type);

        //Cmd_Pic_Set
        byte[] Cmd_Pic_Get();
        byte[] Cmd_Patch_Set(byte type);

        //Cmd_Color_Temp
        byte[] Cmd_Color_Temp_Get();
        byte[] Cmd_Color_Pic_Set(int value);

        byte[] Cmd_Patch_Get();
        //Cmd_OSD
        byte[] Cmd_OSD(byte type);
        //Cmd_ShowAdd
        byte[] Cmd_ShowAdd(bool swich);
        //Cmd_UpdateAdd
        byte[] Cmd_UpdateAdd (byte type);

        byte[] Cmd_UpdateSN(int value);
        byte[] Cmd_ShowSN(bool swich);

        /// <summary>
        /// Takes both a command type and a setting value, unlike the single-argument methods above.
        /// </summary>
        byte[]  Cmd_Others(byte type, byte set);
    }
}
