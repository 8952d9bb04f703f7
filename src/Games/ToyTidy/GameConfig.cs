/*
 * Constants and shared static settings for the ToyTidy game: its game id, help popup prefab path,
 * play count and scene config object.
 */
using UnityEngine;
using ValnoNor.Data;

namespace ValnoNor.Games.ToyTidy
{
	public class GameConfig
	{
		public const string HELP_POPUP_RESOURCE_NAME = "Games/ToyTidy/ToyTidy_GameHelp_Prefab";
		
		/// <summary>
		/// The number of plays
		/// </summary>
		public static int NUMBER_OF_PLAYS = 0;
		
		public static KeyValueObject USER_SCENE_CONFIG_OBJECT = null;
		
		public const int GAME_ID = 2;
	}
}
