// Stand-in for Dart PowerTCP's sockets component (Dart.PowerTCP.Sockets), which can't be had here:
// the members the program calls, over System.Net.Sockets. Dart.PowerTCP.Mail is only imported.

using System;
using System.ComponentModel;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Dart.PowerTCP.Sockets
{
	public delegate void ConnectionEventHandler(object sender, ConnectionEventArgs e);

	public class ConnectionEventArgs : EventArgs
	{
		private Tcp m_Tcp;

		public ConnectionEventArgs(Tcp tcp)
		{
			m_Tcp = tcp;
		}

		public Tcp Tcp
		{
			get { return m_Tcp; }
		}
	}

	// What one Write sent
	public class Segment
	{
		public byte[] Buffer;
		public int Offset;
		public int Count;

		public Segment(byte[] buffer, int offset, int count)
		{
			Buffer = buffer;
			Offset = offset;
			Count = count;
		}
	}

	// One client's connection
	public class Tcp
	{
		private Socket m_Socket;
		private bool m_Closed = false;

		public Tcp(Socket socket)
		{
			m_Socket = socket;
		}

		public bool IsConnected
		{
			get { return !m_Closed && m_Socket.Connected; }
		}

		// Blocks for the client's next line: its bytes through the line feed, or what is left when the client closes
		public byte[] GetByteLine()
		{
			System.IO.MemoryStream Line = new System.IO.MemoryStream();
			byte[] One = new byte[1];
			while (m_Socket.Receive(One, 0, 1, SocketFlags.None) == 1)
			{
				Line.WriteByte(One[0]);
				if (One[0] == 10)
					return Line.ToArray();
			}
			m_Closed = true;
			return Line.ToArray();
		}

		public Segment Write(byte[] buffer, int offset, int count, SocketFlags flags)
		{
			int Sent = 0;
			while (Sent < count)
				Sent += m_Socket.Send(buffer, offset + Sent, count - Sent, flags);
			return new Segment(buffer, offset, Sent);
		}

		public void Close()
		{
			m_Closed = true;
			m_Socket.Close();
		}
	}

	// Listens on a port and raises Connection for each client, on a thread of its own
	public class Server : Component
	{
		private TcpListener m_Listener = null;
		private object m_OwnerControl;
		private int m_PollingInterval;

		public event ConnectionEventHandler Connection;

		public Server()
		{
		}

		public Server(IContainer container)
		{
			container.Add(this);
		}

		public object OwnerControl
		{
			get { return m_OwnerControl; }
			set { m_OwnerControl = value; }
		}

		public int PollingInterval
		{
			get { return m_PollingInterval; }
			set { m_PollingInterval = value; }
		}

		public bool Active
		{
			get { return m_Listener != null; }
		}

		public void Listen(int port)
		{
			Listen(IPAddress.Any, port);
		}

		public void Listen(string address, int port)
		{
			Listen(IPAddress.Parse(address), port);
		}

		private void Listen(IPAddress address, int port)
		{
			TcpListener Listener = new TcpListener(address, port);
			Listener.Start();
			m_Listener = Listener;
			Thread Accepter = new Thread(new ParameterizedThreadStart(Accept));
			Accepter.IsBackground = true;
			Accepter.Start(Listener);
		}

		public void Close()
		{
			if (m_Listener != null)
				m_Listener.Stop();
			m_Listener = null;
		}

		private void Accept(object listener)
		{
			try
			{
				while (true)
				{
					Socket Client = ((TcpListener)listener).AcceptSocket();
					Thread Handler = new Thread(new ParameterizedThreadStart(Serve));
					Handler.IsBackground = true;
					Handler.Start(Client);
				}
			}
			catch (Exception)
			{
				// the listener was stopped, perhaps before this thread began
			}
		}

		private void Serve(object client)
		{
			Socket Client = (Socket)client;
			try
			{
				if (Connection != null)
					Connection(this, new ConnectionEventArgs(new Tcp(Client)));
			}
			finally
			{
				Client.Close();
			}
		}
	}
}

namespace Dart.PowerTCP.Mail
{
}
