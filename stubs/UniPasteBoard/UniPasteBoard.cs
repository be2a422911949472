// Stand-in for the UniPasteBoard plugin: the system clipboard is a string held in memory.
public static class UniPasteBoard
{
	static string clipBoard = string.Empty;

	public static void SetClipBoardString(string text) { clipBoard = text ?? string.Empty; }

	public static string GetClipBoardString() { return clipBoard; }
}
