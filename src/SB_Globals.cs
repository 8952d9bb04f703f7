using ValnoNor.Data;

namespace ValnoNor
{
	/// <summary>
	/// Values shared by the whole game.
	/// </summary>
	public static class SB_Globals
	{
		/// <summary>
		/// Scene name prefixes, indexed by game id.
		/// </summary>
		public static string[] GAME_ORDER = { "SameBread", "DanceMat", "ToyTidy", "StarSymphony", "TeethClean", "Dreaming" };
		/// <summary>
		/// Game ids in the order of the main menu's buttons.
		/// </summary>
		public static int[] GAME_ORDER_IDS = { 0, 1, 2, 3, 4, 5 };

		/// <summary>
		/// Unlock codes, rows of { pack id, code }. No pack is sold here, so there is no code.
		/// </summary>
		public static string[,] PACK_CODES = new string[0, 2];

		/// <summary>
		/// Profile picture sprites, and the carousel sprite of each at the same index.
		/// </summary>
		public static string[] AVATARS = { "profile_1", "profile_2", "profile_3", "profile_4", "profile_5", "profile_6", "profile_7", "profile_8", "profile_9", "profile_10", "profile_11", "profile_12" };
		public static string[] AVATARS_CAROUSEL = { "carousel_1", "carousel_2", "carousel_3", "carousel_4", "carousel_5", "carousel_6", "carousel_7", "carousel_8", "carousel_9", "carousel_10", "carousel_11", "carousel_12" };

		public static SB_BuildPlatforms PLATFORM_ID = SB_BuildPlatforms.GooglePlay;
		public static string LOCALE_ID = "en";

		/// <summary>
		/// The config, read from its file on first use.
		/// </summary>
		public static SB_XML_Parser CONFIG_XML = new SB_XML_Parser();

		/// <summary>
		/// The scene the empty loader goes on to.
		/// </summary>
		public static string nextSceneName;
	}
}
