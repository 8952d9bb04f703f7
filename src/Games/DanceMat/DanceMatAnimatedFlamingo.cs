/*
 * Plays a named character's idle or loop sprite animation on request: StartPlaying switches to the
 * loop clip and StopPlaying back to idle, each through SetState, which also forwards the state to
 * the base sprite. The idle timer counts milliseconds and, when it passes its random limit, only
 * resets itself and draws a new limit, changing no clip.
 */
using UnityEngine;
using System;
using ValnoNor.Data;
using ValnoNor.Games.Common.Sprites;
using ValnoNor.Sound;

namespace ValnoNor.Games.DanceMat
{
    public class DanceMatAnimatedFlamingo: AnimatedSprite
    {
        public const string STATE_IDLE = "stateIdle";
        public const string STATE_LOOP = "stateLoop";
        
        public string CharacterName = string.Empty;
        public float MinIdleTimeout = 1440;
        public float MaxIdleTimeout = 2880;
        
        protected float _timeoutCounter;
        protected float _timeoutMax = 2880;
        
        private string _animIdle;
        private string _animLoop;
        

        protected override void Start()
        {
            // The limit lies between MinIdleTimeout and MaxIdleTimeout milliseconds, and the cast
            // truncates the float random offset.
            _timeoutMax = MinIdleTimeout + (int)UnityEngine.Random.Range(0, MaxIdleTimeout-MinIdleTimeout);
            
            _animIdle  = CharacterName + "/Idle";
            _animLoop = CharacterName + "/Loop";
            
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
            _timeoutMax = MinIdleTimeout + (int)UnityEngine.Random.Range(0, MaxIdleTimeout-MinIdleTimeout);
        }
        
        public void StartPlaying()
        {
            SetState(STATE_LOOP);
        }
        
        public void StopPlaying()
        {
            SetState(STATE_IDLE);
        }
        
        public override void SetState(string state)
        {
            if(state == STATE_IDLE)
            {
                _spriteAnimator.Play(_animIdle);
            }
            else if(state == STATE_LOOP)
            {
                _spriteAnimator.Play(_animLoop);
            }
            
            // Any state string, matched above or not, is forwarded to the base class.
            base.SetState(state);
        }
    }
    
}
