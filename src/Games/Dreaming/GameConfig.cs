/*
 * Holds the Dreaming game's id and the resource path of its help popup, which its intro and outro
 * scenes read when they start.
 */
using UnityEngine;
using ValnoNor.Data;

namespace ValnoNor.Games.Dreaming
{
	public class GameConfig 
	{
        public static KeyValueObject USER_SCENE_CONFIG_OBJECT = null;

        public const string HELP_POPUP_RESOURCE_NAME = "Games/Dreaming/Dreaming_GameHelp_Prefab";

        //GAME CONFIG DATA
        public const int GAME_ID = 5;
        public static int NUMBER_OF_PLAYS = 0;      
    }
}
