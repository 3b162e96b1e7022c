/*
 * Supplies the port drop-down with the serial port names the system reports, a fixed list of
 * baud-rate strings, and the selected port name; every property setter goes through
 * ViewModelBase.Set.
 */
using Dwl_Comment_ToolCore2._0.Model;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;

namespace Wpf_VideoWall.Component
{
    /// <summary>
    /// COMControl.xaml 的ViewModel
    /// </summary>
    public class CommViewModel : ViewModelBase
    {
        #region 成员变量
        private List<string> _ComList;
        private List<string> _BaudList;
        private string _ComSelect;
        #endregion

        #region 构造方法
        public CommViewModel()
        {
            // Distinct removes repeated names, so each port appears only once.
            _ComList = SerialPort.GetPortNames().Distinct().ToList();
            // COMControl maps the baud drop-down index straight into this list, so reordering it
            // changes which rate gets saved.
            _BaudList = new List<string>()
            {"600", "1200", "2400", "4800", "9600", "14400","19200","38400","43000","56000","57600","128000"};
            // When there are no ports, ComSelect stays null.
            if (_ComList.Count > 0)
            {
                _ComSelect = _ComList[0]; //设置前台列表默认选中
            }
        }
        #endregion

        #region 属性
        public List<string> ComList
        {
            get
            {
                return this._ComList;
            }
            set
            {
                Set<List<string>>(ref _ComList, value);
            }
        }

        /// <summary>
        /// COMControl sets this to the saved port name so that the bound drop-down shows it.
        /// </summary>
        public string ComSelect
        {
            get
            {
                return this._ComSelect;
            }
            set
            {
                Set<string>(ref _ComSelect, value);
            }
        }

        public List<string> BaudList
        {
            get
            {
                return this._BaudList;
            }
            set
            {
                Set<List<string>>(ref _BaudList, value);
            }
        }
        #endregion
    }
}
