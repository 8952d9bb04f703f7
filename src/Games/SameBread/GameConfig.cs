/*
 * Holds the SameBread game's id and the resource path of its help popup prefab.
 */
using UnityEngine;
using ValnoNor.Data;

namespace ValnoNor.Games.SameBread
{
	public class GameConfig 
	{
        public static KeyValueObject USER_SCENE_CONFIG_OBJECT = null;

        public const string HELP_POPUP_RESOURCE_NAME = "Games/SameBread/SameBread_GameHelp_Prefab";

		//GAME CONFIG DATA
		public const int GAME_ID = 0;
        public static int NUMBER_OF_PLAYS = 0;		 
	}
}
