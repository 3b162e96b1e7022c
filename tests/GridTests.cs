/*
 * Tests the grid page's view model for every board type: the source names it lists, the command
 * each name selects and the source byte that command's frame carries. It also checks the
 * screen-name list through save, read-back and reset, the name returned for a reported source
 * number, the ID page's row and column lists, and the inquiry lists for each board family and
 * language. Every case first sets the static MainViewInfo fields it depends on.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using Wpf_VideoWall.Model;
using Wpf_VideoWall.ViewModel;
using Xunit;

namespace Wpf_VideoWall.Tests
{
    public class GridTests
    {
        // Per board type: each source-list name = command it selects / source number in the frame.
        private static readonly string[] Sources =
        {
            "HDMI=HDMI1/0 OPS=OPS/2 VGA=VGA/6 USB=USB/5",
            "HDMI=HDMI1/0 HDMI2=HDMI2/1 OPS=OPS/2 DVI=DVI/3 DP=DP/4 VGA=VGA/6",
            "HDMI=HDMI1/0 HDMI2=HDMI2/1 OPS=OPS/2 DVI=DVI/3 DP=DP/4",
            "VGA=VGA_V59/0 DVI=DVI_V59/2 HDMI1=HDMI/1 AV1=AV1/3 AV2=AV2/4 AV3=AV3/5 AV4=AV4/6 SVIDEO=SVIDEO/7 YPbPr=YPbPr/8",
            "VGA=VGA_V59/0 HDMI1=HDMI/1 DVI=DVI_V59/2 SD=DVI/3",
            "HDMI=HDMI1/0 DVI=DVI/3 VGA=VGA/6",
            "HDMI=HDMI1/0 HDMI2=HDMI2/1 OPS=OPS/2 DP1=DP1/3 DP2=DP2/4",
        };

        [Fact]
        public void EachBoardTypeListsItsSourcesAndEachSelectsItsInput()
        {
            var grid = new GridViewModel();
            for (int type = 0; type < Sources.Length; type++)
            {
                MainViewInfo.BoardType = type;
                // as MainWindow.Is9V7Setup picks the builder for the board type
                MainViewInfo.Rs232Type = type < 5 ? MainInfoModel.Rs232Type.GARREREL_Old : MainInfoModel.Rs232Type.GARREREL_New;
                // An entry such as "OPS=OPS/2" splits on '=' and '/' into the listed name OPS, the
                // command suffix OPS and the source number 2.
                string[][] rows = Sources[type].Split(' ').Select(r => r.Split('=', '/')).ToArray();
                Assert.Equal(rows.Select(r => r[0]), grid.GetSourceList(type));
                foreach (string[] r in rows)
                {
                    MainInfoModel.CmdOperate op = grid.SelectSource_SetCmd(r[0]);
                    Assert.Equal("Source_" + r[1], op.ToString());
                    byte[] frame = CommandFrameTests.CreateCMD(op, 5);
                    // Bytes 4 and 5 of every source frame are the code 0x50 and the source number;
                    // for VGA on board type 0 these are 0x50, 6.
                    Assert.Equal(new byte[] { 0x50, byte.Parse(r[2]) }, frame.Skip(4).Take(2));
                }
            }
        }

        [Fact]
        public void ScreenNamesAreSavedReadBackAndResetToTheBoardDefaults()
        {
            MainViewInfo.SoftLanguage = 0;
            MainViewInfo.BoardType = 5;
            // Resetting first starts the list from the defaults: with language 0 and board type 5,
            // these are ten names, Screen1 to Screen10.
            new GridViewModel().ResetScreenList();
            Assert.Equal(Enumerable.Range(1, 10).Select(i => "Screen" + i), new GridViewModel().GetScreenList());

            var names = new ObservableCollection<string> { "Lobby", "Screen2", "Hall" };
            new GridViewModel().SetSaveScreenList(names);
            // A separate view model reads back the saved names, so the list is stored beyond the
            // instance that saved it.
            Assert.Equal(names, new GridViewModel().GetScreenList());

            MainViewInfo.BoardType = 0;
            new GridViewModel().ResetScreenList();
            Assert.Equal(Enumerable.Range(1, 6).Select(i => "Screen" + i), new GridViewModel().GetScreenList());

            // Asked twice, one view model gives the defaults once.
            var grid = new GridViewModel();
            grid.GetScreenList();
            // The count is still 6 on the second call, so the defaults are not added a second
            // time.
            Assert.Equal(6, grid.GetScreenList().Count);
        }

        [Fact]
        public void ReportedSourceNumberGivesTheNameWhoseCommandSendsIt()
        {
            // board type: source number reported / name, as the source frames above carry them
            string[] reports = { "0:6/VGA 0:2/OPS 0:5/USB", "1:6/VGA", "3:1/HDMI1 3:2/DVI", "6:3/DP1" };
            var grid = new GridViewModel();
            // An entry such as "3:2/DVI" splits into board type 3, the reported number 2 and the
            // expected name DVI.
            foreach (string[] r in reports.SelectMany(t => t.Split(' ')).Select(t => t.Split(':', '/')))
            {
                MainViewInfo.BoardType = int.Parse(r[0]);
                Assert.Equal(r[2], grid.GetInputSource(int.Parse(r[1])));
            }
        }

        [Fact]
        public void IdPageOffersTheRowsAndColumnsOfTheWall()
        {
            MainViewInfo.H_Row = 3;
            MainViewInfo.V_Colu = 4;
            MainViewModel main = MainViewModel.GetViewModel();
            // An earlier test may have made the singleton: select 3 x 4 as the size boxes would,
            // from the entries of the view-model's own lists.
            FieldInfo row = typeof(MainViewModel).GetField("rowSelect", BindingFlags.NonPublic | BindingFlags.Instance);
            FieldInfo col = typeof(MainViewModel).GetField("colSelect", BindingFlags.NonPublic | BindingFlags.Instance);
            // Index H_Row-1 = 2 and V_Colu-1 = 3 pick the third row entry and the fourth column
            // entry, which matches a 3 x 4 wall.
            row.SetValue(main, main.Rows[MainViewInfo.H_Row - 1]);
            col.SetValue(main, main.Columns[MainViewInfo.V_Colu - 1]);

            var id = new IDViewModel();
            Assert.Equal(new[] { "1", "2", "3" }, id.Rows);
            Assert.Equal(new[] { "1", "2", "3", "4" }, id.Columns);
        }

        [Fact]
        public void InquiryListsGiveOneEntryPerQueryKeyOfEachBoardFamily()
        {
            var inquire = new InquireViewModel();
            // first holds the expected first entry of the big list for languages 0 to 3, and mute
            // holds its sixth entry.
            string[] first = { "4302", "4414", "4358", "4562" };
            string[] mute = { "静音状态查询", "Mute query", "靜音狀態查詢", "Mute query" };
            for (int language = 0; language < first.Length; language++)
            {
                MainViewInfo.SoftLanguage = language;
                var small = inquire.GetInquireList(0);   // board types 0-4: keys 0-1
                var big = inquire.GetInquireList(1);     // board types 5-6: keys 0-5
                Assert.Equal(2, small.Count);
                Assert.Equal(6, big.Count);
                Assert.Equal(small, big.Take(2));
                Assert.Equal(first[language], big[0]);
                // int.Parse throws on any entry that is not an integer string, so Assert.All fails
                // unless the first four entries are numbers.
                Assert.All(big.Take(4), s => int.Parse(s));
                Assert.Equal(mute[language], big[5]);
            }
        }
    }
}
