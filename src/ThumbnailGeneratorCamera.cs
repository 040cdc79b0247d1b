using UnityEngine;

/// <summary>
/// A hack to help copy a texture only rendered by a camera which will not be the depth 0 camera.
/// </summary>
/// 
/// NOTE: YOU CANNOT MOVE THIS OFF THE CONTAINING OBJECT! IT NEEDS ITS Camera!
/// 
public class ThumbnailGeneratorCamera : MonoBehaviour {

	public ThumbnailGenerator generatorScript;

	public void Start(){
		camera.pixelRect = new Rect(0,0,generatorScript.thumbnailWidth,generatorScript.thumbnailHeight);
		camera.depth = Camera.main.depth;
		camera.DoClear();
		camera.Render();
	}

	public void OnPostRender(){

		//Create the Texture Object and determine the size
		generatorScript.thumbnail = new Texture2D(generatorScript.thumbnailWidth,generatorScript.thumbnailHeight,TextureFormat.ARGB32,false);

		//Take/get the screenshot
		generatorScript.thumbnail.ReadPixels(new Rect(0, 0, generatorScript.thumbnailWidth, generatorScript.thumbnailHeight), 0, 0);

		//Make calculations for the Texture
		generatorScript.thumbnail.Apply();
	}

	public void Update(){
		if(generatorScript.thumbnail!=null){
			generatorScript.ReturnToOriginalLayers();
			Destroy(gameObject);
			GameManager.Instance.FireEvent(new GMEvent("ThumbnailGenerated",generatorScript));
		}
	}
}
