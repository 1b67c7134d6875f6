// Stand-in for Dart PowerTCP's SegmentedStream: a stream over another stream that ByteUtil
// parses, searches and splits. It reads ahead in blocks; UnreadLength is what it holds of that.

using System;
using System.IO;

namespace Dart.PowerTCP.Sockets
{
	public class SegmentedStream : Stream
	{
		private const int BLOCKSIZE = 4096;

		private Stream m_Stream;
		private byte[] m_Ahead = new byte[0];
		private int m_AheadPos = 0;

		public SegmentedStream(Stream stream)
		{
			m_Stream = stream;
		}

		// Bytes read ahead from the inner stream and not yet copied into a caller's buffer
		public long UnreadLength
		{
			get { return m_Ahead.Length - m_AheadPos; }
		}

		// Writes Source[Offset, Offset+Count) with every Find replaced by Replace
		public void Parse(byte[] Source, byte[] Find, byte[] Replace, int Offset, int Count)
		{
			DropAhead();
			int End = Offset + Count;
			int i = Offset;
			while (i < End)
			{
				if (Find.Length > 0 && i + Find.Length <= End && Matches(Source, i, Find))
				{
					m_Stream.Write(Replace, 0, Replace.Length);
					i += Find.Length;
				}
				else
				{
					m_Stream.WriteByte(Source[i]);
					i++;
				}
			}
		}

		// Frees the read-ahead room that holds no unread bytes
		public void TrimExcess()
		{
			byte[] Rest = new byte[UnreadLength];
			Array.Copy(m_Ahead, m_AheadPos, Rest, 0, Rest.Length);
			m_Ahead = Rest;
			m_AheadPos = 0;
		}

		// Copies into Buffer up to and through Token. Found: returns the count with the token.
		// Not found: copies all that is left and returns that count less (Token.Length - 1).
		public int ReadTo(byte[] Buffer, byte[] Token, ref bool Found)
		{
			int Count = 0;
			Found = false;
			while (!Found && (UnreadLength > 0 || FillAhead()))
			{
				Buffer[Count++] = m_Ahead[m_AheadPos++];
				Found = Count >= Token.Length && Matches(Buffer, Count - Token.Length, Token);
			}
			if (Found)
				return Count;
			return Count - (Token.Length - 1);
		}

		// Hands over what was read ahead first, then reads on until Count bytes or the end
		public override int Read(byte[] buffer, int offset, int count)
		{
			int n = (int)Math.Min(count, UnreadLength);
			Array.Copy(m_Ahead, m_AheadPos, buffer, offset, n);
			m_AheadPos += n;
			int More = 1;
			while (n < count && More > 0)
			{
				More = m_Stream.Read(buffer, offset + n, count - n);
				n += More;
			}
			return n;
		}

		public override long Seek(long offset, SeekOrigin origin)
		{
			DropAhead();
			return m_Stream.Seek(offset, origin);
		}

		public override long Position
		{
			get { return m_Stream.Position; }
			set
			{
				DropAhead();
				m_Stream.Position = value;
			}
		}

		public override long Length
		{
			get { return m_Stream.Length; }
		}

		public override bool CanRead { get { return m_Stream.CanRead; } }
		public override bool CanSeek { get { return m_Stream.CanSeek; } }
		public override bool CanWrite { get { return m_Stream.CanWrite; } }

		public override void Flush()
		{
			m_Stream.Flush();
		}

		public override void SetLength(long value)
		{
			DropAhead();
			m_Stream.SetLength(value);
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			DropAhead();
			m_Stream.Write(buffer, offset, count);
		}

		private bool FillAhead()
		{
			byte[] Block = new byte[BLOCKSIZE];
			int n = m_Stream.Read(Block, 0, Block.Length);
			m_Ahead = new byte[n];
			Array.Copy(Block, m_Ahead, n);
			m_AheadPos = 0;
			return n > 0;
		}

		// Puts the inner stream back where the caller stands before it moves or writes
		private void DropAhead()
		{
			if (UnreadLength > 0)
				m_Stream.Position -= UnreadLength;
			m_Ahead = new byte[0];
			m_AheadPos = 0;
		}

		private static bool Matches(byte[] Bytes, int Index, byte[] Token)
		{
			for (int i = 0; i < Token.Length; i++)
				if (Bytes[Index + i] != Token[i])
					return false;
			return true;
		}
	}
}

