/*
 * Sets up the Toy Tidy intro. Start fills the inherited game id, config node and help-popup data,
 * and starts this game's music before the base start runs. PlayVO plays the next line of a fixed
 * narration sequence on each call. The hat and intro-complete handlers forward to the child
 * objects "Sarah" and "Duck".
 */
using UnityEngine;
using ValnoNor.Intro;
using ValnoNor.Sound;
using ValnoNor.Popups;

namespace ValnoNor.Games.ToyTidy{
	public class ToyTidyIntro : IntroScene
	{
		/// <summary>
		/// Position in the voice sequence. Values 0 to 4 each play a line; later calls only
		/// increment.
		/// </summary>
		private int vonum = 0;

		protected void Start(){
			
			_gameId = GameConfig.GAME_ID;
			_gameXML = SB_Globals.CONFIG_XML.GetNode("config/games/game", "id", GameConfig.GAME_ID.ToString());
			_gameHelpPopupVO = new SB_PopupVO(SB_PopupType.GAME_HELP, GameConfig.HELP_POPUP_RESOURCE_NAME, string.Empty, string.Empty);
			
			SB_SoundManager.instance.PlayNewMusic("Audio/Music/Games/ToyTidy/ToyTidyMusic", 0.7f);
			
			// The inherited game fields are assigned before base.Start runs.
			base.Start ();
		}
		public void PlayVO (){
			if(vonum == 0){
				SB_SoundManager.instance.PlayVoice("Localised/VO/Narrator/vo_toy_intro_fun", 1f);
				SB_SoundManager.instance.PlayVoiceQueued("Localised/VO/Narrator/vo_toy_intro_tidied", 1f);
			}else if(vonum == 1){
				SB_SoundManager.instance.PlayVoice("Localised/VO/Sarah/vo_toy_intro_mmhhhmm_01", 1f);	
			}else if(vonum == 2){
				SB_SoundManager.instance.PlayVoice("Localised/VO/Narrator/vo_toy_intro_sarahidea", 1f);	
			}else if(vonum == 3){
				SB_SoundManager.instance.PlayVoice("Localised/VO/Sarah/vo_toy_intro_yup_01", 1f);	
			}else if(vonum == 4){
				SB_SoundManager.instance.PlayVoice("Localised/VO/Narrator/vo_toy_intro_allaboard", 1f);	
			}
			vonum++;
		}
		protected override void UpdateIntroComplete()
		{
			// Transform.Find returns null when no direct child has this name, so both "Sarah" and
			// "Duck" must exist or this line throws.
			IntroSarah _Sarah = transform.Find("Sarah").gameObject.GetComponent<IntroSarah>();
			_Sarah.MenuState();
			
			IntroDuck _Duck = transform.Find("Duck").gameObject.GetComponent<IntroDuck>();
			_Duck.MenuState();
			
			// The characters are put into their menu state before the base completion logic runs.
			base.UpdateIntroComplete();
		}
		public void PlaceHat(){
			IntroSarah _Sarah = transform.Find("Sarah").gameObject.GetComponent<IntroSarah>();
			_Sarah.PlaceHat();	
			
			IntroDuck _Duck = transform.Find("Duck").gameObject.GetComponent<IntroDuck>();
			_Duck.PlaceHat();
		}
		protected override void OnDestroy ()
		{
			base.OnDestroy ();
		}
		

	}
}
