namespace MetroUIMenu.Rs232Cmd
{
    /// <summary>
    /// Frames a PJFunctionCMD payload for the panels:
    /// Head, length of the whole frame, panel id, Set or Get, payload..., End.
    /// A 2-byte payload gives a 7-byte frame; replies carry their command at byte 4.
    /// </summary>
    public static class PJTypeCMD
    {
        public const byte Head = 0x7E;
        public const byte Set = 0x01;
        public const byte Get = 0x02;
        public const byte End = 0xDA;

        public static byte[] Set_SendCmd(byte id, byte[] payload)
        {
            return Frame(id, Set, payload);
        }

        public static byte[] Get_SendCmd(byte id, byte[] payload)
        {
            return Frame(id, Get, payload);
        }

        private static byte[] Frame(byte id, byte type, byte[] payload)
        {
            byte[] frame = new byte[payload.Length + 5];
            frame[0] = Head;
            frame[1] = (byte)frame.Length;
            frame[2] = id;
            frame[3] = type;
            payload.CopyTo(frame, 4);
            frame[frame.Length - 1] = End;
            return frame;
        }
    }
}
