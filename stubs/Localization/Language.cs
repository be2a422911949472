// Stand-in for the Localization plugin's Language: no language sheets ship with the game, so no key has an entry
// and Get answers the key itself.
public static class Language
{
	public static bool Has(string key, string sheetTitle) { return false; }

	public static string Get(string key, string sheetTitle) { return key; }
}
