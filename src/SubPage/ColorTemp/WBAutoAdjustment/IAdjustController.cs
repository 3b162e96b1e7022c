/*
 * Contract for driving a display through white-balance adjustment: enter the mode, show a white
 * pattern, read or set RGB, then leave the mode.
 */
namespace Wpf_VideoWall.SubPage.ColorTemp.WBAutoAdjustment
{
    public interface IAdjustController
    {
        int CommandResendCount { get; set; }
        int NormalCommandTimeout { get; set; }
        byte CommandId { get; set; }
        void EnterWBAdjustMode();
        void LeaveWBAdjustmentMode();
        void TurnWhitePatternOn();
        void TurnWhitePatternOff();
        byte[,] GetRGB();
        void SwitchColorMode(int targetColorMode);
        void CopyDataToAllSource();
        void SetRGB(int r, int g, int b);
    }
}
