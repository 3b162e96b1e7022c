// Stand-in for the i1Display3 colour meter: this build has no driver for the device, so the meter
// never opens and gives no readings.
using Wpf_VideoWall.Color_Analyzer.Color_Adjust;
using Wpf_VideoWall.Model;

namespace Wpf_VideoWall.Color_Analyzer.i1D3
{
    public class Meter_i1dColor : IColorMeter
    {
        public bool StartConnect_Meter()
        {
            return false;
        }

        public bool CloseConnect_Meter()
        {
            return true;
        }

        /// <summary>
        /// Returns null, as the other meters do while not connected.
        /// </summary>
        public ColorMeasureData GetMeterMeasure_Data()
        {
            return null;
        }

        public bool GetMeter_Connect()
        {
            return false;
        }
    }
}
