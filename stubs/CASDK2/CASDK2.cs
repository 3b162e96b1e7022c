// Stand-in for the CA-410 colour meter SDK (CA-SDK2): only the members this program calls.
// No device is driven. Every call returns 0 when it succeeds and an error code otherwise; the
// probe reports the reading a test last gave to CASDK2Ca200.SetReading, taken at Measure().
using System;

namespace CASDK2
{
    public class CASDK2Ca200
    {
        internal const int ErrNotConnected = 1;
        internal const int ErrAlreadyConnected = 2;

        internal static double InputLv, InputSx, InputSy;

        internal bool IsConnected;
        CASDK2Ca _ca;

        /// <summary>
        /// Sets what the meter sees: the next Measure() takes these values.
        /// </summary>
        public static void SetReading(double lv, double sx, double sy)
        {
            InputLv = lv;
            InputSx = sx;
            InputSy = sy;
        }

        public int AutoConnect()
        {
            if (IsConnected)
            {
                return ErrAlreadyConnected;
            }
            IsConnected = true;
            _ca = new CASDK2Ca(this);
            return 0;
        }

        public int get_SingleCa(ref CASDK2Ca ca)
        {
            if (!IsConnected)
            {
                return ErrNotConnected;
            }
            ca = _ca;
            return 0;
        }

        public int AutoDisconnect()
        {
            if (!IsConnected)
            {
                return ErrNotConnected;
            }
            IsConnected = false;
            return 0;
        }

        public int DisconnectAll()
        {
            IsConnected = false;
            return 0;
        }
    }

    public class CASDK2Ca
    {
        readonly CASDK2Ca200 _owner;
        readonly CASDK2Probe _probe = new CASDK2Probe();
        readonly CASDK2Memory _memory;

        internal CASDK2Ca(CASDK2Ca200 owner)
        {
            _owner = owner;
            _memory = new CASDK2Memory(owner);
        }

        internal static int State(CASDK2Ca200 owner)
        {
            return owner.IsConnected ? 0 : CASDK2Ca200.ErrNotConnected;
        }

        public int get_Memory(ref CASDK2Memory memory)
        {
            memory = _memory;
            return State(_owner);
        }

        public int get_SingleProbe(ref CASDK2Probe probe)
        {
            probe = _probe;
            return State(_owner);
        }

        /// <summary>
        /// Runs no zero calibration and only reports whether the meter is connected, where CA-SDK2
        /// zero-calibrates the probe.
        /// </summary>
        public int CalZero()
        {
            return State(_owner);
        }

        public int put_DisplayProbe(string probe)
        {
            return State(_owner);
        }

        public int put_SyncMode(int mode, double intervalTime)
        {
            return State(_owner);
        }

        public int put_AveragingMode(int mode)
        {
            return State(_owner);
        }

        public int put_BrightnessUnit(int unit)
        {
            return State(_owner);
        }

        public int put_DisplayMode(int mode)
        {
            return State(_owner);
        }

        public int Measure()
        {
            int result = State(_owner);
            if (result == 0)
            {
                _probe.Lv = CASDK2Ca200.InputLv;
                _probe.sx = CASDK2Ca200.InputSx;
                _probe.sy = CASDK2Ca200.InputSy;
            }
            return result;
        }

        public int SetExeCalZeroCallback(Func<int, int> callback)
        {
            return State(_owner);
        }
    }

    public class CASDK2Memory
    {
        readonly CASDK2Ca200 _owner;

        internal CASDK2Memory(CASDK2Ca200 owner)
        {
            _owner = owner;
        }

        /// <summary>
        /// The channel number is ignored here, whereas CA-SDK2 selects that memory channel.
        /// </summary>
        public int put_ChannelNO(int channel)
        {
            return CASDK2Ca.State(_owner);
        }
    }

    public class CASDK2Probe
    {
        internal double Lv, sx, sy;

        public int get_Lv(ref double value)
        {
            value = Lv;
            return 0;
        }

        public int get_sx(ref double value)
        {
            value = sx;
            return 0;
        }

        public int get_sy(ref double value)
        {
            value = sy;
            return 0;
        }
    }

    public static class GlobalFunctions
    {
        /// <summary>
        /// The language argument is ignored and the texts are this stub's own, whereas CA-SDK2
        /// gives the message in the requested language.
        /// </summary>
        public static int CASDK2_GetLocalizedErrorMsgFromErrorCode(int language, int errorCode, ref string message)
        {
            switch (errorCode)
            {
                case CASDK2Ca200.ErrNotConnected:
                    message = "Not connected.";
                    break;
                case CASDK2Ca200.ErrAlreadyConnected:
                    message = "Already connected.";
                    break;
                default:
                    message = "Error " + errorCode + ".";
                    break;
            }
            return 0;
        }
    }
}
