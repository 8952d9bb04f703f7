/*
 * Loads a popup prefab by type, or by a path in an SB_PopupVO, instantiates it and subscribes to
 * its events. It passes events to the scene only while that popup is current. When the popup
 * reports its outro complete, it is destroyed before the scene gets "popupClosed" and the closed
 * callback runs. Showing another popup first unsubscribes and destroys the old one.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using ValnoNor.Base;

namespace ValnoNor.Popups
{
	/// <summary>
	/// Shows one popup at a time over a scene: a new one replaces the one showing. The scene hears each choice
	/// with the popup's type still current, then "popupClosed" once the popup has played its outro and gone.
	/// </summary>
	public class SB_PopupManager
	{
		public delegate void PopupEventHandler(SB_BasePopup popup, string eventType);

		private static readonly Dictionary<int, string> PREFABS = new Dictionary<int, string>
		{
			{ SB_PopupType.PARENTS_GATE, "Popups/ParentsGatePopup" },
			{ SB_PopupType.PARENTS_GATE_DELETE, "Popups/ParentsGatePopup" },
			{ SB_PopupType.CONFIRM_DELETE, "Popups/ConfirmDeletePopup" },
			{ SB_PopupType.PAUSE, "Popups/PausePopup" },
			{ SB_PopupType.CONFIRM_QUIT, "Popups/ConfirmQuitPopup" },
			{ SB_PopupType.CAMERA, "Popups/CameraPopup" }
		};

		private PopupEventHandler _onPopupEvent;
		private Action _onPopupClosed;

		public GameObject CurrentPopupObject { get; private set; }
		public SB_BasePopup CurrentPopupScript { get; private set; }
		/// <summary>
		/// The type of the popup showing, or of the last one shown.
		/// </summary>
		public int CurrentPopupType { get; private set; }

		public SB_PopupManager(PopupEventHandler onPopupEvent, Action onPopupClosed)
		{
			_onPopupEvent = onPopupEvent;
			_onPopupClosed = onPopupClosed;
			// -1 matches no SB_PopupType value, so until a popup is shown the type names none.
			CurrentPopupType = -1;
		}

		public bool PopupIsShowing
		{
			get { return CurrentPopupObject != null; }
		}

		public void ShowPopup(int popupType, SB_PopupVO popupVO = null)
		{
			// A non-empty resource in the VO wins over the table, while popupType is still what
			// CurrentPopupType records: ShowPopup(PAUSE, vo with resource "Popups/X") loads
			// Popups/X but reports 3. GAME_HELP has no table entry, so it shows only with such a
			// resource.
			string resource = popupVO != null && !string.IsNullOrEmpty(popupVO.resource) ? popupVO.resource : null;
			if (resource == null && !PREFABS.TryGetValue(popupType, out resource))
			{
				Debug.LogError("SB_PopupManager: no popup of type " + popupType);
				return;
			}
			GameObject prefab = (GameObject)Resources.Load(resource, typeof(GameObject));
			// A path that loads nothing leaves the popup already showing untouched.
			if (prefab == null) return;

			RemovePopup();
			CurrentPopupObject = (GameObject)UnityEngine.Object.Instantiate(prefab);
			CurrentPopupScript = CurrentPopupObject.GetComponent<SB_BasePopup>();
			CurrentPopupType = popupType;
			CurrentPopupScript.OnPopupEvent += OnPopupEvent;
			CurrentPopupScript.OnStateChanged += OnPopupStateChanged;
		}

		private void OnPopupEvent(SB_BasePopup popup, string eventType)
		{
			// Events from a popup that has been replaced are dropped.
			if (popup == CurrentPopupScript) _onPopupEvent(popup, eventType);
		}

		private void OnPopupStateChanged(SB_BaseView view, string state)
		{
			if (state != SB_Base.STATE_OUTRO_COMPLETE || view != CurrentPopupScript) return;
			// The script is kept before RemovePopup clears it, so the scene's handler still
			// receives the closing popup.
			SB_BasePopup popup = CurrentPopupScript;
			RemovePopup();
			_onPopupEvent(popup, "popupClosed");
			_onPopupClosed();
		}

		private void RemovePopup()
		{
			if (CurrentPopupScript != null)
			{
				CurrentPopupScript.OnPopupEvent -= OnPopupEvent;
				CurrentPopupScript.OnStateChanged -= OnPopupStateChanged;
			}
			if (CurrentPopupObject != null) UnityEngine.Object.Destroy(CurrentPopupObject);
			CurrentPopupObject = null;
			CurrentPopupScript = null;
		}
	}
}
