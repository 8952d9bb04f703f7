/*
 * Help popup that cycles through tutorial screens. Each time the popup becomes ready, it advances
 * to the next screen index, enters the tutorial state and asks subclasses to switch section, then
 * calls UpdateTutorial every frame while in that state. Queued voice-over is cleared both on start
 * and on outro.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using ValnoNor.Base;
using ValnoNor.Controls;
using ValnoNor.Sound;

namespace ValnoNor.Games.Common
{
	public class Help : SB_BasePopup 
	{
		protected const string STATE_TUTORIAL = "state_tutorial";
		
		protected int _currentTutorial = -1;
		protected List<string> _tutorialScreens;
		
		public bool skipIntro = false;
		
		public Help()
		{
		}
		
		protected override void Start ()
		{
			SB_SoundManager.instance.ClearVOQueue();
			base.Start();
		}
		
		protected override void Init()
		{
			base.Init();
			if(skipIntro)
			{
				IntroComplete();
			}
		}
		
		protected override void Update ()
		{
			base.Update();
			
			switch (_state)
			{
			case STATE_TUTORIAL:
				UpdateTutorial();
				break;
			}
		}
		
		protected override void UpdateReady ()
		{
			base.UpdateReady ();
			PlayNextTutorial();
		}
		
		/// <summary>
		/// The index starts at -1, so the first call gives 0. With three screens the index runs 0,
		/// 1, 2, then wraps back to 0. _tutorialScreens must be non-null before this runs.
		/// </summary>
		protected virtual void PlayNextTutorial()
		{
			_currentTutorial++;
			if(_currentTutorial >= _tutorialScreens.Count)
				_currentTutorial = 0;
				
			SetState(STATE_TUTORIAL);
			SwitchTutorialSection();
			return;
		}
		
		protected virtual void UpdateTutorial()
		{
			
		}
		
		public virtual void SwitchTutorialSection()
		{
			
		}
		
		public override void PlayOutro (string stateName = "Outro")
		{
			SB_SoundManager.instance.ClearVOQueue();
			base.PlayOutro (stateName);
		}
		
		protected override void OnDestroy ()
		{
			_tutorialScreens = null;
			base.OnDestroy ();
		}
	}
}
