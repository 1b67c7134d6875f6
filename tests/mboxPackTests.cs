/*
 * Runs mboxPack modally as Form1's import does, from a temporary folder into a new mbox file. It
 * then checks the mbox text, the log and the status bar. ShowDialog returns OK only after packing
 * on Shown has finished, so the mbox can be read at once.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Xunit;

public class mboxPackTests
{
	string Folder = Helpers.NewFolder();
	StatusBar Status = new StatusBar();

	// As Form1's import calls it; returns the mbox
	string Pack(bool Registered, string LogFileName)
	{
		string Mbox = Path.Combine(Helpers.NewFolder(), "12300");
		// Limit is 25, and the last argument is the text an unregistered run leaves in the status
		// bar.
		mboxPack.mboxPack Packer = new mboxPack.mboxPack(LogFileName, Folder, Mbox, Mbox, Status, 25, Registered, "6626", "12530");
		Assert.Equal(DialogResult.OK, Packer.ShowDialog());
		return File.ReadAllText(Mbox);
	}

	[Fact]
	public void PacksEachMessageAfterAFromLineWithItsFromLinesQuoted()
	{
		File.WriteAllText(Path.Combine(Folder, "a.eml"), "From me\r\nSubject: a\r\n\r\nFrom here on\r\nbye");
		Helpers.WriteEml(Folder, "b.eml", "second\r\n");
		File.WriteAllText(Path.Combine(Folder, "c.txt"), "not a message");
		string LogFileName = Path.Combine(Folder, "import.log");
		string Mbox = Pack(true, LogFileName);

		string[] Messages = Regex.Split(Mbox, "^From - [A-Z][a-z]{2} [A-Z][a-z]{2} \\d\\d \\d\\d:\\d\\d:\\d\\d \\d{4}\r\n", RegexOptions.Multiline);
		// The split leaves an empty first piece, then each message with its From lines quoted, a
		// CRLF added where it ended mid-line, and the blank separator.
		Assert.Equal(new string[] { "", ">From me\r\nSubject: a\r\n\r\n>From here on\r\nbye\r\n\r\n", "Subject: b.eml\r\n\r\nsecond\r\n\r\n" }, Messages);
		// Two packed files give two log lines, and c.txt is never read.
		Assert.Equal(2, File.ReadAllLines(LogFileName).Length);
	}

	[Fact]
	public void UnregisteredPacksTheFirstTwentyFiveAndSaysSo()
	{
		for (int i = 0; i < 30; i++)
			Helpers.WriteEml(Folder, i.ToString("00") + ".eml", "x");
		string Mbox = Pack(false, StringTable.GetString(2178));
		Assert.Equal(25, Regex.Matches(Mbox, "^From - ", RegexOptions.Multiline).Count);
		Assert.Contains("Subject: 24.eml", Mbox);
		Assert.Equal("12530", Status.Text);
		// No file appears under the name that turns logging off.
		Assert.False(File.Exists(StringTable.GetString(2178)));
	}
}
