/*
 * Runs the help screen as six tutorial sections; the first three show the single-player background
 * and the last three show the two-player one. Each section starts its animation and the voice line
 * at the same index of _voList. The animation loops until the voice has finished, and
 * UpdateTutorial moves to the next section only once both the voice and a full animation pass are
 * done. Animation events drive the finger sprite and the outro.
 */
using System.Collections.Generic;
using ValnoNor.Base;
using ValnoNor.Controls;
using ValnoNor.Data;
using ValnoNor.Scenes;
using ValnoNor.Games.Common;
using ValnoNor.Sound;
using UnityEngine;

namespace ValnoNor.Games.SameBread
{
	public class SameBreadHelp : Help
	{	
		private GameObject _finger;
		
		private tk2dSprite _background;
		
		private tk2dSpriteAnimator _fingerAnim;	

		private bool _tutorialComplete;
		private bool _voComplete;
		
		private List<string> _voList;

		private string _soundPath;

		protected override void Start()
		{

			base.Start();
			
			_animationController.animationStates = new List<string>(new string[]{"Intro", "Outro", "Tutorial1", "Tutorial2", "Tutorial3", "Tutorial4", "Tutorial5", "Tutorial6"});
		
			_tutorialScreens = new List<string>(new string[]{"Tutorial1", "Tutorial2", "Tutorial3", "Tutorial4", "Tutorial5", "Tutorial6"});

			_soundPath = "Localised/VO/Narrator/";

			// Matched to _tutorialScreens by index, so both lists must keep the same six entries
			// in the same order.
			_voList = new List<string>(new string[]{"vo_same_help_pictures", "vo_same_help_tapscreen", "vo_same_help_winsgame", "vo_same_help_playsagainst","vo_same_help_pickside", "vo_same_help_tapyourside"});

			_background = transform.Find("panel/panel_bg").GetComponent<tk2dSprite>();

			_fingerAnim = transform.Find("panel/finger").GetComponent<tk2dSpriteAnimator>();
		}
		
		protected override void UpdateTutorial ()
		{
			base.UpdateTutorial ();

			// _voComplete stays set once any frame finds no voice playing, until the next section
			// clears it.
			if(!SB_SoundManager.instance.VoicePlaying())
			{
				_voComplete = true;
			}

			if(_voComplete && _tutorialComplete)
			{
				PlayNextTutorial();
			}
		}

		public override void SwitchTutorialSection()
		{
			base.SwitchTutorialSection ();

			switch (_tutorialScreens[_currentTutorial])
			{
			   case "Tutorial1":
				   _background.SetSprite ("samebreadhelp");
				   break;
			   case "Tutorial2":
				   _background.SetSprite ("samebreadhelp");
				   break;
			   case "Tutorial3":
				   _background.SetSprite ("samebreadhelp");
				   break;
			   case "Tutorial4":
				   _background.SetSprite ("samebreadhelp_multi");
				   break;
			   case "Tutorial5":
				   _background.SetSprite ("samebreadhelp_multi");
				   break;
			   case "Tutorial6":
				   _background.SetSprite ("samebreadhelp_multi");
				   break;
			}

			PlayTutorialVO();

			// The flags are cleared only after the new voice line has started, so both must become
			// true again during this section.
			_voComplete = false;
			_tutorialComplete = false;

			_animationController.PlayAnimation(_tutorialScreens[_currentTutorial]);
		}

		public void ExtendedAnimationEvent(string eventType)
		{
			switch(eventType)
			{
				case "AnimationStarted":
					break;

				case "AnimationComplete":
					// While the voice is still playing, the section's animation starts again; the
					// first pass to end after the voice has finished marks the section as done.
					if(!_voComplete)
					{
						_animationController.PlayAnimation(_tutorialScreens[_currentTutorial]);
					}
					else
					{
						_tutorialComplete = true;
					}
					break;

				case "FingerLift":
					_fingerAnim.Play("FingerLift");
					break;

				case "FingerPress":
					_fingerAnim.Play("FingerDown");
					break;
				
				case "FingerTap":
					_fingerAnim.Play("FingerTap");
					break;
					
				case "OutroComplete":
					OutroComplete();
					break;
			}
		}

		protected void PlayTutorialVO()
		{
			SB_SoundManager.instance.PlayVoice(_soundPath+_voList[_currentTutorial]);
		}
		
		protected override void OnDestroy()
		{
			base.OnDestroy();

			_finger = null;
			_background = null;
			_fingerAnim = null;

			_voList.Clear();
			_voList = null;
		}
	}
}
