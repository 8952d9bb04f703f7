using ValnoNor.Scenes;
using ValnoNor.Sound;
using UnityEngine;

namespace ValnoNor.Games.DanceMat
{
	/// <summary>
	/// End scene; plays a fixed line, then queues a random praise, a laugh and a duck celebration.
	/// </summary>
	public class DanceMatOutro : GameOverScene
	{
		void Start()
		{
			_gameId = 1;
			_gameXML = SB_Globals.CONFIG_XML.GetNode("config/games/game", "id", (1).ToString());
			_gameHelpPopupVO = new ValnoNor.Popups.SB_PopupVO(4, GameConfig.HELP_POPUP_RESOURCE_NAME, string.Empty, string.Empty);
			
			base.Start();
			SB_SoundManager.instance.PlayVoice("Localised/VO/Narrator/vo_dance_over_moves", 1f);
			PlaySarahVO();
		}

		public void PlaySarahVO()
		{
			// Picks one of four praise lines with equal chance.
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
