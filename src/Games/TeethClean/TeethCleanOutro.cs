/*
 * Drives the teeth-cleaning game-over scene, filling in the game id, config node and help popup
 * before the base scene starts. PlayVO steps through a fixed voice-over sequence, one clip per
 * call. The scene's lamp follows the child object named Sarah: LightOff asks her to switch off,
 * Update polls her _lightOff flag each frame and turns the scene lights off once it is set, and
 * UpdateIntroComplete puts her in her menu state and turns the lights off directly.
 */
using ValnoNor.Sound;
using ValnoNor.Data;
using ValnoNor.Utils;
using ValnoNor.Popups;

namespace ValnoNor.Games.TeethClean
{
	public class TeethCleanOutro : GameOverScene
	{
		/// <summary>
		/// Latches once Sarah's light-off flag has been seen, so Update stops looking her up and
		/// switching the lights off again.
		/// </summary>
		private bool _lightOff;
		/// <summary>
		/// Index of the next clip PlayVO plays; it rises by one on every call.
		/// </summary>
		private int vonum;
		public TeethCleanOutro()
		{
		}

		private void Start()
		{
			// These fields are set before base.Start so they are in place when the base scene
			// starts.
			this._gameId = GameConfig.GAME_ID;
			this._gameXML = SB_Globals.CONFIG_XML.GetNode("config/games/game", "id", GameConfig.GAME_ID.ToString());
            this._gameHelpPopupVO = new SB_PopupVO(SB_PopupType.GAME_HELP, GameConfig.HELP_POPUP_RESOURCE_NAME, string.Empty, string.Empty);
			base.Start();
		}

		public void PlayVO()
		{
			// Calls 0 to 4 each play one clip and clip 1 is queued behind any current voice; from
			// the sixth call on nothing plays, though the counter keeps counting.
			if(this.vonum == 0){
				SB_SoundManager.instance.PlayVoice("Localised/VO/Narrator/vo_teeth_over_now", 1f);
			} else if(this.vonum == 1){
				SB_SoundManager.instance.PlayVoiceQueued("Localised/VO/Narrator/vo_teeth_over_time", 1f);
			} else if(this.vonum == 2){
				SB_SoundManager.instance.PlayVoice("Localised/VO/Sarah/vo_teeth_over_mmhmm_01", 1f);
				SB_SoundManager.instance.PlaySound("Audio/SFX/DuckFX/SndMutter1", 0.4f, -1);
			} else if(this.vonum == 3){
				SB_SoundManager.instance.PlayVoice("Localised/VO/Sarah/vo_teeth_over_goodnight_01", 1f);
			} else if(this.vonum == 4){
				SB_SoundManager.instance.PlayVoice("Localised/VO/Narrator/vo_teeth_over_sweet", 1f);
			}
			this.vonum++;
		}

		public void PlaySwitch()
		{
			SB_SoundManager.instance.PlaySound("Audio/SFX/Games/ToyTidy/SndSwitch1", 1f, -1);
		}

		protected override void UpdateIntroComplete ()
		{
			OutroSarah sar = this.transform.Find("Sarah").gameObject.GetComponent<OutroSarah>();
			sar.MenuState();
			this.TurnOffLights();
			base.UpdateIntroComplete ();
		}
		
		private void TurnOffLights()
		{
			this.transform.Find("LightOn").gameObject.SetActive(false);
			tk2dBaseSprite lamp = this.transform.Find("Lamp").gameObject.GetComponent<tk2dBaseSprite>();
			lamp.SetSprite("lampoff");
		}
		
		protected override void Update ()
		{
			if(!this._lightOff){
				OutroSarah sar = this.transform.Find("Sarah").gameObject.GetComponent<OutroSarah>();
				if(sar._lightOff){
					this._lightOff = true;
					this.TurnOffLights();
				}
			}
			base.Update ();
		}
		
		public void LightOff()
		{
			OutroSarah sar = this.transform.Find("Sarah").gameObject.GetComponent<OutroSarah>();
			sar.LightOff();
		}
		
		protected override void OnDestroy ()
		{
			base.OnDestroy ();
		}
	}
}
