/*
 * Lets a user adjust two per-unit values of a video wall's colour patch with the s_h and s_v
 * sliders, and reads those values back from the device. Moving a slider stores its value in valh
 * or valv. It then copies the selected unit, a type code and both values into the shared
 * MainViewInfo and sends a Set_Color_Patch command. The refresh button sends Get_Color_Patch for
 * the selected unit. DataReceived parses the reply, as ASCII text fields at the 9600 serial
 * setting or as raw bytes otherwise, and writes the values into the sliders with IsSetValue
 * cleared so that the update is not sent back out.
 */
using MahApps.Metro.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Quarirel_Comment_ToolCore2._0.Helper;
using Wpf_VideoWall.Model;
using Wpf_VideoWall.Rs232Cmd;
using Wpf_VideoWall.ViewModel;
using Microsoft.Win32;
using static Wpf_VideoWall.Model.MainInfoModel;
using System.Windows.Media.Animation;
namespace Wpf_VideoWall.SubPage
{
    /// <summary>
    /// CaptrueSet.xaml 的交互逻辑
    /// </summary>
    public partial class CaptrueSet : Page
    {
        /// <summary>
        /// Last horizontal value, from the slider or a device reply; it goes out with every slider
        /// change, together with valv.
        /// </summary>
        int valh = 0;
        int valv = 0;
        /// <summary>
        /// False only while a reply is being written into the sliders, so the ValueChanged handlers
        /// skip sending during that write.
        /// </summary>
        bool IsSetValue = true;

        /// <summary>
        /// CaptrueSet
        /// </summary>
        public CaptrueSet(MetroWindow mw)
        {
            InitializeComponent();
            // Shares the hosting window through the static MainViewInfo.
            MainViewInfo.metoWindow = mw;
            load();
        }
        void load()
        {
            List<string> units = new List<string>();
            // Units are numbered from 1 up to rows times columns: a 2 by 3 wall lists "1" to "6",
            // and the first is selected.
            for (int i = 1; i <= MainViewInfo.H_Row * MainViewInfo.V_Colu; i++)
            {
                units.Add(i.ToString());
            }
            this.countBox.ItemsSource = units;
            this.countBox.SelectedIndex = 0;
        }
        void DataInfoCarry(byte type, byte value)
        {
            // Runs on the UI thread because countBox is read there. Invoke is synchronous and
            // passes exceptions, such as a failed byte.Parse of the unit text, back to the slider
            // handler, whose catch drops them.
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(delegate
            {
                MainViewInfo.Send_Id = byte.Parse(countBox.Text);
                MainViewInfo.Color_type = type;
                MainViewInfo.S_H_value = valh;
                MainViewInfo.S_V_value = valv;
                // The changed value travels as the command argument, while the unit, type and both
                // stored values travel through MainViewInfo.
                CMDCenter.SendCMDFunction(CmdOperate.Set_Color_Patch, value, 1);
            }));
        }
        private void s_h_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {           
            try
            {
                if (IsSetValue)
                {
                    valh = (int)e.NewValue;
                    // The int is cast unchecked to a byte, so only its low eight bits reach the
                    // command argument.
                    DataInfoCarry(8, (byte)valh);
                }
            }
            catch { } ;
        }

        private void s_v_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
          
            try
            {
                if (IsSetValue)
                {
                    valv = (int)e.NewValue;
                    // Uses the same type 8 as the horizontal slider; only the passed value
                    // differs, and both stored values go out each time.
                    DataInfoCarry(8, (byte)valv);
                }
            }
            catch { } ;
        }
         void ProcessSource(string rec)
        {
            if (rec != "")
            {
                try
                {
                    if (rec.Contains(@"AA 55 05"))
                    {
                        // A field is the hex text between "A0 " and " A0" of a number's ASCII
                        // digits: "31 32 38" is 128.
                        int Field(int from, int to) => int.Parse(Encoding.ASCII.GetString(rec.Substring(from + 3, to - from - 4).Split(' ').Select(h => Convert.ToByte(h, 16)).ToArray()));
                        // Only replies holding one of these two sequences past position zero are
                        // read; the fields are then found by walking successive "A0" markers.
                        if (rec.IndexOf("1B 5B 59", 0) > 0 || rec.IndexOf("1B 5B 5A", 0) > 0)
                        {
                            int idx = rec.IndexOf("A0", 0);
                            int idx1 = rec.IndexOf("A0", idx + 1);
                            valh = Field(idx, idx1);
                            idx = idx1;
                            idx1 = rec.IndexOf("A0", idx + 1);
                            valv = Field(idx, idx1);
                            idx = idx1;
                            idx1 = rec.IndexOf("A0", idx + 1);
                            // The third and fourth fields overwrite the first two, so the sliders
                            // receive the last pair.
                            valh = Field(idx, idx1);
                            idx = idx1;
                            idx1 = rec.IndexOf("A0", idx + 1);
                            valv = Field(idx, idx1);
                            this.Dispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(delegate
                            {
                                // Cleared around the writes so the ValueChanged events they raise
                                // do not send a Set command.
                                IsSetValue = false;
                                this.s_h.Value = valh;
                                this.s_v.Value = valv;
                                IsSetValue = true;
                            }));
                        }
                    }
                }
                catch { }
            }
        }
        /// <summary>
        /// DataReceived
        /// </summary>
        /// <param name="data"></param>
        public void DataReceived(byte[] data)
        {
            // Replies of six bytes or fewer are ignored, and any parsing error below is swallowed.
            if (data.Length > 6)
            {
                try
                {
                    ConvertHelper convertHelper = new ConvertHelper();
                    string rec = convertHelper.ToHexString(data, data.Length);
                    // The reply format follows the configured serial type: 9600 yields text
                    // fields, any other type a binary frame.
                    if (MainViewInfo.Rs232Type == Rs232Type._9600)
                    {
                        // "ITEM: BRIGHTNESS" as the hex pairs of rec.
                        if (rec.Contains(@"49 54 45 4D 3A 20 42 52 49 47 48 54 4E 45 53 53"))
                        {
                            ProcessSource(rec);
                        }
                    }
                    else if (rec.Contains(@"0A F0") && rec.Contains(@"0A 0D"))
                    {
                        // Three characters of the hex string make one byte, so idx is the
                        // marker's byte index in data; an index past the end throws and the reply
                        // is dropped.
                        int idx = rec.IndexOf("0A F0") / 3;
                        // A frame whose byte four places after the marker is 0x09 carries the
                        // values in the next two bytes. For example, with "0A F0" at byte 2,
                        // data[6] is the code, and data[7] and data[8] are the horizontal and
                        // vertical values.
                        if (data[idx + 4] == 0x09)
                        {
                            valh = data[idx + 5];
                            valv = data[idx + 6];
                            this.Dispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(delegate
                            {
                                IsSetValue = false;
                                this.s_h.Value = valh;
                                this.s_v.Value = valv;
                                IsSetValue = true;
                            }));
                        }                       
                    }

                }
                catch { }
            }
        }
        void Set_Colour()
        {
            // An empty unit box (a wall with zero rows or columns) or a unit past 255 asks nothing.
            byte id;
            if (!byte.TryParse(countBox.Text, out id))
                return;
            MainViewInfo.Send_Id = id;
            // Asks the device for the selected unit's values; the answer arrives through
            // DataReceived and updates the sliders.
            CMDCenter.SendCMDFunction(CmdOperate.Get_Color_Patch, 0, 1);
        }

        private void refresh_Click(object sender, RoutedEventArgs e)
        {
            Set_Colour();
        }
    }
}
