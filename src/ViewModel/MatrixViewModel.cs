/*
 * Backs a matrix selection view. It builds 43 numbered matrix IDs and a parallel list of command
 * strings, then appends user-defined protocols read from an XML file, so an ID and its command
 * share the same index. Choosing an ID stores that index in MainViewInfo.MatrixModel.MatrixIdType
 * and shows the command at that index as MatrixInfo. The type, address and channel properties push
 * their changes into the same shared MatrixModel, and address and channel text is parsed to
 * integers first. The constructor fills the lists before it restores the stored selection, because
 * the MatrixIdSelect setter reads both lists.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Xml.Serialization;

using Dwl_Comment_ToolCore2._0.Model;
using Wpf_VideoWall.Model;

namespace Wpf_VideoWall.ViewModel
{
    /// <summary>
    /// Holds the matrix choice lists and writes selection changes into the shared
    /// MainViewInfo.MatrixModel.
    /// </summary>
    public class MatrixViewModel : ViewModelBase
    {
        PubVariable pubVariable = new PubVariable();
        private List<string> _matrixTypeList;
        /// <summary>
        /// Command string for each matrix ID: position i belongs to the ID at position i of
        /// MatrixIDList, and custom protocol commands are appended after the 43 built-in ones.
        /// </summary>
        public List<string> matrixInfoList;
        List<string> MatrixNameList;
        List<string> imgUri;
        /// <summary>
        /// Starts as an empty list, so ProtocolModels is never null when no protocol file exists or
        /// the file holds no entries.
        /// </summary>
        private List<MatrixProtocolModel> _protocolModels = new List<MatrixProtocolModel>();
        public MatrixViewModel()
        {
            _matrixTypeList = new List<string>()
            {
                pubVariable.HIVIEW, pubVariable.ATTON, pubVariable.BOSMA,pubVariable.NONE,
            };

            // Holds 43 built-in commands at indices 0 to 42, matching the 43 IDs that
            // FillMatrixIDList creates; for example, index 2 holds cmd_HiView2.
            matrixInfoList = new List<string>()
            {pubVariable.cmdNone, pubVariable.cmd_HiView1, pubVariable.cmd_HiView2,
                pubVariable.cmd_HiView3, pubVariable.cmd_HiView4, pubVariable.cmd_HiView5,
                pubVariable.cmd_HiView6,pubVariable.cmd_HiView7, pubVariable.cmd_HiView8,
                pubVariable.cmd_HiView9, pubVariable.cmd_HiView10, pubVariable.cmd_HiView11,
                pubVariable.cmd_HiView12, pubVariable.cmd_HiView13, pubVariable.cmd_HiView14,
                pubVariable.cmd_HiView15, pubVariable.cmd_HiView16, pubVariable.cmd_HiView17,
                pubVariable.cmd_HiView18, pubVariable.cmd_HiView19, pubVariable.cmd_HiView20,
                pubVariable.cmd_HiView21, pubVariable.cmd_HiView22, pubVariable.cmd_HiView23,
                pubVariable.cmd_HiView24, pubVariable.cmd_HiView25, pubVariable.cmd_HiView26,pubVariable.cmd_HiView27,
                pubVariable.cmd_HiView28, pubVariable.cmd_HiView29, pubVariable.cmd_HiView30,
                pubVariable.cmd_HiView31, pubVariable.cmd_HiView32,pubVariable.cmd_2,
                pubVariable.cmd_3,pubVariable.cmd_4,pubVariable.cmd_5,pubVariable.cmd_6,pubVariable.cmd_7,
                pubVariable.cmd_8,pubVariable.cmd_9,pubVariable.cmd_10,pubVariable.cmd_13,
            };

            MatrixNameList = new List<string>()
            {pubVariable.none, pubVariable.cmdNone, pubVariable.cmd_HiView1,
                pubVariable.cmd_HiView2, pubVariable.cmd_HiView3, pubVariable.cmd_HiView4,
                pubVariable.cmd_HiView5,"7: "+pubVariable.cmd_HiView7, pubVariable.cmd_HiView7,
                pubVariable.cmd_HiView8, pubVariable.cmd_HiView9, pubVariable.cmd_HiView10,
                pubVariable.cmd_HiView11, pubVariable.cmd_HiView12, pubVariable.cmd_HiView13,
                pubVariable.cmd_HiView14, pubVariable.cmd_HiView15, pubVariable.cmd_HiView16,
                pubVariable.cmd_HiView17, pubVariable.cmd_HiView18, pubVariable.cmd_HiView19,
                pubVariable.cmd_HiView20, pubVariable.cmd_HiView21, pubVariable.cmd_HiView22,
                pubVariable.cmd_HiView23, pubVariable.cmd_HiView24, pubVariable.cmd_HiView25,"27: "+pubVariable.cmd_HiView27,
                pubVariable.cmd_HiView27, pubVariable.cmd_HiView28, pubVariable.cmd_HiView29,
                pubVariable.cmd_HiView30, pubVariable.cmd_HiView31, pubVariable.cmd_HiView32,
                pubVariable.cmd_2,pubVariable.cmd_3,pubVariable.cmd_4,pubVariable.cmd_5,pubVariable.cmd_6,
                pubVariable.cmd_7,pubVariable.cmd_8,pubVariable.cmd_9,"42: "+pubVariable.cmd_13,
                "43: "+pubVariable.cmd_17,"44: "+pubVariable.cmd_18,"45: "+pubVariable.cmd_19,"46: "+pubVariable.cmd_20,
            };
            // FillMatrixIDList reads the first 43 entries by position, so this list must hold at least
            // 43 items.
            imgUri = new List<string>()
            {
                "", "", "","","","","","","","","","","","","",
                "", "", "","","","","","","","","","","","","",
                "", "", "","","","","","","","",
                "","ico_LED.png","ico_LED.png"
            };

            FillMatrixIDList();
            try
            {
                // A stored index past the end falls back to the first ID. A negative stored index
                // passes this check but throws on the lookup, and the empty catch then leaves no
                // selection.
                if(MatrixIDList.Count > MainViewInfo.MatrixModel.MatrixIdType)
                {
                    MatrixIdSelect = MatrixIDList[MainViewInfo.MatrixModel.MatrixIdType];
                }
                else
                {
                    MatrixIdSelect = MatrixIDList[0];
                }
            }
            catch
            {

            }
        }
        /// <summary>
        /// Must run only once per instance. MatrixIDList is recreated here, but matrixInfoList is
        /// only appended to, so a second call would shift the custom commands out of line with
        /// their IDs.
        /// </summary>
        void FillMatrixIDList()
        {
            MatrixIDList = new ObservableCollection<string>();
            for (int i = 1; i <= 43; i++)
            {
                // Entries run from "1 / " for i = 1 to "42 / ico_LED.png" and "43 / ico_LED.png",
                // and the icon is taken from imgUri at i - 1.
                MatrixIDList.Add(i.ToString()+" / "+this.imgUri[i-1]);
            }

            //自訂義

            Read_UserProtocol();

            // Read_UserProtocol may replace ProtocolModels, and its setter also rewrites the file.
            // The first custom protocol then lands at index 43 in both lists.
            if (ProtocolModels.Count > 0)
            {
                foreach (MatrixProtocolModel item in this.ProtocolModels)
                {
                    // The name and the command are added in the same pass, so each custom ID keeps
                    // the same position as its command.
                    MatrixIDList.Add(item.Name);
                    matrixInfoList.Add(item.Cmd);
                }
            }
        }

        #region 屬性
        public List<string> MatrixTypeList
        {
            get => _matrixTypeList;
            set => Set(ref _matrixTypeList, value, null);
        }

        public ObservableCollection<string> MatrixIDList
        {
            get => _MatrixIDList;
            set => Set(ref _MatrixIDList, value);
        }

        private string _MatrixType;

        public string MatrixTypeSelect
        {
            get => _MatrixType;
            set
            {
                // The model is written only when the selected type text actually changes.
                if (Set(ref _MatrixType, value))
                {
                    MainViewInfo.MatrixModel.MatrixType = value;
                }
            }
        }

        private string _MatrixIdSelect;
        public string MatrixIdSelect
        {
            get => _MatrixIdSelect;
            set
            {
                if (Set(ref _MatrixIdSelect, value))
                {
                    // IndexOf gives -1 for a value that is not in the list; the lookup below then
                    // throws and the catch resets the selection to the first entry.
                    MainViewInfo.MatrixModel.MatrixIdType = MatrixIDList.IndexOf(value);
                    try
                    {
                        // Example: selecting "3 / " stores index 2 and shows cmd_HiView2.
                        MatrixInfo = matrixInfoList[MainViewInfo.MatrixModel.MatrixIdType];
                    }
                    catch
                    {
                        MainViewInfo.MatrixModel.MatrixIdType = 0;
                        // Re-entering the setter with the first ID stores index 0 through the
                        // normal path. The next two lines set the same values again for the case
                        // where the first ID was already selected and Set reported no change.
                        MatrixIdSelect = MatrixIDList[0];
                        MatrixInfo = matrixInfoList[0];
                    }
                }
            }
        }

        private string _MatrixInfo;
        public string MatrixInfo
        {
            get => _MatrixInfo;
            set => Set(ref _MatrixInfo, value);
        }
        private string _MatrixViewInfo;
        public string MatrixViewInfo
        {
            get => _MatrixViewInfo;
            set => Set(ref _MatrixViewInfo, value);
        }

        private string _MatrixAddr;
        public string MatrixAddr
        {
            get => _MatrixAddr;
            set
            {
                // Empty or non-numeric text gives 0, so the model follows the field.
                if (Set(ref _MatrixAddr, value))
                {
                    int.TryParse(value, out int addr);
                    MainViewInfo.MatrixModel.MatrixIdAddr = addr;
                }
            }
        }

        private string _MatrixChannel;
        public string MatrixChannel
        {
            get => _MatrixChannel;
            set
            {
                if (Set(ref _MatrixChannel, value))
                {
                    // As with the address, a failed parse still writes 0 to the model and replaces
                    // the previous channel.
                    int.TryParse(value, out int channel);
                    MainViewInfo.MatrixModel.MatrixChannel = channel;
                }
            }
        }

        /// <summary>
        /// Protocol file under the user's roaming application-data folder. Save_UserProtocol and
        /// Read_UserProtocol both use this path.
        /// </summary>
        string filePath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + "/LantaRia/VideoWallControl/protocol.xml";
        private ObservableCollection<string> _MatrixIDList;

        public List<MatrixProtocolModel> ProtocolModels
        {
            get { return _protocolModels; }
            // Only assigning a new list saves it. Adding to or removing from the current list in
            // place needs an explicit call to Save_UserProtocol.
            set { if (Set(ref _protocolModels, value)) { Save_UserProtocol(); } }
        }
        public void Save_UserProtocol()
        {
            try
            {
                // An empty list is written too, so removing the last protocol stays removed.
                // PathFile is set before each serializer call, because SerializeModel is used
                // through a shared path.
                SerializeModel.PathFile = filePath;
                SerializeModel.XMLSerialize(ProtocolModels);
            }
            catch (Exception ex)
            {
                // Save errors are shown to the user as a message instead of being thrown to the
                // caller.
                new Helper.MessageHelper().TipMessage(ex.Message);
            }
        }
        public void Read_UserProtocol()
        {
            // When the file is missing, nothing is read and ProtocolModels keeps its current list.
            if (new FileInfo(filePath).Exists)
            {
                try
                {
                    SerializeModel.PathFile = filePath;
                    List<MatrixProtocolModel> matrixProtocolModels = SerializeModel.DeXMLSerialize<List<MatrixProtocolModel>>();
                    // A file holding no protocols is skipped, so it never replaces the current
                    // list. A deserialization failure is ignored the same way.
                    if (matrixProtocolModels.Count > 0)
                    {
                        // This assignment goes through the setter, so the list just read is
                        // written straight back to the same file.
                        ProtocolModels = matrixProtocolModels;
                    }
                }
                catch
                {

                }
            }
        }
        #endregion
    }
}
