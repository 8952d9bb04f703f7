namespace ValnoNor.Config
{
	/// <summary>
	/// Names shared by scenes: config attributes, scene config keys, popup types and animation states.
	/// </summary>
	public static class SB_Constants
	{
		public const string ID = "id";
		public const string GAME_ID = "gameId";
		public const string SKILL_LEVEL = "skillLevel";
		public const string OUTRO = "Outro";
		public const int POPUP_GAME_HELP = ValnoNor.Popups.SB_PopupType.GAME_HELP;
	}
}
