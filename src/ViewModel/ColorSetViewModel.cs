/*
 * Holds the colour settings of the selected video-wall unit, sends them to the device through
 * CMDCenter, and keeps saved white-balance snapshots in an XML file. Each property setter passes a
 * changed value to Adjust_Value. When a send fails, the value waits in pendingValue until
 * ReToSend_Tick retries it. Values read back from the device arrive through DataReceived, which
 * sets Do_run first, so assigning them to the same properties sends nothing back. The constructor
 * leaves Do_run set, so every send stays blocked until Init_Task or DataReceived clears it.
 */
using Quarirel_Comment_ToolCore2._0.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Xml.Serialization;
using Wpf_VideoWall.Model;
using Wpf_VideoWall.Rs232Cmd;
using Quarirel_Comment_ToolCore2._0.Helper;
using System.IO;
using System.Windows.Controls;
using System.Threading;

namespace Wpf_VideoWall.ViewModel
{
    public class ColorSetViewModel : ViewModelBase
    {
        public ColorSetViewModel()
        {
            // Fields are written directly rather than through the properties, so these defaults
            // are not sent to the device.
            b_r = 128;// R
            b_g = 128;// G
            b_b = 128;// B
            o_r = 128;// R
            o_g = 128;// G
            o_b = 128;// B

            lum = 50;
            conrast = 50;
            clarity = 50;
            blackl = 100;
            saturation = 50;
            color = 50;
            mfileName = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\ColorDateBase.xml";
            idselect = "test";
            // Do_run starts true, so Adjust_Value drops every property change until Init_Task or
            // DataReceived clears it.
            Do_run = true;
            items = new ObservableCollection<TempModel>();
            counts = new List<string>();
            // Builds the list of unit ids covered by the selected row and column range, numbered
            // row by row from 1; with V_Colu = 4, row 1 and column 2 give 2 + 1 + 1 * 4 = 7.
            for (int i = MainViewInfo.rowStar; i <= MainViewInfo.rowEnd; i++)
            {
                for (int j = MainViewInfo.colStar; j <= MainViewInfo.colEnd; j++)
                {
                    int id = j + 1 + i * MainViewInfo.V_Colu;
                    counts.Add(id.ToString());
                }
            }
            // IsSelect is raised only when the range covers more than one unit.
            if (counts.Count > 1)
            {
                MainViewInfo.IsSelect = true;
            }
            // The first unit in the range becomes the default target; Send_Id is a byte, so this
            // id must parse into 0 to 255.
            idselect = counts[0];
            MainViewInfo.Send_Id = byte.Parse(counts[0]);
        }

        //============================================================================

        /// <summary>
        /// 是否自动发送
        /// </summary>
        public bool ReSend = false;

        /// <summary>
        /// Set by Adjust_Value when a change arrives while a resend is pending, and cleared by
        /// ReToSend_Tick before it retries.
        /// </summary>
        public bool Sroll = false;
        /// <summary>
        /// Latest value that could not be sent; later changes overwrite it, so only the newest
        /// value is retried.
        /// </summary>
        private int pendingValue = 0;
        /// <summary>
        /// While true, Adjust_Value sends nothing; it is set during device reads and incoming data
        /// so that values loaded from the device are not sent back to it.
        /// </summary>
        public bool Do_run { get; set; }
        /// <summary>
        /// Marks an initial read in progress; INIT_Device sets it and Init_Task clears it,
        /// alongside Do_run.
        /// </summary>
        public bool running;
        
        /// <summary>
        /// Retries pendingValue only while connected, a resend is pending and CMDCenter.run is
        /// false, and keeps ReSend set until a send succeeds. The command uses whatever Color_type
        /// Adjust_Value last stored, which is the channel of the latest change.
        /// </summary>
        public void ReToSend_Tick()
        {
            if (MainViewInfo.IsConnect && ReSend)
            {
                if (!CMDCenter.run)
                {
                    Sroll = false;
                    if (CMDCenter.SendCMDFunction(MainInfoModel.CmdOperate.Set_Color_Pic, pendingValue, 1))
                    {
                        ReSend = false;
                    }
                }
            }
        }

        /// <summary>
        /// Sends the given value directly, bypassing Do_run and the pending queue; a successful
        /// send also cancels any pending resend, dropping pendingValue.
        /// </summary>
        public void ReToSend_Key(int value)
        {
            if (MainViewInfo.IsConnect && !CMDCenter.run)
            {
                if (CMDCenter.SendCMDFunction(MainInfoModel.CmdOperate.Set_Color_Pic, value, 1))
                {
                    if (ReSend)
                    {
                        ReSend = false;
                    }
                }
            }
        }

        #region 暂存数据集

        /// <summary>
        /// Saved balance snapshots, one per unit id, written to and read from mfileName.
        /// </summary>
        private ObservableCollection<TempModel> items;
        public ObservableCollection<TempModel> Items
        {
            get { return items; }
            set { Set(ref items, value, "Items"); }
        }

        /// <summary>
        /// Records the channel code in Color_type, then either sends at once or, if a resend is
        /// already pending, only replaces pendingValue so that ReToSend_Tick sends the newest
        /// value. A failed immediate send starts the pending state; for example, a failed send of
        /// 60 followed by a change to 70 leaves pendingValue 70 and ReSend true.
        /// </summary>
        public void Adjust_Value(byte type, int value)
        {
            if (Do_run == true)
            {
                return;
            }
            MainViewInfo.Color_type = type;    
            //发送
            if (ReSend)
            {
                Sroll = true;
                pendingValue = value;
            }
            else
            {
                if (!CMDCenter.SendCMDFunction(MainInfoModel.CmdOperate.Set_Color_Pic, value, 1))
                {
                    pendingValue = value;
                    ReSend = true;
                }
                else
                {
                    ReSend = false;
                }
            }
        }

        /// <summary>
        /// Each colour property below sends only when Set reports a change, passing its own channel
        /// code to Adjust_Value; assigning the current value sends nothing.
        /// </summary>
        private int b_r;
        public int B_R
        {
            get { return b_r; }
            set
            {
                if (Set(ref b_r, value, "B_R"))
                {
                    Adjust_Value(100, value);
                }
            }
        }

        private int b_g;
        public int B_G
        {
            get { return b_g; }
            set
            {
                if (Set(ref b_g, value, "B_G"))
                {
                    Adjust_Value(101, value);
                }
            }
        }

        private int b_b;
        public int B_B
        {
            get { return b_b; }
            set
            {
                if (Set(ref b_b, value, "B_B"))
                {
                    Adjust_Value(102, value);
                }
            }
        }

        
        private int o_r;
        public int O_R
        {
            get { return o_r; }
            set
            {
                if (Set(ref o_r, value, "O_R"))
                {
                    Adjust_Value(103, value);
                }
            }
        }
        private int o_g;
        public int O_G
        {
            get { return o_g; }
            set
            {
                if (Set(ref o_g, value, "O_G"))
                {
                    Adjust_Value(104, value);
                }
            }
        }
        private int o_b;
        public int O_B
        {
            get { return o_b; }
            set
            {
                if (Set(ref o_b, value, "O_B"))
                {
                    Adjust_Value(105, value);
                }
            }
        }

        private int lum;
        public int Lum
        {
            get { return lum; }
            set
            {
                if (Set(ref lum, value, "Lum"))
                {
                    Adjust_Value(96, value);
                }
            }
        }

        private int conrast;
        public int Conrast
        {
            get { return conrast; }
            set
            {
                if (Set(ref conrast, value, "Conrast"))
                {
                    Adjust_Value(97, value);
                }
            }
        }
 
        private int saturation;
        public int Saturation
        {
            get { return saturation; }
            set
            {
                if (Set(ref saturation, value, "Saturation"))
                {
                    Adjust_Value(99, value);
                }
            }
        }

        private int blackl;
        public int BlackL
        {
            get { return blackl; }
            set
            {
                if (Set(ref blackl, value, "BlackL"))
                {
                    Adjust_Value(98, value);
                }
            }
        }

        private int clarity;
        public int Clarity
        {
            get { return clarity; }
            set
            {
                if (Set(ref clarity, value, "Clarity"))
                {
                    Adjust_Value(106, value);
                }
            }
        }

        
        private int color;
        public int Color
        {
            get { return color; }
            set
            {
                if (Set(ref color, value, "Color"))
                {
                    Adjust_Value(162, value);
                }
            }
        }

        /// <summary>
        /// 原眼模式
        /// </summary>
        private int picmodel;
        /// <summary>
        /// Only stored; unlike the other settings, a change here sends nothing to the device.
        /// </summary>
        public int PicModel
        {
            get { return picmodel; }
            set
            {
                Set(ref picmodel, value, null);
            }
        }

        private bool update;
        public bool Update
        {
            get { return update; }
            set { Set(ref update, value, "update"); }
        }

        private string idselect;
        /// <summary>
        /// Changing the selection retargets later commands by parsing the id into Send_Id; text
        /// that is not a number from 0 to 255 makes byte.Parse throw.
        /// </summary>
        public string IdSelect
        {
            get { return idselect; }
            set
            {
                if (Set(ref idselect, value, "IdSelect"))
                {
                    MainViewInfo.Send_Id = byte.Parse(value);
                }
            }
        }

        private List<string> counts;
        public List<string> Counts
        {
            get { return counts; }
            set
            {
                Set(ref counts, value, "Counts");
            }
        }


        /// <summary>
        /// 连接设备
        /// </summary>
        private bool INIT_Device()
        {
            // Blocks sends before asking the device for its picture settings; the method returns
            // the result of that send.
            Do_run = true;
            running = true;
            return CMDCenter.SendCMDFunction(MainInfoModel.CmdOperate.Get_Color_Pic, 0, 1);
        }

        /// <summary>
        /// 初始化全部本机色参数
        /// </summary>
        /// <returns></returns>
        private void Init_Task()
        {
            // Requests the white-balance values, then reopens sending; DataReceived also clears
            // Do_run once it has handled a reply.
            CMDCenter.SendCMDFunction(MainInfoModel.CmdOperate.Get_Color_Balance, 0, 1);
            Do_run = false;
            running = false;
        }

        /// <summary>
        /// 接收R232数据
        /// </summary>
        /// <param name="b"></param>
        private void ReceivedData(string b)
        {
            // Parses an ASCII reply holding six semicolon-separated values that follow a
            // fixed-width header after MWB.
            if (b != "")
            {
                try
                {
                    if (b.IndexOf("MWB", 0) >= 0)//获取
                    {
                        if (b.IndexOf(";", 0) > 0 || b.IndexOf("K", 0) > 0)
                        {
                            // The value area begins one character past MWB + 14, and each value
                            // runs to the next semicolon; with MWB at 0, the first value spans
                            // from index 15 up to the next ';'. A missing semicolon makes next -1,
                            // Substring throws, and the catch keeps whatever values were already
                            // assigned.
                            int dsa = b.IndexOf("MWB", 0) + 14;
                            int next = b.IndexOf(";", dsa + 1);
                            // Assigning through the properties calls Adjust_Value, which stays
                            // silent because DataReceived has set Do_run.
                            B_R = int.Parse(b.Substring(dsa + 1, next - dsa - 1));

                            dsa = next;
                            next = b.IndexOf(";", dsa + 1);
                            B_G = int.Parse(b.Substring(dsa + 1, next - dsa - 1));

                            dsa = next;
                            next = b.IndexOf(";", dsa + 1);
                            B_B = int.Parse(b.Substring(dsa + 1, next - dsa - 1));

                            dsa = next;
                            next = b.IndexOf(";", dsa + 1);
                            O_R = int.Parse(b.Substring(dsa + 1, next - dsa - 1));

                            dsa = next;
                            next = b.IndexOf(";", dsa + 1);
                            O_G = int.Parse(b.Substring(dsa + 1, next - dsa - 1));

                            dsa = next;
                            next = b.IndexOf(";", dsa + 1);
                            O_B = int.Parse(b.Substring(dsa + 1, next - dsa - 1));

                        }
                    }

                }
                catch 
                {

                }
            }
        }

        /// <summary>
        /// 接收R232数据
        /// </summary>
        /// <param name="b"></param>
        private void MKLReceivedData(string b)
        {
            if (b != "")
            {
                try
                {
                    if (b.IndexOf("MKL", 0) >= 0)//获取
                    {
                        if (b.IndexOf(";", 0) > 0 || b.IndexOf("K", 0) > 0)
                        {
                            // Same layout as ReceivedData, but the header ends 11 characters past
                            // MKL and five values follow, in the order Lum, Conrast, BlackL,
                            // Clarity, Saturation.
                            int dsa = b.IndexOf("MKL", 0) + 11;
                            int next = b.IndexOf(";", dsa + 1);
                            Lum = int.Parse(b.Substring(dsa + 1, next - dsa - 1));

                            dsa = next;
                            next = b.IndexOf(";", dsa + 1);
                            Conrast = int.Parse(b.Substring(dsa + 1, next - dsa - 1));

                            dsa = next;
                            next = b.IndexOf(";", dsa + 1);
                            BlackL = int.Parse(b.Substring(dsa + 1, next - dsa - 1));

                            dsa = next;
                            next = b.IndexOf(";", dsa + 1);
                            Clarity = int.Parse(b.Substring(dsa + 1, next - dsa - 1));

                            dsa = next;
                            next = b.IndexOf(";", dsa + 1);
                            Saturation = int.Parse(b.Substring(dsa + 1, next - dsa - 1));
                        }
                    }

                }
                catch
                {

                }
            }
        }

        /// <summary>
        /// 初始化本色
        /// </summary>
        public void Init_Color()
        {
            // Runs the read on a worker thread so the two-second wait does not block the caller;
            // if the first request fails, Init_Task never runs and Do_run stays set until data
            // arrives.
            System.Threading.Thread thread = new System.Threading.Thread(new System.Threading.ThreadStart(delegate
            {
                if (INIT_Device())
                {
                    // Leaves time for the picture-settings reply before the balance request is
                    // sent.
                    Thread.Sleep(2000);
                    Init_Task();
                }
            }));
            thread.Start();
        }

        /// <summary>
        /// 获取接收的数据
        /// </summary>
        /// <param name="data"></param>
        public void DataReceived(byte[] data)
        {
            try
            {
                // Blocks Adjust_Value while received values are pushed into the properties; the
                // finally block clears it whatever happens.
                Do_run = true;
                string sda = new ConvertHelper().ToHexString(data, data.Length);
                // At this rate the reply is read as ASCII text; otherwise it is handled as a
                // binary frame located through its hex text.
                if (MainViewInfo.Rs232Type == MainInfoModel.Rs232Type._9600)
                {
                 
                    sda = System.Text.Encoding.ASCII.GetString(data);
                    if (sda.Contains("MWB"))
                    {
                        ReceivedData(sda);
                    }
                    if (sda.Contains("MKL"))
                    {
                        MKLReceivedData(sda);
                    }
                    Do_run = false;
                }
                else
                {
                    // A frame is accepted only when both markers appear somewhere in the hex text.
                    if (sda.Contains("FE 01") && sda.Contains("EE 04"))
                    {
                        // Converts the character position of FE 01 into a byte index, taking each
                        // byte as three characters of hex text; FE at character 6 gives byte 2.
                        int strstart = sda.IndexOf("FE 01") / 3;

                        // Byte 4 of the frame selects the reply type; 0x88 carries picture
                        // settings in bytes 5 to 11.
                        if (data[strstart + 4] == 0x88)//获取数据
                        {
                            PicModel = data[strstart + 5];
                            Lum = data[strstart + 6];
                            Conrast = data[strstart + 7];
                            BlackL = data[strstart + 8];
                            Saturation = data[strstart + 9];
                            Clarity = data[strstart + 10];

                            Color = data[strstart + 11];
                        }
                        // 0x86 carries white balance: three gain bytes, followed by three offsets.
                        if (data[strstart + 4] == 0x86)
                        {
                            B_R = data[strstart + 5];
                            B_G = data[strstart + 6];
                            B_B = data[strstart + 7];
                            // Board type 5 sends each offset as two bytes, high byte first, so
                            // 0x01 and 0x2C give 1 * 256 + 44 = 300. Reading past the end of data
                            // throws, and the catch keeps the values already set.
                            if (MainViewInfo.BoardType==5)
                            {
                                O_R = data[strstart + 8]*256+ data[strstart + 9];
                                O_G = data[strstart + 10] * 256 + data[strstart + 11];
                                O_B = data[strstart + 12] * 256 + data[strstart + 13];
                            }
                            else
                            {
                                O_R = data[strstart + 8];
                                O_G = data[strstart + 9];
                                O_B = data[strstart + 10];
                            }
                          
                        }
                        Do_run = false;
                    }
                }
            }
            catch 
            {
               
            }
            finally
            {
                Do_run = false;
            }
        }

        /// <summary>
        /// 添加临时记录
        /// </summary>
        public void Add_TempData(int id)
        {
            // Snapshots the current six balance values under id, overwriting an existing entry
            // with that id instead of adding a duplicate, then saves the whole list.
            TempModel tm = new TempModel();
            tm.Id = id;
            tm.B_R = B_R;
            tm.B_G = B_G;
            tm.B_B = B_B;
            tm.O_R = O_R;
            tm.O_G = O_G;
            tm.O_B = O_B;
            try
            {
                if (this.Items.Count==0)
                {
                    this.Items.Add(tm);
                }
                else
                {
                    bool found = false;
                    foreach (var item in Items)
                    {
                        if (item.Id==id)
                        {
                            found = true;
                            item.B_R = B_R;
                            item.B_G = B_G;
                            item.B_B = B_B;
                            item.O_R = O_R;
                            item.O_G = O_G;
                            item.O_B = O_B;
                        }
                    }
                    if (!found)
                    {
                        this.Items.Add(tm);
                    }
                }
                // Saves after every add or update, so the file follows each change to Items.
                SeriTempModel();
            }
            catch 
            {

            }
        }


        /// <summary>
        /// XML file in the user's roaming application data folder, used to save, load and clear the
        /// snapshots.
        /// </summary>
        private string mfileName;

        /// <summary>
        /// 序列化
        /// </summary>
        private void SeriTempModel()
        {
            try
            {
                // An empty list is never written, so clearing depends on Clear_Function deleting
                // the file.
                if (Items!=null&&Items.Count>0)
                {
                    // PathFile is set before each call so that the serializer targets this file.
                    SerializeModel.PathFile = mfileName;
                    SerializeModel.XMLSerialize<ObservableCollection<TempModel>>(Items);
                }
            }
            catch 
            {
                
            }
        }

        /// <summary>
        /// 读取临时数据
        /// </summary>
        public void Read_TempData()
        {
            // Replaces Items with the saved list when the file exists; a missing or unreadable
            // file leaves the current Items untouched.
            FileInfo temp = new FileInfo(mfileName);
            if (temp.Exists)
            {
                try
                {
                    SerializeModel.PathFile = mfileName;
                    Items= SerializeModel.DeXMLSerialize<ObservableCollection<TempModel>>();
                }
                catch
                {

                }
            }
        }

        /// <summary>
        /// 更新应用
        /// </summary>
        public void Update_Function(object obj)
        {
            // Captures the current target before the worker thread changes Send_Id.
            byte selectedId = MainViewInfo.Send_Id;
            TempModel stored = obj as TempModel;
            
            // Replays a saved snapshot to its own unit by assigning the six balance properties one
            // second apart, so each passes through Adjust_Value as a separate command. A value
            // equal to the current one sends nothing, and every assignment is dropped while Do_run
            // is set.
            Thread thread = new Thread(delegate () 
            {
                MainViewInfo.Send_Id = (byte)stored.Id;
                B_R = stored.B_R;
                Thread.Sleep(1000);
                B_G = stored.B_G;
                Thread.Sleep(1000);
                B_B = stored.B_B;

                Thread.Sleep(1000);
                O_R = stored.O_R;
                Thread.Sleep(1000);
                O_G = stored.O_G;
                Thread.Sleep(1000);
                O_B = stored.O_B;
                Thread.Sleep(1000);
                // The caller's selected id is written back once the last value has been sent.
                MainViewInfo.Send_Id = selectedId;
            });
            thread.Start();

        }
 
        /// <summary>
        /// 清除临时数据
        /// </summary>
        public void Clear_Function()
        {
            // Items is cleared only when the file exists, so with no file the list in memory is
            // kept.
            FileInfo temp = new FileInfo(mfileName);
            if (temp.Exists)
            {
                try
                {
                    Items.Clear();
                    temp.Delete();
                }
                catch
                {

                }
            }
        }

        public DataGrid DDataGrid;

        #endregion
    }
}
