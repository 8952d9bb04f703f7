/*
 * Shows the three profile slots and sends the player on from one of them. Start resets scene
 * history to Title, hides every slot and plays a narrator line chosen by how many profiles are
 * active. Slots are filled through SetupUserProfile and SetupProfile, which show the name, a stock
 * avatar sprite or the saved custom photo, and hide the delete button of an unnamed slot. Tapping
 * a slot makes it CurrentProfile and loads ProfileNaming for an unnamed profile, or MainMenu
 * otherwise; deleting passes a parents gate and a confirm popup before the profile is erased and
 * its slot redrawn. Idle narration repeats every ten seconds without button events.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

using ValnoNor.Base;
using ValnoNor.Cam;
using ValnoNor.Controls;
using ValnoNor.Data;
using ValnoNor.History;
using UnityEngine.UI;
using ValnoNor.User;
using ValnoNor.Utils;
using ValnoNor.Sound;
using ValnoNor.Popups;

namespace ValnoNor.Scenes
{
    public class SB_ProfileSelectionScene : SB_BaseScene
    {
        private Text _titleText;

        private GameObject _profile1;
        private GameObject _profile2;
        private GameObject _profile3;

        /// <summary>
        /// Tracks whether the custom_pic children are shown; btn_toggle flips it for all three
        /// slots at once.
        /// </summary>
        private bool _customPicsActive = true;

        private float _idleCounter = 0;
        private float _idleMax = 10;
        private int _idleNum = 1;

        public SB_ProfileSelectionScene()
        {
        }
        
        void resetIdle() {
            _idleCounter = _idleMax;
        }
        
        public void PlayIdle() {
            
            // The prompt depends only on the active profile count: none, all MAX_PROFILES, or some
            // number in between.
            int numProfilesActive = SB_UserProfileManager.instance.NumberOfActiveProfiles(SB_UserProfileManager.MAX_PROFILES);
            
            _idleNum++;
            if (_idleNum > 2) {
                _idleNum = 1;
            }
            
            if (numProfilesActive == 0)
            {
                SB_SoundManager.instance.PlayVoiceIfNotPlaying("Localised/VO/Narrator/vo_profile_tapempty", 1.0f);
            } else if (numProfilesActive == SB_UserProfileManager.MAX_PROFILES)
            {
                SB_SoundManager.instance.PlayVoiceIfNotPlaying("Localised/VO/Narrator/vo_profile_tapyourpicture", 1.0f);
            } else
            {
                SB_SoundManager.instance.PlayVoiceIfNotPlaying("Localised/VO/Narrator/vo_profile_createnew", 1.0f);
            }
            resetIdle();
        }
        
        protected override void Start()
        {
            SB_SoundManager.instance.PlayNewMusic("Audio/Music/MenuMusic", 0.7f);
            // History is cleared down to a single Title entry before the base Start runs.
            SB_SceneHistory.instance.Reset();
            SB_SceneHistory.instance.AddScene("Title");
            
            base.Start();
            
            _uiControls.ShowButtons(new List<string> { "ui_back_btn", "SB_SoundToggleControls", "ui_parents_area_btn" });
            
            _debugEnabled = false;
            _profile1 = transform.Find("btn_profile1").gameObject;
            _profile2 = transform.Find("btn_profile2").gameObject;
            _profile3 = transform.Find("btn_profile3").gameObject;
            
            // Every slot starts hidden; SetupProfile is what makes a slot visible again.
            HideProfile(1);
            HideProfile(2);
            HideProfile(3);
            
            int numProfilesActive = SB_UserProfileManager.instance.NumberOfActiveProfiles(SB_UserProfileManager.MAX_PROFILES);
            
            // With no profiles the tap-empty prompt plays right away; otherwise the who-wants
            // prompt is queued.
            if (numProfilesActive == 0)
            {
                SB_SoundManager.instance.PlayVoiceIfNotPlaying("Localised/VO/Narrator/vo_profile_tapempty", 1.0f);
            } else
            {
                SB_SoundManager.instance.PlayVoiceQueued("Localised/VO/Narrator/vo_profile_whowants", 1.0f);
            }
        }
		
		protected override void Init()
		{
			_titleText = GameObject.Find("text/title").GetComponent<Text>();
            _titleText.text = SB_Utils.GetNodeValueFromConfigXML("config/copy/profile_selection/text", "title", "id");
		}
        
        protected override void UpdateReady()
        {
            // Counts down only in the base scene's ready update; starting at 0, the first idle
            // prompt plays on the first such frame.
            _idleCounter -= Time.deltaTime;
            if (_idleCounter <= 0) {
                PlayIdle();
            }
            base.UpdateReady();
        }
		
        protected override void OnBtnHandler(SB_Button btn, string eventType)
        {
            base.OnBtnHandler(btn, eventType);
            // Any button event, not only MouseUp, restarts the idle countdown.
            resetIdle();
			
			if (eventType == "MouseUp")
			{
              	switch(btn.name)
                {
                    case "ui_parents_area_btn":
                        ShowPopup(SB_PopupType.PARENTS_GATE);
                    break;

                    case "btn_profile1":
                        ProfileSelected(1);
                    break;
                    case "btn_profile2":
                        ProfileSelected(2);
                    break;
                    case "btn_profile3":
                        ProfileSelected(3);
                    break;
                    case "btn_profile1_delete":
                        ProfileDeleteSelected(1);
                    break;
                    case "btn_profile2_delete":
                        ProfileDeleteSelected(2);
                    break;
                    case "btn_profile3_delete":
                        ProfileDeleteSelected(3);
                    break;
                    case "btn_toggle":
                        // Only the custom_pic children are toggled; the stock pic and the border
                        // keep the state SetupProfile gave them.
                        _customPicsActive = !_customPicsActive;
                        _profile1.transform.Find("custom_pic").gameObject.SetActive(_customPicsActive);
                        _profile2.transform.Find("custom_pic").gameObject.SetActive(_customPicsActive);
                        _profile3.transform.Find("custom_pic").gameObject.SetActive(_customPicsActive);
                        break;
                }
			}
        }
        
        protected void ProfileSelected(int profileId)
        {
            SB_SoundManager.instance.ClearVOQueue();
            SB_SoundManager.instance.PlaySound("Audio/SFX/UI/SndButton1");
            // CurrentProfile is what later scenes read; e.g. SB_ProfilePictureScene picks its slot
            // from CurrentProfile.profileId.
            SB_UserProfileManager.instance.CurrentProfile = SB_UserProfileManager.instance.GetProfileVO(profileId);

            // An empty name sends the player to ProfileNaming; a named profile goes to MainMenu
            // with firstTime set to true.
            if (SB_UserProfileManager.instance.CurrentProfile.name == string.Empty)
            {
                PlayOutroAndLoad("ProfileNaming", "Outro", null);
            }
            else
            {
                // just pass the data along with a flag to say basic app state
                KeyValueObject suppliedData = new KeyValueObject();
                suppliedData.SetKeyValue("firstTime", true);
                PlayOutroAndLoad("MainMenu", "Outro", suppliedData);
            }
            
        }
        
        protected void ProfileDeleteSelected(int profileId)
        {
            SB_SoundManager.instance.ClearVOQueue();
            SB_SoundManager.instance.PlaySound("Audio/SFX/UI/SndButton1");
            // CurrentProfile is set to the slot being deleted so the optionOk handler knows which
            // profile to erase; cancel or close sets it back to null.
            SB_UserProfileManager.instance.CurrentProfile = SB_UserProfileManager.instance.GetProfileVO(profileId);
            ShowPopup(SB_PopupType.PARENTS_GATE_DELETE);
        }
        
        protected override void HandleOnPopupEvent(SB_BasePopup popup, string eventType)
        {
            base.HandleOnPopupEvent(popup, eventType);
            
            int popupType = _popupManager.CurrentPopupType;
            
            switch (eventType)
            {
                case "gatingSuccess":
                    // A passed gate opens the parents area, or for a delete request moves on to
                    // the confirm popup.
                    if (popupType == SB_PopupType.PARENTS_GATE) {
                        LoadScene("ParentsArea", null, true);
                    } else if (popupType == SB_PopupType.PARENTS_GATE_DELETE) {
                        ShowPopup(SB_PopupType.CONFIRM_DELETE);
                    }
                    break;
                    

                case "optionOk":
                    // optionOk is handled without checking the popup type; DeleteProfileData
                    // returns a profile object that SetupProfile uses to redraw its slot.
                    SB_ProfileVO profileVO = SB_UserProfileManager.instance.DeleteProfileData(SB_UserProfileManager.instance.CurrentProfile);
                    SetupProfile(profileVO);
                    SB_Analytics.instance.SceneEvent("ProfileSelect", "ProfileDelete");
                    
                break;
                
                case "optionCancel":
                case "optionClose":
                    SB_UserProfileManager.instance.CurrentProfile = null;
                break;
			}
        }
        
        
        /// <summary>
        /// Maps slot ids 1 to 3 onto the cached objects; any other id returns null.
        /// </summary>
        private GameObject GetProfile(int profileId) {
            switch (profileId) {
                case 1: return _profile1;
                case 2: return _profile2;
                case 3: return _profile3;
            }
            return null;
        }
        
        private void HideProfile(int profileId) {
            GetProfile(profileId).SetActive(false);
        }

        protected void SetupProfile(SB_ProfileVO profileVO)
        {
            
            
            GameObject profile = GetProfile(profileVO.profileId);
            profile.SetActive(true);

            Text nameText = profile.transform.Find("name").GetComponent<Text>();
            nameText.text = profileVO.name;
            // Unnamed slots get no delete button; it is found by the name btn_profileN_delete,
            // where N is profileId.
            if (nameText.text == string.Empty) {
                GameObject deleteProfileButton = profile.transform.Find("btn_profile" + profileVO.profileId + "_delete").gameObject;
                deleteProfileButton.SetActive(false);
            }
            
            tk2dSprite avatar = profile.transform.Find("pic").GetComponent<tk2dSprite>();
            // A stock sprite is shown only for a non-empty, non-custom avatarId; an empty id and
            // "custom" both show EmptyIcon instead.
            if (profileVO.avatarId != string.Empty && profileVO.avatarId != "custom")
            {
                avatar.SetSprite(profileVO.avatarId);
                avatar.gameObject.SetActive(true);
                profile.transform.Find("EmptyIcon").gameObject.SetActive(false);
            }
            
            else
            {
                avatar.gameObject.SetActive(false);
                profile.transform.Find("EmptyIcon").gameObject.SetActive(true);
            }
            
            GameObject pictureBorder = profile.transform.Find("picture_border").gameObject;
            GameObject customPic = profile.transform.Find("custom_pic").gameObject;
            GameObject pic = profile.transform.Find("pic").gameObject;
            
            
            
            // For "custom" the stock pic is hidden and custom_pic shows
            // profileVO.customProfilePic, drawn on sorting layer 1 with order 4; otherwise
            // custom_pic is hidden and its renderer disabled.
            if (profileVO.avatarId != "custom")
            {
                log("--not a custom pic");
                pictureBorder.SetActive(true);
                customPic.SetActive(false);
                customPic.renderer.enabled = false;
            }
            else
            {
                log("--using a custom pic");
                pic.SetActive(false);
                pictureBorder.SetActive(true);
                customPic.SetActive(true);
                MeshRenderer customPicRenderer = customPic.GetComponent<MeshRenderer>();
                customPicRenderer.renderer.material.mainTexture = profileVO.customProfilePic;
                customPicRenderer.renderer.sortingLayerID = 1;
                customPicRenderer.renderer.sortingOrder = 4;
            }
            
            // The coroutine logs the name and then waits 0.3 s; nothing runs after the wait.
            StartCoroutine(WaitThenContinueSetupProfile(profileVO));
            
        }
        
        IEnumerator WaitThenContinueSetupProfile(SB_ProfileVO profileVO)
        {
        
                string setname = profileVO.name;
                print("Set name to: " +  setname);

            yield return new WaitForSeconds(.3f);
        }

        public override void OutroStarted()
        {
            base.OutroStarted();
        }

        public override void IntroStarted()
        {
            base.IntroStarted();
        }

        public void SetupUserProfile(int id)
        {
            SetupProfile(SB_UserProfileManager.instance.GetProfileVO(id));
            error("SetupUserProfile id: " + id);
        }


        protected override void  StartLoadingNextScene()
        {
            // The Loader child is shown before the base class starts loading the next scene.
            transform.Find("Loader").gameObject.SetActive(true);
            
            base.StartLoadingNextScene();
        }
        
        protected override void OnDestroy()
        {
            // Only the Loader object is destroyed here; the slot and title fields are just cleared
            // before the base cleanup runs.
            Destroy(transform.Find("Loader").gameObject);
            _profile1 = null;
            _profile2 = null;
            _profile3 = null;
            
            if (_titleText != null)
            {
                _titleText = null;
            }
            
            base.OnDestroy();
        }
    }
    
}
