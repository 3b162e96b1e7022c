/*
 * Tests the colour calibration: the CA-410 and CA-310 meters give back readings the tests set in
 * their libraries, the calibration view-model writes targets and results to XML under the run's
 * AppData folder and reads them back, and the white-balance engine runs against simulated panels.
 * A panel is simulated either in-process by Panel, whose SetRGB pushes a reading computed from its
 * gains into the CA-410 library, or over a loopback TCP connection by PlayPanels, which answers
 * each frame and does the same. Reading is the one model of what the meter sees, so a test can
 * check the final gains against a target without asking the meter. The tests share static state in
 * MainViewInfo and in the objects that GetInstance and GetComLan return, so the engine tests clear
 * IsMeterOpen and restore settings in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using CA200SRVRLib;
using CASDK2;
using Wpf_VideoWall.Color_Analyzer.CA310;
using Wpf_VideoWall.Color_Analyzer.CA410;
using Wpf_VideoWall.Model;
using Wpf_VideoWall.SubPage.ColorTemp.WBAutoAdjustment;
using Wpf_VideoWall.ViewModel;
using Xunit;

namespace Wpf_VideoWall.Tests
{
    public class CalibrationTests
    {
        /// <summary>
        /// Read once, when the class is first used, which is after AppDataFolder's module
        /// initializer has pointed the environment at a fresh folder, so the files these tests
        /// write land there.
        /// </summary>
        static readonly string AppData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

        /// <summary>
        /// The view-model's constructor starts a WPF DispatcherTimer, so its file methods run on an
        /// instance made without it, with the path its constructor would give.
        /// </summary>
        static CalibrationViewModel ViewModelWithoutTimer()
        {
            // GetUninitializedObject runs no constructor and no field initializer, so every field
            // but _path keeps its default value; only methods that need nothing more can be tested
            // this way.
            var vm = (CalibrationViewModel)RuntimeHelpers.GetUninitializedObject(typeof(CalibrationViewModel));
            typeof(CalibrationViewModel).GetField("_path", BindingFlags.NonPublic | BindingFlags.Instance)
                .SetValue(vm, AppData + @"\ColorCal_Std.xml");
            return vm;
        }

        [Fact]
        public void MetersMeasureThroughTheirLibrariesOnlyWhileOpen()
        {
            var ca410 = new Meter_CA410();
            Assert.Null(ca410.GetMeterMeasure_Data());
            Assert.True(ca410.StartConnect_Meter());
            CASDK2Ca200.SetReading(250, 0.3127, 0.329);
            var d = ca410.GetMeterMeasure_Data();
            Assert.Equal((250.0, 0.3127, 0.329), (d.Lv, d.sx, d.sy));
            // The probe is lost while the meter counts as open: no reading, not zeros.
            var sdk = (CASDK2Ca200)typeof(Meter_CA410).GetField("Ca200", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ca410);
            sdk.AutoDisconnect();
            Assert.Null(ca410.GetMeterMeasure_Data());
            sdk.AutoConnect();
            Assert.True(ca410.CloseConnect_Meter());
            // After closing, the meter gives null again even though a reading is still set in the
            // library.
            Assert.Null(ca410.GetMeterMeasure_Data());

            var ca310 = new Meter_CA310();
            Assert.Null(ca310.GetMeterMeasure_Data());
            Assert.True(ca310.StartConnect_Meter());
            Ca200Class.SetReading(180, 0.28, 0.29);
            d = ca310.GetMeterMeasure_Data();
            // Casting sx and sy to float makes the check hold whether the CA-310 path carries them
            // as float or as double: (float)0.28 and 0.28f are the same value.
            Assert.Equal((180.0, 0.28f, 0.29f), (d.Lv, (float)d.sx, (float)d.sy));
            Assert.True(ca310.CloseConnect_Meter());
            Assert.Null(ca310.GetMeterMeasure_Data());
        }

        [Fact]
        public void TargetsAreSavedAndReadBackIntoTheSameRow()
        {
            var vm = ViewModelWithoutTimer();
            // 0.3125 (5/16) and 0.375 (3/8) are exact binary fractions, so scaling them to
            // integers involves no rounding.
            vm.X = 0.3125f;
            vm.Y = 0.375f;
            vm.Lv = 180;
            vm.XY_Error = "0.005";
            vm.Lv_Error = "12";
            MainViewInfo.T_ColorError[2] = true;
            vm.SaveTargetColorData(2);

            // The row is cleared so the values checked below can only have come from the file.
            MainViewInfo.T_ColorTempStd[2, 0] = MainViewInfo.T_ColorTempStd[2, 1] = MainViewInfo.T_ColorTempStd[2, 2] = 0;
            MainViewInfo.T_ColorErrorxy[2] = MainViewInfo.T_ColorErrorlv[2] = 0;
            MainViewInfo.T_ColorError[2] = false;
            // GetXmlData is private and is called by reflection.
            typeof(CalibrationViewModel).GetMethod("GetXmlData", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(vm, null);

            // Traced: x 0.3125 and y 0.375 are stored times 10000 as 3125 and 3750, Lv 180 stays
            // 180, the xy error "0.005" becomes 50 (also times 10000), and the Lv error "12" stays
            // 12.
            Assert.Equal(new[] { 3125, 3750, 180, 50, 12 }, new[] { MainViewInfo.T_ColorTempStd[2, 0],
                MainViewInfo.T_ColorTempStd[2, 1], MainViewInfo.T_ColorTempStd[2, 2], MainViewInfo.T_ColorErrorxy[2], MainViewInfo.T_ColorErrorlv[2] });
            // The error flag set before saving has to come back as well.
            Assert.True(MainViewInfo.T_ColorError[2]);
        }

        [Fact]
        public void TargetsFollowTheChosenColourTemperature()
        {
            // Rows 0 and 1 get different values so the load can be seen to pick the row by T_Temp
            // and not the last one saved.
            var vm = ViewModelWithoutTimer();
            (vm.X, vm.Y, vm.Lv, vm.XY_Error, vm.Lv_Error) = (0.25f, 0.375f, 200, "0.004", "15");
            vm.SaveTargetColorData(0);
            (vm.X, vm.Y, vm.Lv, vm.XY_Error, vm.Lv_Error) = (0.3125f, 0.3125f, 150, "0.006", "20");
            vm.SaveTargetColorData(1);

            MainViewInfo.ColorModel.T_Temp = 0;
            // T_Temp 0 should select row 0, saved first and then followed by row 1.
            vm.LoadTargetColorData();

            Assert.Equal((0.25f, 0.375f, 200, "0.004", "15"), (vm.X, vm.Y, vm.Lv, vm.XY_Error, vm.Lv_Error));
        }

        [Fact]
        public void ResultsKeepOneRowPerPanelAndAreSaved()
        {
            var vm = ViewModelWithoutTimer();
            // ID 1 comes twice; the expected file keeps one row for it, in its first place, with
            // the second update's values (R_Gain 125, Lv 210), and ID 2 keeps the Lv of 0 it was
            // never given.
            vm.UpdataMeasureData(new MeasureResultData { ID = 1, R_Gain = 120 });
            vm.UpdataMeasureData(new MeasureResultData { ID = 2, R_Gain = 130 });
            vm.UpdataMeasureData(new MeasureResultData { ID = 1, R_Gain = 125, Lv = 210 });
            vm.SaveMeasureData();

            // The reader takes its path from this static property, so the property is set first.
            SerializeModel.PathFile = AppData + @"\ColorCal_Data.xml";
            var saved = SerializeModel.DeXMLSerialize<ObservableCollection<MeasureResultData>>();
            Assert.Equal(new[] { (1, 125, 210.0), (2, 130, 0.0) }, saved.Select(r => (r.ID, r.R_Gain, r.Lv)));
        }

        /// <summary>
        /// The meter's view of a panel: x and y move 0.001 per red / blue step (red no more past
        /// 140), Lv 1, 4 and 1 per red, green and blue step.
        /// </summary>
        static (double x, double y, double lv) Reading(byte[,] gains, int mode)
        {
            // Gains are taken relative to 128, which reads as (0.300, 0.320, 300).
            int r = gains[mode, 0] - 128, g = gains[mode, 1] - 128, b = gains[mode, 2] - 128;
            // Example: gains 140, 124, 132 give r 12, g −4, b 4, so x 0.312, y 0.316 and Lv 300 +
            // 12 − 16 + 4 = 300; red 148 gives r 20, but Math.Min keeps x at 0.312 while Lv still
            // rises.
            return (0.300 + 0.001 * Math.Min(r, 12), 0.320 - 0.001 * b, 300 + r + 4 * g + b);
        }

        /// <summary>
        /// A panel the engine drives directly: keeps the colour mode, the gains of each mode and
        /// whether it is in adjustment mode, and points the CA-410 reading at what See makes of it.
        /// </summary>
        class Panel : IAdjustController
        {
            /// <summary>
            /// One row per colour mode, holding red, green and blue.
            /// </summary>
            public byte[,] Gains = new byte[4, 3];
            /// <summary>
            /// Replaceable, so a test can give the panel a different response to its gains.
            /// </summary>
            public Func<byte[,], int, (double x, double y, double lv)> See = Reading;
            public int Mode;
            public bool Adjusting;
            public int CommandResendCount { get; set; }
            public int NormalCommandTimeout { get; set; }
            public byte CommandId { get; set; }
            public void EnterWBAdjustMode() { Adjusting = true; }
            public void LeaveWBAdjustmentMode() { Adjusting = false; }
            public void TurnWhitePatternOn() { }
            public void TurnWhitePatternOff() { }
            /// <summary>
            /// A copy, so a caller cannot change the stored gains without going through SetRGB.
            /// </summary>
            public byte[,] GetRGB() { return (byte[,])Gains.Clone(); }
            /// <summary>
            /// Switching re-sends that mode's stored gains through SetRGB, so the meter reading
            /// follows the newly shown mode.
            /// </summary>
            public void SwitchColorMode(int mode) { Mode = mode; SetRGB(Gains[mode, 0], Gains[mode, 1], Gains[mode, 2]); }
            public void CopyDataToAllSource() { }
            public void SetRGB(int r, int g, int b)
            {
                (Gains[Mode, 0], Gains[Mode, 1], Gains[Mode, 2]) = ((byte)r, (byte)g, (byte)b);
                var m = See(Gains, Mode);
                // The CA-410 reading is updated on every gain change, so the engine's next
                // measurement sees the gains it just set.
                CASDK2Ca200.SetReading(m.lv, m.x, m.y);
            }
        }

        /// <summary>
        /// A panel with these gains in every mode, shown in Normal mode, and the CA-410 opened.
        /// </summary>
        static Panel PanelAt(int r, int g, int b)
        {
            var panel = new Panel();
            for (int mode = 0; mode < 4; mode++)
                (panel.Gains[mode, 0], panel.Gains[mode, 1], panel.Gains[mode, 2]) = ((byte)r, (byte)g, (byte)b);
            panel.SwitchColorMode(ColorMode.Normal);
            MainViewInfo.ColorMeter = new Meter_CA410();
            // IsMeterOpen takes the result of opening, so a failed open shows up as a closed
            // meter.
            MainViewInfo.IsMeterOpen = MainViewInfo.ColorMeter.StartConnect_Meter();
            return panel;
        }

        [Fact]
        public void EngineGivesUpOnAnUnreachableTargetAndLeavesAdjustmentMode()
        {
            var engine = WBAutoAdjustControl.GetInstance();
            engine.ToggleWhitePatternDelay = 50;
            var panel = PanelAt(128, 128, 128);
            // x 0.320 needs red at 148, past the 140 where red stops moving x; with the Lv target
            // not Specific the engine retries without it.
            var config = new WbAdjustConfig(ColorMode.Normal, 0.320, 0.316, 290, 0.002, 5, LvMode.Percentage, LvMode.Specific)
            {
                AdjustIdList = new List<int> { 1 },
                Options = WBAutoAdjustmentOptions.None
            };
            try
            {
                // Wait with a timeout returns false instead of throwing when the run has not
                // ended, so a run that hangs fails this assertion; an exception from the run
                // arrives wrapped by Wait, which ThrowsAny accepts.
                Assert.ThrowsAny<Exception>(() => Task.Run(() => engine.BeginAdjust(panel, config)).Wait(TimeSpan.FromSeconds(30)));
                // Even though the run failed, the panel must be out of adjustment mode.
                Assert.False(panel.Adjusting);
            }
            finally
            {
                // MainViewInfo is static and shared with the other tests, so the meter is marked
                // closed whatever happened.
                MainViewInfo.IsMeterOpen = false;
            }
        }

        [Fact]
        public void StepDataAreMeasuredWhenStoredGainsLieNextToTheLowerBound()
        {
            var engine = WBAutoAdjustControl.GetInstance();
            // Red 119 reads as red 118: 0.0004 per red / blue step, cut to three decimals.
            var panel = PanelAt(118, 118, 118);
            // Set after PanelAt has switched to Normal, so the CA-410 still shows the reading for
            // red 118 until the engine next calls SetRGB.
            panel.Gains[ColorMode.Normal, 0] = 119;
            // Steps of 0.0004 in x and y and of 4 in Lv per gain step, starting from (0.290,
            // 0.330, 240) at gains 118.
            panel.See = (g, mode) => (0.290 + 0.0004 * (g[mode, 0] - 118), 0.330 - 0.0004 * (g[mode, 2] - 118), 240 + 4 * (g[mode, 1] - 118));
            // The private _device is set directly, so the step measurement runs on this panel
            // without BeginAdjust.
            typeof(WBAutoAdjustControl).GetField("_device", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(engine, panel);
            try
            {
                var run = Task.Run(() => engine.MeasureColorTemperatureDeltaData());
                Assert.True(run.Wait(TimeSpan.FromSeconds(10)), "the step data were not measured");
                // The deltas are rounded to six decimals because 0.0004 has no exact double form
                // and subtracting two readings leaves a tiny error.
                Assert.Equal((0.0004, 4.0, 0.0004), (Math.Round(run.Result.DeltaSx, 6), run.Result.DeltaLv, Math.Round(run.Result.DeltaSy, 6)));
            }
            finally
            {
                MainViewInfo.IsMeterOpen = false;
            }
        }

        [Fact]
        public void PanelThatNeverRepliesFailsTheCommand()
        {
            MainViewInfo.IsComLan = false;
            MainViewInfo.BoardType = 5;
            // Port 0 lets the system choose a free port, which is read back from LocalEndpoint;
            // the listener never accepts or answers, so no reply ever comes.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var com = ComLanViewModel.GetComLan();
            com.InitLANConfig(new List<LanDeviceModel> { new LanDeviceModel { ip = "127.0.0.1", port = ((IPEndPoint)listener.LocalEndpoint).Port } });
            var manager = WBAdjustControlManager.GetInstance();
            // A short reply timeout makes the failure come quickly; it is put back to 2000 in
            // finally because the manager is shared with the other tests.
            manager.NormalCommandTimeout = 50;
            try
            {
                Assert.True(com.SetComLan_Connect());
                Assert.ThrowsAny<Exception>(() => manager.SetRGB(128, 128, 128));
            }
            finally
            {
                manager.NormalCommandTimeout = 2000;
                com.SetComLan_DisConnect();
                listener.Stop();
            }
        }

        static byte Crc(IEnumerable<byte> bytes)
        {
            // 0xFF minus the low byte of the sum, the same rule as CalculateCRC; example: AC 04 00
            // sums to 0xB0, giving 0x4F.
            return (byte)(0xFF - (bytes.Sum(b => b) & 0xFF));
        }

        /// <summary>
        /// Plays the panels: keeps per id the colour mode and the gains of each mode, answers every
        /// AB frame with an AC acknowledgement (the gain table for 0x0B) and points the CA-410
        /// reading at the addressed panel.
        /// </summary>
        static void PlayPanels(TcpListener listener, Dictionary<int, byte[,]> panels)
        {
            // Every panel starts in colour mode 1 until a 0x01 frame changes it.
            var mode = panels.Keys.ToDictionary(id => id, id => 1);
            using (var client = listener.AcceptTcpClient())
            {
                client.NoDelay = true;
                // A Read that waits 20 seconds throws, so the peer stops if the engine stops
                // sending.
                client.ReceiveTimeout = 20000;
                var stream = client.GetStream();
                var pending = new List<byte>();
                var buffer = new byte[256];
                int n;
                // Read returns 0 once the client closes the connection, which ends the loop.
                while ((n = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    pending.AddRange(buffer.Take(n));
                    // Byte 1 of a frame is its whole length, so frames are cut out of the buffered
                    // bytes only when complete; this copes with TCP splitting or joining writes.
                    while (pending.Count >= 2 && pending.Count >= pending[1])
                    {
                        byte[] f = pending.GetRange(0, pending[1]).ToArray();
                        pending.RemoveRange(0, f.Length);
                        int id = f[2];
                        // Byte 2 is the panel id and byte 3 the command: 0x01 sets the mode from
                        // byte 4, 0x0C stores bytes 4 to 6 as the gains of the current mode.
                        if (f[3] == 0x01) mode[id] = f[4];
                        if (f[3] == 0x0C) for (int c = 0; c < 3; c++) panels[id][mode[id], c] = f[4 + c];
                        var reply = new List<byte> { 0xAC, 0x04, 0x00 };
                        // For 0x0B the reply carries all twelve gains, row by row: mode 0 red,
                        // green, blue, then mode 1, and so on.
                        if (f[3] == 0x0B) reply = new List<byte> { 0xAC, 0x0C }.Concat(panels[id].Cast<byte>()).ToList();
                        reply.Add(Crc(reply));
                        var m = Reading(panels[id], mode[id]);
                        // The reading is set before the reply is written, so when the engine sees
                        // the acknowledgement the meter already shows the new gains.
                        CASDK2Ca200.SetReading(m.lv, m.x, m.y);
                        stream.Write(reply.ToArray(), 0, reply.Count);
                    }
                }
            }
        }

        [Fact]
        public void EngineAdjustsEveryListedPanelIntoTolerance()
        {
            MainViewInfo.IsComLan = false;
            MainViewInfo.BoardType = 5;
            MainViewInfo.ColorMeter = null;
            MainViewInfo.IsMeterOpen = false;
            // As the page's view-model does, the engine exists before the meter is opened.
            var engine = WBAutoAdjustControl.GetInstance();
            engine.ToggleWhitePatternDelay = 50;
            var manager = WBAdjustControlManager.GetInstance();

            var panels = new Dictionary<int, byte[,]>();
            // Panel 2 starts at x 0.297, y 0.321 and Lv 304 by Reading, so both panels have to be
            // moved.
            foreach (var (id, r, g, b) in new[] { (1, 128, 128, 128), (2, 125, 130, 127) })
            {
                panels[id] = new byte[4, 3];
                for (int mode = 0; mode < 4; mode++)
                {
                    panels[id][mode, 0] = (byte)r;
                    panels[id][mode, 1] = (byte)g;
                    panels[id][mode, 2] = (byte)b;
                }
            }
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // The peer serves the single connection the LAN object makes, on a thread-pool thread.
            var peer = Task.Run(() => PlayPanels(listener, panels));
            var com = ComLanViewModel.GetComLan();
            com.InitLANConfig(new List<LanDeviceModel> { new LanDeviceModel { ip = "127.0.0.1", port = ((IPEndPoint)listener.LocalEndpoint).Port } });
            try
            {
                Assert.True(com.SetComLan_Connect());
                MainViewInfo.ColorMeter = new Meter_CA410();
                MainViewInfo.IsMeterOpen = MainViewInfo.ColorMeter.StartConnect_Meter();

                var config = new WbAdjustConfig(ColorMode.Normal, 0.305, 0.316, 290, 0.002, 5, LvMode.Specific, LvMode.Specific)
                {
                    AdjustIdList = new List<int> { 1, 2 },
                    Options = WBAutoAdjustmentOptions.None
                };
                // Reachable target, traced through Reading: red 133, green 123 and blue 132 give x
                // 0.305, y 0.316 and Lv 300 + 5 − 20 + 4 = 289.
                Assert.True(Task.Run(() => engine.BeginAdjust(manager, config)).Wait(TimeSpan.FromSeconds(40)), "the run did not end");

                foreach (var gains in panels.Values)
                {
                    // The gains the peer stored are checked through Reading instead of through the
                    // meter; the ranges are the targets widened by 0.002 and 5, the values passed
                    // to the config.
                    var m = Reading(gains, ColorMode.Normal);
                    Assert.InRange(m.x, 0.303, 0.307);
                    Assert.InRange(m.y, 0.314, 0.318);
                    Assert.InRange(m.lv, 285, 295);
                }
            }
            finally
            {
                // A run still going stops at its next measurement.
                MainViewInfo.IsMeterOpen = false;
                com.SetComLan_DisConnect();
                listener.Stop();
                // Disconnecting makes the peer's Read end or throw; WhenAny does not rethrow, and
                // the 5-second wait stops a peer that has not ended from holding up the test.
                Task.WhenAny(peer, Task.Delay(5000)).Wait();
            }
        }
    }
}
