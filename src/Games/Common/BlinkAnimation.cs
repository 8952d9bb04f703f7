/*
 * Animated sprite that idles and, after a random wait measured in milliseconds, plays a blink
 * clip. Clip names come from animName, so "Cat" gives "Cat/Idle" and "Cat/Blink".
 */
using System;

using UnityEngine;

using ValnoNor.Games.Common.Sprites;

namespace ValnoNor.Games.Common
{
    public class BlinkAnimation : AnimatedSprite
    {
        public const string STATE_IDLE = "stateIdle";
        public const string STATE_BLINK = "stateBlink";
        
        
        public float MinIdleTimeout = 1440;
        public float MaxIdleTimeout = 2880;
        
        public string animName = string.Empty;

        protected float _timeoutCounter = 0;
        protected float _timeoutMax = 2880;

        private string _animIdle = string.Empty;
        private string _animBlink = string.Empty;
        
        protected override void Start()
        {
            // The wait is the minimum plus a whole-number random offset, so with the defaults it
            // falls between 1440 and 2880 ms.
            _timeoutMax = MinIdleTimeout + (int)UnityEngine.Random.Range(0, MaxIdleTimeout - MinIdleTimeout);
            _animIdle = animName + "/Idle";
            _animBlink = animName + "/Blink";
            
            base.Start();
        }
        
        protected override void UpdateIdle()
        {
            // deltaTime is in seconds, so the counter is kept in milliseconds to match the timeout
            // fields.
            _timeoutCounter += (Time.deltaTime * 1000);
                    
            if (_timeoutCounter > _timeoutMax)
            {
                _timeoutCounter = 0;
                SelectRandomState();
            }
        }
        
        protected virtual void SelectRandomState()
        {
            // A fresh wait is drawn before each blink, so blinks do not fall into a fixed rhythm.
            _timeoutMax = MinIdleTimeout + (int)UnityEngine.Random.Range(0, MaxIdleTimeout - MinIdleTimeout);
            SetState(STATE_BLINK);
        }
        
        //------------------------------------------------------------------------------------------------------------
        //  STATES
        //------------------------------------------------------------------------------------------------------------

        public override void SetState(string state)
        {
            // States other than idle and blink play no clip here but still reach base.SetState.
            if(state == STATE_IDLE)
            {
                _spriteAnimator.Play(_animIdle);
            }
            else if(state == STATE_BLINK)
            {
                _spriteAnimator.Play(_animBlink);
            }
            
            base.SetState(state);
        }
    }
}
