using System;
using System.Text;
using System.Threading;
using Wpf_VideoWall.Model;
using Wpf_VideoWall.Rs232Cmd;
using Wpf_VideoWall.ViewModel;

namespace Wpf_VideoWall.Helper
{
    public class CheckMainBoradType
    {
        private static CheckMainBoradType _instance;
        private static readonly object _ILock = new object();
        public bool check_return;
        public bool is_run;
        private CheckMainBoradType()
        {

        }
        /// <summary>
        /// 单例模式
        /// </summary>
        /// <returns></returns>
        public static CheckMainBoradType GetInstance()
        {
            // Checked again inside the lock so two threads that pass the first test still create
            // one instance.
            if (_instance == null)
            {
                lock (_ILock)
                {
                    if (_instance == null)
                    {
                        _instance = new CheckMainBoradType();

                    }
                }
            }
            return _instance;
        }
        private void runCMD()
        {
            is_run = true;
            CMDCenter.SendCMDFunction(MainInfoModel.CmdOperate.Get_Borad, 0, 1);
        }
        /// <summary>
        /// 读取状态的回发
        /// </summary>
        /// <param name="data"></param>
        public void DataReceived(byte[] data)
        {
            // Frames of six bytes or fewer are ignored and leave is_run unchanged.
            if (data.Length > 6)
            {
                try
                {
                    var hex = new Dwl_Comment_ToolCore2._0.Helper.ConvertHelper().ToHexString(data, data.Length);
                    if (hex.Contains("7E") && hex.Contains("DA"))
                    {
                        // A byte's token starts at char 3 * k of the spaced text ("7E 08 05 ..."), so
                        // char index / 3 is the byte index.
                        var start = hex.IndexOf("7E") / 3;
                        // A 0x10 reply selects BoardType by declaration order; a byte past the
                        // last value throws and is caught below.
                        if (data[start + 4] == 0x10)
                        {
                            int boardType = data[start + 5];
                            var boardTypes = Enum.GetValues(typeof(MainInfoModel.BoardType));
                            MainViewModel.GetViewModel().BoradTypeSelect = boardTypes.GetValue(boardType).ToString();
                            check_return = true;
                        }
                        if (data[start + 4] == 0xCC)
                        {
                            // Payload length is the frame's length byte minus 6, copied from byte 5
                            // of the frame; a length of 10 copies bytes 5 to 8 as ASCII.
                            int length = data[start + 1] - 6;
                            byte[] byteData = new byte[length];
                            for (int i = 0; i < length; i++)
                            {
                                byteData[i] = data[start + i + 5];
                            }
                            MainViewInfo.StringData = new ASCIIEncoding().GetString(byteData);
                        }

                    }
                }
                catch
                {
                    check_return = false;
                }
                // Any frame over six bytes clears the running state, whether it parsed or not.
                is_run = false;
            }
        }
        /// <summary>
        /// 开始检查类型
        /// </summary>
        public void StartCheckType()
        {
            // Reset before the guards, so a refused call still reads as not confirmed.
            check_return = false;
            if (MainViewInfo.IsConnect == false)
            {
                return;
            }
            if (is_run)
            {
                return;
            }
            // Runs on its own thread because RunCheck sleeps between retries; marked running first, so
            // a second call at once does not start another.
            is_run = true;
            Thread thread = new Thread(new ThreadStart(RunCheck));
            thread.Start();
        }

        private void RunCheck()
        {
            // Type 6 and above sends one query and gives it a second to go out (a command sent
            // while it is going out is refused); lower types retry up to three times, one second
            // apart, and stop once a reply sets check_return.
            if (MainViewInfo.BoardType >= 6)
            {
                runCMD();
                Thread.Sleep(1000);
            }
            else
            {
                for (int i = 0; i < 3; i++)
                {
                    if (check_return)
                    {
                        break;
                    }
                    runCMD();
                    Thread.Sleep(1000);
                }
            }
            // When IsComLan is false, the network name is also requested.
            if (!MainViewInfo.IsComLan)
            {
                CMDCenter.SendCMDFunction(MainInfoModel.CmdOperate.Get_LanName, 0, 1);
            }
            // Cleared even with no reply, so a later StartCheckType can run again.
            is_run = false;
        }
    }

}
