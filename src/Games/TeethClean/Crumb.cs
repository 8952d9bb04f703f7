/*
 * Holds a crumb's velocity and lifetime as data for other code.
 */
using UnityEngine;

namespace ValnoNor.Games.TeethClean{
	public class Crumb : MonoBehaviour{
	
		public Vector2 velocity;
		public float crumbLife = 1f;
	
	}

}
