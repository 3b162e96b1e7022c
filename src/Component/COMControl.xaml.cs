/*
 * Shows serial-port settings in drop-downs and turns them into a saved configuration. The
 * constructor makes a CommViewModel the data context, binds its port list, and restores the saved
 * selections from MainViewInfo.ComConfig, using defaults when reading them throws. SetConfig reads
 * the same drop-downs back into a new ComConfigModel, stores it in MainViewInfo, switches off a
 * live connection, and passes the values to ComLanViewModel.InitCOMConfig.
 */
using System.Windows.Controls;
using Wpf_VideoWall.Model;
using Wpf_VideoWall.ViewModel;

namespace Wpf_VideoWall.Component
{
    /// <summary>
    /// COMControl.xaml 的互動邏輯
    /// </summary>
    public partial class COMControl : UserControl
    {
        private CommViewModel _ComModel;

        public COMControl()
        {
            InitializeComponent();
            _ComModel = new CommViewModel();
            this.DataContext = _ComModel;
            this.drpComList.ItemsSource = _ComModel.ComList;
            // When no ports are found, the port drop-down is left with no selection.
            if (this.drpComList.Items.Count > 0 )
            {
                try
                {
                    // Selecting the saved port name goes through the bound ComSelect; a saved port
                    // that is absent keeps the first port, and index 0 is used if reading the saved
                    // config throws.
                    _ComModel.ComSelect = _ComModel.ComList.Contains(MainViewInfo.ComConfig.ComName) ? MainViewInfo.ComConfig.ComName : _ComModel.ComList[0];
                }
                catch
                {
                    this.drpComList.SelectedIndex = 0;
                }
            }
            // If any of the four reads throws, the catch sets all four drop-downs to the defaults
            // below, replacing any that were already assigned.
            try
            {
                this.drpBaudRate.SelectedIndex = MainViewInfo.ComConfig.BaudRateIndex;
                this.drpParity.SelectedIndex = MainViewInfo.ComConfig.ParityIndex;
                this.drpDataBits.SelectedIndex = MainViewInfo.ComConfig.DataBitIndex;
                this.drpStopBits.SelectedIndex = MainViewInfo.ComConfig.StopBitIndex;
            }
            catch
            {
                this.drpBaudRate.SelectedIndex = 5;
                this.drpParity.SelectedIndex = 0;
                this.drpDataBits.SelectedIndex = 0;
                this.drpStopBits.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// 写入配置文件
        /// </summary>
        public void SetConfig()
        {
            ComLanViewModel manager = ComLanViewModel.GetComLan();
            ComConfigModel comConfig = new ComConfigModel();
            comConfig.ComIndex = drpComList.SelectedIndex;
            comConfig.BaudRateIndex = drpBaudRate.SelectedIndex;
            comConfig.ParityIndex = drpParity.SelectedIndex;
            comConfig.DataBitIndex = drpDataBits.SelectedIndex;
            comConfig.StopBitIndex = drpStopBits.SelectedIndex;


            comConfig.ComName = drpComList.SelectedItem.ToString();
            // The baud drop-down index is used directly as a BaudList index, so both lists must
            // keep the same order; for example, index 4 gives "9600" and then 9600.
            comConfig.BaudRate = int.Parse(this._ComModel.BaudList[drpBaudRate.SelectedIndex]);
            // Data bits are derived from the index, so index 0 gives 8 and index 1 gives 7.
            comConfig.DataBit = 8 - drpDataBits.SelectedIndex;
            MainViewInfo.ComConfig = comConfig;
            // A live connection is switched off and marked closed before the port is reconfigured.
            if (MainViewInfo.IsConnect)
            {
                MainViewModel.GetViewModel().ComToggleSwitch = false;
                MainViewInfo.IsConnect = false;
            }
            // Parity is passed as its index, while data bits and stop bits are parsed from the
            // text shown in the drop-downs.
            manager.InitCOMConfig(drpComList.SelectedItem.ToString(), comConfig.BaudRate,
                comConfig.ParityIndex, int.Parse(drpDataBits.Text), int.Parse(drpStopBits.Text));
        }
    }
}
