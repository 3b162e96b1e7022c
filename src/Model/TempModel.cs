/*
 * Bindable holder for six colour channel values, three B_ and three O_, each 128 at start. Every
 * setter goes through ViewModelBase.Set, while Id is a plain property with no Set call.
 */
using Dwl_Comment_ToolCore2._0.Model;

namespace Wpf_VideoWall.Model
{
    public class TempModel : ViewModelBase
    {
        private int b_r;
        private int b_g;
        private int b_b;
        private int o_r;
        private int o_g;
        private int o_b;
        public int Id { get; set; }        
        public int B_R
        {
            get => b_r; set
            {
                Set(ref b_r, value);
            }
        }
        public int B_G
        {
            get => b_g; set
            {
                Set(ref b_g, value);
            }
        }
        public int B_B
        {
            get => b_b; set
            {
                Set(ref b_b, value);
            }
        }
        public int O_R
        {
            get => o_r; set
            {
                Set(ref o_r, value);
            }
        }
        public int O_G
        {
            get => o_g; set
            {
                Set(ref o_g, value);
            }
        }
        public int O_B
        {
            get => o_b; set
            {
                Set(ref o_b, value);
            }
        }
        /// <summary>
        /// The constructor writes the fields directly, so Set is not called for these starting
        /// values.
        /// </summary>
        public TempModel()
        {
            b_r = 128;
            b_g = 128;
            b_b = 128;
            o_r = 128;
            o_g = 128;
            o_b = 128;
        }
    }
}
