/*
 * Maps null, empty or whitespace-only strings to null and returns all others unchanged.
 */
namespace ObviFen.ElreTra.IPC.Common.IpcHandlers;

public static class StringExtension
{
	public static string NullOrWhiteSpaceToNull(this string value)
	{
		if (string.IsNullOrWhiteSpace(value))
		{
			return null;
		}

		return value;
	}
}
