using System;

namespace Wpf_VideoWall.Model
{
    /// <summary>
    /// Serializable so the device list can be saved and reloaded; renaming fields breaks stored
    /// data.
    /// </summary>
    [Serializable]
    public class LanDeviceModel
    {
        public string name { get; set; } //电子墙单元名字
        public string ip { get; set; } //服务器IP
        public bool status { get; set; } //状态
        public string mac { get; set; } //MAC 地址
        public int port { get; set; } //端口 固定值
    }
}
