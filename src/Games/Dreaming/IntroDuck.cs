/*
 * Animates the Dreaming intro duck with an idle clip, a menu clip and an "On" clip, each named
 * from CharacterName. Two eye objects follow the clip: "Eyes" appears with the idle clip,
 * "MenuEyes" with the menu clip, and neither shows during the place clip. Once MenuState or
 * PlaceHat has run, _menuIdle stays set, so idle shows the menu clip from then on.
 */
using UnityEngine;
using ValnoNor.Base;
using ValnoNor.Utils;
using ValnoNor.Games.Common.Sprites;

namespace ValnoNor.Games.Dreaming
{
    public class IntroDuck : AnimatedSprite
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
        string _animMenu;
        GameObject _eye;
        GameObject _menueye;
        bool _menuIdle;

        protected override void Start()
        {
            _eye = transform.Find("Eyes").gameObject;
            // Both eye children must exist for Start to find them; their visibility stays as set
            // in the scene until the first state change.
            _menueye = transform.Find("MenuEyes").gameObject;

            // Draws a whole-number threshold between the two timeouts, 1440 to 2880 milliseconds
            // with the defaults.
            _timeoutMax = MinIdleTimeout + (int)UnityEngine.Random.Range(0, MaxIdleTimeout - MinIdleTimeout);
         
            _animIdle = CharacterName+"/Idle";
            _animMenu = CharacterName+"/Menu";
            _animPlace = CharacterName+"/On";  
             
            base.Start(); 
        }

        /// <summary>
        /// Adds elapsed milliseconds and, once past the threshold, restarts the count with a newly
        /// drawn threshold.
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
                                 
        /// <summary>
        /// Moves the duck into the place state, which plays the "On" clip and hides both eye
        /// objects.
        /// </summary>
        public void PlaceHat()
        {
            SetState(STATE_PLACE);
        }
 

        public void MenuState()
        {
            // Set first so that any later idle state keeps the menu clip and "MenuEyes" rather
            // than going back to the plain idle.
            _menuIdle = true;
            _spriteAnimator.Play(_animMenu);
            _eye.SetActive(false);
            _menueye.SetActive(true);
            SetState("IDLE");
        }

        public override void SetState(string state)
        {
            if(state == STATE_IDLE)
            {
                if (!_menuIdle)
                {
                    _spriteAnimator.Play(_animIdle);
                    _eye.SetActive(true);
                    _menueye.SetActive(false);
                }
                else
                {
                    _spriteAnimator.Play(_animMenu);
                    _eye.SetActive(false);
                    _menueye.SetActive(true);
                }
            }
            else if(state == STATE_PLACE)
            {
                // Placing also counts as leaving the plain idle, so a later idle state shows the
                // menu clip.
                _menuIdle = true;
                _eye.SetActive(false);
                _menueye.SetActive(false);
                _spriteAnimator.Play(_animPlace);
            }
            base.SetState(state);
        }
    }
}
