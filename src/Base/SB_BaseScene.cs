using UnityEngine;

using ValnoNor.Controls;
using ValnoNor.Data;
using ValnoNor.History;
using ValnoNor.Popups;
using ValnoNor.UI;

namespace ValnoNor.Base
{
	/// <summary>
	/// The root script of a scene: the UI controls, the popups, and leaving for the next scene through the empty
	/// loader, with the data the next scene reads from SCENE_CONFIG_OBJECT.
	/// </summary>
	public class SB_BaseScene : SB_Base
	{
		public const string EMPTY_LOADER_SCENE = "EmptyLoader";

		/// <summary>
		/// The data handed to the scene being loaded; null when none was passed.
		/// </summary>
		public static KeyValueObject SCENE_CONFIG_OBJECT;

		protected SB_UIControls _uiControls;
		protected SB_PopupManager _popupManager;
		protected bool _userPausedGame = false;
		// Leaving this scene puts it on the history, so back returns to it.
		protected bool _addSceneToHistory = true;
		protected bool _debugEnabled = false;

		private string _nextSceneName;
		private KeyValueObject _nextSceneConfig;
		private string _stateBeforePause;

		protected override void Start()
		{
			_uiControls = SB_UIControls.instance;
			_uiControls.HideButtons();
			_uiControls.scene = this;
			_popupManager = new SB_PopupManager(HandleOnPopupEvent, PopupClosed);
			base.Start();
		}

		public override void OutroComplete()
		{
			base.OutroComplete();
			if (_nextSceneName != null)
			{
				LoadScene(_nextSceneName, _nextSceneConfig, true);
			}
		}

		/// <summary>
		/// Animation events at the start of the intro and outro clips.
		/// </summary>
		public virtual void IntroStarted()
		{
		}

		public virtual void OutroStarted()
		{
		}

		protected void LoadScene(string sceneName, KeyValueObject sceneConfig = null, bool addToHistory = true)
		{
			SCENE_CONFIG_OBJECT = sceneConfig;
			if (addToHistory && _addSceneToHistory)
			{
				SB_SceneHistory.instance.AddScene(Application.loadedLevelName);
			}
			_nextSceneName = sceneName;
			StartLoadingNextScene();
		}

		protected void PlayOutroAndLoad(string sceneName, string outroState = "Outro", KeyValueObject sceneConfig = null)
		{
			_nextSceneName = sceneName;
			_nextSceneConfig = sceneConfig;
			PlayOutro(outroState);
		}

		/// <summary>
		/// Goes through the empty loader, which loads SB_Globals.nextSceneName.
		/// </summary>
		protected virtual void StartLoadingNextScene()
		{
			SB_Globals.nextSceneName = _nextSceneName;
			Application.LoadLevel(EMPTY_LOADER_SCENE);
		}

		/// <summary>
		/// Back from the UI controls: the last scene on the history, if any.
		/// </summary>
		internal void GoBack()
		{
			if (_popupManager.PopupIsShowing || _state == STATE_OUTRO) return;
			if (SB_SceneHistory.instance.Count() > 0)
			{
				LoadScene(SB_SceneHistory.instance.GetCurrentItem(true), null, false);
			}
		}

		/// <summary>
		/// While a popup shows, it covers the scene, so the scene's own buttons take no presses.
		/// </summary>
		internal override void HandleButton(SB_Button btn, string eventType)
		{
			if (_popupManager != null && _popupManager.PopupIsShowing) return;
			base.HandleButton(btn, eventType);
		}

		public virtual void ShowPopup(int popupType, SB_PopupVO popupVO = null)
		{
			_popupManager.ShowPopup(popupType, popupVO);
		}

		/// <summary>
		/// The pause menu, shown when the app goes to the background; the scene waits in the paused state until
		/// the last popup closes.
		/// </summary>
		protected void ShowPausePopup()
		{
			_userPausedGame = true;
			ShowPopup(SB_PopupType.PAUSE);
			if (_state != STATE_PAUSED) _stateBeforePause = _state;
			SetState(STATE_PAUSED);
		}

		protected virtual void HandleOnPopupEvent(SB_BasePopup popup, string eventType)
		{
			log("popup " + _popupManager.CurrentPopupType + ": " + eventType);
		}

		protected virtual void PopupClosed()
		{
			if (_state == STATE_PAUSED && !_popupManager.PopupIsShowing)
			{
				SetState(_stateBeforePause);
			}
		}

		protected void LogButtonEvent(string buttonName)
		{
			SB_Analytics.instance.SceneEvent(Application.loadedLevelName, buttonName);
		}

		protected void LogSceneEvent(string eventName)
		{
			SB_Analytics.instance.SceneEvent(eventName);
		}

		protected void LogPackUnlockedEvent(int packId)
		{
			SB_Analytics.instance.SceneEvent("PackUnlocked", packId.ToString());
		}

		protected void OpenExternalLink(string url)
		{
			Application.OpenURL(url);
		}

		protected override void OnDestroy()
		{
			if (_uiControls != null && _uiControls.scene == this) _uiControls.scene = null;
			_uiControls = null;
			_popupManager = null;
			base.OnDestroy();
		}
	}
}
