using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using Wpf_VideoWall.Model;
using Wpf_VideoWall.ViewModel;

namespace Wpf_VideoWall.Component
{
    /// <summary>
    /// LANControl.xaml 的交互逻辑: edits a copy of the LAN device list (name, IP, port). The
    /// grid's last row adds a device, its cells edit one, and Remove deletes the selected one.
    /// </summary>
    public partial class LANControl : UserControl
    {
        private ObservableCollection<LanDeviceModel> _devices = new ObservableCollection<LanDeviceModel>();

        public LANControl()
        {
            InitializeComponent();
            // The saved list is read (it is only loaded at start in LAN mode) and copied, so edits
            // reach ComLanViewModel only through SetConfig(true).
            ComLanViewModel manager = ComLanViewModel.GetComLan();
            manager.SetReadClientXml();
            List<LanDeviceModel> saved = manager.GetClientFormXml();
            if (saved != null)
            {
                foreach (LanDeviceModel item in saved)
                {
                    _devices.Add(new LanDeviceModel { name = item.name, ip = item.ip, mac = item.mac, port = item.port });
                }
            }
            lanList.ItemsSource = _devices;
        }

        private void Remove_Click(object sender, RoutedEventArgs e)
        {
            LanDeviceModel item = lanList.SelectedItem as LanDeviceModel;
            if (item != null)
            {
                lanList.CommitEdit(DataGridEditingUnit.Row, true);
                _devices.Remove(item);
            }
        }

        /// <summary>
        /// 写入配置文件: true hands the edited list to ComLanViewModel and saves it; false (Close)
        /// leaves the list in use unchanged.
        /// </summary>
        public void SetConfig(bool save)
        {
            if (!save)
            {
                return;
            }
            lanList.CommitEdit(DataGridEditingUnit.Row, true);
            ComLanViewModel manager = ComLanViewModel.GetComLan();
            manager.InitLANConfig(new List<LanDeviceModel>(_devices));
            manager.SetSaveClientXml();
        }
    }
}
