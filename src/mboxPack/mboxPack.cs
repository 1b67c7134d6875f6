/*
 * Appends the .eml files of a folder, in sorted order, to an mbox file as soon as the form is
 * shown, then sets DialogResult.OK so a modal ShowDialog returns. Pack runs on the UI thread,
 * naming each file in the caller's status bar and logging it through RecordToLog. When xbitwise is
 * false only the first Limit files are packed and LimitText is left in the status bar.
 */
using System;
using System.IO;
using System.Globalization;
using System.Windows.Forms;

namespace mboxPack
{
	/// <summary>
	/// Packs the eml files of a folder into a Thunderbird mbox file once shown, then closes itself.
	/// </summary>
	public sealed class mboxPack : System.Windows.Forms.Form
	{
		private string LogFileName;
		private string InputFolder;
		private string MboxPath;
		private System.Windows.Forms.StatusBar statusBar1;
		private int Limit;
		private bool xbitwise;
		private string LimitText;

		public mboxPack(string LogFileName, string InputFolder, string MboxPath, string OutputPath,
			System.Windows.Forms.StatusBar statusBar1, int Limit, bool xbitwise, string Title, string LimitText)
		{
			// Form1 hands the same path as MboxPath and OutputPath
			this.LogFileName = LogFileName;
			this.InputFolder = InputFolder;
			this.MboxPath = MboxPath;
			this.statusBar1 = statusBar1;
			this.Limit = Limit;
			this.xbitwise = xbitwise;
			this.LimitText = LimitText;
			this.Text = Title;
			this.ClientSize = new System.Drawing.Size(240, 40);
			this.Shown += new System.EventHandler(this.mboxPack_Shown);
		}

		private void mboxPack_Shown(object sender, System.EventArgs e)
		{
			Pack();
			this.DialogResult = DialogResult.OK;
		}

		// Appends each message after a "From - <date>" line, its "From " lines quoted, and a blank line
		private void Pack()
		{
			string[] Files = Directory.GetFiles(InputFolder, "*.eml");
			Array.Sort(Files);
			// With 30 files and a Limit of 25, a run with xbitwise false packs Files[0] through
			// Files[24].
			int Count = xbitwise ? Files.Length : Math.Min(Files.Length, Limit);
			// Append mode creates the mbox if it is absent and keeps earlier contents, so repeated
			// imports add to one file; the finally closes it even if a read fails.
			FileStream Mbox = new FileStream(MboxPath, FileMode.Append);
			try
			{
				for (int i = 0; i < Count; i++)
				{
					statusBar1.Text = Path.GetFileName(Files[i]);
					byte[] Message = ByteUtil.ByteReplace(File.ReadAllBytes(Files[i]), "\nFrom ", "\n>From ");
					// Replacing only "\nFrom " misses a message whose very first line starts with
					// "From ", so that case gets its ">" here.
					if (ByteUtil.ByteFind(Message, "From ") == 0)
						Message = ByteUtil.ByteCat(ByteUtil.GetAsciiBytes(">"), Message);
					// A message ending mid-line gets a CRLF so the blank separator line added
					// below sits on its own line.
					if ((Message.Length > 0) && (Message[Message.Length - 1] != 10))
						Message = ByteUtil.ByteCat(Message, "\r\n");
					// The invariant culture keeps day and month names in English on any locale.
					Message = ByteUtil.ByteCat(ByteUtil.GetAsciiBytes("From - " + DateTime.Now.ToString("ddd MMM dd HH:mm:ss yyyy", CultureInfo.InvariantCulture) + "\r\n"), Message);
					Message = ByteUtil.ByteCat(Message, "\r\n");
					Mbox.Write(Message, 0, Message.Length);
					RecordToLog("mboxPack - Packed " + Files[i]);
				}
			}
			finally
			{
				Mbox.Close();
			}
			if (!xbitwise)
				statusBar1.Text = LimitText;
		}

		private void RecordToLog(string outline)
		{
			// An empty name or the StringTable text for 2178 turns logging off; any other name is
			// opened for append on every call.
			if (LogFileName == string.Empty || LogFileName == StringTable.GetString(2178))
				return;
			StreamWriter sw = new StreamWriter(LogFileName, true);
			sw.WriteLine(outline);
			sw.Close();
		}
	}
}
