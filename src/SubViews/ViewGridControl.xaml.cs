/*
 * Shows a video wall as a ReoGrid worksheet with one cell per screen, and turns selections and
 * context-menu choices into commands for the wall and for an external matrix switcher. Each
 * selection change copies the selected rows and columns into MainViewInfo. The menu handlers read
 * those stored bounds back, number the screens row-major from 1, fill the shared buffer field and
 * rewrite the affected cells. OnMatrixCommand_Click queues BuildMatrixCommand, which chooses a
 * text or byte frame layout from MatrixIdType + 1, and then passes the frame to
 * CMDCenter.SendMatrixCMD before sending the select-source command. SetVideoGridHV rebuilds the
 * grid on each size change and then reloads layout slot 0; the layout files and the protocol file
 * are all read through the static SerializeModel.PathFile.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using unvell.ReoGrid;
using unvell.ReoGrid.Actions;
using unvell.ReoGrid.CellTypes;
using unvell.ReoGrid.Events;
using unvell.ReoGrid.Graphics;
using Wpf_VideoWall.Model;
using Wpf_VideoWall.Rs232Cmd;
using Wpf_VideoWall.SubPage;
using Wpf_VideoWall.ViewModel;

namespace Wpf_VideoWall.SubViews
{
    /// <summary>
    /// ViewGridControl.xaml 的交互逻辑
    /// </summary>
    public partial class ViewGridControl : Page
    {
        
        /// <summary>
        /// The sheet shown by videoGrid. gridInit and SetVideoGridHV assign it from
        /// CurrentWorksheet, and every selection read in this class goes through it.
        /// </summary>
        Worksheet worksheet;
        /// <summary>
        /// Input type given to every cell when SetVideoGridHV rebuilds the grid. Nothing here
        /// changes it, so fresh cells start as "HDMI1" until Set_ReadScreen or a source command
        /// overwrites them.
        /// </summary>
        String sourceType = "HDMI1";
        /// <summary>
        /// Supplies the local source list for the menu, the select-source command bytes that
        /// CMDCenter.SendCMDFunction sends, and the source index used for splicing.
        /// </summary>
        GridViewModel viewModel;

        /// <summary>
        /// byte数组是作为发送指令的数组作用
        /// </summary>
        byte[] buffer = new byte[256];

        /// <summary>
        /// Factory for the MetroWindow instances used by the colour, capture, ID and SN windows;
        /// each handler takes a new window from it.
        /// </summary>
        readonly MetroWindowBase MetroBase;


        /// <summary>
        /// 接收數據切換事件
        /// </summary>
        /// <param name="data"></param>
        public delegate void ReceiveDataHandler(byte[] data);
        /// <summary>
        /// Raised by DataReceived with the incoming frame. The colour and capture windows subscribe
        /// while they are open and unsubscribe when their window closes.
        /// </summary>
        public event ReceiveDataHandler ReceiveData;


        public ViewGridControl()
        {
            viewModel = new GridViewModel();
            MetroBase = new MetroWindowBase();
            // InitializeComponent creates videoGrid and the named menu items, so it must run
            // before gridInit and defaultMenuCreate. viewModel is created first because
            // defaultMenuCreate asks it for the source list.
            InitializeComponent();
            gridInit();
            defaultMenuCreate();
        }
        /// <summary>
        /// Hides scroll bars and headers so the sheet looks like a bare wall of screens, and wires
        /// the two selection handlers that feed the rest of this class.
        /// </summary>
        private void gridInit()
        {
            videoGrid.Readonly = true;
            videoGrid.SetSettings(WorkbookSettings.View_ShowScrolls, false);
            videoGrid.CurrentWorksheet.SetSettings(WorksheetSettings.View_ShowHeaders, false);
            videoGrid.CurrentWorksheet.AutoFitRowHeight(0, true);
            videoGrid.CurrentWorksheet.AutoFitColumnWidth(0, true);
            worksheet = videoGrid.CurrentWorksheet;
            // Multicast handlers run in the order they were added, so on each change the bounds
            // are stored in MainViewInfo before the auto-join check runs.
            worksheet.SelectionRangeChanged += Worksheet_SelectionRangeChanged;
            worksheet.SelectionRangeChanged += Worksheet_SelectionRangeAutoJoin;
        }

        /// <summary>
        /// 图片拆分，并赋值
        /// </summary>
        /// <param name="Condition"></param>
        public void PicDeploy(byte Condition) {


            // Condition 1 puts the whole picture in every selected cell. Condition 2 slices the
            // picture across the selection so that together the cells show it once. Any other
            // value changes nothing. The bitmap is loaded from the application resources on each
            // call.
            BitmapImage originalPic = new BitmapImage(new Uri("pack://application:,,,/Wpf_VideoWall;component/Image/lay.bmp", UriKind.RelativeOrAbsolute));
            if (Condition == 1) {
                for (int i = 0; i < worksheet.SelectionRange.Rows; i++)
                {
                    for (int k = 0; k < worksheet.SelectionRange.Cols; k++)
                    {
                        // Cell (Row + i, Col + k) gets a new ImageCell, and all of these cells
                        // share the same BitmapImage.
                        worksheet[worksheet.SelectionRange.Row + i, worksheet.SelectionRange.Col + k] = new ImageCell(originalPic);
                    }
                }
            }

            if (Condition == 2) {

                // A one-cell selection gets the whole picture instead of a 1 × 1 slice, and the
                // method returns before any tile arithmetic runs.
                if (worksheet.SelectionRange.Rows == 1)
                {
                    if (worksheet.SelectionRange.Cols == 1)
                    {
                        worksheet[worksheet.SelectionRange.Row, worksheet.SelectionRange.Col] = new ImageCell(originalPic);
                        return;
                    }
                }

                // Tile sizes use integer division. An 800 × 600 picture over 2 rows and 3 columns
                // gives 266 × 300 tiles, so tile (row 1, column 2) starts at x 532, y 300 and the
                // last 2 pixel columns are not shown.
                int oneWidth = originalPic.PixelWidth / worksheet.SelectionRange.Cols;
                int oneHeight = originalPic.PixelHeight / worksheet.SelectionRange.Rows;
                for (int i = 0; i < worksheet.SelectionRange.Rows; i++)
                {
                    for (int k = 0; k < worksheet.SelectionRange.Cols; k++)
                    {
                        // Tile origins are k × oneWidth and i × oneHeight, so every cut stays
                        // inside the source picture.
                        var subpic = CutImage(originalPic, new Int32Rect(k * oneWidth, i * oneHeight, oneWidth, oneHeight));
                        worksheet[worksheet.SelectionRange.Row + i, worksheet.SelectionRange.Col + k] = new ImageCell(subpic);
                    }
                }
            }
            
        }


        /// <summary>
        /// 切片图片
        /// </summary>
        /// <param name="bitmapSource"></param>
        /// <param name="cut"></param>
        /// <returns></returns>
        public static BitmapSource CutImage(BitmapSource bitmapSource, Int32Rect cut)
        {
            // Bytes per row of the slice. A 32-bit source with a 266-pixel cut gives 32 × 266 / 8
            // = 1064, and data then holds 300 × 1064 bytes for a 300-row cut.
            var stride = bitmapSource.Format.BitsPerPixel * cut.Width / 8;
            var data = new byte[cut.Height * stride];
            // CopyPixels throws if the rectangle reaches outside the source. The tiles PicDeploy
            // builds stay within it.
            bitmapSource.CopyPixels(cut, data, stride, 0);
            // The copied bytes are wrapped as Bgr32 with the same stride, which matches the data
            // when the source has 32 bits per pixel. Both dpi arguments are 0.
            return BitmapSource.Create(cut.Width, cut.Height, 0, 0, PixelFormats.Bgr32, null, data, stride);
        }



        public bool IsSingleSelection() {


                // Returns true only for a selection of exactly one row and one column.
                // Worksheet_SelectionRangeAutoJoin and Gv_SetId_Click branch on this result.
                if (worksheet.SelectionRange.Rows == 1)
                {
                    if (worksheet.SelectionRange.Cols == 1)
                    {
                        return true;
                    }
                }
                    return false;               
        }
        private void defaultMenuCreate()
        {
            // When the list is null, the local source items from the previous build stay in place.
            // A non-null list replaces them, so the repeated calls from
            // GridView_ContextMenuOpening do not duplicate items.
            List<string> sourcelist = viewModel.GetSourceList(MainViewInfo.BoardType);
            if (sourcelist != null)
            {
                Gv_Localsource.Items.Clear();
                foreach (string str in sourcelist)
                {
                    MenuItem sourceItem = new MenuItem();
                    sourceItem.Header = str;
                    // The item's header text is the source name that SourceCommand_Click passes to
                    // SelectSource_SetCmd and SetViewInputSource.
                    sourceItem.Click += SourceCommand_Click;
                    Gv_Localsource.Items.Add(sourceItem);

                }
            }


            // Matrix items are cleared on every build. For non-admin users the early return below
            // then leaves the matrix menu empty.
            Gv_Matrixsource.Items.Clear();
            // Non-admin users lose the SN, colour and capture items and the build stops here. The
            // matrix menu keeps whatever visibility the last admin build gave it.
            if (!MainViewInfo.IsAdmin)
            {
                Gv_SetSN.Visibility = Visibility.Collapsed;
                Gv_AdjustColor.Visibility = Visibility.Collapsed;
                Gv_AdjustCapture.Visibility = Visibility.Collapsed;
                return;
            }
           
           
            // The matrix menu is filled only when a matrix is enabled and reports at least one
            // channel; otherwise it is collapsed further down.
            int MatrixChannel = MainViewInfo.MatrixModel.MatrixChannel;
            if (MatrixChannel > 0 && MainViewInfo.IsMatrix)
            {
                //有矩阵
                string matrixType = MainViewInfo.MatrixModel.MatrixType;
                // Starts from a default label. SoftLanguage 1, ZH_HANT and 3 each pick their own
                // text, and any other value keeps the default.
                string outputLabel = "輸出(Output)";
                if (MainViewInfo.SoftLanguage == 1)
                {
                    outputLabel = "输出";
                }
                else if (MainViewInfo.SoftLanguage == SoftLanguage.ZH_HANT)
                {
                    outputLabel = "Output";
                }
                else if(MainViewInfo.SoftLanguage == 3)
                {
                    outputLabel = "出力";
                }
                // MatrixType "HDMI" with 4 channels gives items "HDMI1" to "HDMI4".
                // BuildMatrixCommand later strips the "HDMI" prefix from the clicked header, so
                // "HDMI3" yields input "3".
                Gv_Matrixsource.Header = matrixType + outputLabel;
                for (int i = 1; i <= MatrixChannel; i++)
                {

                    MenuItem sourceMItem = new MenuItem();
                    sourceMItem.Header = matrixType + i.ToString();
                    sourceMItem.Click += OnMatrixCommand_Click;
                    Gv_Matrixsource.Items.Add(sourceMItem);
                }
                // MatrixIdType 42 reaches BuildMatrixCommand as matrix_Type 43. The extra items
                // added here carry the all-channel header and the 视频输入 and 视频输出 headers that the
                // type 43 branch looks for.
                if (MainViewInfo.MatrixModel.MatrixIdType == 42)
                {

                    MenuItem sourceM1Item = new MenuItem();
                    sourceM1Item.Header = "視頻矩陣-全通道";
                    sourceM1Item.Click += OnMatrixCommand_Click;
                    Gv_Matrixsource.Items.Add(sourceM1Item);

                    // The two parent items have no Click handler; only their 16 children send
                    // commands.
                    MenuItem V1Item = new MenuItem();
                    V1Item.Header = "视频输入";
                    MenuItem V2Item = new MenuItem();
                    V2Item.Header = "视频输出";
                    Gv_Matrixsource.Items.Add(V1Item);
                    Gv_Matrixsource.Items.Add(V2Item);
                    string id = "";
                    // IDs are padded to two digits, so the children run from 视频输入01 to 视频输入16 and
                    // from 视频输出01 to 视频输出16.
                    for (int k = 1; k <= 16; k++)
                    {
                        if (k < 10)
                        {
                            id = "0" + k;
                        }
                        else
                        {
                            id = k.ToString();
                        }
                        MenuItem sourceMIItem = new MenuItem();
                        sourceMIItem.Header = "视频输入" + id;
                        sourceMIItem.Click += OnMatrixCommand_Click;
                        V1Item.Items.Add(sourceMIItem);

                        MenuItem sourceMEItem = new MenuItem();
                        sourceMEItem.Header = "视频输出" + id;
                        sourceMEItem.Click += OnMatrixCommand_Click;
                        V2Item.Items.Add(sourceMEItem);
                    }
                }
                Gv_Matrixsource.Visibility = Visibility.Visible;
            }
            else
            {
                Gv_Matrixsource.Visibility = Visibility.Collapsed;
            }
           

            // Admins reach this point in both matrix cases, so the three admin items are shown
            // again after an earlier non-admin build hid them.
            Gv_SetSN.Visibility = Visibility.Visible;
            Gv_AdjustColor.Visibility = Visibility.Visible;
            Gv_AdjustCapture.Visibility = Visibility.Visible;
        }

        private void SourceCommand_Click(object sender, RoutedEventArgs e)
        {
            // The clicked item's header is the source name, for example an entry from the board's
            // local source list.
            string SourceName = (sender as MenuItem).Header.ToString();
            // The grid changes only when SendCMDFunction reports success. The cells updated are
            // the bounds stored by the last selection change, not read from the sheet again.
            if (CMDCenter.SendCMDFunction(viewModel.SelectSource_SetCmd(SourceName), 0, 2))
            {
                SetViewInputSource(SourceName);
            }

        }

        /// <summary>
        /// 矩阵输入输出切换
        /// </summary>
        /// <param name="sender"></param>
        private void OnMatrixCommand_Click(object sender,RoutedEventArgs e) {
            // Turns the stored selection into 1-based screen numbers in the shared buffer, then
            // queues building and sending of the matrix frame and the select-source command on the
            // dispatcher.
            string inputSingle;
            int count;
            MenuItem mitem = sender as MenuItem;
            // The header, for example "HDMI3" or "视频输出05", becomes the input argument of
            // BuildMatrixCommand unchanged.
            inputSingle = mitem.Header.ToString();
            // The matrix type is both the deviceType argument of BuildMatrixCommand and the source
            // name sent in the select-source command after the frame.
            string matrixType = MainViewInfo.MatrixModel.MatrixType;

            count = (MainViewInfo.rowEnd - MainViewInfo.rowStar) * MainViewInfo.V_Colu + (MainViewInfo.colEnd - MainViewInfo.colStar) * MainViewInfo.H_Row;
            if (count == 0)
            {
                count = 1;
            }
            int t = 0;
            //格式转换成矩阵格式 从1开始
            for (int i = MainViewInfo.rowStar; i <= MainViewInfo.rowEnd; i++)
            {
                for (int j = MainViewInfo.colStar; j <= MainViewInfo.colEnd; j++)
                {
                    // Screen numbers are row-major and start at 1. On a wall with V_Colu 4, rows
                    // 0–1 and columns 1–2 give 2, 3, 6 and 7.
                    int k = j + 1 + i * MainViewInfo.V_Colu;
                    // Screen numbers are stored as single bytes, so walls with more than 255
                    // screens wrap around; the shared buffer holds 256 entries.
                    buffer[t] = (byte)k;
                    t++;
                    // After the loop, count equals the number of screens written, and
                    // BuildMatrixCommand reads them from index 0 of buffer.
                    count = t;
                }

            }

            // The delegate runs later on the UI thread at Background priority and reads the buffer
            // field at that time. count, inputSingle and matrixType are locals captured when it is
            // queued.
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, (ThreadStart)delegate
            {
                byte[] buff = BuildMatrixCommand(inputSingle, 0, count, matrixType);
                // A null frame comes only from the user-protocol branch; in that case nothing is
                // sent and the grid stays unchanged.
                if (buff != null)
                {
                    CMDCenter.SendMatrixCMD(buff);
                    // The matrix frame is sent without checking a result. The select-source
                    // command then carries the matrix type, and only when it succeeds are the
                    // cells relabelled with the clicked header.
                    if (CMDCenter.SendCMDFunction(viewModel.SelectSource_SetCmd(matrixType), 0, 1))
                    {
                        SetViewInputSource(inputSingle);
                    }
                }
            });

        }


        /// <summary>
        /// 选框发生改变，射出数据
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Worksheet_SelectionRangeChanged(object sender, RangeEventArgs e)
        {

            // Stores the selection's first and last row and column, which SetViewInputSource and
            // OnMatrixCommand_Click use later.
            MainViewInfo.rowStar = worksheet.SelectionRange.Row;
            MainViewInfo.rowEnd = worksheet.SelectionRange.EndRow;
            MainViewInfo.colStar = worksheet.SelectionRange.Col;
            MainViewInfo.colEnd = worksheet.SelectionRange.EndCol;
            // IsSelectAll is set only when the selection runs from (0, 0) to (H_Row − 1, V_Colu −
            // 1); on a 3 × 4 wall that is rows 0–2 and columns 0–3. Several text frames in
            // BuildMatrixCommand switch to a whole-wall form from this flag.
            if (MainViewInfo.colStar == MainViewInfo.rowStar && MainViewInfo.colStar == 0 && MainViewInfo.rowEnd == MainViewInfo.H_Row - 1 && MainViewInfo.colEnd == MainViewInfo.V_Colu - 1)
            {

                MainViewInfo.IsSelectAll = true;
            }
            else
            {
                MainViewInfo.IsSelectAll = false;
            }
        }

        /// <summary>
        /// 多选时自动拼接选中区
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Worksheet_SelectionRangeAutoJoin(object sender, RangeEventArgs e)
        {
            // A one-cell selection does nothing here. A larger one sets the splice source in
            // joined form, sends Splice_Display and, if that succeeds, slices the picture across
            // the selection.
            if (!IsSingleSelection())
            {
                // Set_SpliceSourceOP also draws the dotted inside border for the selection before
                // the command goes out.
                Set_SpliceSourceOP(true);
                if (CMDCenter.SendCMDFunction(MainInfoModel.CmdOperate.Splice_Display, 0, 1))
                {
                    PicDeploy(2);
                    // Blocks the UI thread for 100 ms after each successful splice from a
                    // selection change. Gv_Splice_Click does the same work without this pause.
                    Thread.Sleep(100);
                }
            }
        }


        /// <summary>
        /// 下拉时更新菜单
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GridView_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // Rebuilding on each opening picks up any change to admin state, board type or matrix
            // settings made since the last build.
            defaultMenuCreate();
        }

        /// <summary>
        /// 屏蔽滚轮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void VideoGrid_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Marking the wheel event handled in the preview stage keeps the grid from scrolling,
            // so the wall stays in view from its first row and column.
            e.Handled = true;
        }



        #region SDK通信指令创建器
        /// <summary>
        ///  通信指令创建函数
        /// <param name="input">输入源字符串</param>
        /// <param name="channel">通道号</param>
        /// <param name="count">指令个数</param>
        /// <param name="deviceType">矩阵类型</param>
        /// </summary>
        private byte[] BuildMatrixCommand(string input, int channel, int count, string deviceType)
        {

            // Each branch parses the number after the clicked header's source prefix and combines
            // it with the screen numbers buffer[channel] to buffer[channel + count − 1]. The only
            // call here passes channel 0. Types 1 to 43 are fixed layouts, and every other value
            // goes to the user-protocol branch at the end.
            string strInput = "";
            string str = "";
            // Scratch frame of at least 256 bytes, grown to 18 bytes per screen so that type 21's
            // two 9-byte frames per screen fit. Binary branches trim it with Array.Resize before
            // returning.
            byte[] buf = new byte[Math.Max(256, 18 * count)];
            byte screenID = 0;
            byte ScreenG = 0;
            byte iSecret = 0;
            int matrix_Type = 1;
            // inputNo is the channel count; only type 28 uses it, to choose two-digit or
            // three-digit padding.
            int inputNo = MainViewInfo.MatrixModel.MatrixChannel;
            int matrixID = MainViewInfo.MatrixModel.MatrixIdAddr;
            // Branches are keyed by MatrixIdType + 1, so MatrixIdType 0 selects type 1 and
            // MatrixIdType 42 selects type 43.
            matrix_Type = MainViewInfo.MatrixModel.MatrixIdType + 1;
            if (matrix_Type == 1)
            {
                // The prefix tests run in this order and the first match wins. A header with none
                // of the prefixes leaves strInput empty. The suffix is everything after the
                // prefix, so "DisplayPort12" gives "12".
                if (input.Contains("HDMI"))
                {

                    strInput = input.Substring(4, input.Length - 4);
                }

                else if (input.Contains("USB_TypeC"))
                {

                    strInput = input.Substring(9, input.Length - 9);
                }

                else if (input.Contains("AV"))
                {

                    strInput = input.Substring(2, input.Length - 2);
                }

                else if (input.Contains("VGA"))
                {

                    strInput = input.Substring(3, input.Length - 3);
                }
                else if (input.Contains("DisplayPort"))
                {

                    strInput = input.Substring(11, input.Length - 11);
                }
                // Type 1 text: "*AV", then "input W screen W" for each screen, then the ID, "W"
                // and two line ends. HDMI3 to screens 2 and 3 with ID 1 gives
                // "*AV3W2W3W3W1W\r\n\r\n".
                str = "*AV";/*固定前缀*/
                for (int i = 0; i < count; i++)
                {
                    str = str + strInput + "W"/*切换指令*/;
                    str = str + buffer[i + channel].ToString() + "W";/*输出源切换*/
                }
                // Splitting into high and low nibbles and rejoining gives back matrixID for any
                // non-negative value: 0x23 becomes 2 × 16 + 3 = 35.
                int iID = (matrixID >> 4) * 16 + (matrixID & 0x0F);
                str = str + iID.ToString() + "W" + "\r\n";
                str = str + "\r\n"/*添加固定后缀*/;
                return Encoding.ASCII.GetBytes(str);

            }
            else if (matrix_Type == 2)
            {
                // Type 2 parses the input the same way as type 1.
                if (input.Contains("HDMI"))
                {

                    strInput = input.Substring(4, input.Length - 4);
                }

                else if (input.Contains("USB_TypeC"))
                {

                    strInput = input.Substring(9, input.Length - 9);
                }

                else if (input.Contains("AV"))
                {

                    strInput = input.Substring(2, input.Length - 2);
                }

                else if (input.Contains("VGA"))
                {

                    strInput = input.Substring(3, input.Length - 3);
                }
                else if (input.Contains("DisplayPort"))
                {

                    strInput = input.Substring(11, input.Length - 11);
                }
                // Type 2 is type 1 without the "*AV" head. The ID part is added only for the five
                // named device types, and a final "W" follows, so HDMI3 to screen 2 on ID 1 with
                // an HDMI matrix gives "3W2W1W\r\nW".
                str = "";
                for (int i = 0; i < count; i++)
                {
                    str = str + strInput + "W"/*切换指令*/;
                    str = str + buffer[i + channel].ToString() + "W";/*输出源切换*/
                }

                if (deviceType == "HDMI")
                {
                    int iID = (matrixID >> 4) * 16 + (matrixID & 0x0F);
                    str = str + iID.ToString() + "W" + "\r\n";
                }

                else if (deviceType == "USB_TypeC")
                {
                    int iID = (matrixID >> 4) * 16 + (matrixID & 0x0F);
                    str = str + iID.ToString() + "W" + "\r\n";
                }

                else if (deviceType == "AV")
                {
                    int iID = (matrixID >> 4) * 16 + (matrixID & 0x0F);
                    str = str + iID.ToString() + "W" + "\r\n";
                }

                else if (deviceType == "VGA")
                {
                    int iID = (matrixID >> 4) * 16 + (matrixID & 0x0F);
                    str = str + iID.ToString() + "W" + "\r\n";
                }

                else if (deviceType == "DisplayPort")
                {
                    int iID = (matrixID >> 4) * 16 + (matrixID & 0x0F);
                    str = str + iID.ToString() + "W" + "\r\n";
                }
                str = str + "W"/*添加固定后缀*/;
                return Encoding.ASCII.GetBytes(str);

            }
            else if (matrix_Type == 3)
            {
                // Type 3 binary frame: three fixed bytes, a length byte of 2 + 2 × count, a device
                // byte, one (screen − 1, input − 1) pair per screen, and a check byte.
                buf[0] = 0x96;
                buf[1] = 0x01;
                buf[2] = 0x01;
                buf[3] = (byte)(2 + count * 2);
                // VGA and DisplayPort match none of these tests, so the device byte keeps its
                // initial 0.
                if (deviceType == "HDMI")
                {
                    buf[4] = 0xA0;
                }
                else if (deviceType == "USB_TypeC")
                {
                    buf[4] = 0xA4;
                }
                else if (deviceType == "AV")
                {
                    buf[4] = 0xAF;
                }
                if (input.Contains("HDMI"))
                {
                    // byte.Parse throws FormatException on a non-numeric suffix, and no branch
                    // from type 1 to 43 catches it. (byte)(n − 1) turns input 1 into 0 and input 0
                    // into 255.
                    ScreenG = (byte)(byte.Parse(input.Substring(4, input.Length - 4)) - 1);

                }

                else if (input.Contains("USB_TypeC"))
                {

                    ScreenG = (byte)(byte.Parse(input.Substring(9, input.Length - 9)) - 1);
                }

                else if (input.Contains("AV"))
                {

                    ScreenG = (byte)(byte.Parse(input.Substring(2, input.Length - 2)) - 1);

                }
                else if (input.Contains("VGA"))
                {
                    ScreenG = (byte)(byte.Parse(input.Substring(3, input.Length - 3)) - 1);
                }
                else if (input.Contains("DisplayPort"))
                {
                    ScreenG = (byte)(byte.Parse(input.Substring(11, input.Length - 11)) - 1);
                }


                // Check byte = 255 − (sum of all earlier bytes mod 256). For HDMI3 to screen 2 on
                // an HDMI matrix the frame is 96 01 01 04 A0 01 02: the header sum 316 wraps to
                // 60, adding 1 and 2 gives 63, and 255 − 63 = 192 (0xC0).
                iSecret = (byte)(buf[0] + buf[1] + buf[2] + buf[3] + buf[4]);
                for (int i = 0; i < count; i++)
                {
                    // Screen numbers go out 0-based, so screen 1 is sent as 0.
                    buf[5 + i * 2] = (byte)(buffer[channel + i] - 1);
                    buf[6 + i * 2] = ScreenG;
                    iSecret = (byte)(iSecret + buf[5 + i * 2]);
                    iSecret = (byte)(iSecret + buf[5 + i * 2 + 1]);
                }
                buf[5 + count * 2] = (byte)(255 - iSecret);
                // A check byte equal to the first header byte is sent as 0x6A instead.
                if (buf[5 + count * 2] == 0x96)
                {
                    buf[5 + count * 2] = 0x6A;
                }
                // Only the frame's 6 + 2 × count bytes are returned.
                Array.Resize(ref buf, 6 + count * 2);
                return buf;
            }
            else if (matrix_Type == 4)
            {

                // Type 4 parses the input suffix as text, not as a number.
                if (input.Contains("HDMI"))
                {

                    strInput = input.Substring(4, input.Length - 4);
                }

                else if (input.Contains("USB_TypeC"))
                {

                    strInput = input.Substring(9, input.Length - 9);
                }

                else if (input.Contains("AV"))
                {

                    strInput = input.Substring(2, input.Length - 2);
                }

                else if (input.Contains("VGA"))
                {

                    strInput = input.Substring(3, input.Length - 3);
                }
                else if (input.Contains("DisplayPort"))
                {

                    strInput = input.Substring(11, input.Length - 11);
                }
                // Type 4 text: input, "X", the screen numbers with no separator, then "\r". HDMI3
                // to screens 2 and 3 gives "3X23\r".
                str = strInput + "X";/*切换指令*/;
                for (int i = 0; i < count; i++)
                {
                    str = str + buffer[i + channel].ToString();/*输出源切换*/
                }
                return Encoding.ASCII.GetBytes(str + "\r"/*添加固定后缀*/);
            }
            else if (matrix_Type == 5)
            {
                // Type 5 binary frame: 0x23, the ID as a byte, 0, the low byte of 3 × count, and
                // 0x04; then a (screen − 1, input − 1, 0x56) triple per screen and a final 0xFF.
                buf[0] = 0x23;
                buf[1] = (byte)(matrixID);
                buf[2] = 0;
                buf[3] = (byte)((count * 3) & 0xFF);
                buf[4] = 0x04;

                if (input.Contains("HDMI"))
                {
                    ScreenG = (byte)(byte.Parse(input.Substring(4, input.Length - 4)) - 1);

                }

                else if (input.Contains("USB_TypeC"))
                {

                    ScreenG = (byte)(byte.Parse(input.Substring(9, input.Length - 9)) - 1);
                }

                else if (input.Contains("AV"))
                {

                    ScreenG = (byte)(byte.Parse(input.Substring(2, input.Length - 2)) - 1);

                }
                else if (input.Contains("VGA"))
                {
                    ScreenG = (byte)(byte.Parse(input.Substring(3, input.Length - 3)) - 1);
                }
                else if (input.Contains("DisplayPort"))
                {
                    ScreenG = (byte)(byte.Parse(input.Substring(11, input.Length - 11)) - 1);
                }
                for (int i = 0; i < count; i++)
                {
                    // Each triple starts at 5 + 3i, so for two screens the triples fill bytes 5 to
                    // 10.
                    buf[5 + i * 3] = (byte)(buffer[channel + i] - 1);
                    buf[6 + i * 3] = ScreenG;
                    buf[7 + i * 3] = 0x56;
                }
                // The final 0xFF lands just past the last triple; two screens give byte 11 and a
                // length of 6 + 3 × 2 = 12.
                buf[5 + 3 * count] = 0xff;

                Array.Resize(ref buf, 6 + 3 * count);
                return buf;
            }
            else if (matrix_Type == 6)
            {
                // Type 6 binary frame: C5 B1, the ID, a device byte, 3 + count, 15 52, the input
                // number unshifted, the screen numbers, and a check byte. Its length is 9 + count.
                buf[0] = 0xC5;
                buf[1] = 0xB1;
                buf[2] = (byte)matrixID;
                if (deviceType == "HDMI")
                {
                    buf[3] = 0xA3;
                }
                else if (deviceType == "USB_TypeC")
                {
                    buf[3] = 0xA2;
                }
                else if (deviceType == "AV")
                {
                    buf[3] = 0xA5;
                }
                else if (deviceType == "VGA")
                {
                    buf[3] = 0xAF;
                }
                else if (deviceType == "DisplayPort")
                {
                    buf[3] = 0xAF;
                }
                // The count byte covers the two fixed bytes, the input and the screens: one screen
                // gives 4.
                buf[4] = (byte)(3 + count);//+3
                buf[5] = 0x15;
                buf[6] = 0x52;
                if (input.Contains("HDMI"))
                {
                    ScreenG = byte.Parse(input.Substring(4, input.Length - 4));

                }

                else if (input.Contains("USB_TypeC"))
                {

                    ScreenG = byte.Parse(input.Substring(9, input.Length - 9));
                }

                else if (input.Contains("AV"))
                {

                    ScreenG = byte.Parse(input.Substring(2, input.Length - 2));

                }
                else if (input.Contains("VGA"))
                {
                    ScreenG = byte.Parse(input.Substring(3, input.Length - 3));
                }
                else if (input.Contains("DisplayPort"))
                {
                    ScreenG = byte.Parse(input.Substring(11, input.Length - 11));
                }

                buf[7] = ScreenG;
                // The check byte is the low byte of the sum from the ID through the input plus
                // every screen number; the two leading bytes are left out.
                int iSecret2 = buf[2] + buf[3] + buf[4] + buf[5] + buf[6] + ScreenG;
                for (int i = 0; i < count; i++)
                {
                    buf[8 + i] = buffer[channel + i];
                    iSecret2 += buf[8 + i];
                }
                buf[8 + count] = (byte)iSecret2;
                if (buf[8] == 0xC5)
                {
                    buf[8] = 0x3A;
                }
                Array.Resize(ref buf, 9 + count);
                return buf;
            }
            else if (matrix_Type == 7)
            {
                // Type 7 text: a device-specific fixed prefix with the ID, a fixed character and
                // the two-digit input form a base that starts each line.
                if (deviceType == "HDMI")
                {
                    if (matrixID < 10)
                    {
                        str = "\u30a6\u30ba\u30bf" + matrixID.ToString();
                    }
                    else
                    {
                        str = "\u30a6\u30ba\u30bf1" + matrixID.ToString();
                    }

                }

                else if (deviceType == "USB_TypeC")
                {
                    if (matrixID < 10)
                    {
                        str = "\u30a6\u30ba\u30a2" + matrixID.ToString();
                    }
                    else
                    {
                        str = "\u30a6\u30ba\u30a21" + matrixID.ToString();
                    }
                }

                else if (deviceType == "AV")
                {
                    if (matrixID < 10)
                    {
                        str = "\u30a6\u30ba\u30cf" + matrixID.ToString();
                    }
                    else
                    {
                        str = "\u30a6\u30ba\u30cf1" + matrixID.ToString();
                    }
                }
                else if (deviceType == "VGA")
                {
                    if (matrixID < 10)
                    {
                        str = "\u30a6\u30ba\u30ca" + matrixID.ToString();
                    }
                    else
                    {
                        str = "\u30a6\u30ba\u30ca1" + matrixID.ToString();
                    }
                }
                else if (deviceType == "DisplayPort")
                {
                    if (matrixID < 10)
                    {
                        str = "\u30a6\u30ba\u30bd" + matrixID.ToString();
                    }
                    else
                    {
                        str = "\u30a6\u30ba\u30bd1" + matrixID.ToString();
                    }
                }
                // The fixed character added here separates the ID part from the input digits.
                str = str + "\u3053";
                if (input.Contains("HDMI"))
                {
                    strInput = input.Substring(4, input.Length - 4);

                }

                else if (input.Contains("USB_TypeC"))
                {
                    strInput = input.Substring(9, input.Length - 9);
                }

                else if (input.Contains("AV"))
                {
                    strInput = input.Substring(2, input.Length - 2);
                }

                else if (input.Contains("VGA"))
                {

                    strInput = input.Substring(3, input.Length - 3);
                }

                else if (input.Contains("DisplayPort"))
                {

                    strInput = input.Substring(11, input.Length - 11);
                }

                // A one-digit input gets a leading zero, so "HDMI3" adds "03" and "HDMI12" adds
                // "12".
                if (strInput.Length < 2)
                {
                    str = str + "0" + strInput;
                }
                else
                {
                    str = str + strInput;
                }

                string str1 = str;
                strInput = "";
                // With the whole wall selected, a single line ending in "\nSV\n" replaces the
                // per-screen lines.
                if (MainViewInfo.IsSelectAll)
                {

                    strInput = str1 + "\nSV\n";
                }
                else
                {
                    // Each screen adds base + two-digit screen + "TV\n". With more than one screen
                    // every line gets an extra "\n", so screens 2 and 3 give
                    // "base02TV\n\nbase03TV\n\n", while one screen gives only "base02TV\n".
                    for (int i = 0; i < count; i++)
                    {

                        if (buffer[i + channel] < 10)
                        {
                            str = str1 + "0" + buffer[i + channel].ToString();
                        }
                        else
                        {
                            str = str1 + buffer[i + channel].ToString();
                        }

                        str = str + "TV" + "\n";

                        if (count > 1)
                        {
                            strInput = strInput + str + "\n";
                        }
                        else
                        {
                            strInput = str;
                        }
                    }
                }
                return Encoding.ASCII.GetBytes(strInput);
            }
            else if (matrix_Type == 8)
            {
                // Type 8 binary frame: FF, the ID, 4 for an HDMI matrix or 3 for the other four
                // device types, the unshifted input number, and the screen numbers unshifted.
                buf[0] = 0xFF;
                buf[1] = (byte)matrixID;
                if (deviceType == "HDMI")
                {
                    buf[2] = 4;
                }
                else if (deviceType == "USB_TypeC")
                {
                    buf[2] = 3;
                }
                else if (deviceType == "AV")
                {
                    buf[2] = 3;
                }
                else if (deviceType == "VGA")
                {
                    buf[2] = 3;
                }
                else if (deviceType == "DisplayPort")
                {
                    buf[2] = 3;
                }
                if (input.Contains("HDMI"))
                {
                    ScreenG = byte.Parse(input.Substring(4, input.Length - 4));

                }

                else if (input.Contains("USB_TypeC"))
                {

                    ScreenG = byte.Parse(input.Substring(9, input.Length - 9));
                }

                else if (input.Contains("AV"))
                {

                    ScreenG = byte.Parse(input.Substring(2, input.Length - 2));

                }
                else if (input.Contains("VGA"))
                {
                    ScreenG = byte.Parse(input.Substring(3, input.Length - 3));
                }
                else if (input.Contains("DisplayPort"))
                {
                    ScreenG = byte.Parse(input.Substring(11, input.Length - 11));
                }

                // The input goes out as parsed, so HDMI3 sends 3; types 3, 5 and 25 subtract 1
                // instead.
                buf[3] = ScreenG;
                for (int i = 0; i < count; i++)
                {
                    buf[4 + i] = buffer[channel + i];
                }
                // 0xAA follows the last output.
                buf[4 + count] = 0xAA;
                Array.Resize(ref buf, 5 + count);
                return buf;
            }
            else if (matrix_Type == 9)
            {
                // Type 9 binary frame: the type 3 shape with the ID in byte 1 and a device byte
                // for all five device types. Here the input is reduced by 1 inside the pair loop
                // instead of at parsing.
                buf[0] = 0x96;
                buf[1] = (byte)matrixID;
                if (deviceType == "HDMI")
                {
                    buf[4] = 0xA0;
                }
                else if (deviceType == "USB_TypeC")
                {
                    buf[4] = 0xA1;
                }
                else if (deviceType == "AV")
                {
                    buf[4] = 0xA0;
                }
                else if (deviceType == "VGA")
                {
                    buf[4] = 0xA0;
                }
                else if (deviceType == "DisplayPort")
                {
                    buf[4] = 0xA0;
                }
                buf[2] = 0x01;
                buf[3] = (byte)(2 * count + 2);
                // iCRC is an int, and the (byte) cast keeps only its low byte. The result
                // therefore equals type 3's rule: 255 − 319 = −64 becomes 192, the same 0xC0 as in
                // that example.
                int iCRC = buf[0] + buf[1] + buf[2] + buf[3] + buf[4];
                if (input.Contains("HDMI"))
                {
                    ScreenG = byte.Parse(input.Substring(4, input.Length - 4));
                }
                else if (input.Contains("USB_TypeC"))
                {

                    ScreenG = byte.Parse(input.Substring(9, input.Length - 9));
                }
                else if (input.Contains("AV"))
                {

                    ScreenG = byte.Parse(input.Substring(2, input.Length - 2));

                }
                else if (input.Contains("VGA"))
                {

                    ScreenG = byte.Parse(input.Substring(3, input.Length - 3));
                }
                else if (input.Contains("DisplayPort"))
                {

                    ScreenG = byte.Parse(input.Substring(11, input.Length - 11));
                }


                for (int i = 0; i < count; i++)
                {
                    buf[5 + i * 2] = (byte)(buffer[channel + i] - 1);
                    buf[6 + i * 2] = (byte)(ScreenG - 1);
                    iCRC = iCRC + buf[5 + i * 2];
                    iCRC = iCRC + buf[6 + i * 2];
                }
                buf[5 + count * 2] = (byte)(255 - iCRC);
                // As in type 3, a check byte equal to 0x96 is replaced by 0x6A.
                if (buf[5 + count * 2] == 0x96)
                {
                    buf[5 + count * 2] = 0x6A;
                }
                Array.Resize(ref buf, 6 + count * 2);
                return buf;
            }
            else if (matrix_Type == 10)
            {

                // Type 10 sends one 7-byte frame for the first selected screen only, whatever
                // count is.
                if (input.Contains("HDMI"))
                {
                    iSecret = byte.Parse(input.Substring(4, input.Length - 4));

                }

                else if (input.Contains("USB_TypeC"))
                {

                    iSecret = byte.Parse(input.Substring(9, input.Length - 9));
                }

                else if (input.Contains("AV"))
                {

                    iSecret = byte.Parse(input.Substring(2, input.Length - 2));

                }
                else if (input.Contains("VGA"))
                {
                    iSecret = byte.Parse(input.Substring(3, input.Length - 3));
                }
                else if (input.Contains("DisplayPort"))
                {
                    iSecret = byte.Parse(input.Substring(11, input.Length - 11));
                }

                // F4, input, 21, screen, ID, 00, and the low byte of bytes 1 to 5 summed. HDMI3 to
                // screen 2 on ID 1 sums 3 + 0x21 + 2 + 1 + 0 = 39 (0x27).
                buf[0] = 0xF4;
                buf[1] = iSecret;
                buf[2] = 0x21;
                buf[3] = buffer[channel];
                buf[4] = (byte)matrixID;
                buf[5] = 0x00;
                buf[6] = (byte)(buf[1] + buf[2] + buf[3] + buf[4] + buf[5]);
                Array.Resize(ref buf, 7);
                return buf;
            }
            else if (matrix_Type == 11)
            {
                if (input.Contains("HDMI"))
                {
                    strInput = input.Substring(4, input.Length - 4);

                }

                else if (input.Contains("USB_TypeC"))
                {

                    strInput = input.Substring(9, input.Length - 9);
                }

                else if (input.Contains("AV"))
                {
                    strInput = input.Substring(2, input.Length - 2);
                }

                else if (input.Contains("VGA"))
                {
                    strInput = input.Substring(3, input.Length - 3);
                }

                else if (input.Contains("DisplayPort"))
                {
                    strInput = input.Substring(11, input.Length - 11);
                }

                // Type 11 text: "inputALL\r\n" for the whole wall; otherwise "inputY" followed by
                // "screenW" for each screen, with "\r\n" after the last, as in "3Y2W3W\r\n".
                if (MainViewInfo.IsSelectAll)
                {
                    str = strInput + "ALL\r\n";
                }
                else
                {
                    str = strInput + "Y";
                    for (int i = 0; i < count; i++)
                    {
                        if (i == count - 1)
                        {
                            str = str + buffer[i + channel].ToString() + "W\r\n";
                        }
                        else
                        {
                            str = str + buffer[i + channel].ToString() + "W";
                        }
                    }
                }
                return Encoding.ASCII.GetBytes(str);
            }
            else if (matrix_Type == 12)
            {

                if (input.Contains("HDMI"))
                {
                    strInput = input.Substring(4, input.Length - 4);

                }

                else if (input.Contains("USB_TypeC"))
                {

                    strInput = input.Substring(9, input.Length - 9);
                }

                else if (input.Contains("AV"))
                {
                    strInput = input.Substring(2, input.Length - 2);
                }

                else if (input.Contains("VGA"))
                {
                    strInput = input.Substring(3, input.Length - 3);
                }

                else if (input.Contains("DisplayPort"))
                {
                    strInput = input.Substring(11, input.Length - 11);
                }

                // Type 12 pads the input to two digits before building the per-screen parts.
                if (strInput.Length < 2)
                {
                    strInput = "0" + strInput;
                }

                // Each screen adds "%_N" + input and then either "V0" + a one-digit screen or
                // "$WZ_BZ_O_F0" + a longer one; "\r" follows the last screen. HDMI3 to screen 5
                // gives "X%_N03V05\r".
                str = "X";
                for (int i = 0; i < count; i++)
                {
                    str = str + "%_N" + strInput;
                    if (buffer[i + channel].ToString().Length < 2)
                    {
                        str = str + "V0" + buffer[i + channel].ToString();
                    }
                    else
                    {
                        str = str + "$WZ_BZ_O_F0" + buffer[i + channel].ToString();
                    }
                    if (i == count - 1)
                    {
                        str = str + "\r";
                    }
                }
                return Encoding.ASCII.GetBytes(str);
            }
            else if (matrix_Type == 13)
            {
                if (input.Contains("HDMI"))
                {
                    strInput = input.Substring(4, input.Length - 4);

                }

                else if (input.Contains("USB_TypeC"))
                {

                    strInput = input.Substring(9, input.Length - 9);
                }

                else if (input.Contains("AV"))
                {
                    strInput = input.Substring(2, input.Length - 2);
                }

                else if (input.Contains("VGA"))
                {
                    strInput = input.Substring(3, input.Length - 3);
                }

                else if (input.Contains("DisplayPort"))
                {
                    strInput = input.Substring(11, input.Length - 11);
                }

                // Type 13 pads the input to three digits and adds a comma, then pads each screen
                // to three digits followed by "W\r\n". HDMI3 to screens 2 and 12 gives
                // "003,002W\r\n012W\r\n".
                if (strInput.Length < 2)
                {
                    str = "00" + strInput + ",";
                }
                else if (strInput.Length < 3)
                {
                    str = "0" + strInput + ",";
                }
                else
                {
                    str = strInput + ",";
                }

                for (int i = 0; i < count; i++)
                {
                    if (buffer[i + channel] < 10)
                    {
                        str = str + "00" + buffer[i + channel].ToString();
                    }
                    else if (buffer[i + channel] < 100)
                    {
                        str = str + "0" + buffer[i + channel].ToString();
                    }
                    else
                    {
                        str = str + buffer[i + channel].ToString();
                    }
                    str = str + "W\r\n";
                }

                return Encoding.ASCII.GetBytes(str);

            }
            else if (matrix_Type == 14)
            {

                // Type 14 sends two 8-byte frames for the first screen only: one carries the
                // screen after 21, the other carries the input after 22.
                if (input.Contains("HDMI"))
                {
                    iSecret = byte.Parse(input.Substring(4, input.Length - 4));

                }

                else if (input.Contains("USB_TypeC"))
                {

                    iSecret = byte.Parse(input.Substring(9, input.Length - 9));
                }

                else if (input.Contains("AV"))
                {

                    iSecret = byte.Parse(input.Substring(2, input.Length - 2));

                }
                else if (input.Contains("VGA"))
                {
                    iSecret = byte.Parse(input.Substring(3, input.Length - 3));
                }
                else if (input.Contains("DisplayPort"))
                {
                    iSecret = byte.Parse(input.Substring(11, input.Length - 11));
                }

                buf[0] = 0xf2;
                buf[1] = 0x00;
                buf[2] = 0x00;
                buf[3] = 0x21;
                buf[4] = buffer[channel];
                buf[5] = 0x00;
                buf[6] = 0x00;
                // The check byte is the XOR of bytes 1 to 6, leaving out the leading F2. Screen 2
                // gives 0x21 ^ 0x02 = 0x23, and input 3 in the second frame gives 0x22 ^ 0x03 =
                // 0x21.
                buf[7] = (byte)(buf[1] ^ buf[2] ^ buf[3] ^ buf[4] ^ buf[5] ^ buf[6]);

                buf[8] = 0xf2;
                buf[9] = 0x00;
                buf[10] = 0x00;
                buf[11] = 0x22;
                buf[12] = iSecret;
                buf[13] = 0x00;
                buf[14] = 0x00;
                buf[15] = (byte)(buf[9] ^ buf[10] ^ buf[11] ^ buf[12] ^ buf[13] ^ buf[14]);
                Array.Resize(ref buf, 16);
                return buf;
            }
            else if (matrix_Type == 15)
            {

                if (input.Contains("HDMI"))
                {
                    iSecret = byte.Parse(input.Substring(4, input.Length - 4));

                }

                else if (input.Contains("USB_TypeC"))
                {

                    iSecret = byte.Parse(input.Substring(9, input.Length - 9));
                }

                else if (input.Contains("AV"))
                {

                    iSecret = byte.Parse(input.Substring(2, input.Length - 2));

                }
                else if (input.Contains("VGA"))
                {
                    iSecret = byte.Parse(input.Substring(3, input.Length - 3));
                }
                else if (input.Contains("DisplayPort"))
                {
                    iSecret = byte.Parse(input.Substring(11, input.Length - 11));
                }

                // Type 15 sends one 8-byte frame for the first screen only: F2 00, input, 22,
                // screen, ID, 00, and the XOR of bytes 1 to 6.
                buf[0] = 0xf2;
                buf[1] = 0x00;
                buf[2] = iSecret;
                buf[3] = 0x22;
                buf[4] = buffer[channel];
                buf[5] = (byte)matrixID;
                buf[6] = 0x00;
                buf[7] = (byte)(buf[1] ^ buf[2] ^ buf[3] ^ buf[4] ^ buf[5] ^ buf[6]);
                Array.Resize(ref buf, 8);
                return buf;

            }
            else if (matrix_Type == 16)
            {

                if (input.Contains("HDMI"))
                {
                    iSecret = byte.Parse(input.Substring(4, input.Length - 4));

                }

                else if (input.Contains("USB_TypeC"))
                {

                    iSecret = byte.Parse(input.Substring(9, input.Length - 9));
                }

                else if (input.Contains("AV"))
                {

                    iSecret = byte.Parse(input.Substring(2, input.Length - 2));

                }
                else if (input.Contains("VGA"))
                {
                    iSecret = byte.Parse(input.Substring(3, input.Length - 3));
                }
                else if (input.Contains("DisplayPort"))
                {
                    iSecret = byte.Parse(input.Substring(11, input.Length - 11));
                }

                // Type 16 writes numbers as ASCII digits: the first screen as tens and units, two
                // fixed bytes, then the tens and units of the input's last two digits and two more
                // fixed bytes. Screen 7 gives 0x30 0x37; input 123 gives 0x32 0x33, dropping the
                // hundreds.
                buf[0] = (byte)(0x30 + (buffer[channel] / 10));
                buf[1] = (byte)(0x30 + (buffer[channel] - (10 * (buffer[channel] / 10))));
                buf[2] = 0x4D;
                buf[3] = 0x61;
                buf[4] = (byte)(0x30 + (((iSecret - (100 * (iSecret / 100)))) / 10));
                buf[5] = (byte)(0x30 + (iSecret - (10 * (iSecret / 10))));
                buf[6] = 0x23;
                buf[7] = 0x61;
                Array.Resize(ref buf, 8);
                return buf;

            }
            else if (matrix_Type == 17)
            {
                if (input.Contains("HDMI"))
                {
                    strInput = input.Substring(4, input.Length - 4);

                }

                else if (input.Contains("USB_TypeC"))
                {

                    strInput = input.Substring(9, input.Length - 9);
                }

                else if (input.Contains("AV"))
                {

                    strInput = input.Substring(2, input.Length - 2);

                }
                else if (input.Contains("VGA"))
                {
                    strInput = input.Substring(3, input.Length - 3);
                }
                else if (input.Contains("DisplayPort"))
                {
                    strInput = input.Substring(11, input.Length - 11);
                }

                // Type 17 text: "VS" + ID + "W" + input + "V", then the screen numbers with no
                // separator, then "%". ID 1, HDMI3 and screens 2 and 3 give "VS1W3V23%".
                str = "VS" + matrixID.ToString() + "W" + strInput + "V";
                for (int i = 0; i < count; i++)
                {
                    str = str + buffer[i + channel].ToString();
                }
                str = str + "%";
                return Encoding.ASCII.GetBytes(str);
            }
            else if (matrix_Type == 18)
            {
                if (input.Contains("HDMI"))
                {
                    strInput = input.Substring(4, input.Length - 4);

                }

                else if (input.Contains("USB_TypeC"))
                {

                    strInput = input.Substring(9, input.Length - 9);
                }

                else if (input.Contains("AV"))
                {

                    strInput = input.Substring(2, input.Length - 2);

                }
                else if (input.Contains("VGA"))
                {
                    strInput = input.Substring(3, input.Length - 3);
                }
                else if (input.Contains("DisplayPort"))
                {
                    strInput = input.Substring(11, input.Length - 11);
                }

                // Type 18 text: "inputW" and then "screenW" for each screen, with "\r\n" after the
                // last, as in "3W2W3W\r\n".
                str = strInput + "W";
                for (int i = 0; i < count; i++)
                {
                    if (i == count - 1)
                    {
                        str = str + buffer[i + channel].ToString() + "W\r\n";
                    }
                    else
                    {
                        str = str + buffer[i + channel].ToString() + "W";
                    }
                }
                return Encoding.ASCII.GetBytes(str);
            }
            else if (matrix_Type == 19)
            {
                // Type 19 binary frame: BA, the ID, 01, 2 + 2 × count, a device byte, and (screen
                // − 1, input − 1) pairs; the input is reduced by 1 inside the loop.
                buf[0] = 0xBA;
                buf[2] = 0x01;
                buf[1] = (byte)matrixID;
                if (deviceType == "HDMI")
                {
                    buf[4] = 0xA0;
                }
                else if (deviceType == "USB_TypeC")
                {
                    buf[4] = 0xA1;
                }
                else if (deviceType == "AV")
                {
                    buf[4] = 0xA5;
                }
                else if (deviceType == "VGA")
                {
                    buf[4] = 0xA6;
                }
                else if (deviceType == "DisplayPort")
                {
                    buf[4] = 0xAF;
                }
                buf[3] = (byte)(2 + count * 2);

                if (input.Contains("HDMI"))
                {
                    ScreenG = byte.Parse(input.Substring(4, input.Length - 4));

                }

                else if (input.Contains("USB_TypeC"))
                {

                    ScreenG = byte.Parse(input.Substring(9, input.Length - 9));
                }

                else if (input.Contains("AV"))
                {

                    ScreenG = byte.Parse(input.Substring(2, input.Length - 2));

                }
                else if (input.Contains("VGA"))
                {
                    ScreenG = byte.Parse(input.Substring(3, input.Length - 3));
                }
                else if (input.Contains("DisplayPort"))
                {
                    ScreenG = byte.Parse(input.Substring(11, input.Length - 11));
                }


                // The last byte is the plain sum of all earlier bytes mod 256, with no 255 − step
                // as in types 3 and 9.
                iSecret = (byte)(buf[0] + buf[1] + buf[2] + buf[3] + buf[4]);
                for (int i = 0; i < count; i++)
                {
                    buf[5 + i * 2] = (byte)(buffer[channel + i] - 1);
                    buf[6 + i * 2] = (byte)(ScreenG - 1);
                    iSecret = (byte)(iSecret + buf[5 + i * 2]);
                    iSecret = (byte)(iSecret + buf[6 + i * 2]);
                }

                buf[5 + count * 2] = iSecret;

                Array.Resize(ref buf, 6 + count * 2);
                return buf;
            }
            else if (matrix_Type == 20)
            {
                if (input.Contains("HDMI"))
                {
                    strInput = input.Substring(4, input.Length - 4);

                }

                else if (input.Contains("USB_TypeC"))
                {

                    strInput = input.Substring(9, input.Length - 9);
                }

                else if (input.Contains("AV"))
                {

                    strInput = input.Substring(2, input.Length - 2);

                }
                else if (input.Contains("VGA"))
                {
                    strInput = input.Substring(3, input.Length - 3);
                }
                else if (input.Contains("DisplayPort"))
                {
                    strInput = input.Substring(11, input.Length - 11);
                }
                // Type 20 text: "inputWscreenW" for each screen, then the ID as a byte value, "W"
                // and two line ends. The byte cast wraps IDs above 255, so 257 prints as "1".
                str = "";
                for (int i = 0; i < count; i++)
                {
                    str = str + strInput + "W";
                    str = str + buffer[i + channel].ToString() + "W";
                }
                screenID = (byte)matrixID;
                str = str + screenID.ToString() + "W" + "\r\n" + "\r\n";
                return Encoding.ASCII.GetBytes(str);
            }
            else if (matrix_Type == 21)
            {
                if (input.Contains("HDMI"))
                {
                    ScreenG = byte.Parse(input.Substring(4, input.Length - 4));

                }

                else if (input.Contains("USB_TypeC"))
                {

                    ScreenG = byte.Parse(input.Substring(9, input.Length - 9));
                }

                else if (input.Contains("AV"))
                {

                    ScreenG = byte.Parse(input.Substring(2, input.Length - 2));

                }
                else if (input.Contains("VGA"))
                {
                    ScreenG = byte.Parse(input.Substring(3, input.Length - 3));
                }
                else if (input.Contains("DisplayPort"))
                {
                    ScreenG = byte.Parse(input.Substring(11, input.Length - 11));
                }
                // Type 21 builds two 9-byte frames per screen, each running from F8 to FF and
                // marked 81 and 80. Each holds the input's low and high bytes, the screen, two
                // zero bytes and the low byte of the six bytes before it; ScreenG is a byte, so
                // its high byte is 0.
                screenID = (byte)matrixID;

                for (int i = 0; i < count; i++)
                {
                    buf[i * 18] = 0xF8;
                    buf[1 + i * 18] = (byte)(ScreenG & 0xFF);
                    buf[2 + i * 18] = (byte)((ScreenG >> 8) & 0xFF);
                    buf[3 + i * 18] = 0x81;
                    buf[4 + i * 18] = buffer[i + channel];
                    buf[5 + i * 18] = 0;
                    buf[6 + i * 18] = 0;
                    // For HDMI3 to screen 2 this sum is 3 + 0 + 0x81 + 2 + 0 + 0 = 134 (0x86); the
                    // second frame's 0x80 gives 133 (0x85).
                    buf[7 + i * 18] = (byte)(buf[1 + i * 18] + buf[2 + i * 18] + buf[3 + i * 18] + buf[4 + i * 18] + buf[5 + i * 18] + buf[6 + i * 18]);

                    buf[8 + i * 18] = 0xFF;
                    buf[9 + i * 18] = 0xF8;
                    buf[10 + i * 18] = (byte)(ScreenG & 0xFF);
                    buf[11 + i * 18] = (byte)((ScreenG >> 8) & 0xFF);
                    buf[12 + i * 18] = 0x80;
                    buf[13 + i * 18] = buffer[i + channel];
                    buf[14 + i * 18] = 0;
                    buf[15 + i * 18] = 0;
                    buf[16 + i * 18] = (byte)(buf[10 + i * 18] + buf[11 + i * 18] + buf[12 + i * 18] + buf[13 + i * 18] + buf[14 + i * 18] + buf[15 + i * 18]);
                    buf[17 + i * 18] = 0xFF;

                }
                // The trim keeps exactly 18 bytes per screen, the size the buffer allocation
                // allows for.
                Array.Resize(ref buf, 18 * count);
                return buf;
            }
            else if (matrix_Type == 22)
            {
                if (input.Contains("HDMI"))
                {
                    strInput = input.Substring(4, input.Length - 4);

                }

                else if (input.Contains("USB_TypeC"))
                {

                    strInput = input.Substring(9, input.Length - 9);
                }

                else if (input.Contains("AV"))
                {

                    strInput = input.Substring(2, input.Length - 2);

                }
                else if (input.Contains("VGA"))
                {
                    strInput = input.Substring(3, input.Length - 3);
                }
                else if (input.Contains("DisplayPort"))
                {
                    strInput = input.Substring(11, input.Length - 11);
                }

                // Type 22 text: the input padded to two digits and "W", each screen padded to two
                // digits with no separator, then "W\r\n". HDMI3 to screens 2 and 12 gives
                // "03W0212W\r\n".
                str = "";
                if (strInput.Length < 2)
                {
                    str = "0" + strInput + "W";
                }
                else
                {

                    str = strInput + "W";
                }
                for (int i = 0; i < count; i++)
                {
                    if (buffer[i + channel] < 10)
                    {

                        str = str + "0" + buffer[i + channel].ToString();
                    }
                    else
                    {
                        str = str + buffer[i + channel].ToString();
                    }
                }
                str = str + "W\r\n";
                return Encoding.ASCII.GetBytes(str);
            }
            else if (matrix_Type == 23)
            {
                if (input.Contains("HDMI"))
                {
                    ScreenG = byte.Parse(input.Substring(4, input.Length - 4));

                }

                else if (input.Contains("USB_TypeC"))
                {

                    ScreenG = byte.Parse(input.Substring(9, input.Length - 9));
                }

                else if (input.Contains("AV"))
                {

                    ScreenG = byte.Parse(input.Substring(2, input.Length - 2));

                }
                else if (input.Contains("VGA"))
                {
                    ScreenG = byte.Parse(input.Substring(3, input.Length - 3));
                }
                else if (input.Contains("DisplayPort"))
                {
                    ScreenG = byte.Parse(input.Substring(11, input.Length - 11));
                }
                // Type 23 uses type 21's layout with FF in place of F8 and no trailing FF, giving
                // 16 bytes per screen.
                screenID = (byte)matrixID;
                for (int i = 0; i < count; i++)
                {
                    buf[i * 16] = 0xFF;
                    buf[1 + i * 16] = (byte)(ScreenG & 0xFF);
                    buf[2 + i * 16] = (byte)((ScreenG >> 8) & 0xFF);
                    buf[3 + i * 16] = 0x81;
                    buf[4 + i * 16] = buffer[i + channel];
                    buf[5 + i * 16] = 0;
                    buf[6 + i * 16] = 0;
                    buf[7 + i * 16] = (byte)(buf[1 + i * 16] + buf[2 + i * 16] + buf[3 + i * 16] + buf[4 + i * 16] + buf[5 + i * 16] + buf[6 + i * 16]);
                    buf[8 + i * 16] = 0xFF;
                    buf[9 + i * 16] = (byte)(ScreenG & 0xFF);
                    buf[10 + i * 16] = (byte)((ScreenG >> 8) & 0xFF);
                    buf[11 + i * 16] = 0x80;
                    buf[12 + i * 16] = buffer[i + channel];
                    buf[13 + i * 16] = 0;
                    buf[14 + i * 16] = 0;
                    buf[15 + i * 16] = (byte)(buf[9 + i * 16] + buf[10 + i * 16] + buf[11 + i * 16] + buf[12 + i * 16] + buf[13 + i * 16] + buf[14 + i * 16]);
                }
                Array.Resize(ref buf, 16 * count);
                return buf;

            }
            else if (matrix_Type == 24)
            {
                if (input.Contains("HDMI"))
                {
                    ScreenG = byte.Parse(input.Substring(4, input.Length - 4));

                }

                else if (input.Contains("USB_TypeC"))
                {

                    ScreenG = byte.Parse(input.Substring(9, input.Length - 9));
                }

                else if (input.Contains("AV"))
                {

                    ScreenG = byte.Parse(input.Substring(2, input.Length - 2));

                }
                else if (input.Contains("VGA"))
                {
                    ScreenG = byte.Parse(input.Substring(3, input.Length - 3));
                }
                else if (input.Contains("DisplayPort"))
                {
                    ScreenG = byte.Parse(input.Substring(11, input.Length - 11));
                }
                // Type 24 builds two 8-byte frames per screen, both led by F4. The first carries
                // 00 20 and the screen; the second carries the input, 21 and the screen; each has
                // a check byte XORed with 0x4D.
                screenID = (byte)matrixID;
                for (int i = 0; i < count; i++)
                {
                    buf[i * 16] = 0xF4;
                    buf[1 + i * 16] = 0x00;
                    buf[2 + i * 16] = 0x20;
                    buf[3 + i * 16] = buffer[i + channel];
                    buf[4 + i * 16] = 0;
                    buf[5 + i * 16] = 0;
                    buf[6 + i * 16] = (byte)((buf[1 + i * 16] + buf[2 + i * 16] + buf[3 + i * 16] + buf[4 + i * 16] + buf[5 + i * 16] + buf[7 + i * 16]) ^ 0x4D);
                    buf[7 + i * 16] = 0x00;
                    buf[8 + i * 16] = 0xF4;
                    buf[9 + i * 16] = (byte)(ScreenG & 0xFF);
                    buf[10 + i * 16] = 0x21;
                    buf[11 + i * 16] = buffer[i + channel];
                    buf[12 + i * 16] = 0;
                    buf[13 + i * 16] = 0;
                    buf[14 + i * 16] = (byte)((buf[9 + i * 16] + buf[10 + i * 16] + buf[11 + i * 16] + buf[12 + i * 16] + buf[13 + i * 16] + buf[15 + i * 16]) ^ 0x4D);
                    buf[15 + i * 16] = (byte)((ScreenG >> 8) & 0xFF);
                }
                Array.Resize(ref buf, 16 * count);
                return buf;
            }
            else if (matrix_Type == 25)
            {

                // Type 25 uses type 9's layout with a fixed A0 device byte and a final 0 in place
                // of a check byte; input − 1 is taken at parsing.
                buf[0] = 0x96;
                buf[1] = (byte)matrixID;
                buf[2] = 0x01;
                buf[3] = (byte)(2 + count * 2);
                buf[4] = 0xA0;
                if (input.Contains("HDMI"))
                {
                    ScreenG = (byte)(byte.Parse(input.Substring(4, input.Length - 4)) - 1);
                }
                else if (input.Contains("USB_TypeC"))
                {

                    ScreenG = (byte)(byte.Parse(input.Substring(9, input.Length - 9)) - 1);
                }
                else if (input.Contains("AV"))
                {

                    ScreenG = (byte)(byte.Parse(input.Substring(2, input.Length - 2)) - 1);

                }
                else if (input.Contains("VGA"))
                {

                    ScreenG = (byte)(byte.Parse(input.Substring(3, input.Length - 3)) - 1);
                }
                else if (input.Contains("DisplayPort"))
                {

                    ScreenG = (byte)(byte.Parse(input.Substring(11, input.Length - 11)) - 1);
                }


                for (int i = 0; i < count; i++)
                {
                    buf[5 + i * 2] = (byte)(buffer[channel + i] - 1);
                    buf[6 + i * 2] = ScreenG;
                }
                buf[5 + count * 2] = 0;
                Array.Resize(ref buf, 6 + count * 2);
                return buf;
            }
            else if (matrix_Type == 26)
            {
                // Type 26 binary frame: FF, the ID, 09, the input, the screen numbers and AA. It
                // is type 8's shape with a fixed third byte.
                buf[0] = 0xFF;
                buf[1] = (byte)matrixID;
                buf[2] = 0x09;
                if (input.Contains("HDMI"))
                {
                    ScreenG = byte.Parse(input.Substring(4, input.Length - 4));

                }

                else if (input.Contains("USB_TypeC"))
                {

                    ScreenG = byte.Parse(input.Substring(9, input.Length - 9));
                }

                else if (input.Contains("AV"))
                {

                    ScreenG = byte.Parse(input.Substring(2, input.Length - 2));

                }
                else if (input.Contains("VGA"))
                {
                    ScreenG = byte.Parse(input.Substring(3, input.Length - 3));
                }
                else if (input.Contains("DisplayPort"))
                {
                    ScreenG = byte.Parse(input.Substring(11, input.Length - 11));
                }
                buf[3] = ScreenG;
                for (int i = 0; i < count; i++)
                {
                    buf[4 + i] = buffer[i + channel];
                }

                buf[4 + count] = 0xAA;
                Array.Resize(ref buf, 5 + count);
                return buf;
            }
            else if (matrix_Type == 27)
            {
                // Type 27 text: "\r", the ID and a letter for the device type (S for HDMI, P for
                // USB_TypeC, B for the other three), then input, "X", the screens with no
                // separator and "\r\n". HDMI3 to screens 2 and 3 on HDMI with ID 1 gives
                // "\r1S3X23\r\n".
                str = "\r";
                if (deviceType == "HDMI")
                {
                    str = str + matrixID.ToString() + "S";/*切换指令*/;
                }
                else if (deviceType == "USB_TypeC")
                {
                    str = str + matrixID.ToString() + "P";/*切换指令*/;
                }
                else if (deviceType == "AV")
                {
                    str = str + matrixID.ToString() + "B";/*切换指令*/;
                }
                else if (deviceType == "VGA")
                {
                    str = str + matrixID.ToString() + "B";/*切换指令*/;
                }
                else if (deviceType == "DisplayPort")
                {
                    str = str + matrixID.ToString() + "B";/*切换指令*/;
                }
                if (input.Contains("HDMI"))
                {
                    strInput = input.Substring(4, input.Length - 4);

                }

                else if (input.Contains("USB_TypeC"))
                {

                    strInput = input.Substring(9, input.Length - 9);
                }

                else if (input.Contains("AV"))
                {

                    strInput = input.Substring(2, input.Length - 2);

                }
                else if (input.Contains("VGA"))
                {
                    strInput = input.Substring(3, input.Length - 3);
                }
                else if (input.Contains("DisplayPort"))
                {
                    strInput = input.Substring(11, input.Length - 11);
                }
                str = str + strInput + "X";
                for (int i = 0; i < count; i++)
                {
                    str = str + buffer[i + channel].ToString();/*输出源切换*/
                }
                return Encoding.ASCII.GetBytes(str + "\r\n"/*添加固定后缀*/);
            }
            else if (matrix_Type == 28)
            {
                str = "X";
                if (input.Contains("HDMI"))
                {
                    strInput = input.Substring(4, input.Length - 4);

                }

                else if (input.Contains("USB_TypeC"))
                {

                    strInput = input.Substring(9, input.Length - 9);
                }

                else if (input.Contains("AV"))
                {

                    strInput = input.Substring(2, input.Length - 2);

                }
                else if (input.Contains("VGA"))
                {
                    strInput = input.Substring(3, input.Length - 3);
                }
                else if (input.Contains("DisplayPort"))
                {
                    strInput = input.Substring(11, input.Length - 11);
                }
                // Padding width follows the channel count: below 100 channels the input and
                // screens take two digits, otherwise three. With 16 channels, HDMI3 to screens 2
                // and 3 gives "X03\n0203\r\n".
                if (inputNo < 100)
                {
                    if (strInput.Length == 1)
                    {
                        strInput = "0" + strInput;
                    }
                }
                else
                {
                    if (strInput.Length == 1)
                    {
                        strInput = "00" + strInput;
                    }
                    else if (strInput.Length == 2)
                    {
                        strInput = "0" + strInput;
                    }
                }

                str = str + strInput + "\n";
                for (int i = 0; i < count; i++)
                {

                    if (inputNo < 100)
                    {
                        if (buffer[i + channel] < 10)
                        {
                            str = str + "0" + buffer[i + channel].ToString();
                        }
                        else
                        {
                            str = str + buffer[i + channel].ToString();
                        }

                    }
                    else
                    {
                        if (buffer[i + channel] < 10)
                        {
                            str = str + "00" + buffer[i + channel].ToString();
                        }
                        else if (buffer[i + channel] < 100)
                        {
                            str = str + "0" + buffer[i + channel].ToString();

                        }
                        else
                        {
                            str = str + buffer[i + channel].ToString();
                        }
                    }

                }
                str = str + "\r\n";
                return Encoding.ASCII.GetBytes(str);
            }

            else if (matrix_Type == 29)
            {
                str = "";
                if (input.Contains("HDMI"))
                {
                    strInput = input.Substring(4, input.Length - 4);

                }

                else if (input.Contains("USB_TypeC"))
                {

                    strInput = input.Substring(9, input.Length - 9);
                }

                else if (input.Contains("AV"))
                {

                    strInput = input.Substring(2, input.Length - 2);

                }
                else if (input.Contains("VGA"))
                {
                    strInput = input.Substring(3, input.Length - 3);
                }
                else if (input.Contains("DisplayPort"))
                {
                    strInput = input.Substring(11, input.Length - 11);
                }
                // Type 29 pads the input to two digits once; every screen line then repeats it.
                if (strInput.Length == 1)
                {
                    strInput = "0" + strInput;
                }

                for (int i = 0; i < count; i++)
                {
                    // Each screen gets its own line: GetPrefixCommand(ID), the two-digit screen,
                    // "*AV", the two-digit input and "\r". ID 9 with HDMI3 and screen 2 gives
                    // "%_N02*AV03\r".
                    str = str + GetPrefixCommand((byte)matrixID);
                    if (buffer[i + channel] < 10)
                    {
                        str = str + "0" + buffer[i + channel].ToString() + "*AV";
                    }
                    else
                    {
                        str = str + buffer[i + channel].ToString() + "*AV";
                    }

                    str = str + strInput + "\r";

                }
                return Encoding.ASCII.GetBytes(str);
            }
            else if (matrix_Type == 30)
            {
                if (input.Contains("HDMI"))
                {
                    ScreenG = byte.Parse(input.Substring(4, input.Length - 4));

                }

                else if (input.Contains("USB_TypeC"))
                {

                    ScreenG = byte.Parse(input.Substring(9, input.Length - 9));
                }

                else if (input.Contains("AV"))
                {

                    ScreenG = byte.Parse(input.Substring(2, input.Length - 2));

                }
                else if (input.Contains("VGA"))
                {
                    ScreenG = byte.Parse(input.Substring(3, input.Length - 3));
                }
                else if (input.Contains("DisplayPort"))
                {
                    ScreenG = byte.Parse(input.Substring(11, input.Length - 11));
                }
                screenID = (byte)matrixID;
                // Type 30: each pass of the loop rewrites the same eight bytes, so the returned
                // frame holds the last selected screen. The frame is BB 01, screen, input low and
                // high bytes, 00, ID, and the low byte of their sum.
                for (int i = 0; i < count; i++)
                {
                    buf[0] = 0xBB;
                    buf[1] = 0x01;
                    buf[2] = buffer[i + channel];
                    buf[3] = (byte)(ScreenG & 0xFF);
                    buf[4] = (byte)((ScreenG >> 8) & 0xFF);
                    buf[5] = 0x00;
                    buf[6] = screenID;
                    buf[7] = (byte)(buf[0] + buf[1] + buf[2] + buf[3] + buf[4] + buf[5] + buf[6]);

                }

                Array.Resize(ref buf, 8);
                return buf;
            }
            else if (matrix_Type == 31)
            {
                if (input.Contains("HDMI"))
                {
                    ScreenG = byte.Parse(input.Substring(4, input.Length - 4));

                }

                else if (input.Contains("USB_TypeC"))
                {

                    ScreenG = byte.Parse(input.Substring(9, input.Length - 9));
                }

                else if (input.Contains("AV"))
                {

                    ScreenG = byte.Parse(input.Substring(2, input.Length - 2));

                }
                else if (input.Contains("VGA"))
                {
                    ScreenG = byte.Parse(input.Substring(3, input.Length - 3));
                }
                else if (input.Contains("DisplayPort"))
                {
                    ScreenG = byte.Parse(input.Substring(11, input.Length - 11));
                }
                screenID = (byte)matrixID;
                // Type 31 returns 7 bytes, BB 04 00 02, input, screen, ID, with no check byte; as
                // in type 30, only the last screen remains after the loop.
                for (int i = 0; i < count; i++)
                {
                    buf[0] = 0xBB;
                    buf[1] = 0x04;
                    buf[2] = 0x00;
                    buf[3] = 0x02;
                    buf[4] = (byte)(ScreenG & 0xFF);
                    buf[5] = buffer[i + channel];
                    buf[6] = screenID;

                }
                Array.Resize(ref buf, 7);
                return buf;
            }
            else if (matrix_Type == 32)
            {
                if (input.Contains("HDMI"))
                {
                    ScreenG = byte.Parse(input.Substring(4, input.Length - 4));

                }

                else if (input.Contains("USB_TypeC"))
                {

                    ScreenG = byte.Parse(input.Substring(9, input.Length - 9));
                }

                else if (input.Contains("AV"))
                {

                    ScreenG = byte.Parse(input.Substring(2, input.Length - 2));

                }
                else if (input.Contains("VGA"))
                {
                    ScreenG = byte.Parse(input.Substring(3, input.Length - 3));
                }
                else if (input.Contains("DisplayPort"))
                {
                    ScreenG = byte.Parse(input.Substring(11, input.Length - 11));
                }

                screenID = (byte)matrixID;
                // Type 32 returns A5 00, ID, 01, screen, input, 01, and the low byte of their sum,
                // again filled by the last screen.
                for (int i = 0; i < count; i++)
                {
                    buf[0] = 0xA5;
                    buf[1] = 0x00;
                    buf[2] = screenID;
                    buf[3] = 0x01;
                    buf[4] = buffer[i + channel];
                    buf[5] = ScreenG;
                    buf[6] = 0x01;
                    buf[7] = (byte)(buf[0] + buf[1] + buf[2] + buf[3] + buf[4] + buf[5] + buf[6]);
                }
                Array.Resize(ref buf, 8);
                return buf;

            }
            else if (matrix_Type == 33)
            {
                // Type 33 text: the ID padded to two digits and "W", the input padded to two
                // digits and "X", then two-digit screens with no separator. ID 1, HDMI3 and
                // screens 2 and 3 give "01W03X0203".
                screenID = (byte)matrixID;
                if (screenID < 10)
                {
                    str = "0" + screenID.ToString() + "W";
                }
                else
                {
                    str = screenID.ToString() + "W";
                }

                if (input.Contains("HDMI"))
                {
                    strInput = input.Substring(4, input.Length - 4);

                }

                else if (input.Contains("USB_TypeC"))
                {

                    strInput = input.Substring(9, input.Length - 9);
                }

                else if (input.Contains("AV"))
                {

                    strInput = input.Substring(2, input.Length - 2);

                }
                else if (input.Contains("VGA"))
                {
                    strInput = input.Substring(3, input.Length - 3);
                }
                else if (input.Contains("DisplayPort"))
                {
                    strInput = input.Substring(11, input.Length - 11);
                }
                if (strInput.Length == 1)
                {
                    str = str + "0" + strInput + "X";
                }
                else
                {
                    str = str + strInput + "X";
                }
                for (int i = 0; i < count; i++)
                {
                    if (buffer[i + channel] < 10)
                    {

                        str = str + "0" + buffer[i + channel].ToString();
                    }
                    else
                    {
                        str = str + buffer[i + channel].ToString();
                    }
                }

                return Encoding.ASCII.GetBytes(str);
            }
            else if (matrix_Type == 34)
            {

                // Type 34 text: a fixed prefix, the input padded to three digits, each screen
                // padded to three digits, and a final "W".
                str = "\u30A6\u30BA\u30BE";
                if (input.Contains("HDMI"))
                {
                    strInput = input.Substring(4, input.Length - 4);

                }

                else if (input.Contains("USB_TypeC"))
                {

                    strInput = input.Substring(9, input.Length - 9);
                }

                else if (input.Contains("AV"))
                {

                    strInput = input.Substring(2, input.Length - 2);

                }
                else if (input.Contains("VGA"))
                {
                    strInput = input.Substring(3, input.Length - 3);
                }
                else if (input.Contains("DisplayPort"))
                {
                    strInput = input.Substring(11, input.Length - 11);
                }
                if (strInput.Length == 1)
                {
                    str = str + "00" + strInput;
                }
                else if (strInput.Length == 2)
                {
                    str = str + "0" + strInput;
                }
                else
                {
                    str = str + strInput;
                }

                for (int i = 0; i < count; i++)
                {
                    if (buffer[i + channel] < 10)
                    {

                        str = str + "00" + buffer[i + channel].ToString();
                    }
                    else if (buffer[i + channel] < 100)
                    {
                        str = str + "0" + buffer[i + channel].ToString();
                    }
                    else
                    {
                        str = str + buffer[i + channel].ToString();
                    }
                }
                str = str + "W";

                return Encoding.ASCII.GetBytes(str);
            }

            else if (matrix_Type == 35)
            {


                str = "";
                if (input.Contains("HDMI"))
                {
                    strInput = input.Substring(4, input.Length - 4);

                }

                else if (input.Contains("USB_TypeC"))
                {

                    strInput = input.Substring(9, input.Length - 9);
                }

                else if (input.Contains("AV"))
                {

                    strInput = input.Substring(2, input.Length - 2);

                }
                else if (input.Contains("VGA"))
                {
                    strInput = input.Substring(3, input.Length - 3);
                }
                else if (input.Contains("DisplayPort"))
                {
                    strInput = input.Substring(11, input.Length - 11);
                }

                // Type 35 text: "inputW" and then "screenX" for each screen, so HDMI3 to screens 2
                // and 3 gives "3W2X3X".
                str = str + strInput + "W";

                for (int i = 0; i < count; i++)
                {
                    str = str + buffer[i + channel].ToString();
                    str = str + "X";
                }

                return Encoding.ASCII.GetBytes(str);
            }

            else if (matrix_Type == 36)
            {
                if (input.Contains("HDMI"))
                {
                    strInput = input.Substring(4, input.Length - 4);

                }

                else if (input.Contains("USB_TypeC"))
                {

                    strInput = input.Substring(9, input.Length - 9);
                }

                else if (input.Contains("AV"))
                {

                    strInput = input.Substring(2, input.Length - 2);

                }
                else if (input.Contains("VGA"))
                {
                    strInput = input.Substring(3, input.Length - 3);
                }
                else if (input.Contains("DisplayPort"))
                {
                    strInput = input.Substring(11, input.Length - 11);
                }

                // Type 36 matches type 11's per-screen form but has no whole-wall variant:
                // "3Y2W3W\r\n" for screens 2 and 3.
                str = strInput + "Y";

                for (int i = 0; i < count; i++)
                {
                    if (i == count - 1)
                    {

                        str = str + buffer[i + channel].ToString() + "W\r\n";

                    }
                    else
                    {
                        str = str + buffer[i + channel].ToString() + "W";
                    }

                }

                return Encoding.ASCII.GetBytes(str);
            }

            else if (matrix_Type == 37)
            {
                if (input.Contains("HDMI"))
                {
                    strInput = input.Substring(4, input.Length - 4);

                }

                else if (input.Contains("USB_TypeC"))
                {

                    strInput = input.Substring(9, input.Length - 9);
                }

                else if (input.Contains("AV"))
                {

                    strInput = input.Substring(2, input.Length - 2);

                }
                else if (input.Contains("VGA"))
                {
                    strInput = input.Substring(3, input.Length - 3);
                }
                else if (input.Contains("DisplayPort"))
                {
                    strInput = input.Substring(11, input.Length - 11);
                }

                // Type 37 text: "X" + input + "V", the screens with no separator, and "\r\n", as
                // in "X3V23\r\n".
                str = "X" + strInput + "V";

                for (int i = 0; i < count; i++)
                {

                    str = str + buffer[i + channel].ToString();


                }
                str = str + "\r\n";

                return Encoding.ASCII.GetBytes(str);
            }

            else if (matrix_Type == 38)
            {
                // Type 38 follows type 33 but puts "W" after the input as well, giving
                // "01W03W0203" for the same example.
                screenID = (byte)matrixID;
                if (screenID < 10)
                {
                    str = "0" + screenID.ToString() + "W";
                }
                else
                {
                    str = screenID.ToString() + "W";
                }
                if (input.Contains("HDMI"))
                {
                    strInput = input.Substring(4, input.Length - 4);

                }

                else if (input.Contains("USB_TypeC"))
                {

                    strInput = input.Substring(9, input.Length - 9);
                }

                else if (input.Contains("AV"))
                {

                    strInput = input.Substring(2, input.Length - 2);

                }
                else if (input.Contains("VGA"))
                {
                    strInput = input.Substring(3, input.Length - 3);
                }
                else if (input.Contains("DisplayPort"))
                {
                    strInput = input.Substring(11, input.Length - 11);
                }

                if (strInput.Length == 1)
                {
                    str = str + "0" + strInput + "W";
                }
                else
                {
                    str = str + strInput + "W";
                }
                for (int i = 0; i < count; i++)
                {
                    if (buffer[i + channel] < 10)
                    {

                        str = str + "0" + buffer[i + channel].ToString();
                    }
                    else
                    {
                        str = str + buffer[i + channel].ToString();
                    }
                }
                return Encoding.ASCII.GetBytes(str);
            }
            else if (matrix_Type == 39)
            {

                // Type 39 binary frame: 230 + count, the ID, 20, 00, input − 1, one byte of screen
                // − 1 per screen, and 255 − the sum mod 256. One screen (2) with ID 1 and HDMI3
                // gives E7 01 20 00 02 01 F4.
                buf[0] = (byte)(230 + count);
                buf[1] = (byte)matrixID;
                buf[2] = 0x20;
                buf[3] = 0x00;

                if (input.Contains("HDMI"))
                {
                    buf[4] = (byte)(byte.Parse(input.Substring(4, input.Length - 4)) - 1);

                }

                else if (input.Contains("USB_TypeC"))
                {

                    buf[4] = (byte)(byte.Parse(input.Substring(9, input.Length - 9)) - 1);
                }

                else if (input.Contains("AV"))
                {

                    buf[4] = (byte)(byte.Parse(input.Substring(2, input.Length - 2)) - 1);

                }
                else if (input.Contains("VGA"))
                {
                    buf[4] = (byte)(byte.Parse(input.Substring(3, input.Length - 3)) - 1);
                }
                else if (input.Contains("DisplayPort"))
                {
                    buf[4] = (byte)(byte.Parse(input.Substring(11, input.Length - 11)) - 1);
                }

                iSecret = (byte)(buf[0] + buf[1] + buf[2] + buf[3] + buf[4]);
                for (int i = 0; i < count; i++)
                {
                    buf[5 + i] = (byte)(buffer[i + channel] - 1);
                    iSecret = (byte)(iSecret + buf[5 + i]);
                }
                buf[5 + count] = (byte)(255 - iSecret);
                Array.Resize(ref buf, 6 + count);
                return buf;
            }
            else if (matrix_Type == 40)
            {
                // Type 40 follows type 7 but uses the HDMI prefix whatever the device type.
                if (matrixID < 10)
                {
                    str = "\u30a6\u30ba\u30bf" + matrixID.ToString();
                }
                else
                {
                    str = "\u30a6\u30ba\u30bf1" + matrixID.ToString();
                }
                str = str + "\u3053";

                if (input.Contains("HDMI"))
                {
                    strInput = input.Substring(4, input.Length - 4);

                }

                else if (input.Contains("USB_TypeC"))
                {

                    strInput = input.Substring(9, input.Length - 9);
                }

                else if (input.Contains("AV"))
                {

                    strInput = input.Substring(2, input.Length - 2);

                }
                else if (input.Contains("VGA"))
                {
                    strInput = input.Substring(3, input.Length - 3);
                }
                else if (input.Contains("DisplayPort"))
                {
                    strInput = input.Substring(11, input.Length - 11);
                }
                if (strInput.Length < 2)
                {
                    str = str + "0" + strInput;
                }
                else
                {
                    str = str + strInput;
                }

                string str2 = str;
                strInput = "";
                // As in type 7, selecting the whole wall sends one line ending in "\nSV\n" in
                // place of the per-screen lines.
                if (MainViewInfo.IsSelectAll)
                {
                    strInput = str2 + "\nSV\n";
                }
                else
                {
                    for (int i = 0; i < count; i++)
                    {

                        if (buffer[i + channel] < 10)
                        {
                            str = str2 + "0" + buffer[i + channel].ToString();
                        }
                        else
                        {
                            str = str2 + buffer[i + channel].ToString();
                        }

                        str = str + "TV" + "\n";
                        if (count > 1)
                        {
                            strInput = strInput + str + "\n";
                        }
                        else
                        {
                            strInput = str;
                        }
                    }
                }

                return Encoding.ASCII.GetBytes(strInput);
            }
            else if (matrix_Type == 41)
            {
                if (input.Contains("HDMI"))
                {
                    strInput = input.Substring(4, input.Length - 4);

                }

                else if (input.Contains("USB_TypeC"))
                {

                    strInput = input.Substring(9, input.Length - 9);
                }

                else if (input.Contains("AV"))
                {

                    strInput = input.Substring(2, input.Length - 2);

                }
                else if (input.Contains("VGA"))
                {
                    strInput = input.Substring(3, input.Length - 3);
                }
                else if (input.Contains("DisplayPort"))
                {
                    strInput = input.Substring(11, input.Length - 11);
                }


                // Type 41 text: "X" + input + "*AV", the screens with no separator, and "\r".
                // HDMI3 to screens 2 and 3 gives "X3*AV23\r".
                str = "X" + strInput + "*AV";

                for (int i = 0; i < count; i++)
                {
                    str = str + buffer[i + channel].ToString();
                }

                str = str + "\r";

                return Encoding.ASCII.GetBytes(str);
            }
            else if (matrix_Type == 42)
            {

                if (input.Contains("HDMI"))
                {
                    strInput = input.Substring(4, input.Length - 4);
                }
                else if (input.Contains("USB_TypeC"))
                {
                    strInput = input.Substring(9, input.Length - 9);
                }
                else if (input.Contains("AV"))
                {

                    strInput = input.Substring(2, input.Length - 2);

                }
                else if (input.Contains("VGA"))
                {
                    strInput = input.Substring(3, input.Length - 3);
                }
                else if (input.Contains("DisplayPort"))
                {
                    strInput = input.Substring(11, input.Length - 11);
                }
                // Type 42 text: fixed characters around the unpadded input, then either a fixed
                // whole-wall word or the screen numbers with no separator, then "\r".
                str = "\u30A6\u30BA\u30BA" + strInput + "\u3053\u3053";
                if (MainViewInfo.IsSelectAll)
                {
                    str = str + "\u3055\u3059\u3079\u3066";
                }
                else
                {
                    for (int i = 0; i < count; i++)
                    {
                        str = str + buffer[i + channel].ToString();
                    }
                }

                str = str + "\r";
                return Encoding.ASCII.GetBytes(str);
            }
            else if (matrix_Type == 43)
            {

                // Type 43 is reached with MatrixIdType 42. It handles the extra headers that
                // defaultMenuCreate adds for that type before it handles normal input headers.
                if (deviceType == "HDMI")
                {
                    if (matrixID < 10)
                    {
                        str = "\u30a6\u30ba\u30bf" + matrixID.ToString();
                    }
                    else
                    {
                        str = "\u30a6\u30ba\u30bf1" + matrixID.ToString();
                    }

                }

                else if (deviceType == "USB_TypeC")
                {
                    if (matrixID < 10)
                    {
                        str = "\u30a6\u30ba\u30a2" + matrixID.ToString();
                    }
                    else
                    {
                        str = "\u30a6\u30ba\u30a21" + matrixID.ToString();
                    }
                }

                else if (deviceType == "AV")
                {
                    if (matrixID < 10)
                    {
                        str = "\u30a6\u30ba\u30cf" + matrixID.ToString();
                    }
                    else
                    {
                        str = "\u30a6\u30ba\u30cf1" + matrixID.ToString();
                    }
                }
                else if (deviceType == "VGA")
                {
                    if (matrixID < 10)
                    {
                        str = "\u30a6\u30ba\u30ca" + matrixID.ToString();
                    }
                    else
                    {
                        str = "\u30a6\u30ba\u30ca1" + matrixID.ToString();
                    }
                }
                else if (deviceType == "DisplayPort")
                {
                    if (matrixID < 10)
                    {
                        str = "\u30a6\u30ba\u30bd" + matrixID.ToString();
                    }
                    else
                    {
                        str = "\u30a6\u30ba\u30bd1" + matrixID.ToString();
                    }
                }

                // The all-channel item returns the device prefix with the ID and "ALL\n". A 视频输入NN
                // or 视频输出NN header returns the prefix, the whole header and "\nSV\n". Neither case
                // uses the selection.
                if (input.Contains("視頻矩陣-全通道"))
                {
                    return Encoding.ASCII.GetBytes(str + "ALL\n");
                }
                if (input.Contains("视频输入") || input.Contains("视频输出"))
                {
                    return Encoding.ASCII.GetBytes(str + input + "\nSV\n");
                }

                // All other headers build type 7's per-screen lines, without its whole-wall form.
                str = str + "\u3053";
                if (input.Contains("HDMI"))
                {
                    strInput = input.Substring(4, input.Length - 4);

                }

                else if (input.Contains("USB_TypeC"))
                {

                    strInput = input.Substring(9, input.Length - 9);
                }

                else if (input.Contains("AV"))
                {

                    strInput = input.Substring(2, input.Length - 2);

                }
                else if (input.Contains("VGA"))
                {
                    strInput = input.Substring(3, input.Length - 3);
                }
                else if (input.Contains("DisplayPort"))
                {
                    strInput = input.Substring(11, input.Length - 11);
                }

                if (strInput.Length < 2)
                {
                    str = str + "0" + strInput;
                }
                else
                {
                    str = str + strInput;
                }
                string str2 = str;
                strInput = "";
                for (int i = 0; i < count; i++)
                {

                    if (buffer[i + channel] < 10)
                    {
                        str = str2 + "0" + buffer[i + channel].ToString();

                    }
                    else
                    {
                        str = str2 + buffer[i + channel].ToString();
                    }
                    str = str + "TV" + "\n";
                    if (i == count - 1)
                    {
                        // In the last screen's line, a "W" at index 5 becomes "S"; any other
                        // character at that index is left as it is.
                        StringBuilder stringBuilder = new StringBuilder(str);
                        stringBuilder.Replace('W', 'S', 5, 1);
                        str = stringBuilder.ToString();
                    }
                    if (count > 1)
                    {

                        strInput = strInput + str + "\n";

                    }
                    else
                    {
                        strInput = str;
                    }

                }

                return Encoding.ASCII.GetBytes(strInput);
            }
            else
            {
                // Types above 43 read user-defined protocols from the file MatrixViewModel saves
                // them to.
                string strPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "/LantaRia/VideoWallControl/protocol.xml";
                FileInfo fi = new FileInfo(strPath);
                if (fi.Exists)
                {
                    try
                    {
                        // PathFile is static state that DeXMLSerialize reads, so it is set just
                        // before the call. Set_SaveScreen and Set_ReadScreen point it at their own
                        // files.
                        SerializeModel.PathFile = strPath;
                        List<MatrixProtocolModel> protocollist = SerializeModel.DeXMLSerialize<List<MatrixProtocolModel>>();
                        if (protocollist.Count > 0)
                        {
                            // matrix_Type 44 (MatrixIdType 43) maps to index 1 and so to list
                            // element 0; each higher type takes the next element.
                            int index = matrix_Type - 43;
                            MatrixProtocolModel protocolSingle = protocollist[index - 1];
                            string str3 = protocolSingle.Cmd;
                            screenID = (byte)matrixID;
                            if (input.Contains("HDMI"))
                            {
                                strInput = input.Substring(4, input.Length - 4);

                            }

                            else if (input.Contains("USB_TypeC"))
                            {

                                strInput = input.Substring(9, input.Length - 9);
                            }

                            else if (input.Contains("AV"))
                            {

                                strInput = input.Substring(2, input.Length - 2);

                            }
                            else if (input.Contains("VGA"))
                            {
                                strInput = input.Substring(3, input.Length - 3);
                            }
                            // <OUTPUT> becomes only the first selected screen's number, whatever
                            // count is.
                            str = buffer[channel].ToString();
                            // Placeholders are replaced in this order. "<INPUT>X<OUTPUT>\r" with
                            // HDMI3 and screen 2 becomes "3X2\r", and <ID> takes the ID as a byte
                            // value.
                            if (str3.Contains("<INPUT>"))
                            {
                                str3 = str3.Replace("<INPUT>", strInput);
                            }
                            if (str3.Contains("<OUTPUT>"))
                            {
                                str3 = str3.Replace("<OUTPUT>", str);
                            }
                            if (str3.Contains("<ID>"))
                            {
                                str3 = str3.Replace("<ID>", screenID.ToString());
                            }
                            if (protocolSingle.IsHex)
                            {

                                // In hex mode the frame, less its [Hex] mark, is split on spaces
                                // and each part goes through byte.Parse, so every part must be a
                                // decimal number from 0 to 255.
                                string[] array = str3.Replace("[Hex]", "").Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                                for (int i = 0; i < array.Length; i++)
                                {
                                    buf[i] = byte.Parse(array[i]);
                                }
                                Array.Resize(ref buf, array.Length);
                                return buf;

                            }
                            else
                            {
                                if (str3.Contains("[Hex]"))
                                {
                                    str3 = str3.Replace("[Hex]", "");
                                }
                                // Without the hex flag, a stray "[Hex]" mark is removed and the
                                // text is sent as ASCII bytes.
                                return Encoding.ASCII.GetBytes(str3);
                            }

                        }

                    }
                    catch (Exception ex)
                    {
                        new Helper.MessageHelper().TipMessage(ex.Message);
                    }
                }

                // A missing file, an empty list, a bad entry or any exception returns null, and
                // the caller then sends nothing; an exception is shown to the user.
                return null;
            }


        }

        /// <summary>
        /// 按矩阵ID取指令前缀
        /// </summary>
        /// <param name="matrixId"></param>
        /// <returns></returns>
        private String GetPrefixCommand(byte matrixId)
        {
            // Maps matrix IDs 1 to 26 to fixed command heads. Only type 29 calls it here; 0 and
            // any ID above 26 get "X".
            switch (matrixId)
            {
                case 1: 
                    return "$PW_VW_O_F0";
                case 2:
                    return ",";
                case 3:
                    return "&AX_AX_IO";
                case 4:
                    return "V";
                case 5:
                    return "&AZ_BZ_IO";
                case 6:
                    return "!0Z_H_0#";
                case 7: 
                    return "!0Z_P_0#";
                case 8: 
                    return "!0Z_P_1#";
                case 9:  
                    return "%_N";
                case 10: 
                    return "*0Z_H_0#";
                case 11: 
                    return "*0Z_P_0#";
                case 12: 
                    return "*0Z_P_1#";
                case 13: 
                    return "X";
                case 14:  
                    return "\n";
                case 15: 
                    return "$WZ_BZ_O_F0";
                case 16: 
                    return "#AS_BZ_IO";
                case 17: 
                    return "#AS_CK_IO";
                case 18:
                    return "#AS_N_IO";
                case 19:
                    return "&AX_CK_IO";
                case 20: 
                    return "&AX_DO_IO";
                case 21: 
                    return "视频源";
                case 22: 
                    return "W";
                case 23:
                    return "%_AX";
                case 24: 
                    return "Y";
                case 25: 
                    return "L";
                case 26: 
                    return "R";
                default:
                    return "X";
            }
        }

        /// <summary>
        /// 设置拼接源，并绘制选区边框
        /// </summary>
        /// <param name="join"></param>
        public void Set_SpliceSourceOP( bool join) {
            // Without a connection nothing changes: neither MainViewInfo.Splice_source nor the
            // borders.
            if (!MainViewInfo.IsConnect) {
                return;
            }
            // Only the selection's top-left cell is read to find the source; the other selected
            // cells are not checked.
            int rowStart = worksheet.SelectionRange.Row;           
            int colStart = worksheet.SelectionRange.Col;
            // Any exception in this block, such as an empty cell whose data is null, is swallowed,
            // and values already set stay set.
            try
            {
                // The source name is the cell's text after its first space ("视频源5 HDMI" gives
                // "HDMI"); text shorter than three characters leaves the splice source as it was.
                string str = worksheet.GetCellData(rowStart, colStart).ToString();
                if (str.Length < 3)
                {
                    return;
                }
                str = str.Substring(str.IndexOf(' ') + 1);
                byte index = (byte)viewModel.GetsourceIndex(str);
                // An index of 0xFF after the byte cast falls back to 0.
                if (index == 0xFF)
                {
                    index = 0;
                }
                if (join)
                {
                    // The joined form sets the bits of 24 (0x18) on top of the index, so index 2
                    // gives 24 | 2 = 26 while the unjoined form stores 2.
                    MainViewInfo.Splice_source = (byte)(24 | index);                             
                }
                else
                {
                    MainViewInfo.Splice_source = index;                  
                }
                // hStep counts rows and vStep counts columns. Rows 1–2 and columns 0–3 give 2 and
                // 4, the sizes RangePosition takes.
                int hStep = worksheet.SelectionRange.EndRow - rowStart + 1;
                int vStep = worksheet.SelectionRange.EndCol - colStart + 1;
                // A one-cell selection stops before any border is drawn; Splice_source has already
                // been set by then.
                if (rowStart == worksheet.SelectionRange.EndRow)
                {
                    if (colStart == worksheet.SelectionRange.EndCol)
                    {
                        return;
                    }
                }
                SetRangeBorder(join, rowStart, colStart, hStep, vStep);
            }catch{ }         
        }

        /// <summary>
        /// 更新当前选框所支配的画面，设置视频输入口
        /// </summary>
        /// <param name="source"></param>
        public void SetViewInputSource( string source) {
           
            // Each cell in the bounds stored by the last selection change gets a new VideoScreen,
            // numbered row-major from 1. On a 4-column wall, row 1 column 2 is 1 × 4 + 2 + 1 = 7.
            // The old cell data is replaced, not edited.
            for (int i = MainViewInfo.rowStar; i <= MainViewInfo.rowEnd; i++)
            {
                for (int j = MainViewInfo.colStar; j <= MainViewInfo.colEnd; j++)
                {
                    int id = j + 1 + i * MainViewInfo.V_Colu;
                    VideoScreen screen = new VideoScreen();
                    
                    screen.IntputType = source;
                    screen.Name = "视频源" + id;
                    screen.Number = id;
                    // Cell text then reflects the new input type, which Set_SpliceSourceOP later
                    // reads back from the text after its first space.
                    worksheet.SetCellData(i, j, screen);
                }
            }
        }


        /// <summary>
        /// 保存屏窗
        /// </summary>
        /// <param name="index"></param>
        public void Set_SaveScreen(int index) {

            // One XML file per slot in the roaming application-data folder; slot 0 is
            // MatrixCustomData0.xml, the name Set_ReadScreen reads.
            string strPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "/MatrixCustomData" + index.ToString() + ".xml";
            try {
                List<VideoScreen> screenlist = new List<VideoScreen>();
                int v_Colu = MainViewInfo.V_Colu;
                int h_Row = MainViewInfo.H_Row;
                // Cells are written row by row, so a 2 × 3 wall stores (0,0), (0,1), (0,2), (1,0)
                // and so on, with Numbers 1 to 6.
                for (int i = 0; i < h_Row; i++)
                {
                    for (int j = 0; j < v_Colu; j++)
                    {
                        VideoScreen screen = new VideoScreen();
                        // The input type is the cell's own input type; any error drops the whole
                        // save silently.
                        screen.IntputType = ((VideoScreen)worksheet.GetCellData(i, j)).IntputType;
                        screen.Name = "视频源" + (i * v_Colu + j + 1).ToString();
                        screen.Number = i * v_Colu + j + 1;
                        screenlist.Add(screen);
                    }
                }
                // A wall with no rows or columns writes nothing and leaves any older file for that
                // slot in place.
                if (screenlist.Count > 0)
                {
                    SerializeModel.PathFile = strPath;
                    SerializeModel.XMLSerialize(screenlist);
                }
            }
            catch { }
        }

        /// <summary>
        /// 读取屏窗
        /// </summary>
        /// <param name="index"></param>
        public void Set_ReadScreen(int index) {
        
            string strPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "/MatrixCustomData" + index.ToString() + ".xml";            
            FileInfo fi = new FileInfo(strPath);
            // A missing file leaves the grid untouched.
            if (fi.Exists)
            {
                try
                {
                    SerializeModel.PathFile = strPath;
                    List<VideoScreen> screenlist = SerializeModel.DeXMLSerialize<List<VideoScreen>>();
                    if (screenlist.Count > 0)
                    {
                        int v_Colu = MainViewInfo.V_Colu;
                        int h_Row = MainViewInfo.H_Row;                        
                        // Entries are taken by their flat position using the current column count.
                        // A file saved on 3 columns and read on 4 gives cell (1,0) entry 4, which
                        // was saved for (1,1). A list shorter than the grid throws at the first
                        // missing entry, and the empty catch keeps the cells already set.
                        for (int i = 0; i < h_Row; i++)
                        {
                            for (int j = 0; j < v_Colu; j++)
                            {
                                VideoScreen screen = new VideoScreen();
                                screen.IntputType = screenlist[i * v_Colu + j].IntputType;
                                // Names and numbers are rebuilt from the cell position; only the
                                // input type comes from the file.
                                screen.Name = "视频源" + (i * v_Colu + j + 1).ToString();
                                screen.Number = i * v_Colu + j + 1;                             
                                worksheet.SetCellData(i, j, screen);
                            }
                        }
                    }
                   
                }
                catch { }
            }
        }

        

        /// <summary>
        /// 快捷菜单拼接选中区组
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Gv_Splice_Click(object sender, RoutedEventArgs e)
        {
            // Splice_source is set and the dotted inside borders are drawn before Splice_Display
            // is sent. The picture is sliced only when the send succeeds.
            Set_SpliceSourceOP(true);
            if (CMDCenter.SendCMDFunction(MainInfoModel.CmdOperate.Splice_Display, 0, 1))
            {
                PicDeploy(2);
            }
        }

        /// <summary>
        /// 快捷菜单还原选中区
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Gv_Singnal_Click(object sender, RoutedEventArgs e)
        {
            // The unjoined variant stores the plain source index and draws solid inside borders.
            // On success it places the whole picture in each selected cell.
            Set_SpliceSourceOP(false);
            if (CMDCenter.SendCMDFunction(MainInfoModel.CmdOperate.Splice_Display, 0, 1))
            {
                PicDeploy(1);
            }
        }

    
        /// <summary>
        /// 打开或关闭背光
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Gv_BackLightOff_Click(object sender, RoutedEventArgs e)
        {
            // The send result is ignored, and the grid does not change either way.
            CMDCenter.SendCMDFunction(MainInfoModel.CmdOperate.BackLight_off, 0, 1);
        }

        private void Gv_BackLightOn_Click(object sender, RoutedEventArgs e)
        {
            // Same as the off handler but with the backlight-on command; the result is ignored
            // here too.
            CMDCenter.SendCMDFunction(MainInfoModel.CmdOperate.BackLight_on, 0, 1);
        }


        /// <summary>
        /// 视图控件重新绘制，尺寸改变。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Grid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Every size change rebuilds the grid, resetting all cells to sourceType before slot 0
            // is reloaded, so cell changes not saved to slot 0 are lost on a resize.
            SetVideoGridHV(MainViewInfo.H_Row, MainViewInfo.V_Colu);
        }

        #endregion

        #region 数据通道
        /// <summary>
        /// 数据测试接收
        /// </summary>
        /// <param name="data"></param>
        public void DataReceived(Byte[] data) {
            // An empty array returns at once; a null array would throw on the Length check.
            if (data.Length == 0)
            {
                return;
            }
            // Data is passed on only while a colour (7) or capture (8) window is marked current;
            // the page subscribes after CrrutenPage is set and is dropped on close, so a frame may
            // find no handler and is then dropped.
            if (MainViewInfo.CrrutenPage == 7|| MainViewInfo.CrrutenPage==8)
            {
                ReceiveData?.Invoke(data);
            }
        }

        /// <summary>
        /// 画面设置测试窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Gv_AdjustCapture_Click(object sender, RoutedEventArgs e)
        {
            MahApps.Metro.Controls.MetroWindow metroWindow = MetroBase.GetMetro();
            metroWindow.Title = Gv_AdjustCapture.Header.ToString();
            // CrrutenPage is set to 8 before the window is built, so DataReceived forwards frames
            // as soon as the handler below is attached.
            MainViewInfo.CrrutenPage = 8;
            CaptrueSet testPage = new CaptrueSet(metroWindow);

            metroWindow.Content = testPage;
            // The handler is removed again when the window closes.
            ReceiveData += testPage.DataReceived;
            metroWindow.Closed += delegate { ReceiveData -= testPage.DataReceived; };
            // Show returns at once, so the page stays usable while the capture window is open.
            metroWindow.Show();
        }

        /// <summary>
        /// 矫正颜色
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Gv_AdjustColor_Click(object sender, RoutedEventArgs e)
        {
            MainViewInfo.CrrutenPage = 4;
           
            MahApps.Metro.Controls.MetroWindow metroWindow = MetroBase.GetMetro();
            metroWindow.Title = Gv_AdjustColor.Header.ToString();
            metroWindow.Width = 500;
            metroWindow.Height = 480;
            metroWindow.WindowStyle = WindowStyle.None;
            // 7 is one of the two values DataReceived accepts, so frames reach ColorSet once its
            // handler is attached.
            MainViewInfo.CrrutenPage = 7;
            ColorSet testPage = new ColorSet(metroWindow);
            metroWindow.Content = testPage;
            metroWindow.ResizeMode = ResizeMode.NoResize;
            ReceiveData += testPage.DataReceived;
            metroWindow.Closed += delegate { ReceiveData -= testPage.DataReceived; };
          

            // ShowDialog blocks until the colour window closes, unlike the capture window, which
            // opens with Show.
            metroWindow.ShowDialog();

        }

        /// <summary>
        /// 设置ID，多选模式默认全选
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Gv_SetId_Click(object sender, RoutedEventArgs e)
        {
            MahApps.Metro.Controls.MetroWindow metroWindow = MetroBase.GetMetro();
            metroWindow.Title = Gv_SetId.Header.ToString();
            metroWindow.Width = 650;
            // A one-cell selection passes its row and column to IDSet; any larger selection opens
            // IDSet without a position.
            if (IsSingleSelection())
            {
                metroWindow.Content = new IDSet(metroWindow, worksheet.SelectionRange.Row, worksheet.SelectionRange.Col );
            }
            else
            {
                metroWindow.Content = new IDSet(metroWindow);
            }

            metroWindow.Show();

        }

        /// <summary>
        /// 设置SN
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Gv_SetSN_Click(object sender, RoutedEventArgs e)
        {
            // Opens the SN window without blocking; nothing here depends on the selection.
            MahApps.Metro.Controls.MetroWindow metroWindow = MetroBase.GetMetro();
            metroWindow.Title = Gv_SetSN.Header.ToString();
            metroWindow.Width = 600;
            metroWindow.Content = new SNSet(metroWindow);
            metroWindow.Show();
        }

        #endregion


        #region 边框划线
        /// <summary>
        /// 接收数据通道域边框划线
        /// </summary>
        /// <param name="joined"></param>
        /// <param name="row"></param>
        /// <param name="col"></param>
        /// <param name="hStep"></param>
        /// <param name="vStep"></param>
        private void SetRangeBorder(bool joined, int row, int col, int hStep, int vStep) {
            // Joined ranges get dotted silver lines inside the range, and unjoined ranges get
            // solid silver. Only inside lines change, so the black outside border from
            // SetVideoGridHV stays.
            if (joined) {
                                                                            
                // RangePosition takes (row, col, rows, cols), so hStep must be the row count and
                // vStep the column count.
                videoGrid.DoAction(videoGrid.CurrentWorksheet, new SetRangeBorderAction(new RangePosition(row, col, hStep, vStep),
                    BorderPositions.Inside, new RangeBorderStyle
                    {
                        Color = SolidColor.Silver,
                        Style = BorderLineStyle.Dotted
                    }));

            } else
            {
                videoGrid.DoAction(videoGrid.CurrentWorksheet, new SetRangeBorderAction(new RangePosition(row, col, hStep, vStep),
                            BorderPositions.Inside, new RangeBorderStyle
                            {
                                Color = SolidColor.Silver,
                                Style = BorderLineStyle.Solid
                            }));
            }
        }

        #endregion

        /// <summary>
        /// 重建大画面，该函数调用其它函数指令，所以整体顺序不能变。
        /// </summary>
        /// <param name="rowCount"></param>
        /// <param name="colCount"></param>
        public void SetVideoGridHV(int rowCount, int colCount)
        {

            // Zero or negative sizes fall back to 2, so an unset wall shows as 2 × 2.
            if (rowCount <= 0)
            {
                rowCount = 2;
            }

            if (colCount <= 0)
            {
                colCount = 2;
            }
            // Column count, row count and the sheet size are set before the heights and widths
            // below, so those sizes apply to the new counts.
            videoGrid.CurrentWorksheet.SetCols(colCount);
            videoGrid.CurrentWorksheet.SetRows(rowCount);
            videoGrid.CurrentWorksheet.Resize(rowCount, colCount);

            worksheet = videoGrid.CurrentWorksheet;
            // Rows and columns share the page size less 3 pixels evenly. An ActualHeight of 603
            // with 3 rows gives rows 200 high, and any remainder is dropped.
            worksheet.SetRowsHeight(0, worksheet.RowCount, (ushort)(((int)ActualHeight - 3) / rowCount));
            worksheet.SetColumnsWidth(0, worksheet.ColumnCount, (ushort)(((int)ActualWidth - 3) / colCount));

            //在新大画面中重新添加
            for (int k = 0; k < colCount; k++)
            {
                // Cells are numbered row-major from 1: on a 3 × 4 wall, row 2 column 1 is 2 × 4 +
                // 1 + 1 = 10.
                for (int j = 0; j < rowCount; j++)
                {
                    VideoScreen screen = new VideoScreen();
                   
                    screen.IntputType = sourceType;
                    screen.Name = "视频源" + ((j * colCount) + k + 1).ToString();
                    screen.Number = j * colCount + k + 1;                   
                    worksheet.SetCellData(j, k, screen);
              
                }
            }

            // Walls with 10 or more columns switch from 8-point to 6-point text so the labels fit
            // the narrower cells.
            if (colCount < 10)
            {
                worksheet.SetRangeStyles(new RangePosition(0, 0, rowCount, colCount), new WorksheetRangeStyle
                {
                    Flag = PlainStyleFlag.All,
                    HAlign = ReoGridHorAlign.Left,
                    VAlign = ReoGridVerAlign.Top,
                    TextColor = Color.FromRgb(55, 71, 79),
                    FontName = "Arial",
                    FontSize = 8

                });
            }
            else
            {
                worksheet.SetRangeStyles(new RangePosition(0, 0, rowCount, colCount), new WorksheetRangeStyle
                {
                    Flag = PlainStyleFlag.All,
                    HAlign = ReoGridHorAlign.Left,
                    VAlign = ReoGridVerAlign.Top,
                    TextColor = Color.FromRgb(55, 71, 79),
                    FontName = "Arial",
                    FontSize = 6

                });
            }

            //加固画面线框
            worksheet.SetRangeBorders(new RangePosition(0, 0, rowCount, colCount), BorderPositions.Outside, new RangeBorderStyle
            {
                Color = SolidColor.Black,
                Style = BorderLineStyle.Solid
            });

            //再加载默认线框
            SetRangeBorder(false, 0, 0, rowCount, colCount);

            // Runs last so that saved slot 0, when it exists, overrides the default input types
            // just written.
            Set_ReadScreen(0);

          
        }
        
    }
}
