using System;
using System.Windows.Forms;

namespace WD_SmartWare_Upgrader.Controls
{
  /// <summary>
  /// Carries which button was clicked; it is set in the constructor and cannot be changed
  /// afterwards.
  /// </summary>
  public class AppControlButtonsEventArgs : System.EventArgs
  {
    private AppControlButtonType _buttonType;
    /// <summary>
    /// Constructor. An AppControlButton event has been raised.
    /// </summary>
    /// <param name="buttonType">The button that was clicked.</param>
    public AppControlButtonsEventArgs(AppControlButtonType buttonType)
    {
      _buttonType = buttonType;
    }

    /// <summary>
    /// Get the status of this event. 
    /// </summary>
    public AppControlButtonType Button
    {
      get { return _buttonType; }
    }
  }

}
