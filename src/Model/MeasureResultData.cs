/*
 * Holds one measured result made of three RGB gains and three measured doubles; each bindable
 * property keeps a backing field and is written through the base class's Set.
 */
using Dwl_Comment_ToolCore2._0.Model;

namespace Wpf_VideoWall.Model
{
    public class MeasureResultData : ViewModelBase
    {
        /// <summary>
        /// ID is a plain auto-property and does not go through Set like the others.
        /// </summary>
        public int ID { get; set; }
        /// <summary>
        /// The gains start at 128, while Lv, Sx and Sy start at 0.
        /// </summary>
        private int _R_Gain=128;
        public int R_Gain
        {
            get => _R_Gain;
            set => Set(ref _R_Gain, value);
        }

        private int _G_Gain= 128;
        public int G_Gain
        {
            get => _G_Gain;
            set => Set(ref _G_Gain, value);
        }

        private int _B_Gain= 128;
        public int B_Gain
        {
            get => _B_Gain;
            set => Set(ref _B_Gain, value);
        }

        private double _Lv;
        public double Lv
        {
            get => _Lv;
            set => Set(ref _Lv, value);
        }

        private double _Sx;
        public double Sx
        {
            get => _Sx;
            set => Set(ref _Sx, value);
        }

        private double _Sy;
        public double Sy
        {
            get => _Sy;
            set => Set(ref _Sy, value);
        }

    }
}
