using UnityEngine;
using System.Collections.Generic;

using ValnoNor.Base;
using ValnoNor.Controls;

using ValnoNor.Utils;

namespace ValnoNor.Games.Common
{
	/// <summary>
	/// Level picker whose padlocks open for levels up to one past the current skill level.
	/// </summary>
	public class DifficultySelect : SB_BaseView
	{
		public const string LEVEL_1_BTN = "level1_btn";
		public const string LEVEL_2_BTN = "level2_btn";
		public const string LEVEL_3_BTN = "level3_btn";
		public const string LEVEL_4_BTN = "level4_btn";
		public const string LEVEL_5_BTN = "level5_btn";
		public const string LEVEL_6_BTN = "level6_btn";
		public const string LEVEL_7_BTN = "level7_btn";
		public const string LEVEL_8_BTN = "level8_btn";
		public const string LEVEL_9_BTN = "level9_btn";
		public const string LEVEL_10_BTN = "level10_btn";
		
		protected int _currentSkillLevel = 0;
		protected bool _unlockingRequired = false;

		// used when lvl is unlocked
		protected DifficultySelectPadlock _padlock;
	
		public DifficultySelect()
		{

		}
		
		protected override void Start()
		{
			// Animation states must be set before base.Start, which reads them.
			_animationStates = new List<string>(new string[] { "Intro", "Outro"});
			base.Start();
			// Locks are first hidden here, then rechecked in ApplyLocks once the intro ends.
			SetupLocks();
		}
		
		/// hides the lock on each level up to the next one to play,
		/// leaving it on a level that still has to be unlocked.
		protected void SetupLocks()
		{
			// Level buttons are found by their names, level1_btn, level2_btn and so on, in any
			// order in the list.
			for(int currentLevel = 1; currentLevel <= buttons.Count; currentLevel++)
			{
				// we need to specifically target level"x"_btn, in order to cater for 
				// the subsection buttons which are also built from this same function.
				// parent screens use this level X naming convention so we use this
				// to determine the order. we can't rely on the order of the list which
				// is based on the size or position of the buttons.
				SB_Button button = buttons.Find(b => b.name == "level" + currentLevel + "_btn");
				if(button != null)
				{
					// setup the lock
					SB_Button btn = button.GetComponent<SB_Button>();
					Transform t = btn.transform.Find("lock");
					
					// With skill level 2, levels 1 to 3 lose their lock; if unlocking is required,
					// level 3 keeps it for the unlock animation.
					if(t && currentLevel <= _currentSkillLevel+1)
					{
						if(!(_unlockingRequired && currentLevel == _currentSkillLevel+1))
						{
							t.gameObject.SetActive(false);
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Must be called before Start so SetupLocks sees these values.
		/// </summary>
		public void LockButtons(int currentSkillLevel, bool unlockingRequired)
		{
			log("LockButtons() currentSkillLevel: " + currentSkillLevel + ", unlockingRequired: " + unlockingRequired);
			_currentSkillLevel = currentSkillLevel;
			_unlockingRequired = unlockingRequired;
		}

		public override void IntroComplete()
		{
			base.IntroComplete();
			ApplyLocks();

		}
		
		protected void ApplyLocks()
		{
			for(int currentLevel = 1; currentLevel <= buttons.Count; currentLevel++)
			{
				// we need to specifically target level"x"_btn, in order to cater for 
				// the subsection buttons which are also built from this same function.
				// parent screens use this level X naming convention so we use this
				// to determine the order. we can't rely on the order of the list which
				// is based on the size or position of the buttons.
				SB_Button button = buttons.Find(b => b.name == "level" + currentLevel + "_btn");
				if(button != null)
				{
					// setup the lock
					SB_Button btn = button.GetComponent<SB_Button>();
					Transform t = btn.transform.Find("lock");
					
					if(t)
					{
						if(currentLevel <= _currentSkillLevel+1)
						{
							// Levels beyond skill level plus one are made inactive; buttons
							// without a lock child are left untouched.
							btn.isActive = true;
							
							if(_unlockingRequired)
							{	
								// level needs to be unlocked
								if(currentLevel == _currentSkillLevel+1)
								{
									
									// Only the first padlock found is wired up, so the handler is
									// subscribed once even when ApplyLocks runs again.
									if(_padlock == null)
									{
										_padlock = t.gameObject.GetComponent<DifficultySelectPadlock>();
										_padlock.OnStateChanged += OnPadlockStateChanged;
									}
								}
								else
								{
									// hide the lock as no updating is required
									t.gameObject.SetActive(false);
								}
							}
							else
							{
								// hide the lock as no updating is required
								t.gameObject.SetActive(false);
							}
						}
						else
						{
							btn.isActive = false;
							
						}
					}
				}
			}
		}
		
		private void OnPadlockStateChanged(SB_BaseView view, string state)
		{
			// The padlock's intro finishing starts the unlock; its outro finishing removes it.
			if(state == STATE_INTRO_COMPLETE)
			{
				_padlock.Unlock();
			}
			else if(state == STATE_OUTRO_COMPLETE)
			{
				_padlock.OnStateChanged -= OnPadlockStateChanged;
				_padlock.gameObject.SetActive(false);
			}
		}
		
		public override void ButtonsEnabled(bool val)
		{
			base.ButtonsEnabled(val);
			
			// Enabling buttons through the base can reactivate locked levels, so locks are
			// reapplied afterwards.
			ApplyLocks();
		}

		protected override void OnBtnHandler(SB_Button btn, string eventType)
		{
			base.OnBtnHandler(btn, eventType);
			
			if(eventType == SB_Button.MOUSE_UP)
			{
				// Any level button ends the screen; other buttons only log a warning.
				if(btn.name == LEVEL_1_BTN ||
					btn.name == LEVEL_2_BTN ||
					btn.name == LEVEL_3_BTN ||
					btn.name == LEVEL_4_BTN ||
					btn.name == LEVEL_5_BTN ||
					btn.name == LEVEL_6_BTN ||
					btn.name == LEVEL_7_BTN ||
					btn.name == LEVEL_8_BTN ||
					btn.name == LEVEL_9_BTN ||
					btn.name == LEVEL_10_BTN)
				{
					PlayOutro("Outro");
				}
				else
					warn("Unexpected button name: " + btn.name);
			}
		}
		
		protected override void OnDestroy ()
		{
			// Unsubscribes so a padlock outliving this screen does not call back into it.
			if(_padlock != null)
			{
				_padlock.OnStateChanged -= OnPadlockStateChanged;
				_padlock = null;
			}
			base.OnDestroy ();
		}
		
	}
}
