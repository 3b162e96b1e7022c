/*
 * Hosts the command panel of the video wall tool. Each button click is routed by its Tag to
 * CMDCenter.SendCMDFunction. When a send reports success, the linked ViewGridControl is updated to
 * match: splice mode, input source, and saved or recalled screens. The grid is handed in through
 * InitViewGrid, which has to run before any handler or Set_SpliceSourceOP uses it. Panel
 * visibility follows MainViewInfo.BoardType and IsComLan through ChangeVisible, and several items
 * open separate MetroWindow pages.
 */
namespace Wpf_VideoWall.SubViews
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using MahApps.Metro.Controls;
    using Rs232Cmd;
    using Model;
    using ViewModel;

    /// <summary>
    /// CommControl.xaml 的交互逻辑
    /// </summary>
    public partial class CommControl : UserControl
    {
        /// <summary>
        /// Grid that mirrors successful commands; it stays null until InitViewGrid is called.
        /// </summary>
        ViewGridControl viewGrid;
        /// <summary>
        /// Screen list position saved when the rename dialog opens and read back by
        /// ChangScreenSelect.
        /// </summary>
        int selectIndex;
        public CommControl()
        {
            InitializeComponent();
            // All bindings share the view model returned by MainViewModel.GetViewModel rather than
            // a new instance.
            var viewModel = MainViewModel.GetViewModel();
            this.DataContext = viewModel;
            sourceBox.SelectedIndex = 0;
            // When the list has items, this makes screen_save and screen_read send slot 1 even if
            // the user never picks one; with SelectedIndex left at -1 they would send 0.
            screenBox.SelectedIndex = 0;
            viewModel.IsMatrix = MainViewInfo.IsMatrix;
            // Only board type 6 runs the visibility rules at construction; for other boards the
            // panels keep their markup state until ChangeVisible or ChangeOther is called.
            if (MainViewInfo.BoardType == 6)
            {
                ChangeVisible(false);
            }
        }


        /// <summary>
        /// 初始化viewControl显示
        /// </summary>
        /// <param name="viewGrid"></param>
        public void InitViewGrid(ViewGridControl viewGrid)
        {
            this.viewGrid = viewGrid;
        }


        //需要显示或隐藏的先放在这，快速修改
        public void ChangeOther(bool swich=false)
        {
            // With swich true, the other panel is hidden and ChangeVisible then returns early
            // after hiding screen, so p_time and p_NetName keep whatever state they had.
            if (swich)
            {
                other.Visibility = Visibility.Hidden;
            }
            else
            {
                other.Visibility = Visibility.Visible;
            }
            ChangeVisible(swich);
        }
        public void ChangeVisible(bool swich = false)
        {
            if (swich)
            {
                // Hidden rather than Collapsed, so the panels keep their layout space; the return
                // skips all the board-type rules below.
                screen.Visibility = Visibility.Hidden;
                return;
            }
            else if (MainViewInfo.BoardType == 3 || MainViewInfo.BoardType == 4|| MainViewInfo.BoardType == 6)
            {
                // Boards 3, 4 and 6 get no screen panel.
                screen.Visibility = Visibility.Hidden;
            }
            else
            {
                screen.Visibility = Visibility.Visible;
            }
            if (MainViewInfo.BoardType == 6)
            {
                p_time.Visibility = Visibility.Visible;
                // On board 6 the network name entry is shown only when IsComLan is false.
                if (!MainViewInfo.IsComLan)
                {
                    p_NetName.Visibility = Visibility.Visible;
                }
                else
                {
                    p_NetName.Visibility = Visibility.Hidden;
                }
            }
            else
            {
                p_time.Visibility = Visibility.Hidden;
                p_NetName.Visibility = Visibility.Hidden;
            }
        }
        public void ChangScreenSelect()
        {
            // Restores the list position that NameSet_MouseLeftButtonDown saved before opening the
            // rename dialog.
            screenBox.SelectedIndex = selectIndex;
        }
        public void Set_SpliceSourceOP()
        {
            // Updates the grid the way SpliceON does, but sends no command.
            viewGrid.Set_SpliceSourceOP(true);
            viewGrid.PicDeploy(2);
        }

        #region 串口命令事件
        private void ClickCmd_Click(object sender, RoutedEventArgs e)
        {
            // The button's Tag selects the case; a tag with no matching case does nothing.
            string cmdTag = (sender as Button).Tag.ToString();
            string source = sourceBox.Text;
            switch (cmdTag)
            {
                case "PON":
                    // Power commands carry a zero parameter byte; the send result is ignored here,
                    // so the grid is not touched.
                    CMDCenter.SendCMDFunction(MainInfoModel.CmdOperate.Power_on, 0, 3);
                    break;
                case "POF":
                    CMDCenter.SendCMDFunction(MainInfoModel.CmdOperate.Power_off, 0, 3);
                    break;
                case "SpliceON":
                    // The splice flag on the grid is set before sending, so it changes even if the
                    // send fails; only the PicDeploy layout switch waits for success.
                    viewGrid.Set_SpliceSourceOP(true);
                    if (CMDCenter.SendCMDFunction(MainInfoModel.CmdOperate.Splice_Display, 0, 1))
                    {
                        viewGrid.PicDeploy(2);
                    }
                    break;
                case "SpliceOFF":
                    viewGrid.Set_SpliceSourceOP(false);
                    if (CMDCenter.SendCMDFunction(MainInfoModel.CmdOperate.Splice_Display, 0, 1))
                    {
                        viewGrid.PicDeploy(1);
                    }
                    break;
                case "source_set":
                    // The command bytes come from a new GridViewModel built from the source box
                    // text, and the same text is applied to the grid only after a successful send.
                    if (CMDCenter.SendCMDFunction(new GridViewModel().SelectSource_SetCmd(source), 0, 2))
                    {
                        viewGrid.SetViewInputSource(source);
                    }
                    break;
                case "SNON":
                    CMDCenter.SendCMDFunction(MainInfoModel.CmdOperate.SN_show, 0, 1);
                    break;
                case "SNOFF":
                    CMDCenter.SendCMDFunction(MainInfoModel.CmdOperate.SN_hide, 0, 1);
                    break;
                case "addr_ON":
                    CMDCenter.SendCMDFunction(MainInfoModel.CmdOperate.Addr_show, 0, 1);
                    break;
                case "addr_OFF":
                    CMDCenter.SendCMDFunction(MainInfoModel.CmdOperate.Addr_hide, 0, 1);
                    break;
                case "screen_save":
                    // Screen slots are 1-based: the first list item (index 0) sends 1 and the
                    // third sends 3, passed as a single byte parameter.
                    int saveIndex = screenBox.SelectedIndex + 1;
                    if (CMDCenter.SendCMDFunction(MainInfoModel.CmdOperate.Set_SaveScreen, (byte)saveIndex, 1))
                    {
                        viewGrid.Set_SaveScreen(saveIndex);
                    }
                    break;
                case "screen_read":
                    // Uses the same 1-based mapping as screen_save, so reading recalls the slot
                    // saved from the same list item.
                    int readIndex = screenBox.SelectedIndex + 1;
                    if(CMDCenter.SendCMDFunction(MainInfoModel.CmdOperate.Set_ReadScreen, (byte)readIndex, 1))
                    {
                    viewGrid.Set_ReadScreen(readIndex);
                    }
                    break;
                case "userReset":
                    CMDCenter.SendCMDFunction(MainInfoModel.CmdOperate.OSD_USER_RESTORE, 0, 2);
                    break;
                case "factReset":
                    CMDCenter.SendCMDFunction(MainInfoModel.CmdOperate.OSD_FAC_RESTORE, 0, 2);
                    break;
                case "USBUpgrade":
                    CMDCenter.SendCMDFunction(MainInfoModel.CmdOperate.OSD_UPGRADE, 0, 2);
                    break;
                case "settime":
                    // Opens a borderless, modeless 400 by 240 window titled with the times_tip
                    // label text; the page receives the window itself.
                    MetroWindow settimeWindow = new MetroWindowBase().GetMetro();
                    settimeWindow.Title = times_tip.Content.ToString();
                    settimeWindow.BorderThickness = new Thickness(0);
                    settimeWindow.BorderBrush = null;
                    settimeWindow.Content = new SubPage.SetPage.TimesSet(settimeWindow);
                    settimeWindow.Width = 400;
                    settimeWindow.Height = 240;
                    settimeWindow.Show();
                    break;
            }
        }
        #endregion

        #region 子菜单事件

        private void Polling_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Opened with Show, so the panel stays usable while the polling page is open.
            MetroWindow pollingWindow = new MetroWindowBase().GetMetro();
            pollingWindow.Title = polling.Text;
            pollingWindow.Width = 500;
            pollingWindow.Height = 350;
            pollingWindow.Content = new SubPage.PollingPage(pollingWindow);
            pollingWindow.Show();
        }
        private void NameSet_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Saved before the modal dialog so that ChangScreenSelect can put the screen list back
            // afterwards.
            selectIndex = screenBox.SelectedIndex;
            MetroWindow renameWindow = new MetroWindowBase().GetMetro();
            renameWindow.Title = nameset.Text;
            renameWindow.Width = 300;
            renameWindow.Height = 200;
            renameWindow.Content = new SubPage.RenamePage(renameWindow);
            // ShowDialog blocks until the rename window closes.
            renameWindow.ShowDialog();
        }
        private void Net_nameset_Click(object sender, RoutedEventArgs e)
        {
            // Follows the same borderless 400 by 240 pattern as the time window, titled from
            // net_tip.
            MetroWindow netNameWindow = new MetroWindowBase().GetMetro();
            netNameWindow.Title = net_tip.Content.ToString();
            netNameWindow.BorderThickness = new Thickness(0);
            netNameWindow.BorderBrush = null;
            netNameWindow.Content = new SubPage.SetPage.LanNameSet(netNameWindow);
            netNameWindow.Width = 400;
            netNameWindow.Height = 240;
            netNameWindow.Show();
        }

        #endregion
    }
}
