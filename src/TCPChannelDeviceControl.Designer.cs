namespace Tormera.Communications
{
  partial class TCPChannelDeviceControl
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

    #region Component Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.ipEditHost = new Tormera.Communications.IPEditControl();
      this.labelDeviceIdentity = new System.Windows.Forms.Label();
      this.labelPortNumber = new System.Windows.Forms.Label();
      this.numericUpDownPort = new System.Windows.Forms.NumericUpDown();
      ((System.ComponentModel.ISupportInitialize)(this.numericUpDownPort)).BeginInit();
      this.SuspendLayout();
      // 
      // ipEditHost
      // 
      this.ipEditHost.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
      this.ipEditHost.Host = "127.0.0.1";
      this.ipEditHost.Location = new System.Drawing.Point(3, 23);
      this.ipEditHost.Name = "ipEditHost";
      this.ipEditHost.Size = new System.Drawing.Size(353, 98);
      this.ipEditHost.TabIndex = 0;
      this.ipEditHost.HostChanged += new System.EventHandler(this.ipEditHost_HostChanged);
      // 
      // labelDeviceIdentity
      // 
      this.labelDeviceIdentity.AutoSize = true;
      this.labelDeviceIdentity.Location = new System.Drawing.Point(4, 4);
      this.labelDeviceIdentity.Name = "labelDeviceIdentity";
      this.labelDeviceIdentity.Size = new System.Drawing.Size(109, 13);
      this.labelDeviceIdentity.TabIndex = 1;
      this.labelDeviceIdentity.Text = "Address or hostname:";
      // 
      // labelPortNumber
      // 
      this.labelPortNumber.AutoSize = true;
      this.labelPortNumber.Location = new System.Drawing.Point(7, 128);
      this.labelPortNumber.Name = "labelPortNumber";
      this.labelPortNumber.Size = new System.Drawing.Size(69, 13);
      this.labelPortNumber.TabIndex = 2;
      this.labelPortNumber.Text = "Port Number:";
      // 
      // numericUpDownPort
      // 
      this.numericUpDownPort.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.numericUpDownPort.Location = new System.Drawing.Point(236, 126);
      this.numericUpDownPort.Maximum = new decimal(new int[] {
            65535,
            0,
            0,
            0});
      this.numericUpDownPort.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
      this.numericUpDownPort.Name = "numericUpDownPort";
      this.numericUpDownPort.Size = new System.Drawing.Size(120, 20);
      this.numericUpDownPort.TabIndex = 3;
      this.numericUpDownPort.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
      this.numericUpDownPort.ValueChanged += new System.EventHandler(this.numericUpDownPort_ValueChanged);
      this.numericUpDownPort.Enter += new System.EventHandler(this.SelectEntireContentOnEnter);
      // 
      // TCPChannelDeviceControl
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.numericUpDownPort);
      this.Controls.Add(this.labelPortNumber);
      this.Controls.Add(this.labelDeviceIdentity);
      this.Controls.Add(this.ipEditHost);
      this.Name = "TCPChannelDeviceControl";
      this.Size = new System.Drawing.Size(359, 153);
      ((System.ComponentModel.ISupportInitialize)(this.numericUpDownPort)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    #endregion

    private Tormera.Communications.IPEditControl ipEditHost;
    private System.Windows.Forms.Label labelDeviceIdentity;
    private System.Windows.Forms.Label labelPortNumber;
    private System.Windows.Forms.NumericUpDown numericUpDownPort;
  }
}
