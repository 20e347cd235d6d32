/*
 * A 15x15 image-only close control that implements IButtonControl, so a form can hold it as an
 * accept or cancel button. The designer part creates the picture box and wires its mouse events.
 * The handlers here swap its image between the normal, rollover and pressed bitmaps while the
 * control is enabled. PerformClick raises the control's own Click event, and DialogResult holds
 * the result value for a form to read.
 */
namespace WD_SmartWare_Upgrader.Controls
{
  using System;
  using System.ComponentModel;
  using System.Drawing;
  using System.Windows.Forms;

  using WD_SmartWare_Upgrader.Properties;


  #region CloseButton Class

  public partial class CloseButton : UserControl, IButtonControl
  {
    #region CloseButton
    
    public CloseButton()
    {
      // This must run first so pictureBox1 exists before any handler can touch it.
      this.InitializeComponent();

      this._dr = DialogResult.None;
      this._isDefault = false;
    } // CloseButton

    #endregion // CloseButton

    #region Methods

    #region EventHandlers

    private void pictureBox1_MouseEnter( object sender, EventArgs e )
    {
      // A disabled control keeps whatever image it already shows; the leave and press handlers use
      // the same check.
      if ( this.Enabled )
      {
        this.pictureBox1.Image = Resources.Close_Rollover;
      } // if
    } // pictureBox1_MouseEnter

    private void pictureBox1_MouseLeave( object sender, EventArgs e )
    {
      if ( this.Enabled )
      {
        this.pictureBox1.Image = Resources.Close_Normal;
      } // if
    } // pictureBox1_MouseLeave

    private void pictureBox1_MouseDown( object sender, MouseEventArgs e )
    {
      if ( this.Enabled )
      {
        this.pictureBox1.Image = Resources.Close_Pressed;
      } // if
    } // pictureBox1_MouseDown

    #endregion // EventHandlers

    public void NotifyDefault( bool value )
    {
      if ( this._isDefault != value )
      {
        this._isDefault = value;
      } // if
    } // NotifyDefault

    public void PerformClick()
    {
      // CanSelect is false while the control or a parent is hidden or disabled, so a programmatic
      // click is then ignored.
      if ( this.CanSelect )
      {
        this.OnClick( EventArgs.Empty );
      } // if
    } // PerformClick

    #endregion // Methods

    #region Properties

    [Category( "Behavior" )]
    public DialogResult DialogResult
    {
      get
      {
        return this._dr;
      }
      set
      {
        // Undefined values are dropped without error: assigning (DialogResult)99 keeps the
        // previous value.
        if ( Enum.IsDefined( typeof( DialogResult ), value ) )
        {
          this._dr = value;
        } // if
      }
    } // DialogResult

    #endregion // Properties

    #region Attributes

    private DialogResult _dr;
    private bool _isDefault;

    #endregion
  } // CloseButton

  #endregion CloseButton Class

} // WD_SmartWare_Upgrader.Controls

internal class resFinder { }
