/*
 * Drives the teeth-cleaning intro: it starts the game music, plays a sequence of voice lines and
 * sound effects as PlayVO, DuckQuack and DoSmile are called, and sets the Scooter face to its menu
 * state before handing over.
 */
using ValnoNor.Cam;
using ValnoNor.Base;
using ValnoNor.Data;
using ValnoNor.Utils;
using ValnoNor.Sound;
using UnityEngine;
using ValnoNor.Popups;

namespace ValnoNor.Games.TeethClean
{
	public class TeethCleanIntro : IntroScene
	{
		int vonum = 0;
		public TeethCleanIntro()
		{
		}

		void Start()
		{
			// Uses the game id and help popup data from GameConfig, the same sources the game
			// scene reads.
			_gameId = GameConfig.GAME_ID;
			_gameXML = SB_Globals.CONFIG_XML.GetNode("config/games/game", "id", GameConfig.GAME_ID.ToString());	
			_gameHelpPopupVO = new SB_PopupVO(SB_PopupType.GAME_HELP, GameConfig.HELP_POPUP_RESOURCE_NAME);
			SB_SoundManager.instance.PlayNewMusic("Audio/Music/Games/TeethClean/TeethCleanMusic", 0.7f);
			base.Start();
		}
		
		public void PlayVO()
		{
			// Each call plays the next line, from index 0 to 3; later calls play nothing but still
			// advance vonum.
			if (vonum == 0)
			{
				SB_SoundManager.instance.PlayVoice("Localised/VO/Narrator/vo_teeth_intro_well", 1.0f);
				SB_SoundManager.instance.PlayVoiceQueued("Localised/VO/Narrator/vo_teeth_intro_butfirst", 1.0f);
			}
			else if (vonum == 1)
			{
				SB_SoundManager.instance.PlayVoice("Localised/VO/Narrator/vo_teeth_intro_brushing", 1.0f);
			}
			else if (vonum == 2)
			{
				SB_SoundManager.instance.PlayVoice("Localised/VO/Sarah/vo_teeth_intro_duck_03", 1.0f);
			}
			else if (vonum == 3)
			{
				SB_SoundManager.instance.PlayVoice("Localised/VO/Narrator/vo_teeth_intro_catch", 1.0f);
			}
			
			vonum++;
		}
		
		public void DuckQuack()
		{
			SB_SoundManager.instance.PlaySound("Audio/SFX/DuckFX/SndQuack5", 1.0f);
		}
		
		protected override void UpdateIntroComplete ()
		{
			// The Scooter face is switched before the base class completes the intro.
			IntroScooter _iscoot = transform.Find("ScooterBoy/Face").gameObject.GetComponent<IntroScooter>();
			_iscoot.MenuState();
			
			base.UpdateIntroComplete();
		}
		
		public void DoSmile()
		{
			IntroScooter _iscoot = transform.Find("ScooterBoy/Face").gameObject.GetComponent<IntroScooter>();
			_iscoot.DoSmile();
		}
		
		protected override void OnDestroy ()
		{
			base.OnDestroy();
		}
	}
}
