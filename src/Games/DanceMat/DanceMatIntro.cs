/*
 * Sets up the intro scene with this game's id, config node and help popup, starts the intro music,
 * then hands over to the base intro.
 */
using ValnoNor.Base;
using ValnoNor.Games.Common.Sprites;
using ValnoNor.Popups;
using ValnoNor.Scenes;
using ValnoNor.Sound;
using UnityEngine;

namespace ValnoNor.Games.DanceMat
{
	public class DanceMatIntro : IntroScene
	{
		int vonum = 0;

		void Start()
		{
			_gameId = GameConfig.GAME_ID;
			_gameXML = SB_Globals.CONFIG_XML.GetNode("config/games/game", "id", GameConfig.GAME_ID.ToString());

			_gameHelpPopupVO = new SB_PopupVO(SB_PopupType.GAME_HELP, GameConfig.HELP_POPUP_RESOURCE_NAME, string.Empty, string.Empty);

			SB_SoundManager.instance.PlayNewMusic("Audio/Music/Games/DanceMat/DanceMatMusic", 0.7f);
			
			base.Start();
		}

		public void PlayVO()
		{
			// Each call plays the next of four narration lines in fixed order; the counter keeps
			// rising, so a fifth or later call plays nothing.
			if (vonum == 0)
			{
				SB_SoundManager.instance.PlayVoice("Localised/VO/Narrator/vo_dance_intro_dancemat", 1f);
			}
			else if (vonum == 1)
			{
				SB_SoundManager.instance.PlayVoice("Localised/VO/Sarah/vo_dance_intro_ahhh_05", 1f);
			}
			else if (vonum == 2)
			{
				SB_SoundManager.instance.PlayVoice("Localised/VO/Narrator/vo_dance_intro_practice", 1f);
			}
			else if (vonum == 3)
			{
				SB_SoundManager.instance.PlayVoice("Localised/VO/Narrator/vo_dance_intro_showher", 1f);
			}

			vonum++;
		}
		override protected void UpdateIntroComplete()
		{
			base.UpdateIntroComplete();
		}
		public void DoDance()
		{

		}

		override protected void OnDestroy()
		{
			base.OnDestroy();
		}
	}
}
