/*
 * Holds serial port settings: the port name, baud rate and data bits, plus the selected index for
 * each setting's choice list.
 */
namespace Wpf_VideoWall.Model
{
    public class ComConfigModel
    {
        public string ComName { get; set; }
        public int BaudRate { get; set; }
        public int DataBit { get; set; }
        public int ComIndex { get; set; }
        public int BaudRateIndex { get; set; }
        public int ParityIndex { get; set; }
        public int DataBitIndex { get; set; }
        public int StopBitIndex { get; set; }
        public ComConfigModel()
        {            
            // A new instance starts at baud index 4, 9600 baud and 8 data bits; the other indexes
            // start at 0 and ComName at null.
            BaudRateIndex = 4;
            BaudRate = 9600;
            DataBit = 8;
        }
    }
}
