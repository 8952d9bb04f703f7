using UnityEngine;

namespace ValnoNor.Appstore
{
	/// <summary>
	/// Stand-in for the native app store: it opens nothing, says so, and nothing is ever bought through it.
	/// </summary>
	public class AppstoreHandler : MonoBehaviour
	{
		private static AppstoreHandler _instance;

		public static AppstoreHandler instance
		{
			get
			{
				if (_instance == null)
				{
					GameObject handler = new GameObject("AppstoreHandler");
					DontDestroyOnLoad(handler);
					_instance = handler.AddComponent<AppstoreHandler>();
				}
				return _instance;
			}
		}

		public void openAppInStore(AppstoreGameDataVO game)
		{
			Debug.LogWarning("AppstoreHandler: no store here; not opening " + game.storeUrl);
		}
	}
}
