//////////////////////////////////////////////////////////////////
// Miscellaneous Useful Byte Manipulation Functions
//////////////////////////////////////////////////////////////////

using System;
using System.Collections;
using System.Text;
using System.IO;
using Dart.PowerTCP.Sockets;

public sealed class ByteUtil
{
	public ByteUtil()
	{
	}

	// Simple Byte Replace (Parse) using segmentedstreams to avoid memory allocation problems
	public static byte[] ByteReplace(byte[] Source, byte[] Find, byte[] Replace)
	{
		SegmentedStream Stream = new SegmentedStream(new MemoryStream());
		Stream.Parse(Source, Find, Replace, 0, Source.Length);
		Stream.TrimExcess();
		Stream.Seek(0, System.IO.SeekOrigin.Begin);
		byte[] Fixed = new byte[Stream.Length];
		Stream.Read(Fixed, 0, Fixed.Length);
		return Fixed;
    }
    // Byte ByteReplace overloads for bytes/string, string/string arguments
	public static byte[] ByteReplace(byte[] Bytes, string Find, string Replace)
	{
		byte[] bFind = new ASCIIEncoding().GetBytes(Find);
		byte[] bReplace = new ASCIIEncoding().GetBytes(Replace);
		return ByteReplace(Bytes, bFind, bReplace);
	}

	public static string ByteReplace(string Source, string Find, string Replace)
	{
		byte[] bFind = new ASCIIEncoding().GetBytes(Find);
		byte[] bReplace = new ASCIIEncoding().GetBytes(Replace);
        byte[] bSource = new ASCIIEncoding().GetBytes(Source);
		return Encoding.ASCII.GetString(ByteReplace(bSource, bFind, bReplace));
	}

	// Splits byte arrays by a token, returns an arraylist of resulting byte arrays
	public static ArrayList ByteSplit(byte[] Source, byte[] Token, int Limit)
	{
		byte[] Scratch = new byte[Source.Length];
		System.IO.MemoryStream SubData;
		ArrayList Parts = null;
		SegmentedStream Stream = new SegmentedStream(new MemoryStream(Source));
		bool Found = true;

		// Bad params yield to error response
		if (Limit == 0)
			return Parts;

		// Skip if Token is ""
		if (Limit == 1 || Token.Length == 0)
		{
			Parts = new ArrayList();
			Parts.Add(Source);
			return Parts;
		}

		// All tokens, limit it by the length of Parts
		if (Limit < 0)
			Limit = Source.Length;

		Parts = new ArrayList();
		do
		{
			// Read a byte into our Scratch buffer
			int iRead = Stream.ReadTo(Scratch, Token, ref Found);

			// Copy data, stripping any matched tokens from our read
			if (Found == true)
                SubData = new System.IO.MemoryStream(Scratch, 0, iRead - Token.Length);
			else
                SubData = new System.IO.MemoryStream(Scratch, 0, iRead + (Token.Length - 1));

			Parts.Add(SubData.ToArray());

			// Check our limit before reading more
			if (Parts.Count == Limit - 1)
			{
				// Limit reached, copy the remainder of the data as the last part
                Stream.Position = Stream.Position - Stream.UnreadLength;
				if (Stream.Position != Stream.Length)
				{
					// Just copy what's left
					long RemLen = Stream.Length - Stream.Position;
					Stream.TrimExcess();
					byte[] Rem = new byte[RemLen];
					Stream.Read(Rem, 0, Rem.Length);
					Parts.Add(Rem);
				}
				Found = false;
			}
		} while (Found == true);
		return Parts;
    }
    // Byte-split overloads for arguments of string/byte, bytes/string, and string/string
	public static ArrayList ByteSplit(byte[] Source, string Token, int Limit)
	{
		byte[] bToken = new ASCIIEncoding().GetBytes(Token);
		return ByteSplit(Source, bToken, Limit);
	}

	public static string[] ByteSplit(string Source, string Token, int Limit)
	{
		byte[] bToken = new ASCIIEncoding().GetBytes(Token);
		byte[] bSource = new ASCIIEncoding().GetBytes(Source);
		ArrayList Response = ByteSplit(bSource, bToken, Limit);
		if (Response == null)
			return null;
		string[] Parts = new string[Response.Count];
		for (int i = 0; i < Parts.Length; i++)
			Parts[i] = Encoding.ASCII.GetString((byte[])Response[i]);
        return Parts;
    }

    // Concatenates bytes after destination bytes
    // Supports byte/byte and byte/string pair arguments
	public static byte[] ByteCat(byte[] Destination, byte[] Source)
	{
		byte[] Response = new byte[Destination.Length + Source.Length];
		Array.Copy(Destination, Response, Destination.Length);
		Array.Copy(Source, 0, Response, Destination.Length, Source.Length);
		return Response;
    }

	public static byte[] ByteCat(byte[] Destination, string Source)
	{
		byte[] Response = new byte[Destination.Length + Source.Length];
		Array.Copy(Destination, Response, Destination.Length);
		Array.Copy(new ASCIIEncoding().GetBytes(Source), 0, Response, Destination.Length, Source.Length);
		return Response;
	}

	// Overload for converting strings into a byte array
	public static byte[] GetAsciiBytes(string Data)
	{
		return new ASCIIEncoding().GetBytes(Data);
	}

	// Returns a 0-based index of the first occurance of Token in Bytes
	public static long ByteFind(byte[] Bytes, byte[] Token)
	{
        bool bFound = false;

		// Wrap the input bytes in a segmentedstream for the parse function
		SegmentedStream stm = new SegmentedStream(new MemoryStream(Bytes));

		// Get the index of the first occurance
		long Index = stm.ReadTo(Bytes, Token, ref bFound);

		// Return the index of the first occurance, or -1
		if (bFound == false) return -1;
		return Index - Token.Length;
    }
    // Wrapper method for string/bytes mix
	public static long ByteFind(byte[] Bytes, string Token)
	{
		byte[] btmp = new ASCIIEncoding().GetBytes(Token);
		return ByteFind(Bytes, btmp);
	}

	// Returns Bytes as a byte array up to the specified FIRST (1... is first) occurance Token.
	// Use Count to get the SECOND (1... is first) occurance of Token in Bytes and so on.
	// Returns null if Count is below 1 or the Token is empty.
	public static byte[] BytesUpToToken(byte[] Bytes, string Token, long Count)
	{
		byte[] Scratch = new byte[Bytes.Length];
		SegmentedStream Stm = new SegmentedStream(new MemoryStream(Bytes));
        bool bFound = true;
        int iRead = 0;

		if ((Count < 1) || (Token.Length == 0))
			return null;

		for (; (bFound && (Count > 0)); Count--)
        {
			iRead += Stm.ReadTo(Scratch, GetAsciiBytes(Token), ref bFound);
        }

		// If not found, returns what we read anyway
		return ByteTrunc(Bytes, iRead);
	}

    // Simple byte manipulation function to truncate on byte array to a new array
	public static byte[] ByteTrunc(byte[] Bytes, long Count)
	{
		byte[] Response = new byte[Count];
        Array.Copy(Bytes, Response, Response.Length);
		return Response;
	}
}
