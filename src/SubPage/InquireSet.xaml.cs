/*
 * Sends status queries to one display unit of the wall and logs the replies in a text box. The
 * constructor lists panels 1 to rows×columns and picks the query list by board type. Seach_Click
 * maps the chosen query to a command for the chosen panel. Replies come in through the public
 * DataReceived overloads and reach the text box only through the UI dispatcher. At rates other
 * than 9600, byte chunks are merged until the length byte matches. The packet is then searched for
 * a C0 01 marker, whose type byte decides how the value is shown.
 */
using Wpf_VideoWall.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using Wpf_VideoWall.Rs232Cmd;
using Wpf_VideoWall.Model;
using Dwl_Comment_ToolCore2._0.Helper;
using MahApps.Metro.Controls;
/*
    查询指令类型：
    8c FB 01 00 80 01 00 ；源查询
    8c FB 01 00 AE 01 00 ；软件版本查询
    8c FB 01 00 AD 01 00 ；OSD启动时间查询
    8c FB 01 00 50 01 00 ；电源状态查询 
    8c FB 01 00 C8 01 00 ；音量状态查询
    8c FB 01 00 C9 01 00 ；静音状态查询 
    8c FB 01 00 25 01 00 ；夜间版权显示查询 
    8c FB 01 00 F6 01 00 ；主板名字查询
    8c FB 01 00 65 01 00 ；序列号/ID查询

    8C FF 01 00 80 02 01 40 ；源查询 -------88H
    8C FF 01 00 AE 02 01 40 ；软件版本查询 -------商显版本用软件版本查询
    8C FF 01 00 AD 02 01 40 ；OSD启动时间查询 -------88H
    8C FF 01 00 50 02 01 40 ；电源状态查询  -------88H
    8C FF 01 00 C8 02 01 40 ；音量状态查询 -------88H
    8C FF 01 00 C9 02 01 40 ；静音状态查询  -------88H
    8C FF 01 00 25 02 01 40 ；夜间版权显示查询 -------88H
    8C FF 01 00 F6 02 01 40 ；主板名字查询 -------商显版本用软件版本查询
    8C FF 01 00 65 02 01 40 ；序列号/ID查询 -------88H
*/


namespace Wpf_VideoWall.SubPage
{
    /// <summary>
    /// 查询页面 默认ID=1
    /// </summary>
    public partial class InquireSet : Page
    {
        /// <summary>
        /// Supplies the query label lists.
        /// </summary>
        private InquireViewModel inquireViewModel=new InquireViewModel();
        /// <summary>
        /// Bytes gathered toward a packet that is not yet complete; cleared once a complete packet
        /// is handled.
        /// </summary>
        private byte[] pending = new byte[0];
        /// <summary>
        /// Set while Seach_Click runs so a second click, even one let through by DoEvents, is
        /// ignored.
        /// </summary>
        private bool inquiring;
        public InquireSet(MetroWindow mw)
        {
            InitializeComponent();
            MainViewInfo.metoWindow = mw;
            inquireInitialize();
        }

        //初始化界面
        private void inquireInitialize() 
        {
            List<string> panels = new List<string>();
            // Example: H_Row 2 and V_Colu 3 give panels "1" to "6".
            for (int i = 1; i <= MainViewInfo.H_Row * MainViewInfo.V_Colu; i++)
            {
                panels.Add(i.ToString());
            }

            countBox.ItemsSource = panels;
            countBox.SelectedIndex = 0;

            List<string> queries;
            // Boards after BNC_mini (V53, NT68292) get the longer query list. Only their six entries are mapped
            // to commands in Seach_Click.
            if (MainViewInfo.BoardType > (int)MainInfoModel.BoardType.BNC_mini)
            {
                queries = inquireViewModel.GetInquireList(1);
            }
            else
            {
                queries = inquireViewModel.GetInquireList(0);
            }
            inquirBox.ItemsSource = queries;
            inquirBox.SelectedIndex = 0;
        }

        /// <summary>
        /// 委托执行
        /// </summary>
        /// <param name="data"></param>
        private void dataReceived(string data)
        {
            // Queued, not run at once, so any thread may call; lines appear in the order queued.
            this.Dispatcher.BeginInvoke(
                System.Windows.Threading.DispatcherPriority.Normal,
                new System.Threading.ThreadStart(
                    delegate()
                    {
                        Inquire_Msg.AppendText(data + "\r\n");
                        Inquire_Msg.ScrollToEnd();
                    }));
        }
 
        public void DataReceived(string data)
        {
            // Empty strings add no blank line.
            if (data.Length > 0)
            {
        
                dataReceived(data);
            }
        }

        //处理查询页面返回信号
        private void DataReceivedText(byte[] b)
        {
            // The label is read from inquirBox when the reply is handled, so it shows the current
            // selection, not the one that was sent.
            string s = inquirBox.Text + "," + System.Text.Encoding.ASCII.GetString(b);
            dataReceived(s);
        }

        //处理查询页面返回信号 05 01 00 65 xx xx xx xx xx
        private void DataReceivedId(byte[] b)
        {
            if (b.Length >= 5)
            {
                // The first four bytes are read big-endian. Example: 00 00 01 02 gives 258, then
                // b[4] is shown after it. With fewer than five bytes, only the first byte is
                // shown.
                int id = ((b[0] << 24) + (b[1] << 16) + (b[2] << 8) + b[3]);
                string s = inquirBox.Text + "," + id.ToString() + " , " + b[4].ToString() + " ; "; 
                    dataReceived(s);
            }
            else if (b.Length > 0)
            {
                string s = inquirBox.Text + "," + b[0].ToString() + " , ";
                    dataReceived(s);
            }
        }

        private void DataReceived(int key)
        {
            // The number is turned into a source name by a fresh GridViewModel.
            string str = inquirBox.Text + "," + new  ViewModel.GridViewModel().GetInputSource(key);
            dataReceived(str);
        }

        private void DataReceivedState(int key)
        {
            string str;
            // Only 1 is shown as ON; every other value is OFF.
            if (key == 1)
            {
                str = inquirBox.Text + "," + "ON";
            }
            else
            {
                str = inquirBox.Text + "," + "OFF";
            }
            dataReceived(str);
        }

        private void DataReceivedValue(int key)
        {
            string str = inquirBox.Text + "," + key.ToString();
            dataReceived(str);
        }

        private void DataReceivedM(int key) 
        {
            // Zero or negative shows OFF. A positive value shows ON for query index 5 and the raw
            // number for any other query.
            if (key > 0)
            {
                if (inquirBox.SelectedIndex == 5)
                {
                    string str = inquirBox.Text + "," + "ON";     
                    dataReceived(str);
                }
                else
                {
                    string str = inquirBox.Text + "," + key;
                    dataReceived(str);
                }
            }
            else
            {
                string str = inquirBox.Text + "," + "OFF";       
                dataReceived(str);
            }
        }

        /// <summary>
        /// 这里主要
        /// 1.检查是否是一个完整的数据包(长度跟包头的长度字是否相等,相等则认为是一个完整的数据包)
        /// 2.如果是分段发送数据，则合并数据包
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private byte[] ChecktData(byte[] data)
        {
          
            // Byte 1 is taken as the packet's total length. A chunk that matches it is returned as
            // is. Otherwise it is appended to pending, which is returned once its own byte 1
            // matches. Example: 4 bytes with byte 1 = 10 return null, and the next 6 bytes
            // complete the 10.
            if (data.Length == data[1])
            {
                return data;
            }else
            {
                try
                {
                    byte[] merged = new byte[data.Length + pending.Length];
                    Array.Copy(pending, 0, merged, 0, pending.Length);
                    Array.Copy(data, 0, merged, pending.Length, data.Length);
                    pending = merged;
                    if (pending.Length == pending[1])
                    {
                        return pending;
                    }
                }
                catch
                {
                    // Any failure while merging is only written to the console, and the method
                    // returns null.
                    Console.WriteLine("data.length:");
                }
            }
            return null;
        }

        private static bool PayloadInRange(byte[] data, int length)
        {
            // The payload has to fit after the five header bytes. Example: a 12-byte packet allows
            // lengths 0 to 7.
            return length >= 0 && length <= data.Length - 5;
        }

        public void DataReceived(byte[] data)
        {
            
            // Chunks of six bytes or fewer are ignored entirely and never added to pending.
            if (data.Length > 6)
            {
                string s = new ConvertHelper().ToHexString(data, data.Length);
                if (MainViewInfo.Rs232Type == MainInfoModel.Rs232Type._9600)
                {
                    // At 9600 the hex dump is logged without any parsing.
                    dataReceived(s);

                }
                else
                {
                    byte[] result =ChecktData(data);
                    if (result != null)
                    {
                        pending = new byte[0];               
                        // Markers and fields are read from the whole packet, not the last piece.
                        s = new ConvertHelper().ToHexString(result, result.Length);
                        if (s.Contains("C0 01") && s.Contains("20 01 01"))
                        {
                            // Every byte takes three characters in the hex string ("XX "), so
                            // dividing the character index by 3 gives the byte index. Example: "8C
                            // FB C0 01" puts C0 at character 6, which is byte 2.
                            int marker = s.IndexOf("C0 01") / 3;
                            // Byte marker+5 must exist; otherwise only the dump is logged.
                            if (marker + 5 >= result.Length)
                            {
                                dataReceived(s);
                                return;
                            }
                            // Counted from the marker, +1 is the length, +4 the reply type and +5
                            // the value. They are read before dispatching, so the delegate uses
                            // these copies.
                            int length = result[marker + 1];
                            int value = result[marker + 5];
                            int type = result[marker + 4];
                            dataReceived(s );
                            
                            // The handlers read inquirBox and write the text box, so they run on
                            // the UI thread.
                            this.Dispatcher.BeginInvoke(
  System.Windows.Threading.DispatcherPriority.Normal,
  new System.Threading.ThreadStart(
      delegate()
      {

          switch (type)
          {
              case 0x25:
                  {

                      // length - 6 is the payload length after the header bytes. A length that would
                      // run past the packet is dropped.
                      if (!PayloadInRange(result, length - 6))
                          break;
                      // The payload is copied from byte 5 of the packet. Example: length 10 copies
                      // result[5] to result[8].
                      byte[] b = new byte[length - 6];
                      for (int i = 0; i < b.Length; i++)
                      {
                          b[i] = result[i + 5];
                      }
                      DataReceivedText(b);
                  }
                  break;
              case 0xF6:
                  {
                      if (!PayloadInRange(result, length - 6))
                          break;
                      byte[] id = new byte[length - 6];
                      for (int i = 0; i < id.Length; i++)
                      {
                          id[i] = result[i + 5];
                      }
                      DataReceivedId(id);
                  }
                  break;
              case 0xAE:
                  {
                      // Both 0xAE and 0xAD replies are shown as ON/OFF.
                      DataReceivedState(value);
                  }
                  break;
              case 0xAD:
                  {
                      DataReceivedState(value);
                  }
                  break;
              case 0x50:
                  {
                      // A 0x50 value is shown through the source-name mapping.
                      DataReceived(value);
                  }
                  break;
              case 0xC8:
                  {
                      DataReceivedValue(value);
                  }
                  break;
              case 0xC9:
                  {
                      DataReceivedM(value);
                  }
                  break;

          }

      }));
                    }
                }
            }
            }


        }

        private void Seach_Click(object sender, RoutedEventArgs e)
        {
            if (inquiring)
                return;
            try
            {
                seach.IsEnabled = false;
                inquiring = true;
                // Lets the disabled button repaint before the blocking send and sleep.
                DispatcherHelper.DoEvents();
                int key = inquirBox.SelectedIndex;
                // The selected panel number becomes the target ID; a panel past 255 has no ID and
                // is not asked.
                byte id;
                // A panel number above 255 fails to parse and returns; finally still re-enables
                // the button after the pause.
                if (!Byte.TryParse(countBox.Text, out id))
                    return;
                MainViewInfo.Send_Id = id;

                // With the long list, six indices map to commands; with the short list, only 0 and
                // 1 do. Any other index sends nothing but still logs the request line.
                if (MainViewInfo.BoardType > (int)MainInfoModel.BoardType.BNC_mini)
                {
                    if (key == 0)
                    {
                        // The send result is not checked; replies show up only through
                        // DataReceived.
                        CMDCenter.SendCMDFunction(MainInfoModel.CmdOperate.Get_SoftVer, 0, 1);
                    }
                    else if (key == 1)
                    {
                        CMDCenter.SendCMDFunction(MainInfoModel.CmdOperate.OSD_RUNTIME, 0, 1);
                    }
                    else if (key == 2)
                    {
                        CMDCenter.SendCMDFunction(MainInfoModel.CmdOperate.Get_Power, 0, 1);
                    }
                    else if (key == 3)
                    {
                        CMDCenter.SendCMDFunction(MainInfoModel.CmdOperate.Get_Source, 0, 1);
                    }
                    else if (key == 4)
                    {
                        CMDCenter.SendCMDFunction(MainInfoModel.CmdOperate.Get_Volume, 0, 1);
                    }
                    else if (key == 5)
                    {
                        CMDCenter.SendCMDFunction(MainInfoModel.CmdOperate.Get_Mute, 0, 1);
                    }

                }
                else
                {
                    if (key == 0)
                    {
                        CMDCenter.SendCMDFunction(MainInfoModel.CmdOperate.Get_SoftVer, 0, 1);
                    }
                    else if (key == 1)
                    {
                        CMDCenter.SendCMDFunction(MainInfoModel.CmdOperate.OSD_RUNTIME, 0, 1);
                    }
                }

                // Logs the button caption and the query label as the request line.
                dataReceived(seach.Content.ToString() + inquirBox.Text);
           
            }
            finally 
            {
                // Blocks the UI thread for 500 ms before another query can start; it also runs
                // after the early return.
                System.Threading.Thread.Sleep(500);
                seach.IsEnabled = true;           
                inquiring = false;
            }
            
        }
        
    }
}
