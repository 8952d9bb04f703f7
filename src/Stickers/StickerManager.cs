using UnityEngine;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

using ValnoNor.User;

namespace ValnoNor.Stickers
{
	/// <summary>
	/// The stickers and dream backgrounds of the config, and the current profile's collection.
	/// </summary>
	public class StickerManager : MonoBehaviour
	{
		private static StickerManager _instance;

		public static StickerManager instance
		{
			get
			{
				if (_instance == null)
				{
					GameObject manager = new GameObject("StickerManager");
					DontDestroyOnLoad(manager);
					_instance = manager.AddComponent<StickerManager>();
				}
				return _instance;
			}
		}

		/// <summary>
		/// The sticker of that id, or a disabled one when the config has none.
		/// </summary>
		public StickerDataVO GetSticker(int id)
		{
			foreach (StickerDataVO sticker in GetAllStickers())
			{
				if (sticker.id == id) return sticker;
			}
			StickerDataVO missing = new StickerDataVO();
			missing.id = id;
			missing.enabled = false;
			return missing;
		}

		public StickerDataVO[] GetAllStickers()
		{
			List<string> collected = Collected();
			List<StickerDataVO> stickers = new List<StickerDataVO>();
			foreach (XmlElement node in SB_Globals.CONFIG_XML.GetNodeList("config/stickers/sticker"))
			{
				StickerDataVO sticker = new StickerDataVO();
				sticker.id = int.Parse(node.GetAttribute("id"));
				sticker.name = node.GetAttribute("name");
				sticker.anim = node.GetAttribute("anim");
				sticker.type = int.Parse(node.GetAttribute("type"));
				sticker.enabled = bool.Parse(node.GetAttribute("enabled"));
				sticker.collected = collected.Contains(sticker.id.ToString());
				stickers.Add(sticker);
			}
			return stickers.ToArray();
		}

		/// <summary>
		/// Adds the sticker to the current profile's collection and saves the profile.
		/// </summary>
		public void CollectSticker(int id)
		{
			SB_ProfileVO profile = SB_UserProfileManager.instance.CurrentProfile;
			if (Collected().Contains(id.ToString())) return;
			profile.collectedStickers += "," + id;
			SB_UserProfileManager.instance.SaveProfileData(profile);
		}

		/// <summary>
		/// The background of the dream at that index in the config.
		/// </summary>
		public BackgroundDataVO GetBackground(int index)
		{
			XmlElement node = (XmlElement)SB_Globals.CONFIG_XML.GetNodeList("config/backgrounds/background")[index];
			BackgroundDataVO background = new BackgroundDataVO();
			background.name = node.GetAttribute("name");
			background.regionTop = float.Parse(node.GetAttribute("regionTop"), CultureInfo.InvariantCulture);
			background.regionBottom = float.Parse(node.GetAttribute("regionBottom"), CultureInfo.InvariantCulture);
			background.scaleMin = float.Parse(node.GetAttribute("scaleMin"), CultureInfo.InvariantCulture);
			background.scaleMax = float.Parse(node.GetAttribute("scaleMax"), CultureInfo.InvariantCulture);
			return background;
		}

		private List<string> Collected()
		{
			SB_ProfileVO profile = SB_UserProfileManager.instance.CurrentProfile;
			return profile == null ? new List<string>() : new List<string>(profile.collectedStickers.Split(','));
		}
	}
}
