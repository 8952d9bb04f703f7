/*
 * Exercises the profile screens through SB_UserProfileManager's singleton. Tests seed profiles
 * with SaveProfileData before booting, then tap through ProfileSelection, ProfileNaming and
 * ProfilePicture. They check both the slot buttons on screen and the stored profile data.
 * NumberOfActiveProfiles over MAX_PROFILES slots is compared with how many profiles have a
 * non-empty name, and Save(3, "") shows that a nameless profile is not counted.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using ValnoNor.Base;
using ValnoNor.Cam;
using ValnoNor.User;
using Xunit;

public class ProfileTests : PlayTest
{
	static SB_UserProfileManager Profiles { get { return SB_UserProfileManager.instance; } }

	/// <summary>
	/// Writes a profile straight to storage, so a test can call it before Boot and the scene finds
	/// it on load; the avatar defaults to profile_2.
	/// </summary>
	static void Save(int id, string name, string avatarId = "profile_2")
	{
		SB_ProfileVO p = new SB_ProfileVO(id) { name = name, avatarId = avatarId };
		Profiles.SaveProfileData(p);
	}

	static GameObject Slot(int id, string child)
	{
		// FirstOrDefault makes a hidden or absent child come back null, which the delete and
		// toggle tests assert on.
		return Host.FindActive("btn_profile" + id + "/" + child).FirstOrDefault();
	}

	/// <summary>From ProfileSelection: an empty slot, a name typed, ok, then the picture scene once its carousel is in.</summary>
	static void NameNewProfile(int slot, string name)
	{
		Tap("btn_profile" + slot);
		Wait(2);
		Assert.Equal("ProfileNaming", Scene);
		Input.Type(name);
		Host.Frame();
		Tap("ok_btn");
		Wait(3);
		Assert.Equal("ProfilePicture", Scene);
	}

	[Fact]
	public void CreateTakesANameThenAPictureAndShowsTheSlot()
	{
		Boot("ProfileSelection");
		Wait(1.2f);
		Tap("btn_profile2");
		Wait(2);
		// The slot tap leaves the scene ready rather than loading a new one; only ok_btn moves on
		// to naming.
		Assert.Equal(SB_Base.STATE_READY, Root<SB_BaseScene>().State());
		Tap("ok_btn");
		Wait(1);
		Assert.Equal("ProfileNaming", Scene);
		Assert.Equal("", Profiles.CurrentProfile.name);
		// Naming has begun, but with an empty name the new profile is not yet counted as active.
		Assert.Equal(0, Profiles.NumberOfActiveProfiles(SB_UserProfileManager.MAX_PROFILES));

		Input.Type("Bo");
		// Two frames let the typed text reach the name label before it is read.
		Host.Frames(2);
		Assert.Equal("Bo", Host.FindActive("ProfileNaming/name")[0].GetComponent<Text>().text);
		Tap("ok_btn");
		Wait(3);
		// Presses at their places: a picture, then the parents' button, which opens only the gate.
		var item = Host.FindActive("CarouselItem(Clone)").First(g => g.GetComponent<tk2dSprite>().CurrentSprite.name == "carousel_5");
		Click(item.transform.position);
		Click(Host.FindActive("ui_parents_area_btn")[0].transform.position);
		Wait(1);
		Assert.Single(Host.FindActive("ParentsGatePopup(Clone)"));
		Assert.Equal("profile_5", Host.FindActive("profile2/pic")[0].GetComponent<tk2dSprite>().CurrentSprite.name);
		Tap("close_btn");
		Wait(1);
		Tap("ok_btn");
		Wait(5);

		Assert.Equal("ProfileSelection", Scene);
		Assert.Equal("Bo", Slot(2, "name").GetComponent<Text>().text);
		Assert.Equal("profile_5", Slot(2, "pic").GetComponent<tk2dSprite>().CurrentSprite.name);
		// The picked carousel_5 is stored as avatarId profile_5, the same name the slot's sprite
		// shows.
		Assert.Equal("profile_5", Profiles.GetProfileVO(2).avatarId);
		Assert.Equal(1, Profiles.NumberOfActiveProfiles(SB_UserProfileManager.MAX_PROFILES));

		// A second run finds the profile.
		Restart("ProfileSelection");
		Wait(1.2f);
		Assert.Equal("Bo", Slot(2, "name").GetComponent<Text>().text);
		Assert.Equal("profile_5", Slot(2, "pic").GetComponent<tk2dSprite>().CurrentSprite.name);
	}

	[Fact]
	public void PhotoBecomesTheSlotPictureAndToggleHidesIt()
	{
		Boot("ProfileSelection");
		Wait(1.2f);
		NameNewProfile(1, "Cy");
		Click(Host.FindActive("CameraButton")[0].transform.position);
		Wait(0.6f);
		Tap("take_btn");
		Wait(1);
		Tap("ok_btn");
		Wait(5);

		Assert.Equal("ProfileSelection", Scene);
		// A photo sets avatarId to "custom" and shows custom_pic in place of the stock pic.
		Assert.Equal("custom", Profiles.GetProfileVO(1).avatarId);
		GameObject photo = Slot(1, "custom_pic");
		Assert.NotNull(photo.renderer.material.mainTexture);
		Assert.Null(Slot(1, "pic"));

		Tap("btn_toggle");
		Assert.Null(Slot(1, "custom_pic"));
		Tap("btn_toggle");
		Assert.NotNull(Slot(1, "custom_pic"));
	}

	[Fact]
	public void ChoosingANamedSlotGoesToTheMainMenuAsAFirstVisit()
	{
		Save(1, "Ann");
		Boot("ProfileSelection");
		Wait(1.2f);
		Tap("btn_profile1");
		Wait(1.5f);

		Assert.True(Printed("[scene] load MainMenu"));
		Assert.Equal("Ann", Profiles.CurrentProfile.name);
		// Picking a slot that already has a name skips naming and loads MainMenu with firstTime
		// set in the scene config.
		Assert.Equal(true, SB_BaseScene.SCENE_CONFIG_OBJECT.GetValue("firstTime"));
	}

	[Fact]
	public void DeleteAfterGateAndConfirmEmptiesOnlyThatSlot()
	{
		Save(1, "Ann", "custom");
		// Writes a real PNG at the custom1 image path, so the test can check that deleting the
		// profile also deletes its photo file.
		File.WriteAllBytes(SB_CameraImage.ImagePath("custom1"), new Texture2D(2, 2).EncodeToPNG());
		Save(2, "Bo");
		Boot("ProfileSelection");
		Wait(1.2f);

		Tap("btn_profile1_delete");
		Wait(0.6f);
		PassGate();
		Wait(1);
		// Cancel after passing the gate must leave both profiles in place.
		Tap("cancel_btn");
		Wait(1);
		Assert.Equal(2, Profiles.NumberOfActiveProfiles(SB_UserProfileManager.MAX_PROFILES));

		Tap("btn_profile1_delete");
		Wait(0.6f);
		PassGate();
		Wait(1);
		Tap("ok_btn");
		Wait(1);

		// Slot 1 goes back to the empty look: blank name, no delete button, the empty icon and no
		// photo, while slot 2 keeps Bo.
		Assert.Equal("", Slot(1, "name").GetComponent<Text>().text);
		Assert.Null(Slot(1, "btn_profile1_delete"));
		Assert.NotNull(Slot(1, "EmptyIcon"));
		Assert.Null(Slot(1, "custom_pic"));
		Assert.False(File.Exists(SB_CameraImage.ImagePath("custom1")));
		Assert.Equal(1, Profiles.NumberOfActiveProfiles(SB_UserProfileManager.MAX_PROFILES));
		Assert.Equal("Bo", Profiles.GetProfileVO(2).name);
		Assert.Equal("Bo", Slot(2, "name").GetComponent<Text>().text);
	}

	[Fact]
	public void IdlePromptFollowsTheNumberOfNamedProfiles()
	{
		Save(1, "Ann");
		Save(2, "Bo");
		Save(3, "");
		Assert.Equal(2, Profiles.NumberOfActiveProfiles(SB_UserProfileManager.MAX_PROFILES));
		Boot("ProfileSelection");
		// With two named profiles, 11.5 seconds idle brings the create-new prompt.
		Wait(11.5f);
		Assert.True(Printed("vo_profile_createnew"));

		// Naming the third profile while the scene runs changes the next prompt after 10 more
		// seconds to tapyourpicture.
		Save(3, "Cy");
		Assert.Equal(3, Profiles.NumberOfActiveProfiles(SB_UserProfileManager.MAX_PROFILES));
		Wait(10);
		Assert.True(Printed("vo_profile_tapyourpicture"));
	}

	[Fact]
	public void BackReturnsThroughTheHistoryToTheTitle()
	{
		Boot("ProfileSelection");
		Wait(1.2f);
		NameNewProfile(1, "Ed");
		// Each back press goes one step back through the history: ProfilePicture, ProfileNaming,
		// ProfileSelection, then Title.
		Tap("ui_back_btn");
		Wait(1.2f);
		Assert.Equal("ProfileNaming", Scene);
		Tap("ui_back_btn");
		Wait(1.2f);
		Assert.Equal("ProfileSelection", Scene);
		Tap("ui_back_btn");
		Wait(0.2f);
		Assert.Equal("Title", Scene);
	}
}
