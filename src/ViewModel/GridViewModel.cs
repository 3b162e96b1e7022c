/*
 * Holds the fixed option lists for a grid view and translates between input source names, source
 * numbers and source commands, choosing each mapping by the static MainViewInfo.BoardType.
 * GetSourceList picks the list of source names for a board type. GetsourceIndex and
 * SelectSource_SetCmd turn one name into a number or a CmdOperate, and GetInputSource goes the
 * other way, from a number back to a name in that list. The screen ID list is kept in
 * ListScreen.xml under the roaming application data folder: GetScreenList reads it through
 * SerializeModel or builds defaults, SetSaveScreenList writes it and ResetScreenList deletes it.
 * The name lists are built in the constructor and handed out by reference, not copied.
 */
using Wpf_VideoWall.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;

namespace Wpf_VideoWall.ViewModel
{
    /// <summary>
    /// Stores no board type of its own; every mapping reads MainViewInfo.BoardType at the moment it
    /// is called, so results change as soon as that value changes.
    /// </summary>
    public class GridViewModel
    {
        /// <summary>
        /// Ends with a backslash, so file names are appended to it directly to form full paths.
        /// </summary>
        private string _localRoamingFolder;

        /// <summary>
        /// One list of source names per board type; GetSourceList decides which board type uses
        /// which list, and for board types 5 and 6 GetInputSource relies on the order of entries.
        /// </summary>
        private List<string> KKKB;
        private List<string> KYXK;
        private List<string> KJKB;
        private List<string> KHMB;
        private List<string> KDKH;
        private List<string> VH;
        private List<string> JKMB;
        private List<string> Language;
        /// <summary>
        /// Replaced by each GetScreenList call that builds defaults; a list read back from the file
        /// is returned without being stored here.
        /// </summary>
        ObservableCollection<string> ScreenList;
        /// <summary>
        /// Holds the twelve strings "1" through "12" in ascending order.
        /// </summary>
        public List<string> RowColumns;

        /// <summary>
        /// Plain backing field with no checks; nothing in this class reads or assigns it, so its
        /// content is whatever callers set.
        /// </summary>
        private List<LanDeviceModel> _DeviceMonitor;
        public List<LanDeviceModel> DeviceMonitor
        {
            get { return _DeviceMonitor; }
            set { _DeviceMonitor = value; }
        }

        /// <summary>
        /// Get the language list
        /// </summary>
        /// <returns></returns>
        public List<string> GetLanguageList()
        {
            // Returns the list itself, not a copy, so a caller that changes it changes what later
            // calls see.
            return Language;
        }

        /// <summary>
        /// Get the input source list
        /// </summary>
        /// <param name="type">Requires module types.</param>
        /// <returns></returns>
        public List<string> GetSourceList(int type)
        {
            // Board type 0 takes KYXK and 1 takes KKKB, so the numbers do not follow field order;
            // any type outside 0 to 6 gets null, which callers must allow for.
            switch (type)
            {
                case 0:
                    return KYXK;
                case 1:
                    return KKKB;
                case 2:
                    return KJKB;
                case 3:
                    return KHMB;
                case 4:
                    return KDKH;
                case 5:
                    return VH;
                case 6:
                    return JKMB;
            }
            return null;
        }

        /// <summary>
        /// Get input source index
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public int GetsourceIndex(string name)
        {
            // A name not matched below keeps 0, so an unknown name cannot be told apart from the
            // source numbered 0 on that board.
            int s_index = 0;

            // Board types 3 and 4 use one numbering and all other types another, so one name can
            // give different numbers: VGA is 0 here but 6 in the other branch, and DVI is 2 here
            // but 3 there.
            if ((MainViewInfo.BoardType == 3) || (MainViewInfo.BoardType == 4))
            {
                switch (name)
                {
                    //VGA
                    case "VGA":
                        s_index = 0;
                        break;
                    //HDMI
                    case "HDMI":
                        s_index = 1;
                        break;
                    case "HDMI1":
                        s_index = 1;
                        break;
                    //DVI
                    case "DVI":
                        s_index = 2;
                        break;
                    //AV
                    case "AV1":
                        s_index = 3;
                        break;
                    case "AV2":
                        s_index = 4;
                        break;
                    case "AV3":
                        s_index = 5;
                        break;
                    case "AV4":
                        s_index = 6;
                        break;
                    case "SVIDEO":
                        s_index = 7;
                        break;
                    case "YPbPr":
                        s_index = 8;
                        break;
                    // SD shares number 3 with AV1; they sit in different board lists, KDKH and
                    // KHMB, so a lookup within one list still finds a single name.
                    case "SD":
                        s_index = 3;
                        break;
                }
            }
            else
            {
                switch (name)
                {
                    //HDMI1
                    case "HDMI1":
                        s_index = 0;
                        break;
                    // HDMI and HDMI1 both give 0 and DP and DP1 both give 4, while DP2 and USB
                    // share 5.
                    case "HDMI":
                        s_index = 0;
                        break;
                    //HDMI2
                    case "HDMI2":
                        s_index = 1;
                        break;
                    //OPS
                    case "OPS":
                        s_index = 2;
                        break;
                    //DVI
                    case "DVI":
                        s_index = 3;
                        break;
                    //DP
                    case "DP":
                        s_index = 4;
                        break;
                    case "DP1":
                        s_index = 4;
                        break;
                    case "DP2":
                        s_index = 5;
                        break;
                    //USB
                    case "USB":
                        s_index = 5;
                        break;
                    //VGA
                    case "VGA":
                        s_index = 6;
                        break;
                }
            }
            return s_index;
        }

        /// <summary>
        /// Load the saved screen IDs
        /// </summary>
        /// <returns></returns>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private ObservableCollection<string> GetSaveScreenList()
        {
            // The deserializer takes no file argument, so the path must be set on SerializeModel
            // before the call; that static path is shared with the save call, which sets it again
            // itself.
            SerializeModel.PathFile = _localRoamingFolder + "ListScreen.xml";
            return SerializeModel.DeXMLSerialize<ObservableCollection<string>>();
        }

        /// <summary>
        /// Save Screen ID
        /// </summary>
        /// <param name="list"></param>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SetSaveScreenList(ObservableCollection<string> list)
        {
            // A failure while saving is shown to the user; the screen list is then not written.
            try
            {
                // Uses the same file path as GetSaveScreenList, so the list written here is the
                // one GetScreenList reads back.
                SerializeModel.PathFile = _localRoamingFolder + "ListScreen.xml";
                SerializeModel.XMLSerialize(list);
            }
            catch (Exception ex)
            {
                new Helper.MessageHelper().TipMessage(ex.Message);
            }
        }

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ResetScreenList()
        {
            // Removing the file makes the next GetScreenList call find no saved list and build
            // defaults again; a failed delete is ignored and leaves the old list in place.
            FileInfo f = new FileInfo(_localRoamingFolder + "ListScreen.xml");
            if (f.Exists)
            {
                try
                {
                    f.Delete();
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Return the ID list of the screen
        /// </summary>
        /// <returns>List<string></returns>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ObservableCollection<string> GetScreenList()
        {
            int len=6;
            string str = "";
            // A saved list with at least one entry wins over the defaults whatever the current
            // board type or language; null or an empty list falls through.
            var data = GetSaveScreenList();
            if (data != null && data.Count > 0)
            {
                return data;
            }
            // Example: board type 5 or 6 gives Screen1 to Screen10, any other board type Screen1
            // to Screen6, when SoftLanguage is not 3.
            if (MainViewInfo.BoardType == 5 || MainViewInfo.BoardType == 6)
            {
                len = 10;
            }
            ScreenList = new ObservableCollection<string>();
            for (int i = 1; i <= len; i++)
            {
                // SoftLanguage 3 switches the prefix to Chinese characters; the number after it is
                // the same in both cases.
                if (MainViewInfo.SoftLanguage == 3)
                {
                    str = "大屏幕" + i.ToString();
                }
                else
                {
                    str = "Screen" + i.ToString();
                }
                
                // The defaults are added to a fresh ScreenList collection, and that same one is
                // returned, so the caller holds the field itself.
                ScreenList.Add(str);
            }

            return ScreenList;
        }
      
        /// <summary>
        /// Obtain the corresponding input signal source by key parameters
        /// </summary>
        /// <param name="key">monitor Current interface index</param>
        /// <returns></returns>
        public string GetInputSource(int key)
        {
            // The list comes from the current board type, so key is read in that board's
            // numbering. Example: board type 3 with key 3 finds AV1, because in KHMB VGA is 0,
            // HDMI1 is 1, DVI is 2 and AV1 is 3.
            List<string> list = GetSourceList(MainViewInfo.BoardType);
            string inputStr = "";

            // Board type 5 numbers its three sources 0, 3 and 6, the values GetsourceIndex gives
            // HDMI, DVI and VGA in its second numbering; any other key leaves the empty string.
            if (MainViewInfo.BoardType == 5)
            {
                if (key == 0)
                    inputStr = list[0];
                else if (key == 3)
                    inputStr = list[1];
                else if (key == 6)
                    inputStr = list[2];
            }
            else if (MainViewInfo.BoardType < 5)
            {
                // Board types 0 to 4 report the source number their source command sends, which
                // GetsourceIndex gives for each name; a key no name has returns null.
                inputStr = list.Find(s => GetsourceIndex(s) == key);
            }
            else
            {
                // Board type 6 lists its sources in the order of their numbers, so the key is used
                // directly as a position in the source list. It must fall inside that list.
                inputStr = list[key];
            }

            // An empty string can only come from board type 5 with a key other than 0, 3 or 6.
            return inputStr;
        }

        /// <summary>
        /// Sets the corresponding input signal command based on the current signal source
        /// </summary>
        /// <param name="name">Current signal source</param>
        /// <returns></returns>
        public MainInfoModel.CmdOperate SelectSource_SetCmd(string name)
        {
            // Power_on is only the fallback: a name not matched below returns it, so an unknown
            // source name yields a power-on command rather than a source change.
            MainInfoModel.CmdOperate op = MainInfoModel.CmdOperate.Power_on;

            // The names here mirror the branches of GetsourceIndex, so a name gets its command and
            // its number from the same board grouping; HDMI and HDMI1 both send Source_HDMI in
            // this branch.
            if ((MainViewInfo.BoardType == 3) || (MainViewInfo.BoardType == 4))
            {
                        switch (name)
                        {
                            //VGA
                            case "VGA":
                                op = MainInfoModel.CmdOperate.Source_VGA_V59;
                                break;
                            //HDMI
                            case "HDMI":
                                op = MainInfoModel.CmdOperate.Source_HDMI;
                                break;
                            case "HDMI1":
                                op = MainInfoModel.CmdOperate.Source_HDMI;
                                break;
                            //DVI
                            case "DVI":
                                op = MainInfoModel.CmdOperate.Source_DVI_V59;
                                break;
                            //AV
                            case "AV1":
                                op = MainInfoModel.CmdOperate.Source_AV1;
                                break;
                            case "AV2":
                                op = MainInfoModel.CmdOperate.Source_AV2;
                                break;
                            case "AV3":
                                op = MainInfoModel.CmdOperate.Source_AV3;
                                break;
                            case "AV4":
                                op = MainInfoModel.CmdOperate.Source_AV4;
                                break;
                            case "SVIDEO":
                                op = MainInfoModel.CmdOperate.Source_SVIDEO;
                                break;
                            case "YPbPr":
                                op = MainInfoModel.CmdOperate.Source_YPbPr;
                                break;
                            // SD sends Source_DVI, not the Source_DVI_V59 used for the name DVI
                            // above.
                            case "SD":
                                op = MainInfoModel.CmdOperate.Source_DVI;
                                break;

                        }
            }
            else
            {
                        switch (name)
                        {
                            //HDMI1
                            case "HDMI1":
                                op = MainInfoModel.CmdOperate.Source_HDMI1;
                                break;
                            // HDMI and HDMI1 both send Source_HDMI1 here, while DP sends
                            // Source_DP, distinct from DP1, although GetsourceIndex gives DP and
                            // DP1 the same number.
                            case "HDMI":
                                op = MainInfoModel.CmdOperate.Source_HDMI1;
                                break;
                            //HDMI2
                            case "HDMI2":
                                op = MainInfoModel.CmdOperate.Source_HDMI2;
                                break;
                            //OPS
                            case "OPS":
                                op = MainInfoModel.CmdOperate.Source_OPS;
                                break;
                            //DVI
                            case "DVI":
                                op = MainInfoModel.CmdOperate.Source_DVI;
                                break;
                            //DP
                            case "DP":
                                op = MainInfoModel.CmdOperate.Source_DP;
                                break;
                            case "DP1":
                                op = MainInfoModel.CmdOperate.Source_DP1;
                                break;
                            case "DP2":
                                op = MainInfoModel.CmdOperate.Source_DP2;
                                break;
                            //USB
                            case "USB":
                                op = MainInfoModel.CmdOperate.Source_USB;
                                break;
                            //VGA
                            case "VGA":
                                op = MainInfoModel.CmdOperate.Source_VGA;
                                break;
                        }
            }

            return op;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public GridViewModel()
        {
            {
                // ApplicationData is the per-user roaming folder; the subfolder path is only built
                // here, not created.
                _localRoamingFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\Kdragon\CodeSys\KScreen\";

                KKKB = new List<string>
                {
                    "HDMI",
                    "HDMI2",
                    "OPS",
                    "DVI",
                    "DP",
                    "VGA"
                };
                KYXK = new List<string>
                {
                    "HDMI",
                    "OPS",
                    "VGA",
                    "USB"
                };
                KJKB = new List<string>
                {
                    "HDMI",
                    "HDMI2",
                    "OPS",
                    "DVI",
                    "DP"
                };
                KHMB = new List<string>
                {
                    "VGA",
                    "DVI",
                    "HDMI1",
                    "AV1",
                    "AV2",
                    "AV3",
                    "AV4",
                    "SVIDEO",
                    "YPbPr"
                };
                KDKH = new List<string>
                {
                    "VGA",
                    "HDMI1",
                    "DVI",
                    "SD"
                };
                VH = new List<string>
                {
                    "HDMI",
                    "DVI",
                    "VGA"
                };
                JKMB = new List<string>
                {
                    "HDMI",
                    "HDMI2",
                    "OPS",
                    "DP1",
                    "DP2"
                };
                // Four display names in a fixed order; GetLanguageList hands out this list itself.
                Language = new List<string>
                {
                    "中文简体",
                    "中文繁體",
                    "English",
                    "Deutsche"
                };
                // Starts empty and stays so until GetScreenList builds defaults and replaces it.
                ScreenList = new ObservableCollection<string>();
                RowColumns = new List<string>
                {
                    "1",
                    "2",
                    "3",
                    "4",
                    "5",
                    "6",
                    "7",
                    "8",
                    "9",
                    "10",
                    "11",
                    "12"
                };
            }

        }
    }
}
