/*
 * A fixed-size dialog with a message label and one OK button; the button returns DialogResult.OK
 * and is also the accept button, so Enter closes it too.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace emlBridge
{
	/// <summary>
	/// Shown by the unregistered version after each POP3 session and after a large import.
	/// </summary>
	public sealed class PleaseRegisterForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblRegister;
		private System.Windows.Forms.Button btnClose;

		public PleaseRegisterForm()
		{
			InitializeComponent();
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.lblRegister = new System.Windows.Forms.Label();
			this.btnClose = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblRegister
			// 
			this.lblRegister.Location = new System.Drawing.Point(8, 8);
			this.lblRegister.Name = "lblRegister";
			this.lblRegister.Size = new System.Drawing.Size(280, 32);
			this.lblRegister.Text = "Please register to serve and import all of your messages.";
			// 
			// btnClose
			// 
			this.btnClose.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnClose.Location = new System.Drawing.Point(108, 48);
			this.btnClose.Name = "btnClose";
			this.btnClose.Text = "OK";
			// 
			// PleaseRegisterForm
			// 
			this.AcceptButton = this.btnClose;
			this.ClientSize = new System.Drawing.Size(296, 80);
			this.Controls.Add(this.lblRegister);
			this.Controls.Add(this.btnClose);
			this.Name = "PleaseRegisterForm";
			this.Text = "emlBridge";
			this.ResumeLayout(false);
		}
		#endregion
	}
}
