/*
 * Base scene for a skippable intro. Start starts the music, resets scene history so it holds only
 * "Title", finds the skip button and enables the buttons. A skip-button release or OnIntroComplete
 * leads to NextScene, which loads "Title" once. The parents button opens the parents-gate popup,
 * and a "gatingSuccess" event from a popup loads "ParentsArea".
 */
using UnityEngine;
using ValnoNor.Controls;
using ValnoNor.History;
using ValnoNor.Base;
using ValnoNor.Sound;
using ValnoNor.Popups;

namespace ValnoNor.Scenes
{
	public class SB_IntroScene : SB_BaseScene
	{
		Animator _animator;
		private bool _skipped = false;
		private SB_Button _skipButton;
		
		//PROTECTED FUNCTIONS//////////	
		protected override void Start()
		{
			resetIdle();
			
			SB_SoundManager.instance.PlayNewMusic("Audio/Music/Games/StarGazing/StarGazingMusic", 0.6f);
			
			base.Start();
			
			// History restarts with "Title" as its only entry.
			SB_SceneHistory.instance.Reset();
			SB_SceneHistory.instance.AddScene("Title");
			
			// A child named "skip_button" with an SB_Button is required; without it, GetComponent
			// is called on null.
			_skipButton = transform.Find("skip_button").GetComponent<SB_Button>();
			_animator = transform.GetComponent<Animator>();
			
			ButtonsEnabled(true);
			
			_skipButton.enabled = true;
			_skipButton.isActive = true;
		}
		protected override void OnBtnHandler (SB_Button btn, string eventType)
		{
			resetIdle ();
			// Only "MouseUp" events act; any other event type just resets idle.
			if (eventType == "MouseUp"){
				switch (btn.name){
				case "skip_button":
					SB_SoundManager.instance.PlaySound("Audio/SFX/UI/SndButton1", 1f);
					NextScene();
					break;
				case "ui_parents_area_btn":
					ShowPopup(SB_PopupType.PARENTS_GATE);
					break;
				}
			}
		}
		private void NextScene()
		{
			// The voice queue is cleared on every call, even a repeat one, because this happens
			// before the guard.
			SB_SoundManager.instance.ClearVOQueue();
			// This guard means a skip press followed by intro completion, or a double tap, loads
			// "Title" only once.
			if (_skipped)
			{
				return;
			}
			_skipped = true;
			LoadScene("Title");
		}
		
		protected override void HandleOnPopupEvent (SB_BasePopup popup, string eventType)
		{
			base.HandleOnPopupEvent (popup, eventType);
			switch (eventType) {
			case "gatingSuccess":
				LoadScene("ParentsArea");
				break;
			}
		}
		private void resetIdle()
		{

		}

		protected override void UpdateReady()
		{
			base.UpdateReady();
		}
		
		// animation callbacks////////////
		public void StartAnimations()
		{
			
		}
		
		public void PlayAnimation(string animationID)
		{
			
		}
		
		private void OnIntroComplete()
		{
			NextScene();
		}

		private void AnimationComplete(tk2dSpriteAnimator sprite, tk2dSpriteAnimationClip clip)
		{
		}
		public override void IntroComplete()
		{
			base.IntroComplete();
		}
		protected override void OnDestroy ()
		{
			_animator = null;
			_skipButton = null;
			base.OnDestroy ();
		}
	}
}
