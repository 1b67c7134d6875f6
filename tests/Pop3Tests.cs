/*
 * Each test starts a loopback Server whose Connection handler builds a Connection from the test's
 * fields and runs Execute, then plays one POP3 session through Helpers.Pop3. xUnit creates a new
 * instance for each test, so each one gets its own temporary folder. A test may change
 * AllowDelete, Registered, IncludeSubFolders or LogFileName between sessions, because the handler
 * reads them anew on each connection.
 */
using System;
using System.IO;
using Dart.PowerTCP.Sockets;
using Xunit;

// Connection's rules, joined as Form1.server1_Connection joins it: the Server's Connection event builds a Connection
public class Pop3Tests
{
	string Folder = Helpers.NewFolder();
	/// <summary>
	/// This is the same name that mboxPack's RecordToLog skips, and
	/// CommandsAreLoggedOnlyToARealLogFile expects no file under it.
	/// </summary>
	string LogFileName = StringTable.GetString(2178);
	bool AllowDelete = false;
	bool Registered = true;
	bool IncludeSubFolders = false;

	string Session(params string[] Commands)
	{
		int Port = Helpers.FreePort();
		Server Pop = new Server();
		Pop.Connection += new ConnectionEventHandler(Pop_Connection);
		Pop.Listen("127.0.0.1", Port);
		try
		{
			return Helpers.Pop3(Port, Commands);
		}
		finally
		{
			// Closing in finally frees the port even when the session throws.
			Pop.Close();
		}
	}

	void Pop_Connection(object sender, ConnectionEventArgs e)
	{
		new Connection(e.Tcp, Folder, "*.eml", LogFileName, AllowDelete, false, Registered, IncludeSubFolders, 110, null).Execute();
	}

	[Fact]
	public void ListUidlAndTopAnswerForOneAndForAll()
	{
		Helpers.WriteEml(Folder, "a.eml", "one\r\ntwo\r\nthree\r\n");
		Helpers.WriteEml(Folder, "b.eml", "ONE\r\nTWO\r\nTHREE\r\n");
		string Reply = Session("LIST", "LIST 2", "UIDL", "UIDL 1", "TOP 1 2", "TOP 2 0");
		// Each file is "Subject: a.eml" (14 bytes), two CRLFs (4) and the 17-byte body, so 35
		// octets each and 70 for both.
		Assert.Contains("+OK 2 messages (70 octets)\r\n1 35\r\n2 35\r\n.\r\n+OK 2 35\r\n", Reply);
		string UidA = new PopMessage(Path.Combine(Folder, "a.eml")).Uid;
		string UidB = new PopMessage(Path.Combine(Folder, "b.eml")).Uid;
		// A UID must be 1 to 70 printable ASCII characters other than space; the hex MD5 is 32.
		Assert.Matches("^[\\x21-\\x7e]{1,70}$", UidA);
		Assert.NotEqual(UidA, UidB);
		// The order of the files is not pinned, so either UID is accepted at each position.
		Assert.Matches("\r\n1 (" + UidA + "|" + UidB + ")\r\n2 (" + UidA + "|" + UidB + ")\r\n.\r\n\\+OK 1 (" + UidA + "|" + UidB + ")\r\n", Reply);
		// TOP 1 2 gives the header, the blank line and two body lines; TOP 2 0 gives only the
		// header and the blank line.
		Assert.Matches("\\+OK 1 35 octets\r\nSubject: .\\.eml\r\n\r\n(one|ONE)\r\n(two|TWO)\r\n\\.\r\n", Reply);
		Assert.Matches("\\+OK 2 35 octets\r\nSubject: .\\.eml\r\n\r\n\\.\r\n", Reply);
	}

	[Fact]
	public void BadCommandsAndNumbersGetErr()
	{
		Helpers.WriteEml(Folder, "a.eml", "x");
		string Reply = Session("NOOP", "USER", "RETR", "RETR 2", "LIST 2", "TOP 1", "DELE 9", "UIDL 2");
		// Splitting gives one more piece than there are matches, so eight "-ERR" means every one
		// of the eight commands was refused.
		Assert.Equal(8, Reply.Split(new string[] { "-ERR" }, StringSplitOptions.None).Length - 1);
	}

	[Fact]
	public void RsetAndQuitDeleteTheMarkedFilesOnlyWhenDeletingIsAllowed()
	{
		Helpers.WriteEml(Folder, "a.eml", "x");
		Helpers.WriteEml(Folder, "b.eml", "y");
		Session("STAT", "DELE 1", "RSET");
		Assert.True(File.Exists(Path.Combine(Folder, "a.eml")));

		AllowDelete = true;
		string Reply = Session("STAT", "DELE 1", "DELE 1", "LIST 1", "RETR 1", "RSET");
		// After the first DELE marks message 1, a second DELE, LIST 1 and RETR 1 on it are each
		// refused.
		Assert.Contains("+OK\r\n-ERR\r\n-ERR\r\n-ERR\r\n", Reply);
		// Even after RSET, the marked file is gone once the session ends, leaving one file.
		Assert.Single(Directory.GetFiles(Folder));

		// Message 1 of the new session is the remaining file, so DELE and then QUIT empty the
		// folder.
		Assert.Contains("+OK\r\n+OK Signing off", Session("DELE 1"));
		Assert.Empty(Directory.GetFiles(Folder));
	}

	[Fact]
	public void RetrAndTopDoubleTheDotThatStartsALine()
	{
		Helpers.WriteEml(Folder, "a.eml", "one\r\n.\r\n..two\r\n");
		string Reply = Session("RETR 1", "TOP 1 2");
		// A line starting with a dot gets one more dot; the file's own final CRLF plus the added
		// one leave an empty line before the terminator.
		Assert.Contains("\r\n\r\none\r\n..\r\n...two\r\n\r\n.\r\n", Reply);
		// TOP stops after the second body line, the doubled dot, without its line end, so the
		// terminator's CRLF follows it.
		Assert.Contains("\r\n\r\none\r\n..\r\n.\r\n+OK Signing off", Reply);
	}

	[Fact]
	public void UnregisteredServesTwentySixFiles()
	{
		for (int i = 0; i < 30; i++)
			Helpers.WriteEml(Folder, i + ".eml", "x");
		Registered = false;
		// With thirty files, an unregistered STAT counts 26.
		Assert.Contains("+OK 26 ", Session("STAT"));
	}

	[Fact]
	public void SubfoldersAreServedWhenTheSwitchIsOn()
	{
		Helpers.WriteEml(Folder, "a.eml", "x");
		Directory.CreateDirectory(Path.Combine(Folder, "sub"));
		Helpers.WriteEml(Path.Combine(Folder, "sub"), "b.eml", "y");
		// Without the switch, the file in sub is not counted.
		Assert.Contains("+OK 1 ", Session("STAT"));
		IncludeSubFolders = true;
		Assert.Contains("+OK 2 ", Session("STAT"));
	}

	[Fact]
	public void CommandsAreLoggedOnlyToARealLogFile()
	{
		Session("USER me");
		Assert.False(File.Exists(LogFileName));

		LogFileName = Path.Combine(Folder, "pop.log");
		Session("USER me from 192.168.1.20");
		string Log = File.ReadAllText(LogFileName);
		// The dotted address in the command is written to the log as x.x.x.x.
		Assert.Contains("Recv: USER me from x.x.x.x", Log);
		Assert.Contains("Quit", Log);
	}
}
