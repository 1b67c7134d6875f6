// Stand-in for the program's hidden string table. The real texts are not in this repository;
// GetString gives back the id's own digits, so GetString(4390) returns "4390".
public sealed class StringTable
{
	public static string GetString(int id)
	{
		return id.ToString();
	}
}
