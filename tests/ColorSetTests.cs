/*
 * Checks the colour-settings view model in three ways: reply chunks passed to DataReceived must
 * fill the picture and balance properties and raise PropertyChanged under their names; balance
 * rows must round-trip through an XML file in the application-data folder; and slider values must
 * match the frames CreateCMD builds. Each view model is created through NewPage, after the static
 * MainViewInfo settings it reads are set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Wpf_VideoWall.Model;
using Wpf_VideoWall.ViewModel;
using Xunit;

namespace Wpf_VideoWall.Tests
{
    public class ColorSetTests
    {
        /// <summary>
        /// Sets the board type, the old serial protocol, a wall two columns wide and a selection
        /// collapsed to cell 0,0, then builds a new view model that reads these settings.
        /// </summary>
        private static ColorSetViewModel NewPage(int boardType)
        {
            MainViewInfo.BoardType = boardType;
            MainViewInfo.Rs232Type = MainInfoModel.Rs232Type.GARREREL_Old;
            MainViewInfo.V_Colu = 2;
            MainViewInfo.rowStar = MainViewInfo.rowEnd = MainViewInfo.colStar = MainViewInfo.colEnd = 0;
            return new ColorSetViewModel();
        }

        [Fact]
        public void PictureAndBalanceRepliesFillTheirPropertiesUnderTheirOwnNames()
        {
            ColorSetViewModel vm = NewPage(5);
            List<string> names = new List<string>();
            vm.PropertyChanged += (s, e) => names.Add(e.PropertyName);

            // picture reply: mode, brightness, contrast, black level, saturation, clarity, colour
            vm.DataReceived(new byte[] { 0xFE, 0x01, 0x01, 0x02, 0x88, 0x03, 0x40, 0x33, 0x65, 0x28, 0x0A, 0x14, 0xEE, 0x04 });
            // The mode byte comes first and raises a change with a null PropertyName, which WPF
            // treats as every property changed; the six value bytes then raise one named change
            // each, in order.
            Assert.Equal(new string[] { null, "Lum", "Conrast", "BlackL", "Saturation", "Clarity", "Color" }, names);
            Assert.Equal(new[] { 0x40, 0x33, 0x65, 0x28, 0x0A, 0x14 }, new[] { vm.Lum, vm.Conrast, vm.BlackL, vm.Saturation, vm.Clarity, vm.Color });

            // balance reply on board 5, one byte into the chunk: three one-byte values, then three
            // two-byte values (high byte first)
            names.Clear();
            vm.DataReceived(new byte[] { 0x00, 0xFE, 0x01, 0x01, 0x02, 0x86, 0x70, 0x71, 0x72, 0x04, 0x00, 0x03, 0xFF, 0x01, 0x2C, 0xEE, 0x04 });
            Assert.Equal(new[] { "B_R", "B_G", "B_B", "O_R", "O_G", "O_B" }, names);
            // Two-byte values are read high byte first: 0x04,0x00 gives 4*256 = 1024, 0x03,0xFF
            // gives 1023 and 0x01,0x2C gives 300.
            Assert.Equal(new[] { 0x70, 0x71, 0x72, 1024, 1023, 300 }, new[] { vm.B_R, vm.B_G, vm.B_B, vm.O_R, vm.O_G, vm.O_B });
            Assert.False(vm.Do_run);
        }

        [Fact]
        public void StoredListIsWrittenReadBackUpdatedAndCleared()
        {
            string file = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\ColorDateBase.xml";
            File.Delete(file);
            ColorSetViewModel vm = NewPage(2);
            vm.B_R = 10; vm.B_G = 20; vm.B_B = 30; vm.O_R = 40; vm.O_G = 50; vm.O_B = 60;
            vm.Add_TempData(3);
            vm.O_B = 61;
            // Adding with the same id 3 a second time replaces that row instead of appending one,
            // so Assert.Single below finds one row with O_B 61.
            vm.Add_TempData(3);
            Assert.True(File.Exists(file));

            ColorSetViewModel opened = NewPage(2);
            opened.Read_TempData();
            TempModel row = Assert.Single(opened.Items);
            Assert.Equal(new[] { 3, 10, 20, 30, 40, 50, 61 }, new[] { row.Id, row.B_R, row.B_G, row.B_B, row.O_R, row.O_G, row.O_B });

            opened.Clear_Function();
            Assert.Empty(opened.Items);
            Assert.False(File.Exists(file));
            // A fresh view model reads nothing back, so Clear_Function removed the stored file and
            // not only the in-memory list.
            ColorSetViewModel reopened = NewPage(2);
            reopened.Read_TempData();
            Assert.Empty(reopened.Items);
        }

        [Fact]
        public void SetColorPicFrameCarriesTheMovedValuesTypeAndTwoBytesAbove255()
        {
            ColorSetViewModel vm = NewPage(2);
            vm.Do_run = false;
            vm.ReSend = true; // a slider drag queues the value; the frame is built on release
            vm.Lum = 200;
            Assert.Equal(new byte[] { 0x7E, 0x07, 0x05, 0x01, 0x60, 0xC8, 0xDA },
                CommandFrameTests.CreateCMD(MainInfoModel.CmdOperate.Set_Color_Pic, 5, 200));
            // 300 does not fit in one byte, so it is sent as 0x01,0x2C (1*256+44) and the length
            // byte rises from 0x07 to 0x08.
            vm.O_R = 300;
            Assert.Equal(new byte[] { 0x7E, 0x08, 0x05, 0x01, 0x67, 0x01, 0x2C, 0xDA },
                CommandFrameTests.CreateCMD(MainInfoModel.CmdOperate.Set_Color_Pic, 5, 300));
        }
    }
}
