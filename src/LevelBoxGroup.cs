using UnityEngine;
using System.Collections.Generic;

// happens to represent level packs, sure,
// but really these just happen to be level 
// picker boxes and the centereding and shifting
// around... so I tried and it wasn't worth it.
public class LevelBoxGroup : MonoBehaviour, IGMEventListener
{
	public UICenterOnChild uiCenterOnChild;
	public UIDraggablePanel uiDraggablePanel;
	private Vector3 clampMin;
	private Vector3 clampMax;
	public GameObject levelBoxPrefab;
	public GameObject levelPackPurchaseBoxPrefab;
	public Transform levelBoxParent;
	
	private List<LevelBox> levelBoxes;
	private List<LevelPackPurchaseBox> levelPackPurchaseBoxes;
	
	private LevelBox centeredLevelBox = null;
	
	public LevelBox CenteredLevelBox
	{
		get
		{
			if (centeredLevelBox == null)
			{
				FindCenteredLevelBox();
			}
			
			return centeredLevelBox;
		}
	}
	
	
	private LevelCollection levelCollection;
	
	private LevelTimeDownloader levelTimeDownloader = null;
	
	private bool levelBoxesCreated = false;
	
	void Start()
	{
		GameManager.Instance.RegisterIGMEventListener(this);
		
		// this just forces the Unibiller.Instance to load prior to
		// creating the level boxes, which load to check for purchases
		// and could load concurrently and whatnot if we didn't do this.
		UnibillManager uniMgr = UnibillManager.Instance;
		
		if (!levelBoxesCreated)
		{
			CreateLevelBoxes();
		}

		uiCenterOnChild.customOnRecenterBeginning += OnRecenterBeginning;
		uiCenterOnChild.Recenter();
	}
		
	void OnDestroy()
	{
		uiCenterOnChild.customOnRecenterBeginning -= OnRecenterBeginning;
	}
	
	void Update()
	{
		// don't allow dragging beond the bounds of the level packs
		if (uiDraggablePanel != null)
		{
			Vector3 lp = uiDraggablePanel.transform.localPosition;
			lp.x = Mathf.Clamp(lp.x, clampMin.x, clampMax.x);
			lp.y = Mathf.Clamp(lp.y, clampMin.y, clampMax.y);
			lp.z = Mathf.Clamp(lp.z, clampMin.z, clampMax.z);
			uiDraggablePanel.transform.localPosition = lp;
			
			// crusty hack for some bug in the UIScrollPanel for clamping drags
			Vector4 clipRange = uiDraggablePanel.panel.clipRange;
			clipRange.x = -lp.x;
			uiDraggablePanel.panel.clipRange = clipRange;
		}
		
		// don't really enjoy polling all the children, but the only
		// other solution is to turn oncreated signal from UIScrollPanel's
		// scroll momentum updating to some custom UIDraggablePanel. Though
		// feel free to give that a try.
		for (int i = 0; i < this.levelBoxes.Count; i++)
		{
			float dist = Vector3.Distance(this.transform.position, this.levelBoxes[i].transform.position);
			this.levelBoxes[i].contentGroupObject.SetActive(dist < 3.0f);
		}
	}
	
	public void EventFired(GMEvent e)
	{
		// if we have new iap information, see if we own any more packs.
		if (e.EventType == "InAppPurchasesUpdated")
		{
			CreateLevelBoxes();
		}
	}
			
	// should only get called once... but we gonna allow in case we wanna refresh it.
	private void CreateLevelBoxes()
	{
		this.levelBoxesCreated = true;
		
		if (this.levelBoxes != null)
		{
			for (int i = 0; i < this.levelBoxes.Count; i++)
			{
				if (this.levelBoxes[i] != null)
				{
					this.levelBoxes[i].gameObject.SetActiveRecursively(false);
					Destroy(this.levelBoxes[i].gameObject);
				}
			}
			
			this.levelBoxes.Clear();
		}
		else
		{
			this.levelBoxes = new List<LevelBox>();
		}
		
		if (this.levelPackPurchaseBoxes != null)
		{
			for (int i = 0; i < this.levelPackPurchaseBoxes.Count; i++)
			{
				this.levelPackPurchaseBoxes[i].gameObject.SetActiveRecursively(false);
				Destroy(this.levelPackPurchaseBoxes[i].gameObject);
			}
			
			this.levelPackPurchaseBoxes.Clear();
		}
		else
		{
			this.levelPackPurchaseBoxes = new List<LevelPackPurchaseBox>();
		}
		
		levelCollection = LevelCollection.LoadCollectionDataFromFile("Levels/LevelCollection", true);
		if (levelCollection == null)
		{
			Debug.LogError("LevelBoxGroup: Could not find level collection!");
		}
		
		int selectedLevel = PlayerPrefs.GetInt("selected_level", -1);
		int selectedPack = PlayerPrefs.GetInt("selected_pack", -1);
		
		LevelBox foundSelectedLevelBox = null;
		
		for (int packIter = 0; packIter < levelCollection.Packs.Length; packIter++)
		{
			int packId = levelCollection.Packs[packIter].Id;
			
			int purchased = 0;
			
			try
			{
				// purchase count 0 check is just to protect crashing on missing item prefab data
				if (packId != 0)
				{
					// this is gonna crash/warn in the editor since the editor has no
					// data for item prefabs... though still looks functional on device so meh.
					purchased = Unibiller.GetPurchaseCount(levelCollection.Packs[packIter].PurchaseId);
				}
			}
			catch (System.Exception e)
			{
				Debug.LogError("LevelBoxGroup: Error checking purchase for " + levelCollection.Packs[packIter].PurchaseId + ", skipping. Error: " + e.Message);
			}
			
			bool purchaseAvailable = purchased > 0;
			
			// set this to show all packs
			if (packId == 0 || purchaseAvailable)
			{
				// check to see if we've made it this far
				// yay for magic packIter+levelIter->completed = pack_level_completed_(packIter+1)
				// should've just used the level ids but whatever.
				string selectedPackKey = "pack_level_completed_" + packIter;
				int maxCompletedLevel = PlayerPrefs.GetInt(selectedPackKey, -1) + 1;
				
				for (int levelIter = 0; levelIter < levelCollection.Packs[packIter].Levels.Length; levelIter++)
				{
					int levelId = levelCollection.Packs[packIter].Levels[levelIter].Id;
					
					// spawn a level box
					GameObject newObj = Instantiate(levelBoxPrefab) as GameObject;
					Vector3 scale = newObj.transform.localScale;
					
					// setup transforms correctly
					newObj.transform.parent = levelBoxParent;
					newObj.transform.localScale = scale;
					newObj.transform.localPosition = Vector3.zero;
					
					newObj.name = "P" + packId + "L" + levelId;							
					
					// set up the level box with passed in level data
					LevelBox newBox = newObj.GetComponent<LevelBox>();
					if (newBox != null)
					{
						if (levelCollection.Packs[packIter].Levels[levelIter].Id <= maxCompletedLevel)
						{
							newBox.Populate(
								packId,
								levelCollection.Packs[packIter].Name,
								levelId,
								levelCollection.Packs[packIter].Levels[levelIter].Name,
								levelCollection.Packs[packIter].Levels[levelIter].Description,
								Resources.Load(levelCollection.Packs[packIter].Levels[levelIter].ImagePath, typeof(Texture2D)) as Texture2D,
								levelCollection.Packs[packIter].Levels[levelIter].Hash,
								levelCollection.Packs[packIter].Levels[levelIter].DataPath,
								levelIter < levelCollection.Packs[packIter].Levels.Length - 1);
						}
						else
						{
							newBox.PopulateLocked(
								packId,
								levelCollection.Packs[packIter].Name);
						}
						
						if (packId == selectedPack && levelId == selectedLevel)
						{
							foundSelectedLevelBox = newBox;
						}
						
						this.levelBoxes.Add(newBox);
					}
					else
					{
						Debug.LogError("LevelBoxGroup: levelBoxPrefab doesn't contain LevelBox component.");
					}
				}
			}
			else
			{
				GameObject newObj = Instantiate(levelPackPurchaseBoxPrefab) as GameObject;
				Vector3 scale = newObj.transform.localScale;
				
				// setup transforms correctly
				newObj.transform.parent = levelBoxParent;
				newObj.transform.localScale = scale;
				newObj.transform.localPosition = Vector3.zero;
				
				newObj.name = "P" + packId + "Purchase";					
				
				LevelPackPurchaseBox newBox = newObj.GetComponent<LevelPackPurchaseBox>();
				if (newBox != null)
				{
					newBox.Populate(
						packId, 
						levelCollection.Packs[packIter].Name, 
						levelCollection.Packs[packIter].Description, 
						levelCollection.Packs[packIter].Image,
						levelCollection.Packs[packIter].PurchaseId);
						
					this.levelPackPurchaseBoxes.Add(newBox);
				}
				else
				{
					Debug.LogError("LevelBoxGroup: levelPackPurchaseBoxPrefab doesn't contain LevelBox component.");
				}
			}
		}
		
		// re-sets up positions based on the data we just placed in
		// spacing could be altering size but we don't because dumb.
		UIGrid grid = levelBoxParent.GetComponent<UIGrid>();
		if (grid != null)
		{
			grid.sorted = true;
			grid.Reposition();
		}
		
		float maxX = levelBoxes[levelBoxes.Count - 1].transform.localPosition.x;
		
		// if we didn't find the selected level box, which would be weird,
		// just set it to the first box.
		if (foundSelectedLevelBox == null)
		{
			foundSelectedLevelBox = levelBoxes[0];
		}
		
		// mofigy the center to be on the next level box after the one just completed
		if (foundSelectedLevelBox != null)
		{
			bool justCompleted = PlayerPrefs.GetInt("last_level_won", 0) > 0;
			
			float adjust = foundSelectedLevelBox.transform.localPosition.x;
			
			// to visually reward advancement to next box... unless its the
			// first level where we don't do it.
			if (justCompleted && grid != null)
			{
				adjust += grid.cellWidth;
			}
			
			// offset the panel so it starts at the first of the 3 boxes
			Vector3 newLP = uiDraggablePanel.transform.localPosition;
			newLP.x -= adjust;
			newLP.x = Mathf.Clamp(newLP.x, -levelBoxes[levelBoxes.Count - 1].transform.localPosition.x, 0.0f);
			uiDraggablePanel.transform.localPosition = newLP;
			
			// this ended up instantly working properly which caught me off guard.
			// maybe do proper clamp here.. but not really needed for top clamp.
			Vector4 newCR = uiDraggablePanel.panel.clipRange;
			newCR.x += adjust;
			newCR.x = Mathf.Clamp(newCR.x, 0.0f, levelBoxes[levelBoxes.Count - 1].transform.localPosition.x);
			uiDraggablePanel.panel.clipRange = newCR;							
		}
		else
		{
			Debug.Log("LevelBoxGroup: selectedLevelBox == null");
		}
		
		FindCenteredLevelBox();
		
		clampMin = new Vector3(
			-levelBoxes[levelBoxes.Count - 1].transform.localPosition.x - 400.0f, 
			0.0f, 
			-20.0f);
			
		clampMax = new Vector3(
			400.0f, 
			0.0f, 
			-20.0f);
	}
	
	// used for recentering after dragging the panel... as well
	// as probably more uses in the future too.
	private void FindCenteredLevelBox()
	{
		float closest = float.MaxValue;
		LevelBox closestBox = null;
		
		for (int i = 0; i < this.levelBoxes.Count; i++)
		{
			float dist = Vector3.Distance(this.levelBoxes[i].transform.position, this.transform.position);
			if (dist < closest)
			{
				closest = dist;
				closestBox = levelBoxes[i];
			}
		}
		
		centeredLevelBox = closestBox;
	}
	
	// the data fetch below is announced when panel recentering has begun,
	// we don't respond to the noew top center object because we want the highscore
	// stuff to be effectively alligned with the next level box.
	private void OnRecenterBeginning(GameObject newCenteredObject)
	{
		LevelBox oldBox = this.centeredLevelBox;
		LevelBox newBox = null;
		
		if (newCenteredObject != null)
		{
			newBox = newCenteredObject.GetComponentInChildren<LevelBox>();
			
			// abort old request if its still around
			if (levelTimeDownloader != null)
			{
				Destroy(levelTimeDownloader);
				levelTimeDownloader = null;
			}
		}
		
		this.centeredLevelBox = newBox;
		
		if (oldBox != centeredLevelBox && oldBox != null)
		{
			oldBox.ShowHighScores(false);
		}
	}

	public void ShowHighScoresInClosestLevelBox(bool showHighScores)
	{
		if (centeredLevelBox == null)
		{
			return;
		}
		
		centeredLevelBox.ShowHighScores(showHighScores);
		
		if (UCFacebook.Instance.LoggedIn && centeredLevelBox.LevelHash != null)
		{
			// abort old request if it's still around
			if (levelTimeDownloader != null)
			{
				Destroy(levelTimeDownloader);
				levelTimeDownloader = null;
			}
			
			levelTimeDownloader = LevelTimeDownloader.DownloadHighScoreList(
				centeredLevelBox.LevelHash,
				UCFacebook.Instance.Id,
				gameObject);
		}
	}
}
