/*
 * Drives a named character's sprite animations. Idle time is counted in milliseconds, and once it
 * passes a randomly drawn limit the character plays its blink or its watch clip, and a new limit
 * is drawn. PlayDance and StopDance switch to the dance or idle clip, and every state change is
 * also passed to the base sprite's SetState.
 */
using UnityEngine;
using System;
using ValnoNor.Data;
using ValnoNor.Games.Common.Sprites;
using ValnoNor.Sound;

namespace ValnoNor.Games.DanceMat
{
    public class DanceMatAnimatedChars : AnimatedSprite
    {
        public const string STATE_IDLE = "stateIdle";
        public const string STATE_BLINK = "stateBlink";
        public const string STATE_LOOK = "stateLook";
        public const string STATE_DANCE = "stateDance";
        
        public string CharacterName = string.Empty;
        /// <summary>
        /// Both bounds are in milliseconds, because UpdateIdle adds Time.deltaTime * 1000 each
        /// frame; with 1440 and 2880 each idle wait lasts from 1440 to 2880 ms.
        /// </summary>
        public float MinIdleTimeout = 1440;
        public float MaxIdleTimeout = 2880;
        
        protected float _timeoutCounter;
        protected float _timeoutMax = 2880;
        
        private string _animIdle;
        private string _animBlink;
        private string _animLook;
        private string _animDance;

        public bool badgeCollected;

        protected override void Start()
        {
            // This is the float overload of Random.Range, so the cast truncates an offset from 0
            // up to the span inclusive; the clip names are built before base.Start runs.
            _timeoutMax = MinIdleTimeout + (int)UnityEngine.Random.Range(0, MaxIdleTimeout-MinIdleTimeout);
            
            _animIdle  = CharacterName + "/Idle";
            _animBlink = CharacterName + "/Blink";
            _animLook  = CharacterName + "/Watch";
            _animDance = CharacterName + "/Dance";
            
            base.Start();
        }
     
        protected override void UpdateIdle()
        {
            _timeoutCounter += Time.deltaTime * 1000f;
            if(_timeoutCounter > _timeoutMax)
            {
                _timeoutCounter = 0;
                SelectRandomState();
            }
        }
        
        protected virtual void SelectRandomState()
        {
            // Draws a fresh limit for the next idle wait, then asks SetState for the blink state.
            _timeoutMax = MinIdleTimeout + (int)UnityEngine.Random.Range(0, MaxIdleTimeout-MinIdleTimeout);
            SetState(STATE_BLINK);
        }
        
        public void PlayDance()
        {
            SetState(STATE_DANCE);
        }
        
        public void StopDance()
        {
            SetState(STATE_IDLE);
        }
        
        public override void SetState(string state)
        {
            if(state == STATE_IDLE)
            {
                _spriteAnimator.Play(_animIdle);
            }
            else if(state == STATE_BLINK)
            {
                // The integer Random.Range excludes its upper bound, so this yields 0 or 1, an
                // even chance of the blink clip or the watch clip.
                if(UnityEngine.Random.Range(0,2) == 0)
                {
                    _spriteAnimator.Play(_animBlink);
                }
                else
                {
                    _spriteAnimator.Play(_animLook);
                }
            }
            else if(state == STATE_LOOK)
            {
                _spriteAnimator.Play(_animLook);
            }
            else if(state == STATE_DANCE)
            {
                _spriteAnimator.Play(_animDance);
            }
            
            // A state string matching none of the branches plays no clip here but still reaches
            // the base class.
            base.SetState(state);
        }
    }
}
