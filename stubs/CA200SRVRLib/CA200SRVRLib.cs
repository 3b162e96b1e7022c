// Stand-in for the CA-310 colour meter COM library (CA200SRVRLib): only the members this program
// calls. No device is driven. Calls on a meter that is not connected or not in remote mode throw,
// as the COM calls do; the probe reports the reading a test last gave to Ca200Class.SetReading,
// taken at Measure().
using System;

namespace CA200SRVRLib
{
    public interface ICa200
    {
        void AutoConnect();
        ICas Cas { get; }
    }

    public interface ICas
    {
        ICa get_ItemOfNumber(object number);
    }

    public interface ICa
    {
        int RemoteMode { get; set; }
        void Measure(int displayAvg);
        IProbe SingleProbe { get; }
        IMemory Memory { get; }
        void SetAnalogRange(float rangeX, float rangeY);
        int DisplayMode { get; set; }
    }

    public interface IProbe
    {
        float sx { get; }
        float sy { get; }
        float Lv { get; }
    }

    public interface IMemory
    {
        int ChannelNO { get; set; }
        void SetChannelID(string id);
        string ChannelID { get; }
    }

    public class Ca200Class : ICa200, ICas
    {
        internal static float InputLv, InputSx, InputSy;

        readonly CaClass _ca;

        public Ca200Class()
        {
            _ca = new CaClass(this);
        }

        internal bool IsConnected;

        /// <summary>
        /// Sets what the meter sees: the next Measure() takes these values.
        /// </summary>
        public static void SetReading(double lv, double sx, double sy)
        {
            InputLv = (float)lv;
            InputSx = (float)sx;
            InputSy = (float)sy;
        }

        public void AutoConnect()
        {
            IsConnected = true;
            _ca.RemoteMode = 1;
        }

        public ICas Cas
        {
            get { return this; }
        }

        public ICa get_ItemOfNumber(object number)
        {
            if (Convert.ToInt32(number) != 1)
            {
                throw new ArgumentOutOfRangeException(nameof(number));
            }
            return _ca;
        }
    }

    class CaClass : ICa, IProbe, IMemory
    {
        readonly Ca200Class _owner;
        int _remoteMode;
        int _displayMode;
        int _channelNO;
        string _channelID = "";

        public CaClass(Ca200Class owner)
        {
            _owner = owner;
        }

        void Check(bool needRemote)
        {
            if (!_owner.IsConnected)
            {
                throw new InvalidOperationException("CA is not connected.");
            }
            if (needRemote && _remoteMode != 1)
            {
                throw new InvalidOperationException("CA is not in remote mode.");
            }
        }

        public int RemoteMode
        {
            get { return _remoteMode; }
            set
            {
                Check(false);
                _remoteMode = value;
            }
        }

        public void Measure(int displayAvg)
        {
            Check(true);
            sx = Ca200Class.InputSx;
            sy = Ca200Class.InputSy;
            Lv = Ca200Class.InputLv;
        }

        public IProbe SingleProbe
        {
            get { return this; }
        }

        public IMemory Memory
        {
            get { return this; }
        }

        public void SetAnalogRange(float rangeX, float rangeY)
        {
            // Only checks connection and remote mode and keeps neither range, whereas the library
            // sets the meter's analog display range.
            Check(true);
        }

        public int DisplayMode
        {
            get { return _displayMode; }
            set
            {
                Check(true);
                _displayMode = value;
            }
        }

        public float sx { get; private set; }

        public float sy { get; private set; }

        public float Lv { get; private set; }

        public int ChannelNO
        {
            get { return _channelNO; }
            set
            {
                Check(true);
                _channelNO = value;
            }
        }

        public void SetChannelID(string id)
        {
            Check(true);
            _channelID = id;
        }

        public string ChannelID
        {
            get { return _channelID; }
        }
    }
}
