/*
 * Holds a train part's direction number and 2D position, with no behaviour.
 */
using UnityEngine;
 

namespace ValnoNor.Games.Dreaming
{
	public class TrainPart : MonoBehaviour {
        public int direction;
        public Vector2 pos;
	}
}
