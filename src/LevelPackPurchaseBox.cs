using UnityEngine;

public class LevelPackPurchaseBox : MonoBehaviour
{
	// package up our data...
	private int packId;
	private string packName;
	private string packDescription;
	private string imagePath;
	private string purchaseId;
	
	// SerializeField for path coulda done better than public variables...
	// note as well, tried using interfaces on the various behaviours
	// to serialize which also didn't end up showing up in the inspector...
	// moving along to just have this handle everything.
	public UILabel nameLabel;
	public UILabel descriptionLabel;
	public UITexture imageTexture;
	
	public void Populate(
		int packId,
		string packName, 
		string packDescription, 
		string imagePath,
		string purchaseId)
	{
		this.packId = packId;
		this.packName = packName;
		this.packDescription = packDescription;
		this.imagePath = imagePath;
		this.purchaseId = purchaseId;
		
		Texture2D image = Resources.Load(imagePath, typeof(Texture2D)) as Texture2D;
		
		if (packName != null)
		{
			nameLabel.text = packName;
		}
		
		if (packDescription != null)
		{
			descriptionLabel.text = packDescription;
		}
		
		if (image != null)
		{
			imageTexture.mainTexture = image;
		}
	}
	
	public void PurchaseButtonPressed()
	{
		UnibillManager.Instance.InitiatePurchase(this.purchaseId);
	}
}
