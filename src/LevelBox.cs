/*
 * Shows one level card in the level picker. Populate or PopulateLocked stores a level's pack,
 * name, description, image, hash and data path and copies them into the assigned labels and
 * texture. ShowHighScores swaps the info group for the high-score group. Start finds the enclosing
 * MenuBox. StartLoadLevel writes the selection to PlayerPrefs, hands the level id to a
 * MenuLevelLoader and slides that MenuBox off to the left, so a populate call and Start must both
 * come before a play press.
 */
using UnityEngine;

public class LevelBox : MonoBehaviour
{
	private string levelPackName;
	private string levelName;
	private string levelDescription;
	private Texture2D levelImage;
	private string levelHash;
	private string levelDataPath;
	private bool nextLevelAvailable;
	
	// SerializeField for path coulda done better than public variables...
	// note as well, tried using interfaces on the various behaviours
	// to serialize which also didn't end up showing up in the inspector...
	// moving along to just have this handle everything.
	public UILabel packLabel;
	public UILabel nameLabel;
	public UILabel descriptionLabel;
	public UITexture imageTexture;
	public UIButton playButton;
	public UILabel winTimeLabel;
	
	private MenuBox parentMenuBox;
	public GameObject contentGroupObject;
	
	public GameObject infoGroup;
	public GameObject highScoresGroup;
	public MainMenuHighScoreList highScoreList;
	
	// keeps track of whether or not this has been properly loaded
	private bool populated = false;
	
	private int levelPackId = int.MinValue;
	/// <summary>
	/// Both ids stay int.MinValue until a populate call, and PopulateLocked resets levelId to it.
	/// StartLoadLevel on a locked box would store and read back a negative selected_level and stop
	/// at the error log.
	/// </summary>
	private int levelId = int.MinValue;
	
	public string LevelHash
	{
		get
		{
			return levelHash;
		}
	}
	
	public bool ShowingHighScores
	{
		get
		{
			// False when no high-score group is assigned; only that object's own active flag is
			// read.
			return highScoresGroup != null && highScoresGroup.active;
		}
	}
		
	public void Start()
	{
		FindParentMenuBox();
	}
	
	public void Populate(
		int packId,
		string packName, 
		int levelId,
		string levelName, 
		string levelDescription, 
		Texture2D levelImage, 
		string levelHash,
		string levelDataPath,
		bool nextLevelAvailable)
	{
		this.levelPackId = packId;
		this.levelPackName = packName;
		this.levelId = levelId;
		this.levelName = levelName;
		this.levelDescription = levelDescription;
		this.levelImage = levelImage;
		this.levelHash = levelHash;
		this.levelDataPath = levelDataPath;
		this.nextLevelAvailable = nextLevelAvailable;
		
		if (packLabel != null && levelPackName != null && levelPackName.Length > 0)
		{
			packLabel.text = levelPackName;
		}
		else
		{
			// With no pack name, the name label moves to the midpoint of the two labels' current
			// local positions. For example, pack at y 40 and name at y 0 puts the name at y 20,
			// and a second call moves it again.
			nameLabel.transform.localPosition = (packLabel.transform.localPosition + nameLabel.transform.localPosition) * 0.5f;
			packLabel.text = string.Empty;
		}
		
		if (levelName != null)
		{
			nameLabel.text = levelName;
		}
		
		if (levelDescription != null)
		{
			descriptionLabel.text = levelDescription;
		}
		
		if (levelImage != null)
		{
			imageTexture.mainTexture = levelImage;
		}
		
		populated = true;
		
		if (winTimeLabel != null)
		{
			// display local win time if one exists
			string timeKey = "win_time_" + levelHash;
			
			// just show recorded even if its better or or worse than highscore for now
			float winTime = PlayerPrefs.GetFloat(timeKey, float.MaxValue);
			if (winTime < float.MaxValue)
			{
				winTimeLabel.text = winTime.ToString("#####.##");
			}
		}
	}
	
	public void PopulateLocked(
		int packId,
		string packName)
	{
		this.levelPackId = packId;
		this.levelPackName = packName;
		this.levelId = int.MinValue;
		this.levelName = "???";
		this.levelDescription = "This will be unlocked when you complete the previous level.";
		this.levelImage = Resources.Load("GUI/lock", typeof(Texture2D)) as Texture2D;
		this.levelHash = "000000000000000000000000000000";
		this.levelDataPath = string.Empty;
		this.nextLevelAvailable = false;
		
		if (packLabel != null && levelPackName != null && levelPackName.Length > 0)
		{
			packLabel.text = levelPackName;
		}
		else
		{
			nameLabel.transform.localPosition = (packLabel.transform.localPosition + nameLabel.transform.localPosition) * 0.5f;
			packLabel.text = string.Empty;
		}
		
		if (levelName != null)
		{
			nameLabel.text = levelName;
		}
		
		if (levelDescription != null)
		{
			descriptionLabel.text = levelDescription;
		}
		
		if (levelImage != null)
		{
			imageTexture.mainTexture = levelImage;
		}
		
		// Hiding the play button and its children keeps LevelBoxPlayButton from calling
		// StartLoadLevel on a locked card.
		playButton.gameObject.SetActiveRecursively(false);
		
		populated = true;
	}
	
	private void FindParentMenuBox()
	{
		// Checks this object first, then each ancestor, keeping the first MenuBox found;
		// parentMenuBox stays null when there is none.
		Transform trans = transform;
		while (trans != null)
		{
			MenuBox menuBox = trans.GetComponent<MenuBox>();
			if (menuBox != null)
			{
				parentMenuBox = menuBox;
				return;
			}
			
			trans = trans.parent;
		}
	}
	
	public void ShowHighScores(bool showScores)
	{
		if (showScores)
		{
			// Hiding is recursive, but showing only sets the group's own active flag, so its
			// children keep whatever state they already had.
			infoGroup.SetActiveRecursively(false);
			highScoresGroup.active = true;
		}
		else
		{
			infoGroup.SetActiveRecursively(true);
			highScoresGroup.SetActiveRecursively(false);
		}
	}
	
	public void StartLoadLevel()
	{
		PlayerPrefs.SetString("gui_level_name", this.levelName);
		PlayerPrefs.SetInt("selected_level", this.levelId);
		PlayerPrefs.SetInt("selected_pack", this.levelPackId);
		PlayerPrefs.SetString("selected_level_data_path", this.levelDataPath);
		
		// no need to keep this preview flag around...
		PlayerPrefs.SetInt("last_level_won", 0);
		// LevelBoxGroup reads selected_level and selected_pack back to centre on this box next
		// time. Because last_level_won is cleared, it won't shift the view one cell further.
		PlayerPrefs.SetInt("next_level_available", nextLevelAvailable ? 1 : 0);
		if (PlayerPrefs.HasKey("editor_preview"))
		{
			PlayerPrefs.DeleteKey("editor_preview");
		}
		int selectedLevel = PlayerPrefs.GetInt("selected_level", -1);
		
		if (selectedLevel < 0)
		{
			Debug.LogError("MenuBoxButton: Can not load selected level as no level is selected.");
			return;
		}
		
		// hackish way to move over to the loading game scene
		// and have it load the game levelage as specified
		UIRoot root = FindObjectOfType(typeof(UIRoot)) as UIRoot;
		MenuLevelLoader mll = root.gameObject.AddComponent<MenuLevelLoader>();
		
		mll.LoadLevelWithDelay(selectedLevel, 1.0f);

		GameManager.Instance.FireEventWithName("LevelBoxPlayButtonPressed");
		
		// Needs the MenuBox that Start found.
		parentMenuBox.SetBoxState(MenuBox.BoxState.ClosedLeft);
	}
}
