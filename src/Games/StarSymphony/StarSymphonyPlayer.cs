/*
 * Drives one tappable character that layers its own looping music track. Start builds the
 * animation names and loads the looping clip named after CharacterName. From idle, a TapPlay adds
 * a layer and plays the Start clip; when that ends, the completion callback plays the Loop clip
 * for the layer and starts the music. Taps outside idle play the next Loop clip and raise the
 * pitch. The tap after _maxTunes stops the music and plays Stop, which returns to idle when it
 * ends.
 */
using UnityEngine;
using ValnoNor.Sound;
using ValnoNor.Games.Common.Sprites;

namespace ValnoNor.Games.StarSymphony{
	public class StarSymphonyPlayer : AnimatedSprite{
		
	
		public const string STATE_IDLE = "stateIdle";
		public const string STATE_BLINK = "stateBlink";
		public const string STATE_LOOPING = "stateLoop";
		public const string STATE_START = "stateStart";
		public const string STATE_STOP = "stateStop";

		/// <summary>
		/// Idle timeout bounds in milliseconds, 1440 to 2880, since UpdateIdle adds deltaTime*1000.
		/// </summary>
		public float MinIdleTimeout = 24f * 60f;
		public float MaxIdleTimeout = 24f * 60f * 2;
		protected float _timeoutCounter;
		protected float _timeoutMax = 24f * 60f * 2;
		
		public string CharacterName = string.Empty;

		private string _animIdle;
		private string _animBlink;
		private string _animLoop;
		private string _animStart;
		private string _animStop;
		private string _animEyesIdle;
		/// <summary>
		/// Number of music layers added by taps, 0 to _maxTunes; it selects the Loop clip suffix,
		/// the pitch and the volume fraction.
		/// </summary>
		private int _layerCount;

		private GameObject _eye;
		private AudioSource _musicChan;

		/// <summary>
		/// Layers allowed before a tap stops the music; with 3, the fourth tap resets the count to
		/// 0.
		/// </summary>
		public int _maxTunes = 3;

		protected override void Start (){
			// The Eyes child must exist: Find returns null otherwise and reading .gameObject
			// throws.
			_eye = transform.Find("Eyes").gameObject;
			// Picks a limit between Min and Max: e.g. a roll of 700.6 is truncated, giving 1440 +
			// 700 = 2140 ms.
			_timeoutMax = MinIdleTimeout + (int)(Random.Range( 0f, MaxIdleTimeout - MinIdleTimeout ));
			_animIdle = CharacterName + "/Idle";
			_animBlink = CharacterName + "/EyesBlink";
			_animEyesIdle = CharacterName + "/EyesIdle";
			_animLoop = CharacterName + "/Loop";
			_animStart = CharacterName + "/Start";
			_animStop = CharacterName + "/Stop";
			base.Start ();
			// An AudioSource on this object is required; its clip is loaded from Resources by
			// CharacterName, e.g. "Duck" loads StarGazingDuck.
			_musicChan = gameObject.GetComponent<AudioSource>();
			_musicChan.clip = Resources.Load("Audio/Music/Games/StarGazing/StarGazing" + CharacterName ) as AudioClip;
			_musicChan.loop = true;
		}


		public float GetVolumePercent(){
			// Fraction of layers in use, e.g. 2 of 3 gives about 0.67.
			return (float)_layerCount/(float)_maxTunes;
		}


		protected override void UpdateIdle (){
			// Only rerolls the timeout each time the counter passes it; no state change happens
			// here.
			_timeoutCounter += Time.deltaTime * 1000f;
			
			if (_timeoutCounter > _timeoutMax){
				_timeoutCounter = 0; 
				_timeoutMax = MinIdleTimeout + (int)(Random.Range( 0f, MaxIdleTimeout - MinIdleTimeout ));
			}
			
		}

		protected override void OnAnimationCompletedDelegate( tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip ){
			// When Start finishes, the Loop clip for the current layer plays and the music begins;
			// any other finished clip, including Stop, returns the character to idle.
			if(_state == STATE_START){
				SetState(STATE_LOOPING);
				PlayMusic();
			} else {
				SetState(STATE_IDLE);
			}
		}


		public void TapPlay(){
			_layerCount++;
			
			// With _maxTunes 3, taps 1 to 3 add layers, and tap 4 sets the count to 0, plays Stop
			// and halts the music.
			if(_layerCount > _maxTunes){
				
				_layerCount = 0;

				SetState (STATE_STOP);
				_musicChan.Stop();
			} else {

				PlaySuccessVO();

				// From idle, the Start clip plays first and the music waits for its completion
				// callback; otherwise the next Loop clip and pitch apply at once.
				if(_state == STATE_IDLE) {
					SetState(STATE_START);
				} else {

					SetState(STATE_LOOPING);

					PlayMusic();

				}
			}
			
			// Eyes are hidden on every tap and shown again only when SetState enters idle.
			_eye.SetActive(false);
		}

		private void PlayMusic(){

			// The looping clip starts on the first tune, or on a tap that cut the start clip short;
			// later tunes just raise the pitch.
			if(!_musicChan.isPlaying){

				if( _musicChan != null ){
					_musicChan.Play();

					Debug.LogError("PLAYING MUSIC");
				}
				
			}
			

			
			// Pitch rises by 0.5 per layer above the first: layer 2 gives 1.4 for Duck and 1.5 for
			// the others, and layer 3 gives 1.9 and 2.0.
			if (CharacterName == "Duck") {
				_musicChan.pitch = 0.9f + ((_layerCount-1) * 0.5f);
			} else {
				_musicChan.pitch = 1.0f + ((_layerCount-1) * 0.5f);
			}
		}

		protected void PlaySuccessVO(){
			
			// Only eight of the fifty values (0 to 4 and 6 to 8) play a line, so most taps stay
			// silent.
			int rand = Random.Range(0,50);
			if(rand == 0){
				SB_SoundManager.instance.PlayVoiceIfNotPlaying("Localised/VO/Narrator/vo_star_in_wonderful", 1.0f);
			} else if(rand == 1){
				SB_SoundManager.instance.PlayVoiceIfNotPlaying("Localised/VO/Narrator/vo_star_in_great", 1.0f);
			} else if(rand == 2){
				SB_SoundManager.instance.PlayVoiceIfNotPlaying("Localised/VO/Narrator/vo_star_in_lovely", 1.0f);
			} else if(rand == 3){
				SB_SoundManager.instance.PlayVoiceIfNotPlaying("Localised/VO/Narrator/vo_star_in_ohmy", 1.0f);
			} else if(rand == 4){
				SB_SoundManager.instance.PlayVoiceIfNotPlaying("Localised/VO/Narrator/vo_star_in_ilove", 1.0f);
			} else if(rand == 6){
				SB_SoundManager.instance.PlayVoiceIfNotPlaying("Localised/VO/Narrator/vo_star_in_lightup", 1.0f);
			} else if(rand == 7){
				SB_SoundManager.instance.PlayVoiceIfNotPlaying("Localised/VO/Narrator/vo_star_in_look", 1.0f);
			} else if(rand == 8){
				SB_SoundManager.instance.PlayVoiceIfNotPlaying("Localised/VO/Narrator/vo_star_in_dozing", 1.0f);
			}
		}

		
		public override void SetState( string state ){
			if(state == STATE_IDLE){
				
				_eye.SetActive(true);
				_spriteAnimator.Play( _animIdle );

			} else if (state == STATE_LOOPING){
				
				// Loop clips are named per layer, e.g. Duck/Loop2 for the second layer.
				_spriteAnimator.Play( _animLoop+""+_layerCount );

			} else if (state == STATE_START){
				_spriteAnimator.Play( _animStart );

			} else if (state == STATE_STOP){
				_spriteAnimator.Play( _animStop );
			}
			
			base.SetState( state );
		}

		protected override void OnDestroy () {

			// Stopping the source and turning off its loop ends the track when the character is
			// destroyed.
			if( _musicChan != null ){
				_musicChan.Stop();
				_musicChan.loop = false;
			}

			_musicChan = null;

			base.OnDestroy ();
		}
		
	}
}
