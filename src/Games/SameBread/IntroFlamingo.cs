/*
 * Animates the flamingo in the SameBread intro, whose idle state resolves to one of three clips.
 * The menu clip wins once _menuIdle is set by MenuState or DoSnap, then the card idle after
 * CardPlace, and otherwise the plain idle. "Eyes" shows with the plain and card idles, "Eyes2"
 * with the menu clip, and neither during the "Snap" clip. Both flags are only ever set, never
 * cleared, in this class.
 */
using UnityEngine;
using ValnoNor.Base;
using ValnoNor.Utils;
using ValnoNor.Games.Common.Sprites;

namespace ValnoNor.Games.SameBread
{
    public class IntroFlamingo : AnimatedSprite
    {

        public const string STATE_IDLE = "stateIdle";
        public const string STATE_PLACE = "statePlace";

        public float MinIdleTimeout = 24 * 60;
        public float MaxIdleTimeout = 48 * 60;

        protected float _timeoutCounter = 0;
        protected float _timeoutMax = (24 * 60) * 2;
        public string CharacterName = string.Empty;

        string _animIdle;
        string _animPlace;
        string _animMenu;
        string _animCard;

        GameObject _eye;
        GameObject _menueye;
        bool _menuIdle;
        bool _cardPlace;

        protected override void Start()
        {
            _eye = transform.Find("Eyes").gameObject;
            // Both eye children must exist for Start to find them.
            _menueye = transform.Find("Eyes2").gameObject;

            // Whole-number threshold between the two timeouts: 1440 to 2880 milliseconds with the
            // defaults.
            _timeoutMax = MinIdleTimeout + (int)UnityEngine.Random.Range(0, MaxIdleTimeout - MinIdleTimeout);

            _animIdle = CharacterName + "/Idle";
            _animMenu = CharacterName + "/Menu";
            _animPlace = CharacterName + "/Snap";
            _animCard = CharacterName + "/CardIdle"; 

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
        /// Plays the card idle and then enters the idle state, which plays it again unless
        /// _menuIdle is already set. In that case the menu clip replaces it; for example, a
        /// CardPlace after DoSnap ends on the menu clip with "Eyes2" shown.
        /// </summary>
        public void CardPlace()
        {
            _spriteAnimator.Play(_animCard);
            _cardPlace = true;
            SetState(STATE_IDLE);
        }

        public void MenuState()
        {
            // Set first so that the idle state below, and every later one, picks the menu clip.
            _menuIdle = true;
            _spriteAnimator.Play(_animMenu);
            _eye.SetActive(false);
            _menueye.SetActive(true);
            SetState(STATE_IDLE);
        }

        public override void SetState(string state)
        {
            if (state == STATE_IDLE)
            {
                if (!_menuIdle)
                {
                    // The card idle only takes over when the menu idle has not been set.
                    if (!_cardPlace)
                    {
                        _spriteAnimator.Play(_animIdle);
                    }
                    else
                    {
                        _spriteAnimator.Play(_animCard);
                    }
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
            else if (state == STATE_PLACE)
            {
                // After a snap, any idle state shows the menu clip.
                _menuIdle = true;
                _eye.SetActive(false);
                _menueye.SetActive(false);
                _spriteAnimator.Play(_animPlace);
            } 
            base.SetState(state);
        }
    }
}
