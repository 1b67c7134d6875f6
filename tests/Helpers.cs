using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using emlBridge;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

static class Helpers
{
	const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

	// Form1 as Main has it once the licence check has passed; registered only to reach a registered part
	public static Form1 NewForm(bool registered)
	{
		Form1 Form = new Form1();
		typeof(Form1).GetField("xbitwise", Private).SetValue(Form, registered);
		return Form;
	}

	public static T Get<T>(object Owner, string Name)
	{
		return (T)Owner.GetType().GetField(Name, Private).GetValue(Owner);
	}

	public static void Set(object Owner, string Name, object Value)
	{
		Owner.GetType().GetField(Name, Private).SetValue(Owner, Value);
	}

	// Runs one of the form's event handlers as its control would
	public static void Call(object Owner, string Handler)
	{
		Owner.GetType().GetMethod(Handler, Private).Invoke(Owner, new object[] { Owner, EventArgs.Empty });
		Application.DoEvents();
	}

	public static int FreePort()
	{
		TcpListener Probe = new TcpListener(IPAddress.Loopback, 0);
		Probe.Start();
		int Port = ((IPEndPoint)Probe.LocalEndpoint).Port;
		Probe.Stop();
		return Port;
	}

	public static string NewFolder()
	{
		string Folder = Path.Combine(Path.GetTempPath(), "emlBridgeTest" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(Folder);
		return Folder;
	}

	public static void WriteEml(string Folder, string Name, string Body)
	{
		File.WriteAllText(Path.Combine(Folder, Name), "Subject: " + Name + "\r\n\r\n" + Body);
	}

	// One POP3 session on a loopback port: the commands, then QUIT; returns all the server sent
	public static string Pop3(int Port, params string[] Commands)
	{
		TcpClient Client = new TcpClient("127.0.0.1", Port);
		Client.ReceiveTimeout = 10000;
		NetworkStream Stream = Client.GetStream();
		byte[] Sent = Encoding.ASCII.GetBytes(string.Join("\r\n", Commands) + "\r\nQUIT\r\n");
		Stream.Write(Sent, 0, Sent.Length);
		string Received = new StreamReader(Stream, Encoding.ASCII).ReadToEnd();
		Client.Close();
		return Received;
	}
}
