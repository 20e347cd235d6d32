/*
 * Draws three picture-box buttons (minimize, maximize, close) and reports clicks to the host
 * through RaiseClickEvent, with an AppControlButtonsEventArgs naming the button. Each button has
 * its own enable flag. Its property setter swaps in the normal or disabled image, and every mouse
 * handler checks the flag first, so a disabled button neither changes image nor raises a click.
 * While enabled, a button cycles its images: enter shows rollover, down shows pressed, up shows
 * rollover again, and leave shows normal.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace WD_SmartWare_Upgrader.Controls
{
  public partial class AppControlButtons : UserControl
  {

    /// <summary>
    /// A user has performed a control button action.
    /// </summary>
    [Category("Action")]
    public event EventHandler<AppControlButtonsEventArgs> RaiseClickEvent;

    /// <summary>
    /// Constructor
    /// </summary>
    public AppControlButtons()
    {
      // This must run before anything touches the enable properties, because their setters write
      // to pbClose, pbMaximize and pbMinimize, which InitializeComponent creates.
      InitializeComponent();

      // By default we are enabled on all these buttons
      _closeEnable = true;
      // The fields are set directly rather than through the properties, so the normal images the
      // designer assigned are kept and already match the enabled state.
      _maximizeEnable = true;
      _minimizeEnable = true;
    }

    private bool _closeEnable;  //Start the enabled.
    [Category("Behavior")]
    public bool CloseButtonEnable
    {
      set
      {
        _closeEnable = value;

        // if false, image is of disabled state and no events will be triggered.
        pbClose.Image = value ? Properties.Resources.Close_Normal : Properties.Resources.close_disabled;
      }
      get
      {
        return _closeEnable;
      }
    }

    private bool _maximizeEnable;  //Start the enabled.
    [Category("Behavior")]
    public bool MaximizeButtonEnable
    {
      set
      {
        // Same rule as the close button: false shows the disabled image, and all maximize handlers
        // become no-ops until this is set back to true.
        _maximizeEnable = value;

        pbMaximize.Image = value ? Properties.Resources.Maximize_Normal : Properties.Resources.maximize_disabled;
      }
      get
      {
        return _maximizeEnable;
      }
    }

    private bool _minimizeEnable;  //Start the enabled.
    [Category("Behavior")]
    public bool MinimizeButtonEnable
    {
      set
      {
        _minimizeEnable = value;

        pbMinimize.Image = value ? Properties.Resources.Minimize_normal : Properties.Resources.minimize_disabled;

      }
      get
      {
        return _minimizeEnable;
      }
    }

    private void pbMaximize_Click(object sender, EventArgs e)
    {
      // A click on a disabled button is dropped here, so no event reaches subscribers.
      if(_maximizeEnable)
      {
        this.RaiseButtonClick(AppControlButtonType.Maximize);
      }
    }

    /// <summary>
    /// This control handles the picture box mouse down event for the maximize 
    /// graphic. 
    /// </summary>
    /// <param name="sender">Sender this could have been the form or a skinned control.</param>
    /// <param name="e">Mouse down event.</param>
    private void pbMaximize_MouseDown(object sender, MouseEventArgs e)
    {
      if(_maximizeEnable)
      {
        // The pressed image stays until MouseUp sets rollover, or MouseLeave sets normal if the
        // pointer moves off while held.
        pbMaximize.Image = Properties.Resources.Maximize_Pressed;
      }
    }

    private void pbMaximize_MouseEnter(object sender, EventArgs e)
    {
      if(_maximizeEnable)
      {
        pbMaximize.Image = Properties.Resources.Maximize_Rollover;
      }
    }

    private void pbMaximize_MouseLeave(object sender, EventArgs e)
    {
      if(_maximizeEnable)
      {
        pbMaximize.Image = Properties.Resources.Maximize_Normal;
      }
    }

    private void pbMaximize_MouseUp(object sender, MouseEventArgs e)
    {
      if(_maximizeEnable)
      {
        // Rollover rather than normal, because the pointer is still over the button after release.
        // A later MouseLeave restores the normal image.
        pbMaximize.Image = Properties.Resources.Maximize_Rollover;
      }
    }

    private void pbMinimize_Click(object sender, EventArgs e)
    {
      if(_minimizeEnable)
      {
        this.RaiseButtonClick(AppControlButtonType.Minimize);
      }
    }

    private void pbMinimize_MouseEnter(object sender, EventArgs e)
    {
      if(_minimizeEnable)
      {
        pbMinimize.Image = Properties.Resources.Minimize_Rollover;
      }
    }

    private void pbMinimize_MouseLeave(object sender, EventArgs e)
    {
      if(_minimizeEnable)
      {
        pbMinimize.Image = Properties.Resources.Minimize_normal;
      }
    }

    private void pbMinimize_MouseDown(object sender, MouseEventArgs e)
    {
      if(_minimizeEnable)
      {
        pbMinimize.Image = Properties.Resources.Minimize_Pressed;
      }
    }

    private void pbMinimize_MouseUp(object sender, MouseEventArgs e)
    {
      if(_minimizeEnable)
      {
        pbMinimize.Image = Properties.Resources.Minimize_Rollover;
      }
    }

    private void pbClose_Click(object sender, EventArgs e)
    {
      if(_closeEnable)
      {
        this.RaiseButtonClick(AppControlButtonType.Close);
      }
    }

    private void pbClose_MouseDown(object sender, MouseEventArgs e)
    {
      if(_closeEnable)
      {
        pbClose.Image = Properties.Resources.Close_Pressed;
      }
    }

    private void pbClose_MouseEnter(object sender, EventArgs e)
    {
      if(_closeEnable)
      {
        pbClose.Image = Properties.Resources.Close_Rollover;
      }
    }

    private void pbClose_MouseLeave(object sender, EventArgs e)
    {
      if(_closeEnable)
      {
        pbClose.Image = Properties.Resources.Close_Normal;
      }
    }

    private void pbClose_MouseUp(object sender, MouseEventArgs e)
    {
      if(_closeEnable)
      {
        pbClose.Image = Properties.Resources.Close_Rollover;
      }
    }

    /// <summary>
    /// Protected and virtual so a derived control can change how clicks are reported. Each click
    /// handler funnels its button type through here.
    /// </summary>
    protected virtual void RaiseButtonClick(AppControlButtonType buttonType)
    {
      // Copying the delegate to a local keeps the null check and the call on the same value, even
      // if a handler unsubscribes in between.
      EventHandler<AppControlButtonsEventArgs> raiseRegisterCompleteEvent = this.RaiseClickEvent;
      AppControlButtonsEventArgs e = new AppControlButtonsEventArgs(buttonType);

      // With no subscribers the args are built but the click goes unreported.
      if(raiseRegisterCompleteEvent != null)
      {
        raiseRegisterCompleteEvent(this, e);
      }
    }
  }

}
