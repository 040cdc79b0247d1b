using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[RequireComponent(typeof(LineRenderer))]
public class BitStreamAnimation : MonoBehaviour
{
	#region Members
	public Transform fromTransform;
	public Transform toTransform;
	public GameObject quadPrefab;
	public Material[] bitMaterials;
	public float fullMovementTime; // Time in seconds for the "Bit" to move from one end to the other
	public float timeBetweenSpawn;
	public Func<float> getTimeRemaining = null;
	
	//Made public currently for inspector debugging
	public LineRenderer lineRenderer;
	List<GameObjectAndFloat> bitQuads;
	List<GameObjectAndFloat> spareBitQuads; // Ready to be added to usable bitQuads, but currently not
	float timer;
	UnityEngine.Random random;
	float alpha;
	
	private class GameObjectAndFloat
	{
		public GameObjectAndFloat(GameObject gameObj, float floatVal)
		{
			this.GameObj = gameObj;
			this.FloatVal = floatVal;
		}
		
		public GameObject GameObj { get; set; }
		public float FloatVal { get; set; }
	}
	#endregion
	
	#region Properties
	public float Alpha
	{
		get
		{
			return alpha;
		}
		
		set
		{
			// Clamp between 0 and 1
			value = Mathf.Clamp(value, 0.0f, 1.0f);
			
			if(alpha != value)
			{
				alpha = value;
				
				// Update color of line renderer
				lineRenderer.material.SetTintColor(lineRenderer.material.GetTintColor().ColorWithAlpha(alpha / 2));
				
				// Update alphas of all bit quads, used and spare
				foreach(GameObjectAndFloat bitQuad in bitQuads.Union<GameObjectAndFloat>(spareBitQuads))
					bitQuad.GameObj.renderer.material.SetTintColor(bitQuad.GameObj.renderer.material.GetTintColor().ColorWithAlpha(alpha));
					
				// If fully transparent, retire all bits
				if(value == 0.0f)
				{
					// Move from bitQuads to spareBitQuads
					spareBitQuads.AddRange(bitQuads);
					bitQuads.Clear();
					
					// Inactive all spareBitQuads
					foreach(GameObjectAndFloat spareBitQuad in spareBitQuads)
						spareBitQuad.GameObj.active = false;
				}
			}
		}
	}
	
	public Color LineRendererColor
	{
		get
		{
			return lineRenderer.material.GetTintColor();
		}
		
		set
		{	
			if(lineRenderer == null)
				lineRenderer = GetComponent<LineRenderer>();
			lineRenderer.material.SetTintColor(value);
		}
	}
	#endregion
	
	#region MonoBehaviour Overrides
	// Use this for initialization
	void Awake () 
	{
		lineRenderer = GetComponent<LineRenderer>();
		bitQuads = new List<GameObjectAndFloat>();
		spareBitQuads = new List<GameObjectAndFloat>();
		Alpha = 0.0f;
	}
	
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Don't do anything if the arrows haven't been initialized
		if(fromTransform == null || toTransform == null)
			return;
			
		// Only draw if alpha != 0
		if(alpha == 0.0f) return;
		
		// Check if we need to make more bits
		timer += Time.deltaTime;

		// Get vector from camera to transform, so we can rotate bits towards it
		Transform cameraTrans = Camera.main.transform;
		
		// Spawn new bits
		if(timer >= timeBetweenSpawn
			&& ShouldSpawnMoreBits())
		{
			// Reset timer
			timer -= timeBetweenSpawn;
			
			// Make new bit
			GameObject newBit = GetQuadOrMakeNew();
			bitQuads.Add(new GameObjectAndFloat(newBit, timer));
			
			// Set material of new bit
			Material randMat = bitMaterials[UnityEngine.Random.Range(0, bitMaterials.Length)];
			newBit.renderer.material = randMat;
		}
			
		// Update bits
		bitQuads.RemoveAll((kvp) => {
			// Update time elapsed
			kvp.FloatVal += Time.deltaTime * (1.0f / fullMovementTime);
			
			// Delete if time elapsed >= 1.0f
			if(kvp.FloatVal >= 1.0f)
			{
				kvp.GameObj.active = false;
				spareBitQuads.Add(kvp);
				return true;
			}
			
			// Lerp position
			kvp.GameObj.transform.position = Vector3.Lerp(fromTransform.position, toTransform.position, kvp.FloatVal);
			
			// Rotate towards camera
			kvp.GameObj.transform.LookAt(cameraTrans.position);
			kvp.GameObj.transform.up = cameraTrans.up;
			
			return false;
		});
		
		
		// Update our LineRenderer to match positions
		lineRenderer.SetPosition(0, fromTransform.position);
		lineRenderer.SetPosition(1, toTransform.position);
	}
	#endregion
	
	#region Helper Methods
	
	private GameObject GetQuadOrMakeNew()
	{
		
		// Instantiate new prefab if we don't have any available prefabs  to use
		if(spareBitQuads.Count == 0)
		{
			GameObject newQuad = Instantiate(quadPrefab) as GameObject;
			return newQuad;
		}
		
		// We have an available quad, reuse it
		GameObjectAndFloat availablePrefab = spareBitQuads[0];
		spareBitQuads.Remove(availablePrefab);
		availablePrefab.GameObj.active = true;
		return availablePrefab.GameObj;
	}

	/// <summary>
	/// Returns true if there's enough time remaining in the countdown to animate another complete Bit
	/// </summary>
	/// <returns></returns>
	private bool ShouldSpawnMoreBits()
	{
		if(getTimeRemaining != null)
			if(getTimeRemaining() >= fullMovementTime)
				return true;
			else
				return false;
		return true;
	}
	#endregion
}
