using UnityEngine;

/// <summary>
/// The attached object either needs to be rather high (as when it is taken out of its
/// hierarchy, it could be in the way of other thumbnail generator objects) or it will
/// have its layer changed (which will move it around temporarily).
/// </summary>
public class ThumbnailGenerator : MonoBehaviour {
	
	public string	layerName;
	private int 	thumbnailLayer = 31;
	
	public Vector3 	worldSpaceCameraOffset = new Vector3(0,4.75f,-1);
	public Vector3	viewTargetOffset = new Vector3(0,0,0);
	public float	imageFieldOfView = 40;
	
	public int		thumbnailWidth = 128;
	public int		thumbnailHeight = 128;
	
	public Texture2D	thumbnail;

	// private attributes
	private Renderer[] 	childRenderers;
	private int[]		originalLayers;

	private ThumbnailGeneratorCamera tgc;

	// information about the associated download
	public string associatedDownload;

	// Use this for initialization
	void Start () {
		if(layerName==null){
			thumbnailLayer = 31;
		}
		int i = LayerMask.NameToLayer(layerName);
		if(i>=0 && i<=31)
			thumbnailLayer=i;

		childRenderers = GetComponentsInChildren<Renderer>();
		originalLayers = new int[childRenderers.Length];
		for(int layersIndex=0;layersIndex<childRenderers.Length;layersIndex++){
			originalLayers[layersIndex] = childRenderers[layersIndex].gameObject.layer;
			childRenderers[layersIndex].gameObject.layer = thumbnailLayer;
		}
		
		GameObject camObject = new GameObject("ThumbnailGeneratorCamera");
		
		// Set up and position the camera.
		camObject.transform.parent = transform;
		camObject.transform.position = transform.position+worldSpaceCameraOffset;
		camObject.transform.LookAt(transform.position+viewTargetOffset,Vector3.up);
		Camera cam = camObject.AddComponent<Camera>();
		// The camera renders only the desired layer.
		cam.cullingMask = (1 << thumbnailLayer);
		cam.fieldOfView = imageFieldOfView;
	
		tgc = camObject.AddComponent<ThumbnailGeneratorCamera>();
		tgc.generatorScript = this;
	}
	
	/// <summary>
	/// Restores the original layers of the child renderers.
	/// </summary>
	public void ReturnToOriginalLayers(){
		for(int layersIndex=0;layersIndex<childRenderers.Length;layersIndex++){
			childRenderers[layersIndex].gameObject.layer = originalLayers[layersIndex];
		}
	}
}
