/*
 * Drives the Dreaming game-over scene. Start sets up the same game id, config node and help popup
 * as the intro. When the scene's intro completes, it puts the GameOverDuck on its "Duck" child
 * into the menu pose before passing on to the base class.
 */
using UnityEngine;
using ValnoNor.Base;
using ValnoNor.Scenes;
using ValnoNor.Data;
using ValnoNor.Config;
using ValnoNor.Sound;
using ValnoNor.Utils;
using ValnoNor.Popups;
using ValnoNor.Games.Common.Sprites;
using ValnoNor.Games.Dreaming;

namespace ValnoNor.Games.Dreaming
{
    public class DreamingOutro : GameOverScene
    {
        void Start()
        {
            _gameId = GameConfig.GAME_ID;
            _gameXML = SB_Globals.CONFIG_XML.GetNode(SB_Config.PATH_GAME, SB_Constants.ID, GameConfig.GAME_ID.ToString());
            _gameHelpPopupVO = new SB_PopupVO(SB_Constants.POPUP_GAME_HELP,GameConfig.HELP_POPUP_RESOURCE_NAME);
 
            base.Start();
        } 

        protected override void UpdateIntroComplete()
        {
            // The duck is looked up by child name on each call, so the scene must contain a "Duck"
            // child with a GameOverDuck component.
            GameOverDuck sprite = transform.Find("Duck").gameObject.GetComponent<GameOverDuck>();
            sprite.MenuState();

            base.UpdateIntroComplete(); 
        }

        public void DuckFall()
        { 

            // Forwards to the duck's fall state, using the same lookup by child name.
            GameOverDuck sprite = transform.Find("Duck").gameObject.GetComponent<GameOverDuck>();
            sprite.DuckFall();
        }  

        protected override void OnDestroy()
        { 
            base.OnDestroy();
        }
    } 
}
