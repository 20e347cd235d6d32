namespace WD_SmartWare_Upgrader.Controls
{
  using System;
  using System.ComponentModel;
  using System.Drawing;
  using System.Windows.Forms;

  using WD_SmartWare_Upgrader.Properties;


  public partial class CloseButton : UserControl, IButtonControl
  {
    #region Methods

    protected override void Dispose( bool disposing )
    {
      if ( disposing && ( this.components != null ) )
      {
        this.components.Dispose();
      } // if

      base.Dispose( disposing );
    } // Dispose

    private void InitializeComponent()
    {
      this.pictureBox1 = new PictureBox();
      ( (ISupportInitialize)this.pictureBox1 ).BeginInit();
      this.SuspendLayout();

      this.pictureBox1.Image = Resources.Close_Normal;
      this.pictureBox1.Location = new Point( 0, 0 );
      this.pictureBox1.Name = "pictureBox1";
      this.pictureBox1.Size = new Size( 15, 15 );
      this.pictureBox1.SizeMode = PictureBoxSizeMode.AutoSize;
      this.pictureBox1.TabIndex = 0;
      this.pictureBox1.TabStop = false;
      this.pictureBox1.MouseLeave += new EventHandler( this.pictureBox1_MouseLeave );
      this.pictureBox1.MouseDown += new MouseEventHandler( this.pictureBox1_MouseDown );
      this.pictureBox1.MouseEnter += new EventHandler( this.pictureBox1_MouseEnter );

      this.AutoScaleDimensions = new SizeF( 6F, 13F );
      this.AutoScaleMode = AutoScaleMode.Font;
      this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
      this.Controls.Add( this.pictureBox1 );
      this.Name = "CloseButton";
      this.Size = new Size( 15, 15 );
      ( (ISupportInitialize)this.pictureBox1 ).EndInit();
      this.ResumeLayout( false );
      this.PerformLayout();
    } // InitializeComponent

    #endregion // Methods

    #region Attributes

    private IContainer components = null;

    private PictureBox pictureBox1;

    #endregion
  } // CloseButton

} // WD_SmartWare_Upgrader.Controls
