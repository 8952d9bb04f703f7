using UnityEngine;

namespace ValnoNor.Controls
{
	/// <summary>
	/// What a carousel item stands for.
	/// </summary>
	public class SB_CarouselDataItem : MonoBehaviour
	{
		public int objectId;
		public object objectRef;
		public object data;
		/// <summary>
		/// A locked item shows, but can't be taken.
		/// </summary>
		public bool locked = false;
		/// <summary>
		/// The item's object, set when the carousel takes it.
		/// </summary>
		public GameObject item;
	}
}
