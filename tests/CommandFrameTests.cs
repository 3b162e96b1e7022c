/*
 * Checks the byte frames from CMDCenter's private static CreateCMD, reached by reflection, for the
 * power-on, board-query and splice commands under different board and protocol types. Parallel
 * test runs are turned off for the assembly because these tests and the other test classes all
 * write the static MainViewInfo settings that CreateCMD reads.
 */
using System.Reflection;
using Wpf_VideoWall.Model;
using Wpf_VideoWall.Rs232Cmd;
using Wpf_VideoWall.ViewModel;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Wpf_VideoWall.Tests
{
    public class CommandFrameTests
    {
        /// <summary>
        /// Looks up CreateCMD among the non-public static members and invokes it with the command,
        /// panel id and value; the other test classes call this helper to build frames.
        /// </summary>
        internal static byte[] CreateCMD(MainInfoModel.CmdOperate key, byte id, int value = 0)
        {
            MethodInfo create = typeof(CMDCenter).GetMethod("CreateCMD", BindingFlags.NonPublic | BindingFlags.Static);
            return (byte[])create.Invoke(null, new object[] { key, id, value });
        }

        [Fact]
        public void PowerOnFrameForOnePanelOnBoardSixAndBoardTwo()
        {
            MainViewInfo.BoardType = 6;
            MainViewInfo.Rs232Type = MainInfoModel.Rs232Type.GARREREL_New;
            // 7E len id set AE 01, checksum 0xFF - low byte of the sum (len already raised), end
            Assert.Equal(new byte[] { 0x7E, 0x08, 0x05, 0x01, 0xAE, 0x01, 0xC4, 0xDA }, CreateCMD(MainInfoModel.CmdOperate.Power_on, 5));

            MainViewInfo.BoardType = 2;
            MainViewInfo.Rs232Type = MainInfoModel.Rs232Type.GARREREL_Old;
            // With board 2 and the old protocol there is no checksum byte, so the frame is seven
            // bytes long and the length byte is 0x07.
            Assert.Equal(new byte[] { 0x7E, 0x07, 0x05, 0x01, 0xAE, 0x01, 0xDA }, CreateCMD(MainInfoModel.CmdOperate.Power_on, 5));
        }

        [Fact]
        public void BoardQueryAndSpliceFramesOnBoardTwoAreThoseOfBoardFive()
        {
            MainViewInfo.V_Colu = 2;
            MainViewInfo.rowStar = MainViewInfo.colStar = 0;
            MainViewInfo.rowEnd = MainViewInfo.colEnd = 1;
            MainViewInfo.Splice_source = 1;
            MainViewInfo.BoardType = 5;
            MainViewInfo.Rs232Type = MainInfoModel.Rs232Type.GARREREL_New;
            byte[] splice = CreateCMD(MainInfoModel.CmdOperate.Splice_Display, 0xFD);
            Assert.Equal(new byte[] { 0x7E, 0x0B, 0xFD, 0x01, 0x20, 0x01, 0x81, 0x84, 0x01, 0x10, 0xDA }, splice);

            MainViewInfo.BoardType = 2;
            MainViewInfo.Rs232Type = MainInfoModel.Rs232Type.GARREREL_Old;
            Assert.Equal(new byte[] { 0x7E, 0x07, 0x05, 0x02, 0x10, 0x00, 0xDA }, CreateCMD(MainInfoModel.CmdOperate.Get_Borad, 5));
            // The splice frame built on board 2 must equal the board 5 frame byte for byte,
            // checksum included, while Get_Borad keeps the seven-byte layout without a checksum.
            Assert.Equal(splice, CreateCMD(MainInfoModel.CmdOperate.Splice_Display, 0xFD));
        }
    }
}
