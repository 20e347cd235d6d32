/*
 * Declares four button display states and the three window-control button kinds as plain
 * enumerations.
 */
namespace WD_SmartWare_Upgrader.Controls
{
    // *************************************************************************
    public enum BtnState
    {
        Inactive,
        Normal,
        MouseOver,
        Pushed,
    }

    public enum AppControlButtonType { Close, Maximize, Minimize };
}
