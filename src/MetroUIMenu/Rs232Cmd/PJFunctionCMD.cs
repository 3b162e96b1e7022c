/*
 * Builds raw command byte arrays for a serial protocol. Each method returns a short array whose
 * first byte is an opcode, either fixed or passed in, followed by parameter bytes. Several methods
 * take their parameters from static state on MainViewInfo rather than from arguments, so that
 * state must be set before the call. No method here sends data; each only returns the bytes.
 */
using MetroUIMenu.Rs232Cmd;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;
using Wpf_VideoWall.Rs232Cmd;
using Wpf_VideoWall.ViewModel;

namespace MetroUIMenu.Rs232Cmd
{
    /// <summary>
    ///
    /// 各个通用1型号的串口命令协议层（实现方法）
    /// 
    /// </summary>
    public class PJFunctionCMD:IFunctionCMD
    {
        #region  OSD菜单操作
        [MethodImpl(MethodImplOptions.NoInlining)]
        public byte[] Cmd_Volume(byte type)
        {
            return new byte[] { 0xC7, type };
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public byte[] Cmd_OSD(byte type)
        {
            return new byte[] { type, 0x00 };
        }

        #endregion

        #region  片图像
        /// <summary>
        /// 图像参数获取
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public byte[] Cmd_Pic_Get()
        {
            return new byte[] { 0x88, 0x00 };
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public byte[] Cmd_Patch_Set(byte type)
        {
            // Layout is the opcode, a zero byte, then S_H_value and S_V_value, each cast to byte
            // so only their low 8 bits are sent.
            byte[] byteArray = new byte[4];

            byteArray[0] = type;
            byteArray[1] = 0x00;
            byteArray[2] = (byte)MainViewInfo.S_H_value;
            byteArray[3] = (byte)MainViewInfo.S_V_value;
            return byteArray;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public byte[] Cmd_Color_Temp_Get()
        {
            return new byte[] { 0x86, 0x00 };
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public byte[] Cmd_Color_Pic_Set(int value)
        {
            byte[] byteArray = new byte[2];
            byteArray[0] = MainViewInfo.Color_type; 
            // Values below 256 fit in one byte, giving two bytes in total. Larger values are split
            // big-endian into high and low bytes, so 300 gives {Color_type, 1, 44}. From 65536
            // upward the high byte loses bits, and negative values take the one-byte branch, so -1
            // is sent as 0xFF.
            if (value < 256)
            { 
                byteArray[1] = (byte)value;
            }
            else
            {
                byteArray = new byte[3];
                byteArray[0] = MainViewInfo.Color_type; 
                byteArray[1] = (byte)(value / 256);
                byteArray[2] = (byte)(value % 256);
            }
            return byteArray;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public byte[] Cmd_Patch_Get()
        {
            return new byte[] { 0x09, 0x00 };
        }
        #endregion

        #region  片分割源切换等命令

        [MethodImpl(MethodImplOptions.NoInlining)]
        public byte[] Cmd_Merge(byte type)
        {

            // Turns zero-based row and column into a one-based position counted row by row across
            // V_Colu columns: with V_Colu 4, rowStar 1 and colStar 2, start is 2+1+1*4=7.
            byte start = (byte)((MainViewInfo.colStar + 1) + MainViewInfo.rowStar * MainViewInfo.V_Colu);
            byte finish = (byte)((MainViewInfo.colEnd + 1) + MainViewInfo.rowEnd * MainViewInfo.V_Colu);

            // Both positions are sent with bit 0x80 set, so 7 becomes 0x87; a position above 255
            // is first cut to its low byte by the cast.
            return new byte[] { type, 0x01, (byte)((start) | 0x80), (byte)((finish) | 0x80),
                 MainViewInfo.Splice_source, 0x10 };

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public byte[] Cmd_Source(byte source)
        {
            return new byte[] { 0x50, source };
        }
        #endregion

        #region  片状态开关等功能
        [MethodImpl(MethodImplOptions.NoInlining)]
        public byte[] Cmd_Power(bool swich)
        {
            byte[] byteArray = new byte[2];
            byteArray[0] = 0xAE;
            if (swich)
                byteArray[1] = 0x01;
            else
                byteArray[1] = 0x00;
            return byteArray;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public byte[] Cmd_BackLight(bool swich)
        {
            byte[] byteArray = new byte[2];
            byteArray[0] = 0x73;

            // On and off differ by opcode, 0x73 or 0x72, not by the second byte, which stays zero.
            if (swich)
                byteArray[0] = 0x73;
            else
                byteArray[0] = 0x72;
            byteArray[1] = 0x00;
            return byteArray;
        }

        /// <summary>
        ///显示角标（默认是开启的）
        /// </summary>
        /// <param name="swich"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public byte[] Cmd_ShowAdd(bool swich)
        {
            byte[] byteArray = new byte[2];
            byteArray[0] = 0x21;
            if (swich)
                byteArray[1] = 0x01;
            else
                byteArray[1] = 0x00;
            return byteArray;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public byte[] Cmd_UpdateAdd(byte type)
        {
            byte[] byteArray = new byte[7];
            // Only the low 24 bits of New_SetId are sent, big-endian in bytes 1 to 3, so 0x012345
            // gives 0x01, 0x23, 0x45.
            UInt32 setid = MainViewInfo.New_SetId;
            byteArray[0] = type;
            byteArray[1] = (byte)(setid >> 16);
            byteArray[2] = (byte)(setid >> 8);
            byteArray[3] = (byte)(setid);
            byteArray[4] = MainViewInfo.Send_Id;
            // The column and row counts are cast to byte, so only their low 8 bits are sent.
            byteArray[5] = (byte)MainViewInfo.V_Colu;
            byteArray[6] = (byte)MainViewInfo.H_Row;
            return byteArray;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public byte[] Cmd_UpdateSN(int value)
        {
            // The value is split around a fixed 0x59 byte: 0x0A0B0C gives {0x23, 0x0A, 0x59, 0x0B,
            // 0x0C}, and any bits above 24 are dropped.
            return new byte[] { 0x23, (byte)(value >> 16), 0x59, (byte)(value >> 8), (byte)(value) };
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public byte[] Cmd_ShowSN(bool swich)
        {
            byte[] byteArray = new byte[2];
            byteArray[0] = 0x23;
            if (swich)
                byteArray[1] = 0x01;
            else
                byteArray[1] = 0x00;
            return byteArray;
        }

        //--------其他类型的状态--------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        public byte[] Cmd_Others(byte type, byte set)
        {
            // Both bytes pass through unchanged as a two-byte command.
            return new byte[] { type, set };
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public byte[] Cmd_StringData(byte type, byte set)
        {
            string data = MainViewInfo.StringData;
            // The buffer is sized from the trimmed string, as the payload is; a null string
            // throws here.
            byte[] dataByte = new byte[data.Trim().Length + 1];
            // ASCII gives one byte per character, so the payload exactly fills the buffer after
            // the type byte; characters outside ASCII are encoded as '?'.
            byte[] dataSend = new ASCIIEncoding().GetBytes(data.Trim());
            dataByte[0] = type;//专显字符串命令
            dataSend.CopyTo(dataByte, 1);

            return dataByte;
        }
        #endregion
    }
}
