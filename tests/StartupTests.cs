/*
 * Tests three pieces of startup behaviour: the settings XML round trip through SerializeModel, the
 * grid size lists built by MainViewModel and IDViewModel, and exception logging by
 * UtilsHelper.LogWrite. The tests rely on static state, SerializeModel.PathFile and the
 * MainViewInfo grid fields, so each test sets that state before it reads anything.
 */
using System;
using System.IO;
using Wpf_VideoWall.Helper;
using Wpf_VideoWall.Model;
using Wpf_VideoWall.ViewModel;
using Xunit;

namespace Wpf_VideoWall.Tests
{
    public class StartupTests
    {
        private static string AppData => Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

        [Fact]
        public void SettingsFileRoundTripsAndIsDefaultWhenAbsent()
        {
            // The path MainWindow.MainSetXML / SaveMainInfoXML set before each load and save.
            SerializeModel.PathFile = AppData + @"\VideoWall" + @"\MainSetFile.xml";
            // Removes any file left by an earlier run, so the absent-file case really runs.
            File.Delete(SerializeModel.PathFile);
            // Absent file: MainSetXML gets null and leaves every MainViewInfo value at its default.
            Assert.Null(SerializeModel.DeXMLSerialize<MainSetModel>());

            SerializeModel.XMLSerialize(new MainSetModel
            {
                H_Row = 3, V_Colu = 12, BoardType = 6, IsComLan = false, IsMatrix = true, Language = 3,
                Rs232Type = MainInfoModel.Rs232Type.GARREREL_New,
                ComConfig = new ComConfigModel { ComName = "COM7", BaudRate = 115200, BaudRateIndex = 7, ParityIndex = 2, DataBit = 8, StopBitIndex = 1 },
                MatrixModel = new MatrixSetModel { MatrixType = "HDMI", MatrixIdType = 42, MatrixChannel = 16, MatrixIdAddr = 1 },
                ColorModel = new ColorTempModel { M_MeterType = 1, M_ModelType = 1, T_Temp = 2, T_Lum = 3 },
                TimeModel = new TimerSetModel { index = 4, check = true }
            });
            // The first saved text is the baseline, and the BaudRate check shows that values are
            // written as elements.
            string saved = File.ReadAllText(SerializeModel.PathFile);
            Assert.Contains("<BaudRate>115200</BaudRate>", saved);

            // Read back and saved again, the next start's file holds every value unchanged.
            SerializeModel.XMLSerialize(SerializeModel.DeXMLSerialize<MainSetModel>());
            // Comparing the whole text catches any field that is lost or changed on
            // deserialization.
            Assert.Equal(saved, File.ReadAllText(SerializeModel.PathFile));
        }

        [Fact]
        public void GridSizeListsHoldCountsForMainAndIdViewModels()
        {
            // The grid values are set before the view model is obtained.
            MainViewInfo.H_Row = 12;
            MainViewInfo.V_Colu = 3;
            MainViewInfo.BoardType = 0;
            MainViewModel main = MainViewModel.GetViewModel();
            // MainViewModel selects entry count - 1 for a count and parses the selection back.
            for (int count = 1; count <= 12; count++)
            {
                // For example, count 5 must find "5" at Rows[4].
                Assert.Equal(count, int.Parse(main.Rows[count - 1]));
            }
            IDViewModel id = new IDViewModel();
            // The row and column counts in IDViewModel must match the counts selected in
            // MainViewModel.
            Assert.Equal(int.Parse(main.RowSelect), id.Rows.Count);
            Assert.Equal(int.Parse(main.ColSelect), id.Columns.Count);
        }

        [Fact]
        public void LogWriteAppendsTheExceptionEntryToTheDayFile()
        {
            Exception first = null, second = null;
            // The Guid makes the message unique, so a match in the day file can only come from
            // this run.
            try { throw new InvalidOperationException("first-" + Guid.NewGuid()); } catch (Exception e) { first = e; }
            // The second exception carries the first as its inner exception.
            try { throw new IOException("second", first); } catch (Exception e) { second = e; }
            UtilsHelper.LogWrite(first);
            UtilsHelper.LogWrite(second);

            DateTime now = DateTime.Now;
            string text = File.ReadAllText(AppData + "\\VideoWallControl5.0\\LocalAudit.ini\\" + now.ToString("yyyyMMdd") + ".txt");
            Assert.Contains(first.Message, text);
            Assert.Contains(nameof(LogWriteAppendsTheExceptionEntryToTheDayFile), text);
            Assert.Contains("second", text);
            // The first message must occur at least twice: once in its own entry and again through
            // the second exception's inner exception.
            Assert.True(text.IndexOf(first.Message) < text.LastIndexOf(first.Message));
        }
    }
}
