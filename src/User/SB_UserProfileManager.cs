/*
 * Stores each profile as an XML string in PlayerPrefs under "profile_" plus its slot, while its
 * photo stays in a separate file. GetProfileVO parses that string anew on every call. Pack unlocks
 * are separate PlayerPrefs ints. CurrentProfile is only held here, and changes to it last only
 * once SaveProfileData writes it.
 */
using UnityEngine;
using System.IO;
using System.Xml;

using ValnoNor.Cam;
using ValnoNor.Games.Common.VO;

namespace ValnoNor.User
{
	/// <summary>
	/// The three profiles, kept in PlayerPrefs so they last from one run to the next, and the unlocked packs.
	/// </summary>
	public class SB_UserProfileManager : MonoBehaviour
	{
		public const int MAX_PROFILES = 3;

		private static SB_UserProfileManager _instance;

		public SB_ProfileVO CurrentProfile { get; set; }

		public static SB_UserProfileManager instance
		{
			get
			{
				if (_instance == null)
				{
					GameObject manager = new GameObject("SB_UserProfileManager");
					DontDestroyOnLoad(manager);
					_instance = manager.AddComponent<SB_UserProfileManager>();
				}
				return _instance;
			}
		}

		/// <summary>
		/// The stored profile of that slot, 1 to 3, read anew; an unused slot gives an empty profile.
		/// </summary>
		public SB_ProfileVO GetProfileVO(int profileId)
		{
			// Slots run from 1 to MAX_PROFILES; 0 or 4 gives null.
			if (profileId < 1 || profileId > MAX_PROFILES) return null;
			string stored = PlayerPrefs.GetString(Key(profileId), string.Empty);
			// An empty stored string counts as an unused slot and gives a new profile with default
			// game data.
			return stored.Length == 0 ? new SB_ProfileVO(profileId) : Read(profileId, stored);
		}

		public void SaveProfileData(SB_ProfileVO profile)
		{
			// Overwrites the whole slot's string; the photo file is not written here.
			PlayerPrefs.SetString(Key(profile.profileId), Write(profile));
		}

		/// <summary>
		/// Empties the slot, photo included, and gives back the empty profile of the same slot.
		/// </summary>
		public SB_ProfileVO DeleteProfileData(SB_ProfileVO profile)
		{
			PlayerPrefs.DeleteKey(Key(profile.profileId));
			string photo = SB_CameraImage.ImagePath("custom" + profile.profileId);
			if (File.Exists(photo)) File.Delete(photo);
			return new SB_ProfileVO(profile.profileId);
		}

		public int NumberOfActiveProfiles(int maxProfiles)
		{
			int count = 0;
			// Counts slots with a non-empty name. A maxProfiles above 3 still counts at most 3,
			// because the extra slots give null and are skipped.
			for (int i = 1; i <= maxProfiles; i++)
			{
				SB_ProfileVO profile = GetProfileVO(i);
				if (profile != null && profile.name != string.Empty) count++;
			}
			return count;
		}

		public bool PackIsUnlocked(int packId)
		{
			// Only a stored 1 counts; a missing key reads as 0, locked.
			return PlayerPrefs.GetInt("pack_" + packId, 0) == 1;
		}

		public void UnlockPack(int packId)
		{
			PlayerPrefs.SetInt("pack_" + packId, 1);
		}

		public void ResetPacks()
		{
			// Clears only the packs listed in PACK_CODES; with its zero rows the loop does
			// nothing.
			for (int i = 0; i < SB_Globals.PACK_CODES.GetLength(0); i++)
			{
				PlayerPrefs.DeleteKey("pack_" + SB_Globals.PACK_CODES[i, 0]);
			}
		}

		private string Key(int profileId)
		{
			return "profile_" + profileId;
		}

		private string Write(SB_ProfileVO profile)
		{
			XmlDocument doc = new XmlDocument();
			XmlElement root = doc.CreateElement("profile");
			doc.AppendChild(root);
			root.SetAttribute("name", profile.name);
			root.SetAttribute("avatarId", profile.avatarId);
			root.SetAttribute("collectedStickers", profile.collectedStickers);
			foreach (GameDataVO game in profile.gameData)
			{
				XmlElement node = doc.CreateElement("game");
				node.SetAttribute("id", game.id.ToString());
				node.SetAttribute("hasBeenPlayed", game.hasBeenPlayed.ToString());
				node.SetAttribute("numberOfPlays", game.numberOfPlays.ToString());
				node.SetAttribute("totalSecsPlayed", game.totalSecsPlayed.ToString());
				node.SetAttribute("skillLevel", game.skillLevel.ToString());
				node.SetAttribute("unlockRequired", game.unlockRequired.ToString());
				XmlDocumentFragment content = doc.CreateDocumentFragment();
				// Each game's user content supplies its own XML, parsed into a fragment so it sits
				// as child elements of the game node; Read looks for it under kvobject/data.
				content.InnerXml = game.userContent.ToXML();
				node.AppendChild(content);
				root.AppendChild(node);
			}
			return doc.OuterXml;
		}

		private SB_ProfileVO Read(int profileId, string stored)
		{
			XmlDocument doc = new XmlDocument();
			// With no resolver, loading the stored XML fetches no external resources.
			doc.XmlResolver = null;
			doc.LoadXml(stored);
			XmlElement root = doc.DocumentElement;
			SB_ProfileVO profile = new SB_ProfileVO(profileId);
			profile.name = root.GetAttribute("name");
			profile.avatarId = root.GetAttribute("avatarId");
			profile.collectedStickers = root.GetAttribute("collectedStickers");
			foreach (XmlElement node in root.SelectNodes("game"))
			{
				// The id attribute indexes gameData, so it must lie between 0 and the game count
				// minus 1; each listed game fills the matching default entry in place.
				GameDataVO game = profile.gameData[int.Parse(node.GetAttribute("id"))];
				game.hasBeenPlayed = bool.Parse(node.GetAttribute("hasBeenPlayed"));
				game.numberOfPlays = int.Parse(node.GetAttribute("numberOfPlays"));
				game.totalSecsPlayed = int.Parse(node.GetAttribute("totalSecsPlayed"));
				game.skillLevel = int.Parse(node.GetAttribute("skillLevel"));
				game.unlockRequired = bool.Parse(node.GetAttribute("unlockRequired"));
				foreach (XmlElement data in node.SelectNodes("kvobject/data"))
				{
					game.userContent.SetKeyValue(data.GetAttribute("key"), data.GetAttribute("value"));
				}
			}
			// The photo is read only for the custom avatar; other profiles keep customProfilePic
			// null.
			if (profile.avatarId == "custom")
			{
				profile.customProfilePic = SB_CameraImage.ReadImage("custom" + profileId);
			}
			return profile;
		}
	}
}
