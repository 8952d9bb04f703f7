/*
 * Extends the base intro scene with public callbacks. These play a sound and trigger the duck
 * under "Content/Duck", open the door under "Content/Door", or play the next narration line from a
 * five-step sequence.
 */
using UnityEngine;
using ValnoNor.Controls;
using ValnoNor.Scenes;
using ValnoNor.History;
using ValnoNor.Base;
using ValnoNor.Sound;

namespace ValnoNor.Intro{
	public class IntroScene : SB_IntroScene {
		/// <summary>
		/// Index into the narration sequence. Values 0 to 4 play a line; after that, calls only
		/// count up.
		/// </summary>
		private int vonum = 0;
		
		public void DuckOpen(){
			//Play Sound
			SB_SoundManager.instance.PlaySound("Audio/SFX/DuckFX/SndCelebrate", 1f);
			
			// The path is relative to this scene object. A missing child makes Find return null
			// and this line throw.
			IntroDuck _Duck = transform.Find("Content/Duck").gameObject.GetComponent<IntroDuck>();
			_Duck.DoOpen();
		}
		public void DuckQuack(){
			//Play Sound
			SB_SoundManager.instance.PlaySound("Audio/SFX/DuckFX/SndQuack5", 1f);
			IntroDuck _Duck = transform.Find("Content/Duck").gameObject.GetComponent<IntroDuck>();
			_Duck.DoQuack();
		}
		public void DoorOpen(){
			IntroDoor _Door = transform.Find("Content/Door").gameObject.GetComponent<IntroDoor>();
			_Door.DoOpen();	
		}
		
		public void PlayVO (){
			if(vonum == 0){
				SB_SoundManager.instance.PlayVoice("Localised/VO/Narrator/vo_intro_invited", 1f);
			}else if(vonum == 1){
				SB_SoundManager.instance.PlayVoice("Localised/VO/Narrator/vo_intro_scooter", 1f);	
			}else if(vonum == 2){
				SB_SoundManager.instance.PlayVoice("Localised/VO/Narrator/vo_intro_jon", 1f);	
			}else if(vonum == 3){
				SB_SoundManager.instance.PlayVoice("Localised/VO/Narrator/vo_intro_game", 1f);	
			}else if(vonum == 4){
				SB_SoundManager.instance.PlayVoice("Localised/VO/Narrator/vo_intro_fantastic", 1f);	
			}
			vonum++;
		}
	}
}
