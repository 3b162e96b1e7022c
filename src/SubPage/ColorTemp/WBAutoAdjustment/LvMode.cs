/*
 * Selects whether an Lv target is a percentage or a specific value.
 */
namespace Wpf_VideoWall.SubPage.ColorTemp.WBAutoAdjustment
{
    public enum LvMode
    {
        Percentage,
        Specific
    }
}
