/*
 * Plain per-toy data: a type number and flying, collected and in-drawer flags.
 */
using UnityEngine;

using ValnoNor.Sound;

namespace ValnoNor.Games.ToyTidy
{
	public class Toy : MonoBehaviour
	{
		public int type = 0;
		public bool flying = false;
		public bool collected = false;
		public bool inDrawer = false;
	}
}
