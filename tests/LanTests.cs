/*
 * Runs the singleton returned by ComLanViewModel.GetComLan against a TcpListener on the loopback
 * address. OnLanDevice sets the view model's one configured device to the listener's port,
 * connects, accepts the socket and passes it to a test body, then disconnects and unhooks the
 * handler in finally. ReadFor gathers everything the socket receives in a time window, so tests
 * can compare exact byte sequences and check that nothing more is sent. Tests without a socket
 * reach private members by reflection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using Dwl_Comment_ToolCore2._0.NetEvent;
using Wpf_VideoWall.Helper;
using Wpf_VideoWall.Model;
using Wpf_VideoWall.Rs232Cmd;
using Wpf_VideoWall.ViewModel;
using Xunit;
using Cmd = Wpf_VideoWall.Model.MainInfoModel.CmdOperate;

namespace Wpf_VideoWall.Tests
{
    /// <summary>
    /// Connect and send: ComLanViewModel over LAN to a device listening on 127.0.0.1, the frames of
    /// each command family, the LAN-name reply and the saved LAN device list.
    /// </summary>
    public class LanTests
    {
        /// <summary>
        /// Passes the body the connected view model, the accepted socket and the chunks delivered
        /// to DataReceived; the handler runs on another thread, so the list is locked both when it
        /// is written and when it is read.
        /// </summary>
        private static void OnLanDevice(Action<ComLanViewModel, Socket, List<byte[]>> body)
        {
            // CheckClient sleeps on pool threads; with few cores the socket callbacks would wait for
            // the pool to grow.
            ThreadPool.SetMinThreads(16, 16);
            // Port 0 lets the system choose a free port, which LocalEndpoint then reports for the
            // device entry.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            ComLanViewModel comLan = ComLanViewModel.GetComLan();
            List<byte[]> received = new List<byte[]>();
            TCPDataReceivedHandler handler = (s, d) => { lock (received) { received.Add(d); } };
            comLan.DataReceived += handler;
            MainViewInfo.IsComLan = false;
            comLan.InitLANConfig(new List<LanDeviceModel> { new LanDeviceModel { ip = "127.0.0.1", port = ((IPEndPoint)listener.LocalEndpoint).Port } });
            try
            {
                // Connecting must succeed before AcceptSocket, which blocks until the view model's
                // connection arrives.
                Assert.True(comLan.SetComLan_Connect());
                using (Socket device = listener.AcceptSocket())
                {
                    body(comLan, device, received);
                }
            }
            finally
            {
                // Runs even when the body fails, so the shared singleton is disconnected and stops
                // adding to this test's list before the next test starts.
                comLan.SetComLan_DisConnect();
                comLan.DataReceived -= handler;
                listener.Stop();
            }
        }

        /// <summary>
        /// Everything the device reads within ms milliseconds.
        /// </summary>
        private static byte[] ReadFor(Socket device, int ms)
        {
            List<byte> bytes = new List<byte>();
            byte[] buffer = new byte[256];
            // Reading continues until the deadline even after data arrives, so repeated or resent
            // frames inside the window are all collected.
            DateTime until = DateTime.Now.AddMilliseconds(ms);
            while (DateTime.Now < until)
            {
                // Poll waits at most 20000 microseconds (20 ms), so the deadline is checked often;
                // a return of zero bytes means the peer closed the connection.
                if (device.Poll(20000, SelectMode.SelectRead))
                {
                    int n = device.Receive(buffer);
                    if (n == 0)
                    {
                        break;
                    }
                    bytes.AddRange(buffer.Take(n));
                }
            }
            return bytes.ToArray();
        }

        [Fact]
        public void LanFrameArrivesCountTimesAndDeviceFrameReachesDataReceived()
        {
            MainViewInfo.BoardType = 2;
            MainViewInfo.Rs232Type = MainInfoModel.Rs232Type.GARREREL_Old;
            byte[] frame = CommandFrameTests.CreateCMD(Cmd.OSD_MENU, 5);
            OnLanDevice((comLan, device, received) =>
            {
                // A count of 3 must put the seven-byte frame on the wire three times in a row,
                // read as one 21-byte sequence.
                Assert.True(comLan.Send_PjCmdData(frame, 3));
                Assert.Equal(frame.Concat(frame).Concat(frame), ReadFor(device, 500));

                byte[] reply = { 0x7E, 0x07, 0x05, 0x02, 0x10, 0x02, 0xDA };
                device.Send(reply);
                Thread.Sleep(300);
                lock (received)
                {
                    // Exactly one chunk arrives and it equals the reply, so the device's seven
                    // bytes reach DataReceived together.
                    Assert.Equal(reply, Assert.Single(received));
                }
            });
        }

        [Fact]
        public void BoardSixAndAboveLanBroadcastIsSentOnceWhenAcknowledged()
        {
            MainViewInfo.BoardType = 6;
            MainViewInfo.Rs232Type = MainInfoModel.Rs232Type.GARREREL_New;
            byte[] frame = CommandFrameTests.CreateCMD(Cmd.Set_ReadScreen, 5, 2);
            // The frame is addressed to 0xFD although id 5 was passed.
            Assert.Equal(0xFD, frame[2]);
            // board types above 6 wait for the acknowledgement too
            foreach (int board in new[] { 6, 7 })
            {
                MainViewInfo.BoardType = board;
                OnLanDevice((comLan, device, received) =>
                {
                    Assert.True(comLan.Send_PjCmdData(frame, 1));
                    Assert.Equal(frame, ReadFor(device, 300));
                    // the board acknowledges id 0xFD (byte 2); without it the frame is sent again 500 ms on
                    device.Send(new byte[] { 0xEA, 0x06, 0xFD, 0x01, 0x00, 0xDA });
                    // Listening for 1200 ms after the acknowledgement covers two 500 ms resend
                    // intervals, so an empty read shows that the frame was not sent again.
                    Assert.Empty(ReadFor(device, 1200));
                });
            }
        }

        [Fact]
        public void FrameArrivingWhileNoOneListensIsDropped()
        {
            ComLanViewModel comLan = ComLanViewModel.GetComLan();
            // Saves the private event's delegate field and then nulls it, so DataReceived has no
            // handlers; finally puts back the saved delegate for later tests.
            FieldInfo listeners = typeof(ComLanViewModel).GetField("DataReceived", BindingFlags.NonPublic | BindingFlags.Instance);
            object saved = listeners.GetValue(comLan);
            listeners.SetValue(comLan, null);
            try
            {
                MethodInfo receive = typeof(ComLanViewModel).GetMethod("ComDataReceived", BindingFlags.NonPublic | BindingFlags.Instance);
                // The test passes only if ComDataReceived returns without throwing while no
                // handler is attached.
                receive.Invoke(comLan, new object[] { null, new byte[] { 0x7E, 0x07, 0x05, 0x02, 0x10, 0x02, 0xDA } });
            }
            finally
            {
                listeners.SetValue(comLan, saved);
            }
        }

        [Fact]
        public void FramesOfOsdSourceSceneTimerGetAndLanNameCommands()
        {
            // board 2: PJBaseCMD; scenes address every panel
            MainViewInfo.BoardType = 2;
            MainViewInfo.Rs232Type = MainInfoModel.Rs232Type.GARREREL_Old;
            Assert.Equal(new byte[] { 0x7E, 0x07, 0x05, 0x01, 0xB1, 0x00, 0xDA }, CommandFrameTests.CreateCMD(Cmd.OSD_MENU, 5));
            Assert.Equal(new byte[] { 0x7E, 0x07, 0x05, 0x01, 0x50, 0x00, 0xDA }, CommandFrameTests.CreateCMD(Cmd.Source_HDMI1, 5));
            Assert.Equal(new byte[] { 0x7E, 0x07, 0xFD, 0x01, 0xCD, 0x03, 0xDA }, CommandFrameTests.CreateCMD(Cmd.Set_ReadScreen, 5, 3));
            Assert.Equal(new byte[] { 0x7E, 0x07, 0x05, 0x02, 0x25, 0x00, 0xDA }, CommandFrameTests.CreateCMD(Cmd.Get_SoftVer, 5));

            // board 6: PJFunctionCMD + PJTypeCMD + checksum; timer and LAN name address every panel
            MainViewInfo.BoardType = 6;
            MainViewInfo.Rs232Type = MainInfoModel.Rs232Type.GARREREL_New;
            // Checksum: 0x7E+0x08+0xFD+0x01+0x31+0x06 = 0x1BB, and 0xFF minus its low byte 0xBB
            // gives 0x44.
            Assert.Equal(new byte[] { 0x7E, 0x08, 0xFD, 0x01, 0x31, 0x06, 0x44, 0xDA }, CommandFrameTests.CreateCMD(Cmd.Set_TimePowerOn, 5, 6));
            Assert.Equal(new byte[] { 0x7E, 0x08, 0x05, 0x02, 0x10, 0x00, 0x62, 0xDA }, CommandFrameTests.CreateCMD(Cmd.Get_Borad, 5));
            MainViewInfo.StringData = "WALL1";
            // The five ASCII bytes of WALL1 follow the code 0xCC, making a twelve-byte frame, so
            // the length byte is 0x0C.
            Assert.Equal(new byte[] { 0x7E, 0x0C, 0xFD, 0x01, 0xCC, 0x57, 0x41, 0x4C, 0x4C, 0x31, 0x4A, 0xDA }, CommandFrameTests.CreateCMD(Cmd.Set_LanName, 5));
        }

        [Fact]
        public void LanNameCommandsGoOnceToAllPanelsWithoutTheProgressView()
        {
            // the per-screen path waits for the UI thread, which LanNameSet holds while it polls
            MainViewInfo.IsSelectAll = false;
            MainViewInfo.CrrutenPage = 0;
            // Both results must be true with select-all off and page 0, so both LAN-name commands
            // are sent once to every panel rather than once per screen.
            MethodInfo once = typeof(CMDCenter).GetMethod("GoesOnceToAllScreens", BindingFlags.NonPublic | BindingFlags.Static);
            Assert.True((bool)once.Invoke(null, new object[] { Cmd.Get_LanName }));
            Assert.True((bool)once.Invoke(null, new object[] { Cmd.Set_LanName }));
        }

        [Fact]
        public void LanNameReplyIsReadIntoStringDataWhereverItStartsInTheChunk()
        {
            MainViewInfo.StringData = null;
            // The leading 0x00 puts the frame one byte into the chunk; the bytes between the code
            // 0xCC and the end byte 0xDA are read as the ASCII text WALL1.
            CheckMainBoradType.GetInstance().DataReceived(new byte[] { 0x00, 0x7E, 0x0B, 0x01, 0x02, 0xCC, 0x57, 0x41, 0x4C, 0x4C, 0x31, 0xDA });
            Assert.Equal("WALL1", MainViewInfo.StringData);
        }

        [Fact]
        public void LanDeviceListIsSavedAndReadBack()
        {
            ComLanViewModel comLan = ComLanViewModel.GetComLan();
            comLan.InitLANConfig(new List<LanDeviceModel>
            {
                new LanDeviceModel { name = "A", ip = "127.0.0.1", port = 5000 },
                new LanDeviceModel { name = "B", ip = "127.0.0.1", port = 5001 }
            });
            comLan.SetSaveClientXml();
            // Emptying the in-memory list before reading means the assertion sees only the devices
            // loaded from the saved XML.
            comLan.InitLANConfig(new List<LanDeviceModel>());
            comLan.SetReadClientXml();
            Assert.Equal(new[] { "A 127.0.0.1 5000", "B 127.0.0.1 5001" }, comLan.GetClientFormXml().Select(d => d.name + " " + d.ip + " " + d.port));
        }
    }
}
