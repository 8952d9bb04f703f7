/*
 * Runs the Dreaming intro scene, where the player picks a skill level by tapping one of the
 * bubbles. Start loads the game's config node and help popup, starts the music, and collects the
 * children of "Bubbles" into _bubbles in hierarchy order. ShowBubble and PopBubble share the
 * _currentBubble cursor, and each call handles the next bubble. UpdateReady turns a tap on a
 * bubble into that bubble's index, stops the narration and loads the game scene with the index as
 * skill level. On frames with no mouse release it counts down to a repeat of the tap prompt.
 */
using UnityEngine;
using System;
using System.Collections;
using ValnoNor.Base;
using ValnoNor.Scenes;
using ValnoNor.Config;
using ValnoNor.Sound;
using ValnoNor.Utils;
using ValnoNor.Data;
using ValnoNor.Popups;
using ValnoNor.Games.Common.Sprites;
using ValnoNor.Games.Dreaming;

namespace ValnoNor.Games.Dreaming
{
    public class DreamingIntro : SB_GameScene
    {
        /// <summary>
        /// Cursor shared by ShowBubble and PopBubble; each call advances it by one, and a selection
        /// resets it to 0.
        /// </summary>
        private int _currentBubble;
        /// <summary>
        /// Index in _bubbles of the tapped bubble; it is sent on as the skill level, and PopBubble
        /// leaves that bubble unburst.
        /// </summary>
        private int _selection;
        /// <summary>
        /// Counts PlayVO calls; the values 0, 1 and 2 each pick one narration line.
        /// </summary>
        private int vonum = 0;
        private ArrayList _bubbles = new ArrayList();
        /// <summary>
        /// Seconds left until the tap prompt repeats; it is set back to _idleMax each time it drops
        /// below zero.
        /// </summary>
        private float _idleCount2 = 10;
        private float _idleMax = 10;

        void Start()
        {
            _gameId = GameConfig.GAME_ID;
            _gameXML = SB_Globals.CONFIG_XML.GetNode(SB_Config.PATH_GAME, SB_Constants.ID, GameConfig.GAME_ID.ToString());

            _gameHelpPopupVO = new SB_PopupVO(SB_Constants.POPUP_GAME_HELP,GameConfig.HELP_POPUP_RESOURCE_NAME);

            // A game id handed over by the previous scene replaces the GameConfig default, but the
            // config node and help popup above were already set up with the default id.
            if (SB_BaseScene.SCENE_CONFIG_OBJECT != null && SB_BaseScene.SCENE_CONFIG_OBJECT.GetValue(SB_Constants.GAME_ID) != null)
            {
                _gameId = (int)SB_BaseScene.SCENE_CONFIG_OBJECT.GetValue(SB_Constants.GAME_ID);
            }


            SB_SoundManager.instance.PlayNewMusic(SB_Config.GAME_MUSIC_FOLDER+"Dreaming/DreamingMusic", 0.4f);

            base.Start();

            // find all the bubbles
            GameObject container = transform.Find("Bubbles").gameObject;

            for (int b = 0; b < container.transform.childCount; b++) 
            {
                GameObject bubble = container.transform.GetChild(b).gameObject; 
                // The order of the children fixes each bubble's index, and so the skill level that
                // a tap on it sends.
                _bubbles.Add(bubble);
            } 
        }

        /// <summary>
        /// Plays the three intro narration lines in order, one per call; from the fourth call on
        /// nothing plays, while vonum keeps counting.
        /// </summary>
        public void PlayVO()
        {
            if (vonum == 0)
            {
                SB_SoundManager.instance.PlayVoice(SB_Config.VO_FOLDER_NARRATOR + "vo_dream_intro_fast", 1.0f);
            }
            else if (vonum == 1)
            {
                SB_SoundManager.instance.PlayVoice(SB_Config.VO_FOLDER_NARRATOR+"vo_dream_intro_iwonder", 1.0f);
            }
            else if (vonum == 2)
            {
                SB_SoundManager.instance.PlayVoice(SB_Config.VO_FOLDER_NARRATOR+"vo_dream_intro_tap", 1.0f);
            }
            vonum++;
        }

        /// <summary>
        /// Starts "BubbleOn" on the bubble at the cursor and advances the cursor; the first call
        /// also plays the bubble sound. Calls made past the last bubble do nothing.
        /// </summary>
        public void ShowBubble()
        {
            // get the current item 
            if (_currentBubble == 0)
            {
                SB_SoundManager.instance.PlaySound(SB_Config.GAME_SOUND_FOLDER+"Dreaming/SndDream1",0.3f);
            }

            if (_currentBubble < _bubbles.Count)
            {
                GameObject currentObj = (GameObject)_bubbles[_currentBubble];

                Animator anim = currentObj.GetComponent<Animator>();
                anim.Play("BubbleOn");
                
                _currentBubble++;
            }
        }  

        /// <summary>
        /// Bursts the bubble at the cursor unless it is the selected one, then advances the cursor.
        /// For example, with _selection 1, three calls reach bubbles 0, 1 and 2, and only 0 and 2
        /// burst.
        /// </summary>
        public void PopBubble()
        {
            // get the current item 
            if (_currentBubble < _bubbles.Count)
            {
                GameObject currentObj = (GameObject)_bubbles[_currentBubble];

                Animator anim = currentObj.GetComponent<Animator>();
                if (_currentBubble != _selection)
                {
                    anim.Play("BubbleBurst");
                }

                _currentBubble++;
            }
        }  
 
        protected override void UpdateIntroComplete()
        {
             base.UpdateIntroComplete();
        }
      
        protected override void UpdateReady()
        {
            base.UpdateReady();

            // While the game is paused or a popup is open, taps are ignored and the idle countdown
            // stops.
            if (_userPausedGame || _popupManager.CurrentPopupObject != null)
            {
                return;
            }

            if(Input.GetMouseButtonUp(0) )
            {
                Vector3 clickPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);

                for (int i = 0; i < _bubbles.Count; i++)
                {
                    GameObject currentBubbleCon = (GameObject)_bubbles[i];
                    // Each bubble needs a child named "MainBubble" with a BoxCollider2D, and the
                    // tap's world position is tested against that collider.
                    BoxCollider2D currentCollider = currentBubbleCon.transform.Find("MainBubble").gameObject.GetComponent<BoxCollider2D>();
                                
                    if (currentCollider.OverlapPoint(clickPos))
                    {
                        SB_SoundManager.instance.PlaySound(SB_Config.GAME_SOUND_FOLDER+"Dreaming/SndDream1");

                        _selection = i;

                        // Reset so that later PopBubble calls walk the bubbles again from the
                        // first.
                        _currentBubble = 0;

                        SB_SoundManager.instance.ClearVOQueue();
                        SB_SoundManager.instance.StopAllVO(); 

                        // progress to the next scene
                        KeyValueObject obj = new KeyValueObject(); 
                        obj.SetKeyValue(SB_Constants.GAME_ID,_gameId);
                        // The bubble's index is the skill level; for example, tapping the third
                        // bubble sends 2.
                        obj.SetKeyValue(SB_Constants.SKILL_LEVEL, _selection);
                        PlayOutroAndLoad(SB_Globals.GAME_ORDER[_gameId]+"Game",SB_Constants.OUTRO,obj);
                    }
                }
            }
            else
            {
                // Counts down only on frames with no mouse release; with _idleMax at 10, the
                // prompt comes round about every 10 seconds.
                _idleCount2 -= Time.deltaTime;

                if (_idleCount2 < 0)
                {
                    _idleCount2 = _idleMax;
                    SB_SoundManager.instance.PlayVoiceIfNotPlaying(SB_Config.VO_FOLDER_NARRATOR+"vo_dream_intro_tap");
                }
            }
        }

        protected override void OnDestroy()
        { 
            base.OnDestroy();
        }
    }
}
