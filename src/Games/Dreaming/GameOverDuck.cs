/*
 * Animates the duck on the Dreaming game-over screen with a sway idle, a menu idle and a fall, all
 * clip names built from CharacterName in Start. Once MenuState or the fall has run, the idle state
 * plays the menu clip instead of the sway. The "Eyes" object is shown only together with the menu
 * clip.
 */
using UnityEngine;
using ValnoNor.Base;
using ValnoNor.Utils;
using ValnoNor.Games.Common.Sprites;

namespace ValnoNor.Games.Dreaming
{
    public class GameOverDuck : AnimatedSprite
    { 
        public const string STATE_IDLE      = "stateIdle";
        public const string STATE_FALL      = "stateFall";

        /// <summary>
        /// Bounds of the idle timeout in milliseconds: 1440 and 2880 with these defaults.
        /// </summary>
        public float        MinIdleTimeout  = 24 * 60;
        public float        MaxIdleTimeout  = 48 * 60;
        
        protected float     _timeoutCounter = 0;
        protected float     _timeoutMax     = (24 * 60) * 2; 
        public string       CharacterName   = string.Empty;

        string _animIdle;
        string _animFall;
        string _animMenu;

        GameObject _eye;
        bool _menuIdle;
 

        protected override void Start()
        { 
            _eye = transform.Find("Eyes").gameObject;
            _eye.SetActive(false);

            // Draws a threshold between MinIdleTimeout and MaxIdleTimeout, cut down to a whole
            // number; for example, a draw of 703.8 from Range(0, 1440) gives 2143.
            _timeoutMax = MinIdleTimeout + (int)UnityEngine.Random.Range(0, MaxIdleTimeout - MinIdleTimeout);
         
            _animIdle = CharacterName+"/Sway";
            _animMenu = CharacterName+"/Idle";
            _animFall = CharacterName+"/Fall";  
             
            base.Start(); 
        }

        /// <summary>
        /// Adds the elapsed milliseconds; past the threshold it restarts the count and draws a new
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

        public void DuckFall()
        {
            SetState(STATE_FALL);
        }  

        public void MenuState()
        {
            // Set before the state change, so from here on an idle state resolves to the menu
            // clip; nothing in this class clears it.
            _menuIdle = true;
            _spriteAnimator.Play(_animMenu);
            _eye.SetActive(true);
            SetState("IDLE");
        }

        public override void SetState(string state)
        {
            if(state == STATE_IDLE)
            {
                if (!_menuIdle)
                {
                    _spriteAnimator.Play(_animIdle);
                    _eye.SetActive(false);
                }
                else
                {
                    _spriteAnimator.Play(_animMenu);
                    _eye.SetActive(true);
                }
            }
            else if(state == STATE_FALL)
            {
                // Marks the duck as done with the sway, so a later idle state plays the menu clip
                // with the eyes shown.
                _menuIdle = true;
                _eye.SetActive(false);
                _spriteAnimator.Play(_animFall);
            }
            base.SetState(state);
        }
    }
}
