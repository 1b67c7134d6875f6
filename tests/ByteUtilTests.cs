/*
 * Checks ByteUtil's split, replace, find, truncate and concatenate helpers on ASCII bytes and
 * strings, including edge inputs such as a zero split limit, an empty separator and inputs several
 * thousand bytes long.
 */
using System.Collections;
using System.Text;
using Xunit;

public class ByteUtilTests
{
	static byte[] Bytes(string Text)
	{
		return Encoding.ASCII.GetBytes(Text);
	}

	[Fact]
	public void SplitHonoursEachKindOfLimit()
	{
		// A limit of 0 gives null rather than an empty list.
		Assert.Null(ByteUtil.ByteSplit(Bytes("a,b"), ",", 0));
		// Limit 1 returns the whole input, 2 splits at the first separator only, and -1 splits at
		// every one.
		Assert.Equal(new string[] { "a,b,c" }, ByteUtil.ByteSplit("a,b,c", ",", 1));
		Assert.Equal(new string[] { "a", "b,c" }, ByteUtil.ByteSplit("a,b,c", ",", 2));
		Assert.Equal(new string[] { "a", "b", "c" }, ByteUtil.ByteSplit("a,b,c", ",", -1));
		// A trailing separator yields a final empty part, and a limit of 25, above the part count,
		// changes nothing.
		Assert.Equal(new string[] { "ab", "cd", "" }, ByteUtil.ByteSplit("ab\r\ncd\r\n", "\r\n", 25));
		// An empty separator leaves the input whole as the first part.
		ArrayList Parts = ByteUtil.ByteSplit(Bytes("x"), "", 5);
		Assert.Equal(Bytes("x"), (byte[])Parts[0]);
		string Long = new string('z', 5000) + ",end";
		Assert.Equal(new string[] { new string('z', 5000), "end" }, ByteUtil.ByteSplit(Long, ",", 5));
	}

	[Fact]
	public void ReplaceAndCatBuildTheRightBytes()
	{
		Assert.Equal("a--b--", ByteUtil.ByteReplace("a\r\nb\r\n", "\r\n", "--"));
		Assert.Equal(Bytes("xyy"), ByteUtil.ByteReplace(Bytes("xy"), Bytes("y"), Bytes("yy")));
		string Long = new string('q', 9000);
		// An empty replacement removes the match.
		Assert.Equal(Long, ByteUtil.ByteReplace(Long + "!", "!", ""));
		Assert.Equal(Bytes("ab"), ByteUtil.ByteCat(Bytes("a"), "b"));
	}

	[Fact]
	public void FindAndUpToTokenCountFromTheStart()
	{
		Assert.Equal(3, ByteUtil.ByteFind(Bytes("abc\r\ndef\r\n"), "\r\n"));
		Assert.Equal(0, ByteUtil.ByteFind(Bytes("From x"), "From "));
		Assert.Equal(-1, ByteUtil.ByteFind(Bytes("abc"), "\r\n"));
		// Count 2 keeps the bytes through the second CRLF; count 0 gives null.
		Assert.Equal(Bytes("a\r\nb\r\n"), ByteUtil.BytesUpToToken(Bytes("a\r\nb\r\nc\r\n"), "\r\n", 2));
		Assert.Null(ByteUtil.BytesUpToToken(Bytes("a"), "\r\n", 0));
		Assert.Equal(Bytes("ab"), ByteUtil.ByteTrunc(Bytes("abc"), 2));
	}
}
