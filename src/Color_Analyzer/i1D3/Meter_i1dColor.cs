// Stand-in for the i1Display3 colour meter: this build has no driver for the device. It opens and
// closes, and while open each measurement gives the reading a caller last set with SetReading; while
// closed it gives none.
using Wpf_VideoWall.Color_Analyzer.Color_Adjust;
using Wpf_VideoWall.Model;

namespace Wpf_VideoWall.Color_Analyzer.i1D3
{
    public class Meter_i1dColor : IColorMeter
    {
        static double InputLv, InputSx, InputSy;

        bool _open;

        /// <summary>
        /// Sets what the meter sees: the next measurement takes these values.
        /// </summary>
        public static void SetReading(double lv, double sx, double sy)
        {
            InputLv = lv;
            InputSx = sx;
            InputSy = sy;
        }

        public bool StartConnect_Meter()
        {
            _open = true;
            return true;
        }

        public bool CloseConnect_Meter()
        {
            _open = false;
            return true;
        }

        /// <summary>
        /// Returns null while closed, as the other meters do while not connected.
        /// </summary>
        public ColorMeasureData GetMeterMeasure_Data()
        {
            if (_open)
            {
                return new ColorMeasureData() { Lv = InputLv, sx = InputSx, sy = InputSy };
            }
            return null;
        }

        public bool GetMeter_Connect()
        {
            return _open;
        }
    }
}
