namespace WD_SmartWare_Upgrader.Controls
{
  partial class AppControlButtons
  {
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.pbClose = new System.Windows.Forms.PictureBox();
      this.pbMaximize = new System.Windows.Forms.PictureBox();
      this.pbMinimize = new System.Windows.Forms.PictureBox();
      ((System.ComponentModel.ISupportInitialize)(this.pbClose)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.pbMaximize)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.pbMinimize)).BeginInit();
      this.SuspendLayout();
      // 
      // pbClose
      // 
      this.pbClose.BackColor = System.Drawing.Color.Transparent;
      this.pbClose.Image = global::WD_SmartWare_Upgrader.Properties.Resources.Close_Normal;
      this.pbClose.Location = new System.Drawing.Point(34, 0);
      this.pbClose.Margin = new System.Windows.Forms.Padding(0);
      this.pbClose.Name = "pbClose";
      this.pbClose.Size = new System.Drawing.Size(15, 15);
      this.pbClose.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
      this.pbClose.TabIndex = 16;
      this.pbClose.TabStop = false;
      this.pbClose.MouseLeave += new System.EventHandler(this.pbClose_MouseLeave);
      this.pbClose.Click += new System.EventHandler(this.pbClose_Click);
      this.pbClose.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pbClose_MouseDown);
      this.pbClose.MouseUp += new System.Windows.Forms.MouseEventHandler(this.pbClose_MouseUp);
      this.pbClose.MouseEnter += new System.EventHandler(this.pbClose_MouseEnter);
      // 
      // pbMaximize
      // 
      this.pbMaximize.BackColor = System.Drawing.Color.Transparent;
      this.pbMaximize.Image = global::WD_SmartWare_Upgrader.Properties.Resources.Maximize_Normal;
      this.pbMaximize.Location = new System.Drawing.Point(17, 0);
      this.pbMaximize.Margin = new System.Windows.Forms.Padding(0);
      this.pbMaximize.Name = "pbMaximize";
      this.pbMaximize.Size = new System.Drawing.Size(15, 15);
      this.pbMaximize.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
      this.pbMaximize.TabIndex = 15;
      this.pbMaximize.TabStop = false;
      this.pbMaximize.MouseLeave += new System.EventHandler(this.pbMaximize_MouseLeave);
      this.pbMaximize.Click += new System.EventHandler(this.pbMaximize_Click);
      this.pbMaximize.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pbMaximize_MouseDown);
      this.pbMaximize.MouseUp += new System.Windows.Forms.MouseEventHandler(this.pbMaximize_MouseUp);
      this.pbMaximize.MouseEnter += new System.EventHandler(this.pbMaximize_MouseEnter);
      // 
      // pbMinimize
      // 
      this.pbMinimize.BackColor = System.Drawing.Color.Transparent;
      this.pbMinimize.Image = global::WD_SmartWare_Upgrader.Properties.Resources.Minimize_normal;
      this.pbMinimize.Location = new System.Drawing.Point(0, 0);
      this.pbMinimize.Margin = new System.Windows.Forms.Padding(0);
      this.pbMinimize.Name = "pbMinimize";
      this.pbMinimize.Size = new System.Drawing.Size(15, 15);
      this.pbMinimize.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
      this.pbMinimize.TabIndex = 14;
      this.pbMinimize.TabStop = false;
      this.pbMinimize.MouseLeave += new System.EventHandler(this.pbMinimize_MouseLeave);
      this.pbMinimize.Click += new System.EventHandler(this.pbMinimize_Click);
      this.pbMinimize.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pbMinimize_MouseDown);
      this.pbMinimize.MouseUp += new System.Windows.Forms.MouseEventHandler(this.pbMinimize_MouseUp);
      this.pbMinimize.MouseEnter += new System.EventHandler(this.pbMinimize_MouseEnter);
      // 
      // AppControlButtons
      // 
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
      this.BackColor = System.Drawing.Color.Transparent;
      this.Controls.Add(this.pbClose);
      this.Controls.Add(this.pbMaximize);
      this.Controls.Add(this.pbMinimize);
      this.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
      this.Name = "AppControlButtons";
      this.Size = new System.Drawing.Size(49, 15);
      ((System.ComponentModel.ISupportInitialize)(this.pbClose)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.pbMaximize)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.pbMinimize)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    #endregion

    private System.Windows.Forms.PictureBox pbClose;
    private System.Windows.Forms.PictureBox pbMaximize;
    private System.Windows.Forms.PictureBox pbMinimize;

  }
}
