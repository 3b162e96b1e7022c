/*
 * Builds the row and column label lists for an ID grid view from the column and row counts chosen
 * in MainViewModel. It also turns two toggle properties into show or hide commands sent through
 * CMDCenter. Each toggle setter stores the new value through Set first and sends a command only
 * when Set returns true, so the command follows the toggle's new state.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Dwl_Comment_ToolCore2._0.Model;
using Wpf_VideoWall.Model;
using Wpf_VideoWall.Rs232Cmd;

namespace Wpf_VideoWall.ViewModel
{
    public class IDViewModel : ViewModelBase
    {
        private List<string> rows;
        private List<string> columns;
        private bool snToggle;
        private bool idToggle;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IDViewModel()
        {
            // Both lists are filled once, here. Later changes to MainViewModel's ColSelect or
            // RowSelect are not reflected until a new instance is built.
            rows = new List<string>();
            columns = new List<string>();
            MainViewModel mainViewModel = MainViewModel.GetViewModel();
            // int.Parse throws if ColSelect or RowSelect is null or is not a whole number, so
            // MainViewModel must hold numeric selections before this view model is created.
            int columnCount = int.Parse(mainViewModel.ColSelect);
            int rowCount = int.Parse(mainViewModel.RowSelect);
            // Labels are 1-based text: a count of 3 gives "1", "2", "3", and a count of 0 or less
            // leaves the list empty.
            for (int i = 1; i <= columnCount; i++)
            {
                columns.Add(i.ToString());
            }
            for (int j = 1; j <= rowCount; j++)
            {
                rows.Add(j.ToString());
            }
        }

        public List<string> Rows
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return rows;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                Set(ref rows, value, null);
            }
        }

        public List<string> Columns
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return columns;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                Set(ref columns, value, null);
            }
        }

        /// <summary>
        /// Sends SN_show when isShow is true and SN_hide otherwise, with the same fixed arguments 0
        /// and 1 in both cases, and returns whatever SendCMDFunction reports.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool SN_ShowOrHide(bool isShow)
        {
            if (isShow)
            {
                return CMDCenter.SendCMDFunction(MainInfoModel.CmdOperate.SN_show, 0, 1);
            }
            return CMDCenter.SendCMDFunction(MainInfoModel.CmdOperate.SN_hide, 0, 1);
        }

        /// <summary>
        /// Follows the same pattern as SN_ShowOrHide, mapping true to Addr_show and false to
        /// Addr_hide.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ID_ShowOrHide(bool isShow)
        {
            if (isShow)
            {
                return CMDCenter.SendCMDFunction(MainInfoModel.CmdOperate.Addr_show, 0, 1);
            }
            return CMDCenter.SendCMDFunction(MainInfoModel.CmdOperate.Addr_hide, 0, 1);
        }

        public bool SNToggleSwitch
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return snToggle;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // The field is updated before the command is sent, and the bool returned by
                // SN_ShowOrHide is not read, so the switch keeps its new value whatever the send
                // reports.
                if (Set(ref snToggle, value, Strings.DecryptString(4238)))
                {
                    SN_ShowOrHide(value);
                }
            }
        }

        public bool IDToggleSwitch
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return idToggle;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // As with SNToggleSwitch, true sends the address-show command and false sends the
                // address-hide command, and only when Set returns true.
                if (Set(ref idToggle, value, Strings.DecryptString(4270)))
                {
                    ID_ShowOrHide(value);
                }
            }
        }
    }
}
