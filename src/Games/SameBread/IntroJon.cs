/*
 * Animates Jon in the SameBread intro through idle, place and placed states, with clip names built
 * from CharacterName. When a clip completes, the animator callback moves place on to placed and
 * moves any other state to idle. DoSnap therefore runs "Place", then "Placed", then idle. Because
 * placing sets _menuIdle, that final idle plays the menu clip with "Eyes2" shown.
 */
using UnityEngine;
using ValnoNor.Base;
using ValnoNor.Utils;
using ValnoNor.Games.Common.Sprites;

namespace ValnoNor.Games.SameBread
{
    public class IntroJon : AnimatedSprite
    { 
        public const string STATE_IDLE      = "stateIdle";
        public const string STATE_PLACE      = "statePlace";
        public const string STATE_PLACED      = "statePlaced";
        public const string STATE_UP = "stateUp";
        public const string STATE_MENU = "stateMenu";

        public float        MinIdleTimeout  = 24 * 60;
        public float        MaxIdleTimeout  = 48 * 60;
        
        protected float     _timeoutCounter = 0;
        protected float     _timeoutMax     = (24 * 60) * 2; 
        public string       CharacterName   = string.Empty;

        string _animIdle;
        string _animPlace;
        string _animPlaced;
        string _animMenu;
        string _animUp;

        GameObject _eye;
        GameObject _menueye;
        bool _menuIdle;
        public bool _cardPlaced;

        protected override void Start()
        {
            _eye = transform.Find("Eyes").gameObject;
            // Start needs both eye children; it shows "Eyes" and hides "Eyes2" so the plain idle
            // starts with the normal eyes.
            _menueye = transform.Find("Eyes2").gameObject;


            _eye.SetActive(true);
            _menueye.SetActive(false);

            // Whole-number threshold between the two timeouts: 1440 to 2880 milliseconds with the
            // defaults.
            _timeoutMax = MinIdleTimeout + (int)UnityEngine.Random.Range(0, MaxIdleTimeout - MinIdleTimeout);
         
            _animIdle = CharacterName+"/Idle";
            _animMenu = CharacterName +"/Menu";
            _animPlace = CharacterName+"/Place";
            _animPlaced = CharacterName + "/Placed";
            _animUp = CharacterName + "/Up";

            base.Start(); 
        }

        /// <summary>
        /// Adds elapsed milliseconds and draws a new threshold each time the count passes the old
        /// one.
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

        /// <summary>
        /// Runs each time a clip completes, choosing the next state from the current _state. After
        /// "Place", it records the card as placed and plays "Placed". After any other clip, it
        /// returns to idle.
        /// </summary>
        protected override void OnAnimationCompletedDelegate(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip)
        {
            if (_state == STATE_PLACE)
            {
                // Public flag, set only when the place clip finishes.
                _cardPlaced = true;
                SetState(STATE_PLACED);
            }
            else
            {
                SetState(STATE_IDLE);
            }
        }


        public void MenuState()
        {
            // Set first so that the idle state below, and every later one, plays the menu clip
            // with "Eyes2".
            _menuIdle = true;
            _spriteAnimator.Play(_animMenu);
            _eye.SetActive(false);
            _menueye.SetActive(true);
            SetState(STATE_IDLE);
        }

        public override void SetState(string state)
        {
            if(state == STATE_IDLE)
            {
                // The plain idle leaves the eye objects as they are, so it relies on Start or
                // earlier states for their visibility.
                if (!_menuIdle)
                {
                    _spriteAnimator.Play(_animIdle);
                }
                else
                {
                    _spriteAnimator.Play(_animMenu);
                    _eye.SetActive(false);
                    _menueye.SetActive(true);
                }
                    
            }
            else if (state == STATE_PLACE)
            {
                // Placing also switches later idle states to the menu clip.
                _menuIdle = true;
                _eye.SetActive(false);
                _menueye.SetActive(false);
                _spriteAnimator.Play(_animPlace);
            }
            else if(state == STATE_PLACED)
            {
                // The eye objects stay hidden from the place state while this clip plays.
                _spriteAnimator.Play(_animPlaced);
            }
            base.SetState(state);
        }
    }
}
