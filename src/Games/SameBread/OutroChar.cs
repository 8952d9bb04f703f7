/*
 * Animates a character on the SameBread outro with an "Idle" clip and a "Celebrate" clip, both
 * named from CharacterName. The idle state shows "Eyes", and Celebrate hides them while its clip
 * plays. MenuState simply returns to idle. The idle timer draws a threshold between the two
 * timeouts and starts again each time it passes it.
 */
using UnityEngine;
using ValnoNor.Base;
using ValnoNor.Utils;
using ValnoNor.Games.Common.Sprites;

namespace ValnoNor.Games.SameBread
{
    public class OutroChar : AnimatedSprite
    { 
        public const string STATE_IDLE      = "stateIdle";
        /// <summary>
        /// The celebrate state carries the string "statePlace", and SetState compares against this
        /// value.
        /// </summary>
        public const string STATE_CELEBRATE      = "statePlace";

        public float        MinIdleTimeout  = 24 * 60;
        public float        MaxIdleTimeout  = 48 * 60;
        
        protected float     _timeoutCounter = 0;
        protected float     _timeoutMax     = (24 * 60) * 2; 
        public string       CharacterName   = string.Empty;

        string _animIdle;
        string _animCelebrate;

        GameObject _eye;

        protected override void Start()
        {
            _eye = transform.Find("Eyes").gameObject;

            // Threshold falls between MinIdleTimeout and MaxIdleTimeout, cut down to a whole
            // number: 1440 to 2880 milliseconds with the defaults.
            _timeoutMax = MinIdleTimeout + (int)UnityEngine.Random.Range(0, MaxIdleTimeout - MinIdleTimeout);
         
            _animIdle = CharacterName+"/Idle";
            _animCelebrate = CharacterName+"/Celebrate";  
             
            base.Start(); 
        }

        public void MenuState()
        {
            SetState(STATE_IDLE);
        }

        /// <summary>
        /// Adds elapsed milliseconds and, past the threshold, restarts the count with a new
        /// threshold.
        /// </summary>
        protected override void UpdateIdle()
        {
            _timeoutCounter += Time.deltaTime * 1000; // NOTE: * 1000 added as a temp fix because we are trying to update on 50Hz but our internal timers measure in milliseconds

            //A duck likes to fuss
            if (_timeoutCounter > _timeoutMax)
            {
                _timeoutCounter = 0;
                _timeoutMax = MinIdleTimeout + (int)UnityEngine.Random.Range(0, MaxIdleTimeout - MinIdleTimeout);
            } 
        }
                                 
        public void Celebrate()
        {
            SetState(STATE_CELEBRATE);
        }

        public override void SetState(string state)
        {
            // The eyes are shown with the idle clip and hidden while "Celebrate" plays.
            if(state == STATE_IDLE)
            {
                _eye.SetActive(true);
                _spriteAnimator.Play(_animIdle);
            }
            else if(state == STATE_CELEBRATE)
            {
                _eye.SetActive(false);
                _spriteAnimator.Play(_animCelebrate);
            }
            base.SetState(state);
        }
    }
}
