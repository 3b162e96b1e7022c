/*
 * Bit flags for the white-balance auto adjustment; each value is a distinct power of two, so
 * options combine with bitwise OR.
 */
using System;

namespace Wpf_VideoWall.SubPage.ColorTemp.WBAutoAdjustment
{
    [Flags]
    public enum WBAutoAdjustmentOptions
    {
        None = 0,
        RegardlessOfLv = 1,
        DisableColorTemperatureDeltaDataValidation = 2,
        CheckPanelLv = 4,
        OptimizeGGain = 8
    }
}
