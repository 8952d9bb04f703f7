/*
 * Holds a toy's type number and its flying, collected and in-drawer flags, with no behaviour.
 */
using UnityEngine;

namespace ValnoNor.Games.Dreaming
{
    public class Toy : MonoBehaviour {
        public int type;
        public bool flying;
        public bool collected;
        public bool inDrawer;
    }
}
