/*
 * Star Symphony's constants, game id 3 and the help prefab path, plus static state.
 * StarSymphonyGame stores a pending scene config on gatingSuccess and takes it back at its next
 * Start.
 */
using UnityEngine;

using ValnoNor.Games.SameBread;
using ValnoNor.Games.StarSymphony;
using ValnoNor.Base;
using ValnoNor.Cam;
using ValnoNor.Controls;
using ValnoNor.Popups;
using ValnoNor.Scenes;
using ValnoNor.Sound;

using ValnoNor.Data;

namespace ValnoNor.Games.StarSymphony
{
	public class GameConfig
	{
		public const string HELP_POPUP_RESOURCE_NAME = "Games/StarSymphony/StarSymphony_GameHelp_Prefab";
		
		public const int GAME_ID = 3;

		public static int NUMBER_OF_PLAYS = 0;

		public static KeyValueObject USER_SCENE_CONFIG_OBJECT = null;
	}
}
