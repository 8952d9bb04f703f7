/*
 * Component that holds an integer direction and a 2D position, with no behaviour of its own.
 */
using UnityEngine;

namespace ValnoNor.Games.ToyTidy
{
	public class TrainPart : MonoBehaviour {
		public int direction;
		public Vector2 pos;
	}
}
