/*
 * Holds the dance game's fixed id and help prefab, plus a static config handed between scene
 * starts.
 */
using ValnoNor.Data;

namespace ValnoNor.Games.DanceMat
{
	public class GameConfig
	{
		public const string HELP_POPUP_RESOURCE_NAME = "Games/DanceMat/DanceMat_GameHelp_Prefab";
		public const int GAME_ID = 1;
		public static int NUMBER_OF_PLAYS = 0;
		public static KeyValueObject USER_SCENE_CONFIG_OBJECT = null;
	}
}
