// The level packs menu ("MenuExperiment"), playing a level and winning ("LevelPlayer_Promo").
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Plays pack levels by setting the PlayerPrefs a level card's play button sets, then reads the
/// menu's cards, the player's state and the on-screen controls.
/// </summary>
public class PackMenuAndPlayTests : GameTest
{
	/// <summary>
	/// Null until the loaded scene has a player.
	/// </summary>
	static LevelPlayer Player { get { return GameManager.Instance.ActiveLevelPlayer; } }

	/// <summary>
	/// Reads the collection anew on every use.
	/// </summary>
	static LevelCollection Collection { get { return LevelCollection.LoadCollectionDataFromFile("Levels/LevelCollection", true); } }

	/// <summary>Chooses a level of pack 0 as its card's play button does and loads the player on it.</summary>
	static void Play(int level)
	{
		LCLevel l = Collection.Packs[0].Levels[level];
		PlayerPrefs.SetString("gui_level_name", l.Name);
		PlayerPrefs.SetInt("selected_pack", 0);
		PlayerPrefs.SetInt("selected_level", l.Id);
		PlayerPrefs.SetString("selected_level_data_path", l.DataPath);
		// Is 1 unless the level is the pack's last, at index Length - 1; the win panel's NextLevel
		// button follows it.
		PlayerPrefs.SetInt("next_level_available", level < Collection.Packs[0].Levels.Length - 1 ? 1 : 0);
		Load("LevelPlayer_Promo");
		// Uses StepUntil's default time limit.
		Assert.True(StepUntil(() => Player != null && Player.CurrentLevelState == LevelState.Playing));
	}

	static Vector3 Thief { get { return Player.ActivePlayerCharacter.transform.position; } }

	static bool Shown(string name) { GameObject go = GameObject.Find(name); return go != null && go.activeInHierarchy; }

	/// <summary>
	/// Cards are named P, the pack index, L and the level index, as in P0L1.
	/// </summary>
	static LevelBox Card(string name) { return GameObject.Find(name).GetComponent<LevelBox>(); }

	/// <summary>
	/// The green channel of the exit's tint: 0 while treasure remains and above 0.9 once the exit
	/// opens.
	/// </summary>
	static float Tint(EndZone zone) { return zone.quad.renderer.material.GetColor("_TintColor").g; }

	static float Clock { get { return Player.Timer.Time; } }

	/// <summary>Where the direction arrow stands from the thief, on the floor: it sits toward its target.</summary>
	static Vector3 Heading(Transform arrow) { Vector3 d = arrow.position - Thief; d.y = 0f; return d.normalized; }

	[Fact]
	public void MenuShowsOwnedPacksLevelsLockedUntilThePreviousIsWonAndPacksForSale()
	{
		Load("MenuExperiment");
		Engine.RunFor(1f);
		Assert.Equal("Lobby", Card("P0L0").nameLabel.text);
		Assert.True(Card("P0L0").playButton.gameObject.activeInHierarchy);
		// A locked level shows "???", a lock image and no play button.
		foreach (string locked in new[] { "P0L1", "P0L2" })
		{
			Assert.Equal("???", Card(locked).nameLabel.text);
			Assert.Equal("lock", Card(locked).imageTexture.mainTexture.name);
			Assert.False(Card(locked).playButton.gameObject.activeInHierarchy);
		}
		// Pack 1 is not owned, so it shows a purchase box instead of level cards.
		LevelPackPurchaseBox forSale = GameObject.Find("P1Purchase").GetComponent<LevelPackPurchaseBox>();
		Assert.Equal("Vault Pack", forSale.nameLabel.text);
		Assert.Equal(Collection.Packs[1].Description, forSale.descriptionLabel.text);
		Assert.Equal("pack1", forSale.imageTexture.mainTexture.name);
		Assert.Null(GameObject.Find("P1L0"));

		// Level 0 won (in 12.5 s): level 1 opens, level 2 stays locked; the card shows the best time.
		PlayerPrefs.SetInt("pack_level_completed_0", 0);
		// Win times are stored under the level's hash.
		PlayerPrefs.SetFloat("win_time_" + Collection.Packs[0].Levels[0].Hash, 12.5f);
		Load("MenuExperiment");
		Engine.RunFor(1f);
		Assert.Equal("12.5", Card("P0L0").winTimeLabel.text);
		Assert.Equal("Offices", Card("P0L1").nameLabel.text);
		Assert.True(Card("P0L1").playButton.gameObject.activeInHierarchy);
		Assert.Equal("???", Card("P0L2").nameLabel.text);
	}

	[Fact]
	public void DraggingTheCarouselCentresTheCardsAndTheirPlayButtonTakesATap()
	{
		// With level 0 won, levels 0 and 1 are open.
		PlayerPrefs.SetInt("pack_level_completed_0", 0);
		Load("MenuExperiment");
		Engine.RunFor(1f);
		Console("click Button (Levels)");
		Engine.RunFor(2f);
		LevelBoxGroup group = GameObject.Find("LevelBoxGroup").GetComponent<LevelBoxGroup>();
		// A long drag to the left centres the last card, P0L2.
		Console("drag 900 384 0 384");
		Engine.RunFor(2f);
		Assert.Same(Card("P0L2"), group.CenteredLevelBox);
		// Dragging 500 pixels right moves back one card.
		Console("drag 300 384 800 384");
		Engine.RunFor(2f);
		Assert.Same(Card("P0L1"), group.CenteredLevelBox);
		// A drag of 150 pixels is too short to change the centred card.
		Console("drag 500 384 650 384");
		Engine.RunFor(2f);
		Assert.Same(Card("P0L1"), group.CenteredLevelBox);
		// Taps the centred card's play button, which chooses level 1.
		Console("tap 512 234");
		Assert.True(StepUntil(() => Engine.LoadedScene == "LevelPlayer_Promo", 3f));
		Assert.Equal(Collection.Packs[0].Levels[1].DataPath, PlayerPrefs.GetString("selected_level_data_path"));
	}

	[Fact]
	public void PlayButtonLoadsTheLevelBehindTheLoadingPanelAndBar()
	{
		Load("MenuExperiment");
		Engine.RunFor(1f);
		Console("click Button (Play)");
		Assert.True(StepUntil(() => Engine.LoadedScene == "LevelPlayer_Promo", 3f));
		Assert.Equal("Levels/Pack0/level0", PlayerPrefs.GetString("selected_level_data_path"));
		UISlider bar = GameObject.Find("Slider (Progress)").GetComponent<UISlider>();
		// Both flags are set during the wait: the Loading panel while the level is Starting, and
		// the bar strictly between 0 and 1.
		bool shownWhileLoading = false, between = false;
		Assert.True(StepUntil(() =>
		{
			if (Player != null && Player.CurrentLevelState == LevelState.Starting && Shown("Loading")) shownWhileLoading = true;
			if (bar.sliderValue > 0f && bar.sliderValue < 1f) between = true;
			return Player != null && Player.CurrentLevelState == LevelState.Playing;
		}));
		Assert.True(shownWhileLoading && between);
		Assert.Equal(1f, bar.sliderValue);
		// The first level has 25 tiles with a wall corner at (0, 0).
		Assert.Equal(25, Player.TiledLevel.LevelWidth * Player.TiledLevel.LevelDepth);
		Assert.Equal("wall_corner", Player.TiledLevel.GetTile(0, 0).tileType);
		Assert.True(StepUntil(() => !Shown("Loading") && Shown("PlayPanel"), 2f));
	}

	[Fact]
	public void ThiefTakesTheTreasureAlongTheWallsAndTheExitShowsAfterTheLast()
	{
		Play(0);
		Assert.Equal(new Vector3(1f, 0f, 1f), new Vector3(Mathf.Round(Thief.x), 0f, Mathf.Round(Thief.z)));
		Engine.RunFor(0.5f);
		Transform arrow = GameObject.Find("DirectionArrow").transform;
		// The arrow first points east toward a treasure.
		Assert.True(Heading(arrow).x > 0.9f);
		EndZone exit = Player.TiledLevel.EndZones[0];

		// Walking right for 1.5 seconds stops between x 3.4 and 3.6 with one treasure left, and
		// the exit stays dark.
		Console("hold RightArrow 1.5");
		Assert.InRange(Thief.x, 3.4f, 3.6f);
		Assert.Equal("1", GameObject.Find("Label (Treasure)").GetComponent<UILabel>().text);
		Engine.RunFor(1f);
		Assert.Equal(0f, Tint(exit));

		// Walking up takes the last treasure; then the exit lights up and the arrow turns west
		// toward it.
		Console("hold UpArrow 1.2");
		Assert.Equal(0, Player.ActiveTreasures);
		Engine.RunFor(1f);
		Assert.True(Tint(exit) > 0.9f);
		Assert.True(Heading(arrow).x < -0.9f);
		Console("hold LeftArrow 1.5");
		Assert.Equal(LevelState.Won, Player.CurrentLevelState);
	}

	[Fact]
	public void SpaceDashesAlongTheMoveAndTheButtonShowsTheCooldown()
	{
		Play(2);
		DashButtonScript button = GameObject.Find("Button (Dash)").GetComponent<DashButtonScript>();
		// Lifted 1 m, the thief falls as gravity pulls it: about 0.15 m in a sixth of a second, then lands.
		Engine.RunFor(1f);
		// After a second to settle, the thief is lifted 1 m.
		Player.ActivePlayerCharacter.transform.position += Vector3.up;
		float y = Thief.y;
		Engine.RunFor(1f / 6f);
		Assert.InRange(y - Thief.y, 0.05f, 0.3f);
		Engine.RunFor(1f);
		Assert.InRange(y - Thief.y, 0.95f, 1.05f);
		float x = Thief.x;
		// A dash covers over 2.5 m in half a second and empties the button's slider to under 30%
		// in the empty colour.
		Console("hold RightArrow+Space 0.5");
		Assert.True(Thief.x - x > 2.5f, "dashed " + (Thief.x - x));
		Assert.True(button.dashSlider.transform.localScale.x < button.dashSliderFull * 0.3f);
		Assert.Equal(button.emptyColour.g, button.dashSlider.color.g);
		x = Thief.x;
		// During the cooldown, Space adds nothing and the thief only walks 0.3 to 0.6 m.
		Console("hold RightArrow+Space 0.25");
		Assert.InRange(Thief.x - x, 0.3f, 0.6f);
		// Three seconds refill the slider and restore the full colour.
		Engine.RunFor(3f);
		Assert.Equal(button.dashSliderFull, button.dashSlider.transform.localScale.x);
		Assert.Equal(button.fullColour.r, button.dashSlider.color.r);
	}

	[Fact]
	public void WinShowsTimeKeepsTheBestTimeAndOpensTheNextLevel()
	{
		string[] keys = Collection.Packs[0].Levels.Select(l => "win_time_" + l.Hash).ToArray();
		// A best time of 1 second for level 0 beats any real run and is kept; 1000 for level 1 is
		// beaten and replaced.
		PlayerPrefs.SetFloat(keys[0], 1f);
		PlayerPrefs.SetFloat(keys[1], 1000f);
		Play(0);
		Engine.RunFor(2f);
		// P wins the level at once, about 2 seconds in, so the time reads 00:02.
		Console("key P");
		Assert.True(StepUntil(() => Shown("WinPanel"), 2f));
		Assert.Equal("Level won: Lobby", GameObject.Find("Label (WinHeading)").GetComponent<UILabel>().text);
		Assert.StartsWith("Your time: 00:02.", GameObject.Find("Label (WinTime)").GetComponent<UILabel>().text);
		Assert.Equal(1f, PlayerPrefs.GetFloat(keys[0]));
		// The completed value for pack 0 is the index of the last level won.
		Assert.Equal(0, PlayerPrefs.GetInt("pack_level_completed_0"));

		Console("click Button (NextLevel)");
		Assert.True(StepUntil(() => Player != null && Player.CurrentLevelState == LevelState.Playing && Player.TiledLevel.title == "Offices", 5f));
		Engine.RunFor(1f);
		Console("key P");
		Assert.True(PlayerPrefs.GetFloat(keys[1]) < 2f);
		Assert.Equal(1, PlayerPrefs.GetInt("pack_level_completed_0"));
		// Back on the menu, level 2 is open and its card is centred.
		Console("click Button (Menu)");
		Assert.True(StepUntil(() => Engine.LoadedScene == "MenuExperiment", 3f));
		Engine.RunFor(1f);
		Assert.Equal("Vault", Card("P0L2").nameLabel.text);
		Assert.Same(Card("P0L2"), GameObject.Find("LevelBoxGroup").GetComponent<LevelBoxGroup>().CenteredLevelBox);

		// The pack's last level has no NextLevel button.
		Play(Collection.Packs[0].Levels.Length - 1);
		Assert.Null(GameObject.Find("Button (NextLevel)"));
	}

	[Fact]
	public void PauseStopsTimeResumeRestartAndMainMenuAndTheDebugGodMode()
	{
		Play(0);
		Console("click Button (Pause)");
		Assert.Equal(0f, Time.timeScale);
		float paused = Clock;
		Engine.RunFor(1.5f);
		// The level timer does not advance while paused.
		Assert.Equal(paused, Clock);
		Assert.True(Shown("PausePanel"));
		Console("click Button (Resume)");
		Assert.Equal(1f, Time.timeScale);
		Assert.True(StepUntil(() => !Shown("PausePanel"), 2f));

		Console("hold RightArrow 1.5");
		// One treasure taken leaves one, so level 0 holds two.
		Assert.Equal(1, Player.ActiveTreasures);
		Console("click Button (Pause)");
		// Restart puts back both treasures and the thief near x 1, restarts the timer and runs
		// time again.
		Console("click Button (Restart)");
		Assert.Equal(2, Player.ActiveTreasures);
		Assert.InRange(Thief.x, 0.9f, 1.1f);
		Assert.True(Clock < 0.1f && Time.timeScale == 1f);

		// C turns on the god mode, so a caught event no longer ends the level.
		Console("key C");
		GameManager.Instance.FireEventWithName("PlayerCaught");
		Assert.Equal(LevelState.Playing, Player.CurrentLevelState);
		Console("click Button (Pause)");
		Console("click Button (MainMenu)");
		Assert.True(StepUntil(() => Engine.LoadedScene == "MenuExperiment", 3f));
		// Leaving through the pause menu sets the time scale back to 1.
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void CollectionHashesAreTheLevelHashes()
	{
		// Gathers every mismatch before the single assert, so the message lists all wrong levels.
		string wrong = "";
		foreach (LCPack pack in Collection.Packs)
			foreach (LCLevel level in pack.Levels)
			{
				PlayerPrefs.SetString("selected_level_data_path", level.DataPath);
				Load("LevelPlayer_Promo");
				// The level's hash is known only some frames after loading.
				Assert.True(StepUntil(() => Player.TiledLevel != null && Player.TiledLevel.LevelHash != null), level.DataPath);
				if (level.Hash != Player.TiledLevel.LevelHash) wrong += " " + level.DataPath + ": " + Player.TiledLevel.LevelHash;
			}
		Assert.True(wrong == "", "levels whose hash differs:" + wrong);
	}
}
