/*
 * Holds an object id and a reference string for a dream object.
 */
using UnityEngine;

namespace ValnoNor.Games.Dreaming
{
	public class DreamObjectData : MonoBehaviour
	{
		public int objectId;
		public string objectRef = "sticker_1";
	}
}
