/*
 * Plays an animation on one group of menu objects at a time, cycling through the groups each time
 * the inherited timer finishes. Groups are registered with AddItemGroup and must exist before the
 * first timer tick. When the timer finishes, the next group plays animToPlay and the previous
 * group goes back to "Idle", then the timer restarts. StartTimerWith gives the first pass through
 * the groups one duration. After the index wraps back to 0, it switches to the second duration,
 * provided that value is positive.
 */
using System.Collections;
using UnityEngine;
using ValnoNor.Games.Common.UI;

namespace ValnoNor.Games.MainMenu
{
	public class MenuItemTimer : SB_Timer
	{
		private ArrayList _menuItemGroups = new ArrayList();
		private ArrayList _currentMenuItemGroup;
		public string animToPlay = "Wiggle";
		public float timerDurationSecs = 2.0f;
		
		/// <summary>
		/// -1 means no group has animated yet, so the first UpdateFinished call asks for index 0.
		/// </summary>
		private int _currentAnimatingMenuItemsIndex = -1;
		
		private float _firstDurationSecs;
		private float _secondDurationSecs;
		/// <summary>
		/// A negative value means unset, so StartTimer falls back to timerDurationSecs the first
		/// time it runs.
		/// </summary>
		private float _currentTimerDurationSecs = -1;
		
		public MenuItemTimer()
		{
		}
		
		public void StartTimer()
		{
			if (_currentTimerDurationSecs < 0) {
				_currentTimerDurationSecs = timerDurationSecs;
			}
			base.StartTimer(_currentTimerDurationSecs);
		}
		
		public void StartTimerWith(float first, float second)
		{
			_firstDurationSecs = first;
			_secondDurationSecs = second;
			_currentTimerDurationSecs = first;
			StartTimer();
		}
		
		
		public int currentAnimatingMenuItemsIndex
		{
			get { return _currentAnimatingMenuItemsIndex; }
		}
		
		public void AddItemGroup(ArrayList items)
		{
			_menuItemGroups.Add(items);
		}
		
		public void AnimateMenuItems(int n)
		{
			_currentAnimatingMenuItemsIndex = n;
			
			// An index past the end wraps to 0. With 3 groups, n = 3 becomes 0. This wrap is also
			// where the second duration takes effect.
			if (_currentAnimatingMenuItemsIndex > _menuItemGroups.Count -1)
			{
				_currentAnimatingMenuItemsIndex = 0;
				if (_secondDurationSecs > 0) {
					_currentTimerDurationSecs = _secondDurationSecs;
				}
			}
			
			int i = 0;
			GameObject item;
			Animator animator;
			
			// The outgoing group is reset to "Idle" before the new group starts. Every item must
			// carry an Animator.
			if (_currentMenuItemGroup != null)
			{
			 	for (i = 0; i < _currentMenuItemGroup.Count; i++)
				{
					item = (GameObject)_currentMenuItemGroup[i];
					animator = item.GetComponent<Animator>();
					animator.Play("Idle");
				}		
			}
			
			_currentMenuItemGroup = (ArrayList)_menuItemGroups[_currentAnimatingMenuItemsIndex];
			
			for (i = 0; i < _currentMenuItemGroup.Count; i++)
			{
				item = (GameObject)_currentMenuItemGroup[i];
				animator = item.GetComponent<Animator>();
				animator.Play(animToPlay);
			}
		}
		
		protected override void UpdateFinished()
		{
			base.UpdateFinished();
			
			// Advancing and restarting here keeps the cycle running indefinitely, using whichever
			// duration AnimateMenuItems left in place.
			AnimateMenuItems(_currentAnimatingMenuItemsIndex + 1);
			
			StartTimer(_currentTimerDurationSecs);
		}
		
		protected override void OnDestroy ()
		{
			while (_menuItemGroups.Count > 0)
			{
				ArrayList f = (ArrayList)_menuItemGroups[0];
				_menuItemGroups.RemoveAt(0);
				f.Clear();
				f = null;
			}
			
			_menuItemGroups = null;
			_currentMenuItemGroup = null;
			
			base.OnDestroy ();
		}
	}
}
