namespace ValnoNor.Config
{
	/// <summary>
	/// Paths in the config and in Resources.
	/// </summary>
	public static class SB_Config
	{
		public const string PATH_GAME = "config/games/game";
		public const string GAME_MUSIC_FOLDER = "Audio/Music/Games/";
		public const string GAME_SOUND_FOLDER = "Audio/SFX/Games/";
		public const string VO_FOLDER_NARRATOR = "Localised/VO/Narrator/";
	}
}
