using System;
using System.Threading;
using Quarirel_Comment_ToolCore2._0.Helper;
using Wpf_VideoWall.ViewModel;
using static Wpf_VideoWall.Model.EnumTypeData;

namespace Wpf_VideoWall.SubPage.ColorTemp.WBAutoAdjustment
{
    /// <summary>
    /// A controller for management of white balance adjustment control.
    /// </summary>
    public class WBAdjustControlManager : IAdjustController
    {
        private static WBAdjustControlManager _instance;

        private int _commandResendCount;

        private int _normalCommandTimeout;

        // SM3处理的C00X命令Id为：0x04,老板卡处理的命令Id为：0x01
        private byte _commandId;

        public int CommandResendCount
        {
            get => _commandResendCount;
            set => _commandResendCount = value;
        }

        public int NormalCommandTimeout
        {
            get => _normalCommandTimeout;
            set => _normalCommandTimeout = value;
        }

        public byte CommandId
        {
            get => _commandId;
            set => _commandId = value;
        }

        private readonly AutoResetEvent _autoResetEvent;

        private byte[,] _getRgbResult;

        public static WBAdjustControlManager GetInstance()
        {
            // Lazy creation with no lock; two threads calling this first at the same moment could
            // each build an instance with its own wait handle.
            return _instance ?? (_instance = new WBAdjustControlManager());
        }

        private WBAdjustControlManager()
        {
            // 设置默认的命令处理参数;
            _commandResendCount = 3;
            _normalCommandTimeout = 2000;
            // Only the longer frame format sent when BoardType is not 0 carries this id; the
            // shorter format ignores it.
            _commandId = 0x01; 

            _autoResetEvent = new AutoResetEvent(false);
            _getRgbResult = new byte[4, 3];
            ComLanViewModel.GetComLan().DataReceived += (sender, data) => DataReceived(data);
        }

        /// <summary>
        /// From monitor,formated data frame handling logic.
        /// </summary>
        /// <param name="data">data array.</param>
        public void DataReceived(byte[] data)
        {
            var dataLength = data.Length;

            // A 12-byte reply holds three RGB triples; a 15-byte reply holds four.
            if (dataLength == 12 && data[0] == 0xAC && data[1] == 0x0C)
            {
                // The checksum is 0xFF minus the low byte of the sum of all preceding bytes, e.g.
                // a byte sum of 0x1A3 gives 0xFF - 0xA3 = 0x5C.
                var calcCrcResult = (byte)(0xff - (0xff & (data[0] + data[1] + data[2] + data[3] + data[4] + data[5]
                                                           + data[6] + data[7] + data[8] + data[9] +
                                                           data[10])));
                // A frame with a bad checksum is dropped without signalling, so the sender keeps
                // waiting and may resend.
                if (calcCrcResult == data[11])
                {
                    _getRgbResult[0, 0] = data[2];
                    _getRgbResult[0, 1] = data[3];
                    _getRgbResult[0, 2] = data[4];

                    _getRgbResult[1, 0] = data[5];
                    _getRgbResult[1, 1] = data[6];
                    _getRgbResult[1, 2] = data[7];

                    _getRgbResult[2, 0] = data[8];
                    _getRgbResult[2, 1] = data[9];
                    _getRgbResult[2, 2] = data[10];

                    // reset the 4th rgb;
                    _getRgbResult[3, 0] = 0x00;
                    _getRgbResult[3, 1] = 0x00;
                    _getRgbResult[3, 2] = 0x00;

                    _autoResetEvent.Set();
                    return;
                }
            }
            else if (dataLength == 15 && data[0] == 0xAC && data[1] == 0x0C)
            {
                var calcCrcResult = (byte)(0xff - (0xff & (data[0] + data[1] + data[2] + data[3] + data[4] + data[5]
                                                           + data[6] + data[7] + data[8] + data[9] +
                                                           data[10] + data[11] + data[12] + data[13])));
                if (calcCrcResult == data[14])
                {
                    _getRgbResult[0, 0] = data[2];
                    _getRgbResult[0, 1] = data[3];
                    _getRgbResult[0, 2] = data[4];

                    _getRgbResult[1, 0] = data[5];
                    _getRgbResult[1, 1] = data[6];
                    _getRgbResult[1, 2] = data[7];

                    _getRgbResult[2, 0] = data[8];
                    _getRgbResult[2, 1] = data[9];
                    _getRgbResult[2, 2] = data[10];

                    _getRgbResult[3, 0] = data[11];
                    _getRgbResult[3, 1] = data[12];
                    _getRgbResult[3, 2] = data[13];

                    _autoResetEvent.Set();
                    return;
                }
            }
            else if (dataLength == 4 && data[0] == 0xAC && data[1] == 0x04)
            {
                // A 4-byte reply is a plain acknowledgement: it releases the waiting sender but
                // stores no data.
                var calcCrcResult = (byte)(0xff - (0xff & (data[0] + data[1] + data[2])));
                if (calcCrcResult == data[3])
                {
                    _autoResetEvent.Set();
                }
            }
        }

        private void ExecuteCmd(byte[] cmdData, int timeout)
        {
            // A CommandResendCount of 0 or less means the command is never sent, and it fails.
            for (var i = 0; i < CommandResendCount; i++)
            {
                // Reset before each send so a signal left from an earlier reply cannot count as
                // the answer to this command.
                _autoResetEvent.Reset();

                try
                {
                    ComLanViewModel.GetComLan()
                        .Send_PjCmdData(cmdData, 1);
                }
                catch (Exception ex)
                {
                    throw new Exception(@"调色操作发送数据包时发生错误.", ex);
                }

                // A reply ends the command; after every attempt times out it fails like a send.
                if (_autoResetEvent.WaitOne(timeout))
                {
                    return;
                }
            }

            throw new Exception(@"调色操作等待回复超时.");
        }

        private byte[] CreateCmd(RS232_CMD command, byte p2, byte p3, byte p4)
        {
            byte[] cmdData;

            // BoardType 0 takes a 7-byte frame with no command id; any other value takes an 8-byte
            // frame with CommandId at offset 2, so every later field moves one byte on.
            if (MainViewInfo.BoardType == 0)
            {
                cmdData = new byte[7];
                cmdData[0] = 0xAB;
                cmdData[1] = 0x07;
                cmdData[2] = (byte)command;
                cmdData[3] = p2;
                cmdData[4] = p3;
                cmdData[5] = p4;
                // The CRC is computed over the whole array while its last byte is still 0, so the
                // new byte does not change the sum.
                cmdData[6] = CommandUtil.CalculateCRC(cmdData);
            }
            else
            {
                cmdData = new byte[8];
                cmdData[0] = 0xAB;
                cmdData[1] = 0x08;
                cmdData[2] = CommandId;
                cmdData[3] = (byte)command;
                cmdData[4] = p2;
                cmdData[5] = p3;
                cmdData[6] = p4;
                cmdData[7] = CommandUtil.CalculateCRC(cmdData);
            }

            return cmdData;
        }

        /// <summary>
        /// Copies the data to all sources.
        /// </summary>
        public void CopyDataToAllSource()
        {
            var cmdData = CreateCmd(RS232_CMD.COPY_TO_All_SOURCE_com, 0x01, 0x00, 0x00);

            ExecuteCmd(cmdData, NormalCommandTimeout);
        }

        /// <summary>
        /// Enters the wb adjust mode.
        /// </summary>
        public void EnterWBAdjustMode()
        {
            var cmdData = CreateCmd(RS232_CMD.AUTO_ADJUST_MODE_com, 0x01, 0x00, 0x00);

            ExecuteCmd(cmdData, NormalCommandTimeout);
        }

        /// <summary>
        /// Gets the R, G, B value of different inputs.
        /// </summary>
        /// <returns>2-dim input resource RGB value array.</returns>
        public byte[,] GetRGB()
        {
            var cmdData = CreateCmd(RS232_CMD.GET_RGB_GAIN_DATA_com, 0x00, 0x00, 0x00);

            ExecuteCmd(cmdData, NormalCommandTimeout);

            // The pause happens even after a successful wait. The caller gets its own copy, so a
            // later reply does not change what it holds.
            Thread.Sleep(300);
            return (byte[,])_getRgbResult.Clone();
        }

        /// <summary>
        /// Leaves the wb adjustment mode.
        /// </summary>
        public void LeaveWBAdjustmentMode()
        {
            var cmdData = CreateCmd(RS232_CMD.AUTO_ADJUST_MODE_com, 0x00, 0x00, 0x00);

            ExecuteCmd(cmdData, NormalCommandTimeout);
        }

        /// <summary>
        /// Sets the R, G, B value.
        /// </summary>
        /// <param name="r"></param>
        /// <param name="g"></param>
        /// <param name="b"></param>
        public void SetRGB(int r, int g, int b)
        {
            // Values above 255 or below 0 are truncated to their low byte, e.g. 256 is sent as 0.
            var cmdData = CreateCmd(RS232_CMD.SET_RGB_GAIN_VALUE_com, (byte)r, (byte)g, (byte)b);

            ExecuteCmd(cmdData, NormalCommandTimeout);
        }

        /// <summary>
        /// When gamma was not set to correct mode previously, this method must be invoked to switch to the desired gamma.
        /// <param name="targetColorMode">The target color mode.</param>
        /// </summary>
        public void SwitchColorMode(int targetColorMode)
        {
            // The mode is cast to a byte, so the default -1 from WbAdjustConfig would be sent as
            // 0xFF.
            var cmdData = CreateCmd(RS232_CMD.TEMPERATURE_com, (byte)targetColorMode, 0x00, 0x00);

            ExecuteCmd(cmdData, NormalCommandTimeout);
        }

        /// <summary>
        /// Turns the white pattern off.
        /// </summary>
        public void TurnWhitePatternOff()
        {
            var cmdData = CreateCmd(RS232_CMD.WHITE_PATTERN_com, 0x00, 0x00, 0x00);

            ExecuteCmd(cmdData, NormalCommandTimeout);
        }

        /// <summary>
        /// Turns the white pattern on.
        /// </summary>
        public void TurnWhitePatternOn()
        {
            var cmdData = CreateCmd(RS232_CMD.WHITE_PATTERN_com, 0x01, 0x00, 0x00);

            ExecuteCmd(cmdData, NormalCommandTimeout);
        }
    }
}
