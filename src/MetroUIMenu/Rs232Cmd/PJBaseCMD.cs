/*
 * Builds frames for the old mainboard. Each method gets its payload from PJFunctionCMD and has
 * PJTypeCMD wrap it as either a Set frame (0x01 at byte 3) or a Get frame (0x02 at byte 3). The
 * frame is addressed to the given panel id or to the broadcast id.
 */
namespace MetroUIMenu.Rs232Cmd
{
    /// <summary>
    /// 老主板（Rs232Type 0）的串口命令：每个方法返回一帧完整的命令，
    /// 命令字与 PJFunctionCMD 相同；不带 id 的方法发给全部屏（0xFD）。
    /// </summary>
    public class PJBaseCMD
    {
        /// <summary>
        /// Sits at frame byte 2 for broadcast commands; a frame for one panel carries that panel's
        /// id there instead.
        /// </summary>
        public const byte AllPanels = 0xFD;
        /// <summary>
        /// Frame always allocates a new array, so frames returned by different calls never share
        /// storage.
        /// </summary>
        private readonly PJFunctionCMD function = new PJFunctionCMD();

        public byte[] Cmd_Power(byte id, bool swich)
        {
            return PJTypeCMD.Set_SendCmd(id, function.Cmd_Power(swich));
        }

        public byte[] Cmd_Power(byte id, byte type)
        {
            return PJTypeCMD.Set_SendCmd(id, function.Cmd_OSD(type));
        }

        public byte[] Cmd_OSD(byte id, byte type)
        {
            return PJTypeCMD.Set_SendCmd(id, function.Cmd_OSD(type));
        }

        public byte[] Cmd_Source(byte id, byte source)
        {
            return PJTypeCMD.Set_SendCmd(id, function.Cmd_Source(source));
        }

        public byte[] Cmd_Others(byte id, byte type)
        {
            return PJTypeCMD.Get_SendCmd(id, function.Cmd_OSD(type));
        }

        /// <summary>
        /// Framed with Get rather than Set: for panel 5 the frame begins 7E, length, 05, 02,
        /// followed by the payload and DA.
        /// </summary>
        public byte[] Cmd_Color_Temp_Get(byte id)
        {
            return PJTypeCMD.Get_SendCmd(id, function.Cmd_Color_Temp_Get());
        }

        public byte[] Cmd_Patch_Get(byte id)
        {
            return PJTypeCMD.Get_SendCmd(id, function.Cmd_Patch_Get());
        }

        public byte[] Cmd_Pic_Get(byte id)
        {
            return PJTypeCMD.Get_SendCmd(id, function.Cmd_Pic_Get());
        }

        public byte[] Cmd_Color_Pic_Set(byte id, int value)
        {
            return PJTypeCMD.Set_SendCmd(id, function.Cmd_Color_Pic_Set(value));
        }

        public byte[] Cmd_Patch_Set(byte id)
        {
            // The payload value is fixed at 8 for every panel id.
            return PJTypeCMD.Set_SendCmd(id, function.Cmd_Patch_Set(8));
        }

        public byte[] Cmd_ShowSN(bool swich)
        {
            return PJTypeCMD.Set_SendCmd(AllPanels, function.Cmd_ShowSN(swich));
        }

        public byte[] Cmd_ShowAdd(bool swich)
        {
            return PJTypeCMD.Set_SendCmd(AllPanels, function.Cmd_ShowAdd(swich));
        }

        public byte[] Cmd_UpdateAdd(byte type)
        {
            return PJTypeCMD.Set_SendCmd(AllPanels, function.Cmd_UpdateAdd(type));
        }

        public byte[] Cmd_UpdateSN(int value)
        {
            return PJTypeCMD.Set_SendCmd(AllPanels, function.Cmd_UpdateSN(value));
        }

        /// <summary>
        /// 拼接：与 PJFunctionCMD 相同的拼接负载（命令字 0x20），type 为其后的 0x01。
        /// </summary>
        public byte[] Cmd_Merge(byte type)
        {
            // The returned payload is changed in place before framing, so byte 1 becomes type
            // while its other bytes stay as built. With type 3 the frame reads 7E, length, FD, 01,
            // 20, 03, and ends with DA.
            byte[] payload = function.Cmd_Merge(0x20);
            payload[1] = type;
            return PJTypeCMD.Set_SendCmd(AllPanels, payload);
        }

        public byte[] Cmd_Scene(byte type, byte value)
        {
            return PJTypeCMD.Set_SendCmd(AllPanels, function.Cmd_Others(type, value));
        }
    }
}
