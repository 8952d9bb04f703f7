using UnityEngine;
using ValnoNor.Data;

namespace ValnoNor.Games.TeethClean{
	
	public class GameConfig{
		
		public const string HELP_POPUP_RESOURCE_NAME = "Games/TeethClean/TeethClean_GameHelp_Prefab";
		
		/// <summary>
		/// Static, so the value lasts across scene loads for the whole session.
		/// </summary>
		public static int NUMBER_OF_PLAYS;
		
		public const int GAME_ID = 4;
		
		//--------------------------------------
		//  STATIC VARIABLES
		//--------------------------------------
		
		/// <summary>
		/// Recieves: integer gameId (the id of the game to load), integer selection( the option the player selected)
		/// </summary>
		public static KeyValueObject USER_SCENE_CONFIG_OBJECT = null;
		
		
	}
}
