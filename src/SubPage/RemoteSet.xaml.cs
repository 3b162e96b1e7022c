/*
 * Turns a page of on-screen remote buttons into serial commands: the constructor hooks one click
 * handler onto every Button that sits directly in panel. That handler picks a CmdOperate value
 * from the clicked button's Tag text and hands it to CMDCenter.SendCMDFunction. The constructor
 * also stores the given window in the shared MainViewInfo.metoWindow.
 */
using System;
using System.Windows.Controls;
using Wpf_VideoWall.ViewModel;
using Wpf_VideoWall.Model;
using Wpf_VideoWall.Rs232Cmd;
using MahApps.Metro.Controls;

namespace Wpf_VideoWall.SubPage
{
    /// <summary>
    /// RemoteSet.xaml 的交互逻辑
    /// </summary>
    public partial class RemoteSet : Page
    {
        private MetroWindow window;
        public RemoteSet(MetroWindow mw)
        {
            InitializeComponent();
            // Each subpage sets this shared field, so it refers to the window of whichever page
            // was constructed last.
            MainViewInfo.metoWindow = mw;
            window = mw;
            // Only direct children of panel are checked, so a Button nested inside another
            // container within panel gets no handler and sends nothing.
            foreach (var child in panel.Children)
            {
                if(child is System.Windows.Controls.Button)
                {
                    (child as System.Windows.Controls.Button).Click += RemoteSet_Click;
                }
            }
        }
        /// <summary>
        /// The Tag, not the caption, selects the command, so a new key needs a Tag that matches one
        /// of the case strings exactly; a Tag with no matching case falls through the switch and
        /// sends nothing.
        /// </summary>
        private void RemoteSet_Click(object sender, EventArgs e)
        {
            string tag = (sender as Button).Tag.ToString();
            switch (tag)
            {
                case "Power+":
                    CMDCenter.SendCMDFunction(MainInfoModel.CmdOperate.Power_osd, 0, 1);
                    break;
                case "Mute":
                    CMDCenter.SendCMDFunction(MainInfoModel.CmdOperate.OSD_KEYSMUTE, 0, 1);
                    break;
                case "1":
                    CMDCenter.SendCMDFunction(MainInfoModel.CmdOperate.OSD_KEY1, 0, 1);
                    break;
                case "2":
                    CMDCenter.SendCMDFunction(MainInfoModel.CmdOperate.OSD_KEY2, 0, 1);
                    break;
                case "3":
                    CMDCenter.SendCMDFunction(MainInfoModel.CmdOperate.OSD_KEY3, 0, 1);
                    break;
                case "4":
                    CMDCenter.SendCMDFunction(MainInfoModel.CmdOperate.OSD_KEY4, 0, 1);
                    break;
                case "5":
                    CMDCenter.SendCMDFunction(MainInfoModel.CmdOperate.OSD_KEY5, 0, 1);
                    break;
                case "6":
                    CMDCenter.SendCMDFunction(MainInfoModel.CmdOperate.OSD_KEY6, 0, 1);
                    break;
                case "7":
                    CMDCenter.SendCMDFunction(MainInfoModel.CmdOperate.OSD_KEY7, 0, 1);
                    break;
                case "8":
                    CMDCenter.SendCMDFunction(MainInfoModel.CmdOperate.OSD_KEY8, 0, 1);
                    break;
                case "9":
                    CMDCenter.SendCMDFunction(MainInfoModel.CmdOperate.OSD_KEY9, 0, 1);
                    break;
                // The minus key maps to OSD_KEYVOL0 and passes 0 as the second argument, while the
                // plus key below maps to OSD_KEYVOL1 and passes 1; every other key passes 0.
                case "-":
                    CMDCenter.SendCMDFunction(MainInfoModel.CmdOperate.OSD_KEYVOL0, 0, 1);
                    break;
                case "0":
                    CMDCenter.SendCMDFunction(MainInfoModel.CmdOperate.OSD_KEY0, 0, 1);
                    break;
                case "+":
                    CMDCenter.SendCMDFunction(MainInfoModel.CmdOperate.OSD_KEYVOL1, 1, 1);
                    break;
                case "↑":
                    CMDCenter.SendCMDFunction(MainInfoModel.CmdOperate.OSD_UP, 0, 1);
                    break;
                case "←":
                    CMDCenter.SendCMDFunction(MainInfoModel.CmdOperate.OSD_LEFT, 0, 1);
                    break;
                case "Enter":
                    CMDCenter.SendCMDFunction(MainInfoModel.CmdOperate.OSD_KEYOK, 0, 1);
                    break;
                case "→":
                    CMDCenter.SendCMDFunction(MainInfoModel.CmdOperate.OSD_RIGHT, 0, 1);
                    break;
                case "↓":
                    CMDCenter.SendCMDFunction(MainInfoModel.CmdOperate.OSD_DOWN, 0, 1);
                    break;
                case "Menu":
                    CMDCenter.SendCMDFunction(MainInfoModel.CmdOperate.OSD_MENU, 0, 1);
                    break;
                case "Source":
                    CMDCenter.SendCMDFunction(MainInfoModel.CmdOperate.OSD_SOURCE, 0, 1);
                    break;
                // Exit is the only key that passes 3 as the third argument; all other cases pass
                // 1.
                case "Exit":
                    CMDCenter.SendCMDFunction(MainInfoModel.CmdOperate.OSD_EXIT, 0, 3);
                    break;
            }
        }
    }
}
