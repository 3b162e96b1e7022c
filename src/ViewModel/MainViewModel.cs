/*
 * Holds the main window's selection state as one lazily created shared instance, reached through
 * GetViewModel. The constructor fills the row, column, source, screen and board-type lists from a
 * GridViewModel and the static MainViewInfo settings. Each selection setter does its follow-up
 * work only when Set reports a change: it writes the new value into MainViewInfo and then calls
 * back into MainViewInfo.mainWindow. Because each callback reads MainViewInfo, the static field
 * must be updated before the window call.
 */
using Dwl_Comment_ToolCore2._0.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using Wpf_VideoWall.Model;

namespace Wpf_VideoWall.ViewModel
{
    public class MainViewModel : ViewModelBase
    {
        #region Filed
        private List<string> rows;
        private List<string> columns;
        private List<string> sourceList;
        private ObservableCollection<string> screenList;
        private List<string> boardTypeList;
        private string rowSelect;
        private string colSelect;
        private string boardSelect;

        private GridViewModel gridViewModel;
        private bool isMatrix;
        #endregion
        #region Singleton
        private static readonly Lazy<MainViewModel> lazy = new Lazy<MainViewModel>(() => new MainViewModel());
        private MainViewModel()
        {
            gridViewModel = new GridViewModel();
            rows = gridViewModel.RowColumns;
            columns = gridViewModel.RowColumns;
            sourceList = gridViewModel.GetSourceList(MainViewInfo.BoardType);
            screenList = gridViewModel.GetScreenList();
            // Enum.GetValues yields the values ordered by their underlying numbers, so an index
            // into boardTypeList lines up with the int stored in MainViewInfo.BoardType.
            Array boardTypes = Enum.GetValues(typeof(MainInfoModel.BoardType));
            boardTypeList = new List<string>();
            foreach (object item in boardTypes)
            {
                boardTypeList.Add(item.ToString());
            }
            // MainViewInfo.H_Row and V_Colu are 1-based counts. For example, H_Row = 3 selects
            // rows[2]. A value of 0 or one past the list length throws here.
            rowSelect = rows[MainViewInfo.H_Row - 1];
            colSelect = columns[MainViewInfo.V_Colu - 1];
            // BoardType is used directly as a list index. BoradTypeSelect keeps that link by
            // storing IndexOf of the chosen name.
            boardSelect = boardTypeList[MainViewInfo.BoardType];

        }
        public static MainViewModel GetViewModel() => lazy.Value;
        #endregion
        private bool comToggleSwitch;

        public bool ComToggleSwitch
        {
            get { return comToggleSwitch; }
            set
            {
                // The window's connect call only runs when the switch value actually changes.
                if (Set(ref comToggleSwitch, value, "ComToggleSwitch"))
                {
                    MainViewInfo.mainWindow.MainSetConnect(value);
                }
            }
        }

        public bool IsMatrix
        {
            get { return isMatrix; }
            set {
                if (Set(ref isMatrix,value,"IsMatrix"))
                {
                    MainViewInfo.IsMatrix = value;
                }
            }
        }

        public List<string> Rows
        {
            get { return rows; }
            set { Set(ref rows, value); }
        }
        public string RowSelect
        {
            get { return rowSelect; }
            set
            {
                if (Set(ref rowSelect, value, "RowSelect"))
                {
                    // int.Parse throws FormatException on a non-numeric entry, so the list items
                    // must be plain integers.
                    MainViewInfo.H_Row = int.Parse(value);
                    // Both dimensions are passed so the grid is rebuilt with the current column
                    // count as well.
                    MainViewInfo.mainWindow.MainChangGridHV(MainViewInfo.H_Row, MainViewInfo.V_Colu);
                }
            }
        }

        public List<string> Columns
        {
            get { return columns; }
            set { Set(ref columns, value); }
        }
        public string ColSelect
        {
            get { return colSelect; }
            set
            {
                if (Set(ref colSelect, value, "ColSelect"))
                {
                    MainViewInfo.V_Colu = int.Parse(value);
                    MainViewInfo.mainWindow.MainChangGridHV(MainViewInfo.H_Row, MainViewInfo.V_Colu);
                }
            }
        }
        public List<string> SourceList
        {
            get { return sourceList; }
            set { Set(ref sourceList, value, "SourceList"); }
        }
        public ObservableCollection<string> ScreenList
        {
            get { return screenList; }
            set
            {
                if (Set(ref screenList, value, "ScreenList"))
                {
                    MainViewInfo.mainWindow.MainChangScreenSelect();

                }
            }
        }

        public List<string> BoradTypeList
        {
            get { return boardTypeList; }
            set { Set(ref boardTypeList, value); }
        }
        public string BoradTypeSelect
        {
            get { return boardSelect; }
            set
            {
                if (Set(ref boardSelect, value, "BoradTypeSelect"))
                {
                    // IndexOf gives -1 for a name that is not in the list, and that -1 would be
                    // stored as the board type.
                    MainViewInfo.BoardType = BoradTypeList.IndexOf(value);
                    // This must come after the line above, because GetSourceList receives the
                    // board type that was just stored.
                    SourceList = gridViewModel.GetSourceList(MainViewInfo.BoardType);
                    // Building a new collection and assigning it through the ScreenList setter
                    // lets that setter notify the window of the screen change.
                    ScreenList = new GridViewModel().GetScreenList();
                    MainViewInfo.mainWindow.MainChangBoradType();


                }
            }
        }
    }
}
