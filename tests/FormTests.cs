/*
 * Drives Form1 without a user by reading its private fields and invoking its private handlers
 * through Helpers. The tests cover the unregistered defaults, the red input-folder text, starting
 * and stopping the POP3 service, the log file, the tray menu, auto-run and File Exit. Registered
 * forms listen on a free port with the localhost-only option off, and Helpers.Pop3 talks to them
 * over loopback.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Dart.PowerTCP.Sockets;
using emlBridge;
using Xunit;

public class FormTests
{
	// A registered copy with "Localhost only" off listens on every address at a free port
	static Form1 RegisteredOnFreePort(out int Port)
	{
		Form1 Form = Helpers.NewForm(true);
		Port = Helpers.FreePort();
		Helpers.Get<CheckBox>(Form, "chkLocalHost").Checked = false;
		Helpers.Get<TextBox>(Form, "txtPort").Text = Port.ToString();
		return Form;
	}

	[Fact]
	public void OpensUnregisteredWithOptionsLocked()
	{
		Form1 Form = Helpers.NewForm(false);
		Form.Show();
		// DoEvents lets queued messages such as Shown run before the checks.
		Application.DoEvents();
		Assert.True(Helpers.Get<CheckBox>(Form, "chkLocalHost").Checked);
		Assert.True(Helpers.Get<CheckBox>(Form, "chkReReadMessages").Checked);
		Assert.False(Helpers.Get<CheckBox>(Form, "chkIncludeSubFolders").Checked);
		Assert.False(Helpers.Get<CheckBox>(Form, "chkAllowDelete").Checked);
		foreach (string Name in new string[] { "chkLocalHost", "chkReReadMessages", "chkIncludeSubFolders", "chkAllowDelete" })
			Assert.False(Helpers.Get<CheckBox>(Form, Name).Enabled);
		Assert.True(Helpers.Get<MenuItem>(Form, "menuItem3").Visible);
		Assert.Equal("6249", Helpers.Get<TextBox>(Form, "txtPort").Text);
		Form.Close();
	}

	[Fact]
	public void InputFolderTextIsRedWhileTheFolderIsMissing()
	{
		Form1 Form = Helpers.NewForm(false);
		Form.Show();
		TextBox Input = Helpers.Get<TextBox>(Form, "txtInputFolder");
		// A freshly made folder exists, so the text is black; appending "missing" names a path
		// that does not, turning it red.
		Input.Text = Helpers.NewFolder();
		Assert.Equal(Color.Black, Input.ForeColor);
		Input.Text = Input.Text + "missing";
		Assert.Equal(Color.Red, Input.ForeColor);
		Form.Close();
	}

	[Fact]
	public void StartServiceServesTheInputFolderOverPop3()
	{
		int Port;
		Form1 Form = RegisteredOnFreePort(out Port);
		Form.Show();
		string Folder = Helpers.NewFolder();
		Helpers.WriteEml(Folder, "a.eml", "hello");
		// skip.txt does not match the *.eml filter, so STAT must report one message.
		File.WriteAllText(Path.Combine(Folder, "skip.txt"), "not a message");
		Helpers.Get<TextBox>(Form, "txtInputFolder").Text = Folder;
		Helpers.Get<TextBox>(Form, "txtFilter").Text = "*.eml";
		Helpers.Call(Form, "btnStartService_Click");
		Assert.True(Helpers.Get<Server>(Form, "server1").Active);
		Assert.Equal("7940", Helpers.Get<Label>(Form, "lblStatus").Text);

		string Reply = Helpers.Pop3(Port, "USER me", "PASS pw", "STAT", "RETR 1");
		Assert.StartsWith("+OK", Reply);
		// STAT answers with the count and the total octets, here a.eml's byte length on disk.
		Assert.Contains("+OK 1 " + new FileInfo(Path.Combine(Folder, "a.eml")).Length + "\r\n", Reply);
		// WriteEml leaves "hello" without a line end, so RETR adds a CRLF before the terminating
		// dot.
		Assert.Contains("Subject: a.eml\r\n\r\nhello\r\n.\r\n", Reply);
		// Helpers.Pop3 always ends with QUIT, so the last reply is the sign-off.
		Assert.EndsWith("+OK Signing off\r\n", Reply);

		// A second click on the same button stops the server.
		Helpers.Call(Form, "btnStartService_Click");
		Assert.False(Helpers.Get<Server>(Form, "server1").Active);
		Form.Close();
	}

	[Fact]
	public void LogFileGetsStartStopSettingsAndCommands()
	{
		int Port;
		Form1 Form = RegisteredOnFreePort(out Port);
		Form.Show();
		string LogFolder = Path.Combine(Helpers.NewFolder(), "logs");
		Helpers.Get<CheckBox>(Form, "chkTurnLogOn").Checked = true;
		Helpers.Get<TextBox>(Form, "txtLogLocation").Text = LogFolder;
		Helpers.Get<TextBox>(Form, "txtInputFolder").Text = Helpers.NewFolder();
		Helpers.Call(Form, "btnStartService_Click");
		Helpers.Pop3(Port, "STAT");
		Helpers.Call(Form, "btnStartService_Click");
		Form.Close();

		// The log folder did not exist beforehand; starting the service with logging on creates
		// it.
		Assert.True(Directory.Exists(LogFolder));
		// The log file's path is the folder text with "8547" appended directly, with no separator
		// added.
		string Log = File.ReadAllText(LogFolder + "8547");
		// Carriage returns are stripped so "11010" is found ending a line whether the log uses
		// CRLF or LF.
		Assert.Contains("11010\n", Log.Replace("\r", ""));
		// The port number follows "11355" directly in the log.
		Assert.Contains("11355" + Port, Log);
		Assert.Contains("Recv: STAT", Log);
		Assert.Contains("10979", Log);
	}

	[Fact]
	public void HiddenToTheTrayItsMenuRestoresStartsStopsAndExits()
	{
		int Port;
		Form1 Form = RegisteredOnFreePort(out Port);
		Form.Show();
		// menuItem8 hides the window and shows the tray icon; menuItem9 and a double-click on the
		// icon each bring the window back in the Normal state.
		Helpers.Call(Form, "menuItem8_Click");
		Assert.False(Form.Visible);
		Assert.True(Helpers.Get<NotifyIcon>(Form, "notifyIcon1").Visible);

		Helpers.Call(Form, "menuItem9_Click");
		Assert.True(Form.Visible);
		Assert.Equal(FormWindowState.Normal, Form.WindowState);
		Assert.False(Helpers.Get<NotifyIcon>(Form, "notifyIcon1").Visible);

		Helpers.Call(Form, "menuItem8_Click");
		Helpers.Call(Form, "notifyIcon1_DoubleClick");
		Assert.True(Form.Visible);

		// From the tray menu menuItem11 starts and menuItem10 stops the service, and menuItem15
		// disposes the form.
		Helpers.Call(Form, "menuItem11_Click");
		Assert.True(Helpers.Get<Server>(Form, "server1").Active);
		Helpers.Call(Form, "menuItem10_Click");
		Assert.False(Helpers.Get<Server>(Form, "server1").Active);
		Helpers.Call(Form, "menuItem15_Click");
		Assert.True(Form.IsDisposed);
	}

	[Fact]
	public void AutoRunHidesToTheTrayThenStartsTheService()
	{
		int Port;
		Form1 Form = RegisteredOnFreePort(out Port);
		// DoAutoRun is set before Show, so the shown form goes straight to the tray and starts
		// listening.
		Helpers.Set(Form, "DoAutoRun", true);
		Form.Show();
		Application.DoEvents();
		Assert.False(Form.Visible);
		Assert.True(Helpers.Get<NotifyIcon>(Form, "notifyIcon1").Visible);
		Assert.True(Helpers.Get<Server>(Form, "server1").Active);
		// NOOP gets an +OK reply only if the server already accepts connections.
		Assert.StartsWith("+OK", Helpers.Pop3(Port, "NOOP"));
		Form.Close();
	}

	[Fact]
	public void FileExitClosesTheWindow()
	{
		Form1 Form = Helpers.NewForm(false);
		Form.Show();
		Helpers.Call(Form, "menuItem7_Click");
		Assert.True(Form.IsDisposed);
	}
}
