using Dwl_Comment_ToolCore2._0;
using Dwl_Comment_ToolCore2._0.Communication.DwlLanSet.IOCPClient;
using Dwl_Comment_ToolCore2._0.Communication.DwlSerialPort;
using Dwl_Comment_ToolCore2._0.NetEvent;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Wpf_VideoWall.Model;
using Wpf_VideoWall.SubViews;

namespace Wpf_VideoWall.ViewModel
{
    /// <summary>
    /// 串口和Lan类,主要用于所有数据数据发送与接受
    /// </summary>
    public class ComLanViewModel
    {
        /// <summary>
        /// 单例实例
        /// </summary>
        private static readonly Lazy<ComLanViewModel> _instance = new Lazy<ComLanViewModel>(() => new ComLanViewModel());


        /// <summary>
        /// 返回锁实例 - 线程安全的单例模式,此处封装了锁,方便调用
        /// </summary>
        /// <returns></returns>
        public static ComLanViewModel GetComLan()
        {
            return _instance.Value;
        }
        /// <summary>
        /// 返回的接受信息
        /// </summary>
        public event TCPDataReceivedHandler DataReceived;
        /// <summary>
        /// 构造函数
        /// </summary>
        private ComLanViewModel()
        {
            m_serialPort = new SerialPortUtility();
            _comName = "COM_PORT";
            _comBaud = 9600;
            _comData = 8;
            _comStop = 1;
            LanDevices = new List<LanDeviceModel>();
            LanClients = new List<IOCPClient>();
            // One acknowledgement flag per possible id byte (0xFD included) used by CheckClient and
            // MarkAcknowledged; 1 means a reply was seen.
            AckReceived = new int[256];
        }
        #region - Global Value -
        /// <summary>
        /// 串口通讯实体类
        /// </summary>
        private SerialPortUtility m_serialPort;
        /// <summary>
        /// 串口端口号
        /// </summary>
        private string _comName;
        /// <summary>
        /// 波特率小
        /// </summary>
        private int _comBaud;
        /// <summary>
        /// 校验
        /// </summary>
        private int _comParity;
        /// <summary>
        /// 数据位
        /// </summary>
        private int _comData;
        /// <summary>
        /// 停止位
        /// </summary>
        private int _comStop;
        /// <summary>
        /// 局域网通讯列表
        /// </summary>
        private List<LanDeviceModel> LanDevices;
        /// <summary>
        /// 客户端IOCP
        /// </summary>
        private List<IOCPClient> LanClients;
        private int[] AckReceived;
        private DebugControl debug_console;
        #endregion



        /// <summary>
        /// 串口端口连接
        /// </summary>
        /// <returns></returns>
        private bool IOPortConnect()
        {
            try
            {
                m_serialPort.OpenSerialPort(_comName, _comBaud, _comParity, _comData, _comStop);
                // The handler is set (not added) on every connect, so a connect without a
                // disconnect between does not stack handlers; IOPortDisConnect clears it again.
                m_serialPort.ComDataReceived = ComDataReceived;
                return m_serialPort.IsOpen;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// 串口端口断开
        /// </summary>
        /// <returns></returns>
        private bool IOPortDisConnect()
        {
            try
            {
                m_serialPort.CloseSerialPort();
                m_serialPort.ComDataReceived = null;
                // Returns true when the port is closed, so a successful disconnect reports true.
                return m_serialPort.IsOpen == false;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Lan局域连接
        /// </summary>
        /// <returns></returns>
        private bool OpenLanSocket()
        {
            if (LanDevices == null)
            {
                return false;
            }
            if (LanDevices.Count > 0)
            {
                // The old clients are disconnected before a fresh list replaces them.
                CloseLanSocket();
                LanClients = new List<IOCPClient>();
                //初始化通讯IOCP
                foreach (var item in LanDevices)
                {
                    IOCPClient _client = new IOCPClient(item.ip, item.port);
                    // Clients that fail to start are dropped; the method succeeds when at least
                    // one device connects.
                    if (_client.Start())
                    {
                        _client.DataReceived += ComDataReceived;
                        LanClients.Add(_client);
                    }
                    // Pauses 200 ms between devices, so opening n devices blocks the caller for
                    // about n × 0.2 seconds.
                    Thread.Sleep(200);
                }
                if (LanClients.Count > 0)
                {
                    return true;
                }
                return false;
            }
            return false;
        }
        /// <summary>
        /// Lan局域关闭
        /// </summary>
        /// <returns></returns>
        private bool CloseLanSocket()
        {
            if (LanClients != null && LanClients.Count > 0)
            {
                foreach (var item in LanClients)
                {
                    if (item != null && item.Connected)
                    {
                        item.DisConnect();
                    }
                }
                //无论执行成功还是失败,先清空IOCP
                LanClients.Clear();
                return true;
            }
            return false;
        }
        //串口连接或局域连接数据返回事件
        private void ComDataReceived(object sender, byte[] data)
        {
            if (data.Length == 0)
            {
                return;
            }
            // Acknowledgements are tracked for LAN links on board type 6 or more, the boards
            // LanDataSend waits for.
            if (MainViewInfo.IsComLan == false && MainViewInfo.BoardType >= 6)
            {
                MarkAcknowledged(data);
            }
            // Every non-empty frame is still forwarded to subscribers after the acknowledgement
            // check; with no subscriber it is dropped.
            DataReceived?.Invoke(this, data);
        }
        private void ComOpenState(object sender, bool e)
        {

        }
        private void MarkAcknowledged(byte[] data)
        {
            try
            {
                // Only frames longer than five bytes that start with 234 count as
                // acknowledgements; the third byte selects which pending send in AckReceived is
                // marked answered.
                if (data.Length > 5 && data[0] == 234)
                {
                    int index = data[2];
                    // The index comes from a byte, so it always falls inside the 256-slot array.
                    AckReceived[index] = 1;
                }
            }
            catch
            {

            }
        }
        /// <summary>
        /// Lan数据传送并等待回应
        /// </summary>
        /// <param name="client"></param>
        /// <param name="data"></param>
        private void CheckClient(IOCPClient client, byte[] data)
        {
            // The third byte of the frame is the acknowledgement slot, so every frame sent here
            // must be at least three bytes long; being a byte, it always has a slot.
            int index = data[2];
            // Runs in the background so the caller is not blocked; at most five sends, 500 ms
            // apart, give the board about 2.5 seconds to answer before the frame is dropped
            // silently.
            Task.Factory.StartNew(() =>
            {
                // Clears any stale acknowledgement for this slot before the first send, so an old
                // reply cannot end the retry loop early.
                AckReceived[index] = 0;
                for (int i = 0; i < 5; i++)
                {
                    client.Send(data);
                    Thread.Sleep(500);
                    // Set by MarkAcknowledged on the receive thread when a reply carrying the same third
                    // byte arrives; two frames in flight with the same third byte share one slot
                    // and can acknowledge each other.
                    if (AckReceived[index] == 1)
                    {
                        AckReceived[index] = 0;
                        return;
                    }
                }
            });
        }
        /// <summary>
        /// Lan数据传送
        /// </summary>
        /// <param name="data"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        private bool LanDataSend(byte[] data, int count = 1)
        {
            // Needs a configured device and a connected client; with none connected nothing is
            // sent and false is returned.
            if (LanDevices.Count > 0 && LanClients.Exists(c => c != null && c.Connected))
            {
                foreach (var _client in LanClients)
                {
                    if (_client != null && _client.Connected)
                    {
                        for (int i = 0; i < count; i++)
                        {
                            // Boards of type 6 and above get a background send with retries per
                            // frame; count repeats start count independent retry tasks on the same
                            // slot.
                            if (MainViewInfo.BoardType >= 6)
                            {
                                CheckClient(_client, data);
                            }
                            else
                            {
                                _client.Send(data);
                            }
                            // Spaces sends by 10 ms; with count 3 and two clients the caller waits
                            // about 60 ms.
                            Thread.Sleep(10);
                        }
                    }
                }
                Task.Factory.StartNew(() =>
                {
                    // Logging runs on a task so the debug view does not slow sending; Init_Debug
                    // must have been called first.
                    debug_console.SendPrint(data);
                });
                return true;
            }
            return false;
        }

        /// <summary>
        /// 读取之前保存的xml文件
        /// </summary>
        private void GetClientXml()
        {
            string _xmlPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\LanConfig.xml";//系统路径
            if (System.IO.File.Exists(_xmlPath))
            {
                SerializeModel.PathFile = _xmlPath;//系统路径
                // The current list is replaced even if reading fails, leaving it empty rather than
                // keeping the earlier devices.
                LanDevices = new List<LanDeviceModel>();
                try
                {
                    List<LanDeviceModel> _lanxmls = SerializeModel.DeXMLSerialize<List<LanDeviceModel>>();
                    if (_lanxmls != null)
                    {
                        for (int i = 0; i < _lanxmls.Count; i++)
                        {
                            LanDevices.Add(_lanxmls[i]);
                        }
                    }
                }
                catch
                {
                    Console.WriteLine("-- 已有局域网配置序列化读取错误!");
                }
            }
        }

        /// <summary>
        /// 保存客户端列表
        /// </summary>
        private void SetSerializeXML()
        {
            // An empty or null list is never written, so the previously saved file is kept
            // unchanged.
            if (LanDevices != null && LanDevices.Count > 0)
            {
                try
                {
                    SerializeModel.PathFile = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\LanConfig.xml";//系统路径
                    // Copies only ip, name, mac and port, so any other device fields are not
                    // saved.
                    List<LanDeviceModel> mLanDevices = new List<LanDeviceModel>();
                    for (int i = 0; i < LanDevices.Count; i++)
                    {
                        LanDeviceModel model = new LanDeviceModel();
                        model.ip = LanDevices[i].ip;
                        model.name = LanDevices[i].name;
                        model.mac = LanDevices[i].mac;
                        model.port = LanDevices[i].port;
                        mLanDevices.Add(model);
                    }
                    if (mLanDevices != null)
                    {
                        SerializeModel.XMLSerialize<List<LanDeviceModel>>(mLanDevices);
                    }
                }
                catch
                {
                    Console.WriteLine("-- 局域网配置序列化生成错误!");
                }
            }
        }


        //外部接口
        #region - External Interface -
        /// <summary>
        /// 外部串口通讯参数配置
        /// </summary>
        /// <param name="portName"></param>
        /// <param name="baudRate"></param>
        /// <param name="parity"></param>
        /// <param name="dataBits"></param>
        /// <param name="stopBits"></param>
        public void InitCOMConfig(string portName, int baudRate, int parity, int dataBits, int stopBits)
        {
            _comName = portName;
            _comBaud = baudRate;
            _comParity = parity;
            _comData = dataBits;
            _comStop = stopBits;
        }
        /// <summary>
        /// 设置Lan局域客户端列表
        /// </summary>
        /// <param name="devices"></param>
        public void InitLANConfig(List<LanDeviceModel> devices)
        {
            // Keeps the caller's list itself, so later changes by the caller are seen here.
            this.LanDevices = devices;
        }
        /// <summary>
        /// 通讯方式连接
        /// </summary>
        /// <returns></returns>
        public bool SetComLan_Connect()
        {
            try
            {
                if (MainViewInfo.IsComLan)
                {
                    return IOPortConnect();
                }
                else
                {
                    return OpenLanSocket();
                }
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// 通讯方式断开
        /// </summary>
        /// <returns></returns>
        public bool SetComLan_DisConnect()
        {
            try
            {
                if (MainViewInfo.IsComLan)
                {
                    return IOPortDisConnect();
                }
                else
                {
                    return CloseLanSocket();
                }
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// 保存当前配置的客户端列表,用下一次的启动项目中自动添加客户端
        /// </summary>
        public void SetSaveClientXml()
        {
            SetSerializeXML();
        }
        /// <summary>
        /// 自动读取之前的Lan局域客户端IP列表,(下一次打开软件的时候自动添加)
        /// </summary>
        public void SetReadClientXml()
        {
            GetClientXml();
        }
        /// <summary>
        /// 读取已保存的客户端列表
        /// </summary>
        /// <returns></returns>
        public List<LanDeviceModel> GetClientFormXml()
        {
            if (LanDevices != null)
            {
                return LanDevices;
            }
            // Returns the live list, not a copy.
            return null;
        }
        /// <summary>
        /// 发送数据 -> 只用串口
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public bool SendByCom(byte[] data)
        {
            if (m_serialPort.IsOpen)
            {
                m_serialPort.SendData(data);
                // Logged synchronously here, unlike Send_PjCmdData, and requires Init_Debug to
                // have been called.
                debug_console.SendPrint(data);
                return true;
            }
            return false;
        }

        /// <summary>
        /// 发送数据
        /// </summary>
        /// <param name="data"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public bool Send_PjCmdData(byte[] data, int count = 1)
        {
            try
            {
                if (MainViewInfo.IsComLan)//串口
                {
                    if (m_serialPort.IsOpen)
                    {
                        for (int i = 0; i < count; i++)
                        {
                            m_serialPort.SendData(data);
                            // Both branches wait 200 ms, so each serial send blocks the caller for
                            // 200 ms, count × 200 ms in total.
                            if (count > 1)
                            {
                                Thread.Sleep(200);
                            }
                            else
                            {
                                Thread.Sleep(200);
                            }
                        }
                        Task.Factory.StartNew(() =>
                        {
                            debug_console.SendPrint(data);
                        });
                        return true;
                    }
                    return false;
                }
                else//局域网
                {
                    return LanDataSend(data, count);
                }
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// 读取连接的客户端映射列表
        /// </summary>
        /// <returns></returns>
        public List<string> GetClientDevices()
        {
            // Returns null rather than an empty list when no clients exist, but an empty list when
            // clients exist and none is connected.
            if (LanClients.Count > 0)
            {
                List<string> _clientlist = new List<string>();
                for (int i = 0; i < LanClients.Count; i++)
                {
                    if (LanClients[i].Connected)
                    {
                        _clientlist.Add(LanClients[i].m_socket.RemoteEndPoint.ToString());
                    }
                }
                return _clientlist;
            }
            return null;
        }

        /// <summary>
        /// 初始化Debug输出显示
        /// </summary>
        /// <param name="debug"></param>
        public void Init_Debug(DebugControl debug)
        {
            debug_console = debug;
        }
        #endregion
    }
}
