#region

using System;
using System.Windows.Forms;

#endregion

namespace Tormera.Communications.Gui
{
    partial class DialUpNetworkDeviceControl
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
            this.components = new System.ComponentModel.Container();
            this.radioButtonPredefined = new System.Windows.Forms.RadioButton();
            this.radioButtonPhoneNumber = new System.Windows.Forms.RadioButton();
            this.netdial = new nsoftware.IPWorks.Netdial(this.components);
            this.comboBoxConnections = new System.Windows.Forms.ComboBox();
            this.textBoxNumber = new System.Windows.Forms.TextBox();
            this.textBoxUser = new System.Windows.Forms.TextBox();
            this.textBoxPassword = new System.Windows.Forms.TextBox();
            this.labelUser = new System.Windows.Forms.Label();
            this.labelPassword = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // radioButtonPredefined
            // 
            this.radioButtonPredefined.AutoSize = true;
            this.radioButtonPredefined.Location = new System.Drawing.Point(5, 93);
            this.radioButtonPredefined.Name = "radioButtonPredefined";
            this.radioButtonPredefined.Size = new System.Drawing.Size(155, 17);
            this.radioButtonPredefined.TabIndex = 6;
            this.radioButtonPredefined.Text = "Predefined Dial-Up network";
            this.radioButtonPredefined.UseVisualStyleBackColor = true;
            this.radioButtonPredefined.CheckedChanged += new System.EventHandler(this.radioButtonPredefined_CheckedChanged);
            // 
            // radioButtonPhoneNumber
            // 
            this.radioButtonPhoneNumber.AutoSize = true;
            this.radioButtonPhoneNumber.Checked = true;
            this.radioButtonPhoneNumber.Location = new System.Drawing.Point(5, 12);
            this.radioButtonPhoneNumber.Name = "radioButtonPhoneNumber";
            this.radioButtonPhoneNumber.Size = new System.Drawing.Size(142, 17);
            this.radioButtonPhoneNumber.TabIndex = 0;
            this.radioButtonPhoneNumber.TabStop = true;
            this.radioButtonPhoneNumber.Text = "Specified \'phone number";
            this.radioButtonPhoneNumber.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.radioButtonPhoneNumber.UseVisualStyleBackColor = true;
            this.radioButtonPhoneNumber.CheckedChanged += new System.EventHandler(this.radioButtonPredefined_CheckedChanged);
            // 
            // netdial
            // 
            this.netdial.About = "";
            this.netdial.EntryDeviceType = "modem";
            this.netdial.InvokeThrough = null;
            // 
            // comboBoxConnections
            // 
            this.comboBoxConnections.Enabled = false;
            this.comboBoxConnections.FormattingEnabled = true;
            this.comboBoxConnections.Location = new System.Drawing.Point(165, 89);
            this.comboBoxConnections.Name = "comboBoxConnections";
            this.comboBoxConnections.Size = new System.Drawing.Size(159, 21);
            this.comboBoxConnections.TabIndex = 7;
            this.comboBoxConnections.TextChanged += new System.EventHandler(this.comboBoxConnections_TextChanged);
            // 
            // textBoxNumber
            // 
            this.textBoxNumber.Location = new System.Drawing.Point(165, 11);
            this.textBoxNumber.Name = "textBoxNumber";
            this.textBoxNumber.Size = new System.Drawing.Size(159, 20);
            this.textBoxNumber.TabIndex = 1;
            // 
            // textBoxUser
            // 
            this.textBoxUser.Location = new System.Drawing.Point(165, 37);
            this.textBoxUser.Name = "textBoxUser";
            this.textBoxUser.Size = new System.Drawing.Size(159, 20);
            this.textBoxUser.TabIndex = 3;
            // 
            // textBoxPassword
            // 
            this.textBoxPassword.Location = new System.Drawing.Point(165, 63);
            this.textBoxPassword.Name = "textBoxPassword";
            this.textBoxPassword.Size = new System.Drawing.Size(159, 20);
            this.textBoxPassword.TabIndex = 5;
            this.textBoxPassword.UseSystemPasswordChar = true;
            // 
            // labelUser
            // 
            this.labelUser.Location = new System.Drawing.Point(5, 37);
            this.labelUser.Name = "labelUser";
            this.labelUser.Size = new System.Drawing.Size(142, 16);
            this.labelUser.TabIndex = 2;
            this.labelUser.Text = "User";
            this.labelUser.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // labelPassword
            // 
            this.labelPassword.Location = new System.Drawing.Point(5, 66);
            this.labelPassword.Name = "labelPassword";
            this.labelPassword.Size = new System.Drawing.Size(142, 13);
            this.labelPassword.TabIndex = 4;
            this.labelPassword.Text = "Password";
            this.labelPassword.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // DialUpNetworkDeviceControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.labelPassword);
            this.Controls.Add(this.labelUser);
            this.Controls.Add(this.textBoxPassword);
            this.Controls.Add(this.textBoxUser);
            this.Controls.Add(this.textBoxNumber);
            this.Controls.Add(this.comboBoxConnections);
            this.Controls.Add(this.radioButtonPhoneNumber);
            this.Controls.Add(this.radioButtonPredefined);
            this.Name = "DialUpNetworkDeviceControl";
            this.Size = new System.Drawing.Size(329, 117);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private RadioButton radioButtonPredefined;
        private RadioButton radioButtonPhoneNumber;
        private nsoftware.IPWorks.Netdial netdial;
        private ComboBox comboBoxConnections;
        private TextBox textBoxNumber;
        private TextBox textBoxUser;
        private TextBox textBoxPassword;
        private Label labelUser;
        private Label labelPassword;
    }
}
