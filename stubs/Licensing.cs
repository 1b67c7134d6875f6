// Stand-in for the client side of the licensing kit (App.Crypto's KeyBlob and LicenseSettings,
// TrialLicenseDlg's TrialLicenseDialog). Its licence service can't be had here, so this
// stand-in always refuses: no server is reached, no time code is found, no licence is granted.

using System;
using System.Drawing;
using System.Windows.Forms;

namespace App.Crypto
{
	public sealed class LicenseSettings
	{
		// The setting that points the licence server at this machine
		public static string ServerAddress = "127.0.0.1";
	}

	public class KeyBlob
	{
		public string exCode;
		public string server;

		// The server refuses: no time code is found
		public bool findTimeCode()
		{
			return false;
		}

		// The server refuses: no licence data is found
		public void populateData()
		{
		}
	}
}

namespace TrialLicenseDlg
{
	public class TrialLicenseDialog : System.Windows.Forms.Form
	{
		public string ProgramName;
		public string PurchaseURL;
		public App.Crypto.KeyBlob license;
		public Icon ProgramIcon;
		public bool isoktocontinue = false;

		public TrialLicenseDialog()
		{
			this.Load += new System.EventHandler(this.TrialLicenseDialog_Load);
		}

		private void TrialLicenseDialog_Load(object sender, System.EventArgs e)
		{
			Label Message = new Label();
			Message.Location = new Point(8, 8);
			Message.Size = new Size(300, 40);
			Message.Text = "No licence was granted for " + ProgramName + ".\r\n" + PurchaseURL;
			Button Close = new Button();
			Close.Location = new Point(120, 56);
			Close.Text = "Close";
			Close.DialogResult = DialogResult.Cancel;
			this.Text = ProgramName;
			this.Icon = ProgramIcon;
			this.ClientSize = new Size(316, 88);
			this.Controls.Add(Message);
			this.Controls.Add(Close);
			this.AcceptButton = Close;
		}
	}
}
