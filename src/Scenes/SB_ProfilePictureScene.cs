/*
 * Runs the avatar-choosing step for the current user profile. Start shows only that profile's
 * slot, builds one carousel item per AVATARS_CAROUSEL entry and parks the carousel below its
 * resting height; Update then slides it up, with the camera button when a camera exists, before
 * switching to the ready state. In the ready state a tap on a carousel item shows the matching
 * AVATARS sprite, while a photo saved from the camera popup shows the stored custom image instead;
 * both record the choice in _selectedPicId. Pressing OK writes that id to the profile's avatarId,
 * saves the profile and plays OutroWelcome, whose callbacks load ProfileSelection. Idle narrator
 * prompts repeat every ten seconds while nothing is tapped.
 */
using UnityEngine;
using System.Collections.Generic;

using ValnoNor.Base;
using ValnoNor.Controls;
using ValnoNor.Data;
using ValnoNor.History;
using UnityEngine.UI;
using ValnoNor.User;
using ValnoNor.Utils;
using ValnoNor.Cam;
using ValnoNor.Sound;
using ValnoNor.UI;
using ValnoNor.Popups;

namespace ValnoNor.Scenes
{
    public class SB_ProfilePictureScene : SB_BaseScene
    {
        /// <summary>
        /// Passed to SetState when OK is accepted, marking the avatar choice as final.
        /// </summary>
        public const string STATE_PIC_CHOSEN = "statePicChosen";
        
        // page states
        const int PSTATE_CAROUSELON = 0;
        /// <summary>
        /// Update branches on these page states; the scene starts in PSTATE_CAROUSELON, and
        /// PSTATE_READY is the only state in which taps are read and idle prompts run.
        /// </summary>
        const int PSTATE_CAROUSELSCROLL = 3;
        const int PSTATE_READY = 1;
        /// <summary>
        /// In this state Update slides the carousel down until it reaches -screenHeight/2 +
        /// _carouselTop.
        /// </summary>
        const int PSTATE_CAROUSELOFF = 2;
        
        private Text _titleText;
        private tk2dSprite _profileAvatar;
        private Text _profileNameText;
        private SB_CameraImage _customAvatar;

        /// <summary>
        /// Shown before any choice is made; replaced by an AVATARS entry on a carousel tap, or by
        /// "custom" when a photo is used.
        /// </summary>
        private string _selectedPicId = "profile_1";

        private GameObject _profile;
        private tk2dSpriteAnimator _paper;

        private SB_BaseCarousel _carousel;
        private List<GameObject> _carouselItems = new List<GameObject>();
        private GameObject _carouselItemPrefab;
        /// <summary>
        /// Slide speed in world units per second, applied to both the carousel and the camera
        /// button.
        /// </summary>
        private float _carouselSpeed = 200;
        private GameObject _okButton;
        private SB_Button _cameraButton;
        /// <summary>
        /// Set in Start from SB_Camera.CameraExists; decides the carousel's left offset, whether
        /// the camera button is shown and moved, and which idle prompts can play.
        /// </summary>
        private bool _cameraActive = false;
        
        private bool _selectionMade = false;
        private bool _photoTaken = false;

        /// <summary>
        /// Width is scaled through ZoomPoint while height is stored unscaled; the carousel maths
        /// below mixes both forms.
        /// </summary>
        private float _screenWidth = 0;
        private float _screenHeight = 0;
        private float _carouselHeight = 0;
        private float _carouselWidth = 0;
        /// <summary>
        /// Set in SetupCarousel as -ZoomPoint(_screenHeight)/2 + _carouselHeight; both the parked
        /// and the resting heights of the carousel are derived from it.
        /// </summary>
        private float _carouselTop = 0;
        
        private int _pageState = PSTATE_CAROUSELON;
        
        /// <summary>
        /// Starts at 0, so the first idle prompt fires on the first ready frame unless a tap resets
        /// the countdown first.
        /// </summary>
        private float _idleCounter = 0;
        private float _idleMax = 10;
        private int _idleNum = 1;

        public SB_ProfilePictureScene()
        {
        }
        
        void resetIdle() {
            _idleCounter = _idleMax;
        }
        
        public void PlayIdle() {
            
            // Alternates 1, 2, 1, ...; since _idleNum starts at 1, the first prompt is the photo
            // one when a camera exists, and without a camera it is forced back to 1 so only the
            // tick prompt plays.
            _idleNum++;
            if (_idleNum > 2) {
                _idleNum = 1;
            }
            if (!_cameraActive) {
                _idleNum = 1;
            }
            
            if (_idleNum == 1) {
                SB_SoundManager.instance.PlayVoiceIfNotPlaying("Localised/VO/Narrator/vo_profile_tapthetick", 1.0f);
            } else {
                SB_SoundManager.instance.PlayVoiceIfNotPlaying("Localised/VO/Narrator/vo_profile_photoofyourself", 1.0f);
            }
            
            // Restarting the countdown keeps prompts _idleMax seconds apart instead of firing on
            // every frame.
            resetIdle();
        }

        protected override void Start()
        {
            base.Start();
            
            _uiControls.ShowButtons(new List<string> { "ui_back_btn", "SB_SoundToggleControls", "ui_parents_area_btn" });
            
            // ZoomPoint multiplies by defaultZoom / ZoomFactor, so at a zoom ratio of 1 both
            // values are the raw screen extents.
            _screenWidth = ZoomPoint(tk2dCamera.Instance.ScreenExtents.size.x);
            _screenHeight = tk2dCamera.Instance.ScreenExtents.size.y;
            
            //get handles on profile buttons
            if (SB_UserProfileManager.instance.CurrentProfile.profileId == 1) {
                // Only the current profile's slot (1, 2 or 3) stays active; the other two are
                // switched off.
                _profile = transform.Find("profile1").gameObject;
                transform.Find("profile2").gameObject.SetActive(false);
                transform.Find("profile3").gameObject.SetActive(false);
            } else if (SB_UserProfileManager.instance.CurrentProfile.profileId == 2) {
                _profile = transform.Find("profile2").gameObject;
                transform.Find("profile1").gameObject.SetActive(false);
                transform.Find("profile3").gameObject.SetActive(false);
            } else if (SB_UserProfileManager.instance.CurrentProfile.profileId == 3) {
                _profile = transform.Find("profile3").gameObject;
                transform.Find("profile2").gameObject.SetActive(false);
                transform.Find("profile1").gameObject.SetActive(false);
            }

            _profileAvatar = _profile.transform.Find("pic").GetComponent<tk2dSprite>();
            _profileNameText = _profile.transform.Find("name").GetComponent<Text>();
            _customAvatar = _profile.transform.Find("custom_pic").GetComponent<SB_CameraImage>();
            // The custom photo loader is prepared here but kept hidden until a photo is chosen.
            _customAvatar.SetupImageLoader(100, 160);
            _customAvatar.renderer.enabled = false;
            
            _profileAvatar.SetSprite(_selectedPicId);
            
            _carouselItemPrefab = transform.Find("CarouselItem").gameObject;
                        
            _okButton = transform.Find("ok_btn").gameObject;
            // OK stays hidden until IntroComplete, so it cannot be pressed during the intro.
            _okButton.SetActive(false);
            _cameraActive = SB_Camera.CameraExists();
            LogSceneEvent("CameraExists_" + _cameraActive.ToString());
            
            // SetupCarousel must come first: it finds _carousel, which receives the items built
            // next, and it relies on _cameraActive set just above.
            SetupCarousel();
            SetupCarouselItems();

            _carousel.SetupItems(_carouselItems);
            // State names the animation controller may play; OutroWelcome is the one the OK button
            // starts.
            _animationStates = new List<string> { "Intro", "Outro", "OutroWelcome" };
            _animationController.animationStates = _animationStates;

            SB_SoundManager.instance.PlayVoiceQueued("Localised/VO/Narrator/vo_profile_choosepicture", 1.0f);
        }
        
        private void SetupCarousel() {
            //setup carousel
            _carousel = transform.Find("Carousel").gameObject.GetComponent<SB_BaseCarousel>();
            // With a camera the left offset is 110 rather than 10, matching the camera button
            // placed at the left edge below.
            if (_cameraActive)
            {
                _carousel.carouselOffsets.left = 110;
            } else
            {
                _carousel.carouselOffsets.left = 10;
            }
            // Bounds are computed here for the new offset and again at the end, after the carousel
            // has been moved.
            _carousel.SetupBounds();
            tk2dBaseSprite carouselBgSprite = transform.Find("Carousel/CarouselBackground").gameObject.GetComponent<tk2dBaseSprite>();
            _carouselWidth = carouselBgSprite.GetBounds().size.x;
            // Dividing by the zoom ratio is the inverse of ZoomPoint, so the height is in the same
            // unscaled units as _screenHeight.
            _carouselHeight = carouselBgSprite.GetBounds().size.y / (SB_GameCamera.defaultZoom / tk2dCamera.Instance.ZoomFactor);

            // (width - screenWidth)/2 puts a centre-anchored sprite's left edge at -screenWidth/2;
            // e.g. width 2048 on a 1024-wide screen gives 512, spanning -512 to 1536.
            float centerX = (_carouselWidth- _screenWidth) / 2;

            carouselBgSprite.transform.position = new Vector3(centerX, carouselBgSprite.transform.position.y, carouselBgSprite.transform.position.z);

            float cameraButtonWidth = 140;

            // The same rule for the 140-wide camera button: on a 1024-wide screen this gives -442,
            // so the button spans -512 to -372.
            float cameraButtonCenterX = (cameraButtonWidth- _screenWidth) / 2;

            // With a zoom ratio of 1, screen height 768 and carousel height 200, this is -384 +
            // 200 = -184.
            _carouselTop = (0 - ZoomPoint(_screenHeight)/2) + _carouselHeight;
            
            
            // Kept disabled while it slides in; Update enables it once it reaches its resting
            // height.
            _carousel.Disable();
            // Parked at -screenHeight/2 + _carouselTop/2; with the figures above, -384 - 92 =
            // -476.
            _carousel.transform.position = new Vector3(_carousel.transform.position.x, 0 - _screenHeight/2 + _carouselTop/2 , _carousel.transform.position.z);
            
            
            _cameraButton = transform.Find("CameraButton").GetComponent<SB_Button>();
            // The camera button starts at the same height, so it travels together with the
            // carousel.
            _cameraButton.transform.position = new Vector3(cameraButtonCenterX, 0 - _screenHeight / 2 + _carouselTop / 2, _cameraButton.transform.position.z);
            if (!_cameraActive) {
                _cameraButton.gameObject.SetActive(false);
            }
            
            _carousel.SetupBounds();
        }

        /// <summary>
        /// Scales a value by defaultZoom / ZoomFactor; e.g. defaultZoom 2 with ZoomFactor 1 doubles
        /// it.
        /// </summary>
        private float ZoomPoint(float pt) {
            return pt * (SB_GameCamera.defaultZoom / tk2dCamera.Instance.ZoomFactor);
        }

        public override void IntroComplete()
        {
            base.IntroComplete();
            
            // The OK button only appears once the intro has finished.
            _okButton.SetActive(true);
        }

        /// <summary>
        /// id is the tapped item's objectId, its index in AVATARS_CAROUSEL; that index is looked up
        /// in AVATARS, which therefore needs an entry for each carousel index.
        /// </summary>
        private void SelectAvatar(int id)
        {
            SB_SoundManager.instance.PlaySound("Audio/SFX/UI/SndButton2");
            _selectionMade = true;

            // Shows the stock sprite and hides any custom photo shown earlier, so a carousel tap
            // overrides a taken photo.
            _profileAvatar.renderer.enabled = true;
            _customAvatar.renderer.enabled = false;
                        
            _profileAvatar.SetSprite(SB_Globals.AVATARS[id]);
            _selectedPicId = SB_Globals.AVATARS[id];
            warn("_selectedPicId: " + _selectedPicId);
            _photoTaken = false;
            
 
        }
        /// <summary>
        /// Runs when the camera popup reports photoSaved. Loads the photo stored under "custom" +
        /// profileId and records "custom", the id SB_ProfileSelectionScene checks before showing a
        /// custom picture.
        /// </summary>
        private void HandleCustomAvatarSelected() {
            _selectionMade = true;
            
            _profileAvatar.renderer.enabled = false;
            _customAvatar.renderer.enabled = true;
            
            _customAvatar.LoadImage("custom" + SB_UserProfileManager.instance.CurrentProfile.profileId);
            _selectedPicId = "custom";
            _photoTaken = true;

        }

        protected override void Init()
        {
            _titleText = GameObject.Find("text/title").GetComponent<Text>();            
            // Depends on _profile having been set in Start.
            _profileNameText = _profile.transform.Find("name").GetComponent<Text>();
            
            _titleText.text = SB_Utils.GetNodeValueFromConfigXML("config/copy/profile_picture/text", "title", "id");
            
            SetProfileName();
            
            // The carousel is placed at point 8 straight away; after sliding in, Update scrolls it
            // to point 2.
            int centerIdx = 8;
            
            _carousel.PlaceAtPoint(centerIdx);
        }
        
        private void SetProfileName() {
            SB_ProfileVO profileVO = SB_UserProfileManager.instance.CurrentProfile;
            // The label is left unchanged when there is no current profile or no name label.
            if (_profileNameText != null && profileVO != null) {
                _profileNameText.text = profileVO.name;
            }
        }

        private void SetupCarouselItems()
        {
            GameObject itemClone;
            tk2dBaseSprite itemSprite;
            SB_CarouselDataItem itemDataComponent;
            for (int i = 0; i < SB_Globals.AVATARS_CAROUSEL.Length; i++)
            {
                // create the item
                itemClone = (GameObject) Instantiate(_carouselItemPrefab, new Vector3(), Quaternion.identity);
                itemSprite = itemClone.GetComponent<tk2dBaseSprite>();
                itemDataComponent = itemClone.GetComponent<SB_CarouselDataItem>();
                
                itemDataComponent.objectId = i;
                itemDataComponent.objectRef = SB_Globals.AVATARS_CAROUSEL[i];
                itemSprite.SetSprite(SB_Globals.AVATARS_CAROUSEL[i]);

                _carouselItems.Add(itemClone);
            }
            
        }
        
        /// <summary>
        /// _selectedPicId only ever holds "profile_1", an AVATARS entry or "custom", so this is
        /// false only when the chosen AVATARS entry is the empty string.
        /// </summary>
        private bool ProfilePicIsValid()
        {
            if (_selectedPicId != string.Empty)
            {
                return true;
            }
            return false;
        }
        
        protected override void OnBtnHandler(SB_Button btn, string eventType)
        {
            // Base handling runs first; this scene only acts on MouseUp.
            base.OnBtnHandler(btn, eventType);
			
			if (eventType == "MouseUp")
			{
              	switch(btn.name)
                {
                    case "ui_parents_area_btn":
                        ShowPopup(SB_PopupType.PARENTS_GATE);
                        break;

                    case "ok_btn":
                        if (ProfilePicIsValid())
                        {
                            // Queued narration is cleared before the outro starts.
                            SB_SoundManager.instance.ClearVOQueue();
                            SB_SoundManager.instance.PlaySound("Audio/SFX/UI/SndButton1");
                            SB_ProfileVO profileVO = SB_UserProfileManager.instance.CurrentProfile;
                        
                            // With no current profile nothing is saved, but the outro still plays.
                            if (profileVO != null)
                            {
                                LogSceneEvent("ProfilePic_" + _selectedPicId);
                                // avatarId becomes a sprite name or "custom";
                                // SB_ProfileSelectionScene reads it to pick the slot's picture.
                                profileVO.avatarId = _selectedPicId;
                                SB_Analytics.instance.SceneEvent("ProfileSelect", "ProfileCreate" + profileVO.profileId);
                                SB_UserProfileManager.instance.SaveProfileData(profileVO);
                            }
                            SB_UIControls.instance.HideButtons();
                            SetState(SB_ProfilePictureScene.STATE_PIC_CHOSEN);
                            // Hiding OK and disabling the carousel stop further choices once the
                            // outro has begun.
                            _okButton.SetActive(false);
                            _carousel.Disable();

                            _animationController.PlayAnimation("OutroWelcome");
                            
                            SB_SoundManager.instance.PlaySound("Audio/SFX/Games/TeethClean/SndTing1");
                        }
                        break;
                    
                    case "CameraButton":
                        SB_SoundManager.instance.ClearVOQueue();
                        SB_SoundManager.instance.PlaySound("Audio/SFX/UI/SndButton1");
                        // Carousel input is off while the camera popup is open; popupClosed or
                        // photoSaved turns it back on.
                        _carousel.Disable();
                        ShowPopup(SB_PopupType.CAMERA);
                        break;
                }
			}
        }
        
        
        public override void PlayOutro (string stateName = "Outro")
        {
            base.PlayOutro (stateName);
            _okButton.SetActive(false);
        }

        
        protected override void HandleOnPopupEvent(SB_BasePopup popup, string eventType)
        {
            base.HandleOnPopupEvent(popup, eventType);
            
            // Read after the base handler has run, and names the popup that raised the event.
            int popupType = _popupManager.CurrentPopupType;
            
            switch (eventType)
			{
                case "popupClosed":
                    _carousel.Enable();
                break;

                case "gatingSuccess":
                    if (popupType == SB_PopupType.PARENTS_GATE)
                    {
                        LoadScene("ParentsArea", null, true);
                    }
                    break;
                case "photoSaved":
                    // Only a photo from the camera popup changes the avatar; the carousel is
                    // re-enabled either way.
                    if (popupType == SB_PopupType.CAMERA)
                    {
                       HandleCustomAvatarSelected();
                    }
                    _carousel.Enable();
                    break;
			}
        }
        
       
        
        public void PlayEndVO() {
            // Random.Range with int bounds excludes the maximum, so rn is 1 or 2 with equal
            // chance.
            int rn = 1 + Random.Range(0, 2);
            if (rn == 1) {
                SB_SoundManager.instance.PlayVoiceQueued("Localised/VO/Narrator/vo_profile_hellothere", 1.0f);
            }
            if (rn == 2) {
                SB_SoundManager.instance.PlayVoiceQueued("Localised/VO/Narrator/vo_profile_nicetomeet", 1.0f);
            }
        }
        
        // animation controlled callback
        public void EndingComplete()
        {
            // Both completion callbacks lead back to ProfileSelection.
            PlayOutroAndLoad("ProfileSelection", "Outro", null);
            
        }

        private void OnWelcomeCelebrateComplete(tk2dSpriteAnimator sprite, tk2dSpriteAnimationClip clip)
        {
            PlayOutroAndLoad("ProfileSelection", "Outro", null);
        }

        protected override void Update()
		{
            base.Update();

            if (_pageState == PSTATE_READY) {
                if (Input.GetMouseButtonUp(0))
                {
                    resetIdle();
                    // The tap is only checked on mouse-up; a null result, such as a tap outside
                    // any item, still restarts the idle countdown.
                    SB_CarouselDataItem tappedAvatar = _carousel.GetTapped();
                    if (tappedAvatar != null)
                    {
                        SelectAvatar(tappedAvatar.objectId);
                    }
                }
                
                _idleCounter -= Time.deltaTime;
                if (_idleCounter <= 0) {
                    PlayIdle();
                }
                
            } else if (_pageState == PSTATE_CAROUSELOFF) {
                // Moves down each frame until the carousel is at or below -screenHeight/2 +
                // _carouselTop; the position is not snapped, so it can stop slightly past that
                // line.
                if (_carousel.transform.position.y > 0 - _screenHeight/2 + _carouselTop) {
                    _carousel.transform.position = new Vector3(_carousel.transform.position.x, _carousel.transform.position.y - _carouselSpeed * Time.deltaTime, _carousel.transform.position.z);
                    if (_cameraActive) {
                        _cameraButton.transform.position = new Vector3(_cameraButton.transform.position.x, _cameraButton.transform.position.y - _carouselSpeed * Time.deltaTime, _cameraButton.transform.position.z);
                    }
                }
            } else if (_pageState == PSTATE_CAROUSELON) {
                // Slides up while the next step stays below the resting height -screenHeight/2 -
                // _carouselTop/2; with the earlier figures it rises from -476 to -292, which is
                // 184 units at 200 per second, about 0.92 s.
                if (_carousel.transform.position.y + _carouselSpeed * Time.deltaTime < 0 - _screenHeight / 2 - _carouselTop/2 ) {
                    _carousel.transform.position = new Vector3(_carousel.transform.position.x, _carousel.transform.position.y + _carouselSpeed * Time.deltaTime, _carousel.transform.position.z);
                    if (_cameraActive) {
                        _cameraButton.transform.position = new Vector3(_cameraButton.transform.position.x, _cameraButton.transform.position.y + _carouselSpeed * Time.deltaTime, _cameraButton.transform.position.z);
                    }
                } else {
                    // The last step snaps both objects exactly to the resting height instead of
                    // overshooting it.
                    _carousel.transform.position = new Vector3(_carousel.transform.position.x, 0 - _screenHeight / 2 - _carouselTop/2, _carousel.transform.position.z);
                    if (_cameraActive) {
                        _cameraButton.transform.position = new Vector3(_cameraButton.transform.position.x, 0 - _screenHeight / 2 - _carouselTop/2, _cameraButton.transform.position.z);
                    }
                    // Input is enabled and the carousel scrolls to point 2; taps are read from the
                    // next frame on.
                    _carousel.Enable();
                    _carousel.ScrollToPoint(2, 0.7f);
                    _pageState = PSTATE_READY;
                }
            }
           
		}
        
        protected override void  StartLoadingNextScene()
        {
            // The Loader child is shown before the base class starts loading the next scene.
            transform.Find("Loader").gameObject.SetActive(true);
            
            base.StartLoadingNextScene();
        }
        
        protected override void OnDestroy()
        {
            // The Loader object is destroyed outright; for the others, Destroy removes the cached
            // components, not their GameObjects, before the references are cleared.
            Destroy(transform.Find("Loader").gameObject);
            _profile = null;
            if (_titleText != null)
            {
                Destroy(_titleText);
                _titleText = null;
            }

            if (_profileAvatar != null)
            {
                Destroy(_profileAvatar);
                _profileAvatar = null;
            }

            if (_profileNameText != null)
            {
                Destroy(_profileNameText);
                _profileNameText = null;
            }

            if (_carousel != null)
            {
                Destroy(_carousel);
                _carousel = null;
            }

            if (_cameraButton != null)
            {
                Destroy(_cameraButton);
                _cameraButton = null;
            }

            _carouselItems = null;
            _carouselItemPrefab = null;
            _okButton = null;
            
            base.OnDestroy();
        }
        
    }
    
}
