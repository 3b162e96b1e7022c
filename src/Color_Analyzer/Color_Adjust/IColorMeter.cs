/*
 * Contract for a color meter that connects, disconnects, reports its link state and returns
 * measurements.
 */
using Wpf_VideoWall.Model;

namespace Wpf_VideoWall.Color_Analyzer.Color_Adjust
{
   public interface IColorMeter
    {
        bool StartConnect_Meter();

        bool CloseConnect_Meter();

        ColorMeasureData GetMeterMeasure_Data();

        bool GetMeter_Connect();
    }
}
