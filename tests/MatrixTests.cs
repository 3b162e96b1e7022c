using System;
using System.IO;
using System.Linq;
using Wpf_VideoWall.Model;
using Wpf_VideoWall.ViewModel;
using Xunit;

namespace Wpf_VideoWall.Tests
{
    /// <summary>
    /// The matrix page's view model. BuildMatrixCommand (the frames) and CMDCenter.SendMatrixCMD
    /// cannot run here: the first is a member of a UserControl, the second names MainWindow.
    /// </summary>
    public class MatrixTests
    {
        [Fact]
        public void SettersKeepTheMatrixModelInMainViewInfo()
        {
            MainViewInfo.MatrixModel = new MatrixSetModel();
            MatrixViewModel vm = new MatrixViewModel();
            vm.MatrixTypeSelect = vm.MatrixTypeList[2];
            vm.MatrixIdSelect = vm.MatrixIDList[2];
            vm.MatrixAddr = "7";
            vm.MatrixChannel = "16";

            MatrixSetModel model = MainViewInfo.MatrixModel;
            Assert.Equal(vm.MatrixTypeList[2], model.MatrixType);
            Assert.Equal(2, model.MatrixIdType);
            Assert.Equal(7, model.MatrixIdAddr);
            Assert.Equal(16, model.MatrixChannel);
            Assert.Equal(new PubVariable().cmd_HiView2, vm.MatrixInfo);

            // A selection gone from the list (its entry removed) falls back to the first entry.
            vm.MatrixIdSelect = null;
            Assert.Equal(vm.MatrixIDList[0], vm.MatrixIdSelect);
            Assert.Equal(0, model.MatrixIdType);
            Assert.Equal(vm.matrixInfoList[0], vm.MatrixInfo);
        }

        [Fact]
        public void UserProtocolsAreSavedToTheFileTheGridReadsAndComeBackInTheIdList()
        {
            MainViewInfo.MatrixModel = new MatrixSetModel();
            // BuildMatrixCommand reads user protocols from this file.
            string file = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "/LantaRia/VideoWallControl/protocol.xml";
            if (File.Exists(file)) File.Delete(file);

            // As ProtocolAddPage adds: into the view model's list, then saved.
            MatrixViewModel vm = new MatrixViewModel();
            vm.ProtocolModels.Add(new MatrixProtocolModel { Id = 1, Name = "text", Type = "HDMI", Cmd = "<INPUT>W<OUTPUT>W" });
            vm.ProtocolModels.Add(new MatrixProtocolModel { Id = 2, Name = "hex", Type = "AV", Cmd = "126 <INPUT> 218", IsHex = true });
            vm.Save_UserProtocol();
            Assert.True(File.Exists(file));

            MatrixViewModel next = new MatrixViewModel();
            Assert.Equal(new[] { "text", "hex" }, next.MatrixIDList.Skip(43));
            Assert.Equal(new[] { "<INPUT>W<OUTPUT>W", "126 <INPUT> 218" }, next.matrixInfoList.Skip(43));
            Assert.Equal(new[] { false, true }, next.ProtocolModels.Select(p => p.IsHex));

            // Removing the last one is saved too.
            next.ProtocolModels.Clear();
            next.Save_UserProtocol();
            Assert.Equal(43, new MatrixViewModel().MatrixIDList.Count);
        }
    }
}
