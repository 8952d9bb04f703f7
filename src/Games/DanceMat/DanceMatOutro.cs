/*
 * Sets up the outro with this game's id, config node and help popup, plays a fixed closing line,
 * then queues one random line of praise followed by a laugh and a celebration sound.
 */
using ValnoNor.Scenes;
using ValnoNor.Sound;
using UnityEngine;
using ValnoNor.Popups;

namespace ValnoNor.Games.DanceMat
{
	public class DanceMatOutro : GameOverScene
	{
		void Start()
		{
			_gameId = GameConfig.GAME_ID;
			_gameXML = SB_Globals.CONFIG_XML.GetNode("config/games/game", "id", GameConfig.GAME_ID.ToString());
			_gameHelpPopupVO = new SB_PopupVO(SB_PopupType.GAME_HELP, GameConfig.HELP_POPUP_RESOURCE_NAME, string.Empty, string.Empty);
			
			base.Start();
			SB_SoundManager.instance.PlayVoice("Localised/VO/Narrator/vo_dance_over_moves", 1f);
			PlaySarahVO();
		}

		public void PlaySarahVO()
		{
			// Range(0, 4) yields 0 to 3, so each of the four lines is equally likely; the last two
			// clips are always queued after it.
			int rnd = Random.Range(0, 4);
			if (rnd == 0)
			{
				SB_SoundManager.instance.PlayVoiceQueued("Localised/VO/Narrator/vo_dance_over_improvement", 1f);
			}
			else if (rnd == 1)
			{
				SB_SoundManager.instance.PlayVoiceQueued("Localised/VO/Narrator/vo_dance_over_great", 1f);
			}
			else if (rnd == 2)
			{
				SB_SoundManager.instance.PlayVoiceQueued("Localised/VO/Narrator/vo_dance_over_wonderful", 1f);
			}
			else if (rnd == 3)
			{
				SB_SoundManager.instance.PlayVoiceQueued("Localised/VO/Narrator/vo_dance_over_better", 1f);
			}
			SB_SoundManager.instance.PlayVoiceQueued("Localised/VO/Sarah/vo_gen_laugh1_01", 1f);
			SB_SoundManager.instance.PlayVoiceQueued("Audio/SFX/DuckFX/SndCelebrate", 1f);
		}

		override protected void UpdateIntroComplete()
		{
			base.UpdateIntroComplete();
		}
		public void DuckFall()
		{

		}

		override protected void OnDestroy()
		{
			base.OnDestroy();
		}
	}
}
