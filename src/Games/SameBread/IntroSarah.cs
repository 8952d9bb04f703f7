/*
 * Animates Sarah in the SameBread intro with two clips named from CharacterName. The idle state
 * plays "Idle" with "Eyes" shown, and DoSnap's place state plays "Snap" with the eyes hidden.
 * MenuState simply returns to idle. The idle timer draws a threshold between the two timeouts and
 * starts again each time it passes it.
 */
using UnityEngine;
using ValnoNor.Base;
using ValnoNor.Utils;
using ValnoNor.Games.Common.Sprites;

namespace ValnoNor.Games.SameBread
{
    public class IntroSarah : AnimatedSprite
    { 
        public const string STATE_IDLE      = "stateIdle";
        public const string STATE_PLACE      = "statePlace";

        public float        MinIdleTimeout  = 24 * 60;
        public float        MaxIdleTimeout  = 48 * 60;
        
        protected float     _timeoutCounter = 0;
        protected float     _timeoutMax     = (24 * 60) * 2; 
        public string       CharacterName   = string.Empty;

        string _animIdle;
        string _animPlace;

        GameObject _eye;

        protected override void Start()
        {
            _eye = transform.Find("Eyes").gameObject;

            // Threshold falls between MinIdleTimeout and MaxIdleTimeout, cut down to a whole
            // number: 1440 to 2880 milliseconds with the defaults.
            _timeoutMax = MinIdleTimeout + (int)UnityEngine.Random.Range(0, MaxIdleTimeout - MinIdleTimeout);
         
            _animIdle = CharacterName+"/Idle";
            _animPlace = CharacterName+"/Snap";  
             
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
                                 
        public void DoSnap()
        {
            SetState(STATE_PLACE);
        }

        public override void SetState(string state)
        {
            // The eyes are shown with the idle clip and hidden for the "Snap" clip.
            if(state == STATE_IDLE)
            {
                _eye.SetActive(true);
                _spriteAnimator.Play(_animIdle);
            }
            else if(state == STATE_PLACE)
            {
                _eye.SetActive(false);
                _spriteAnimator.Play(_animPlace);
            }
            base.SetState(state);
        }
    }
}
