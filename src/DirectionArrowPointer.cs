using UnityEngine;

public class DirectionArrowPointer : MonoBehaviour
{
    private Transform ownTransform;
    
    public float period = 2.0f;
    public float intensity = 0.1f;
    
	// Use this for initialization
	void Start ()
    {
        ownTransform = transform;
	}
	
	// Update is called once per frame
	void Update ()
    {
        ownTransform.localPosition = new Vector3(0.0f, 0.0f, 1.0f)
                                   * Mathf.Cos((Time.time * 2.0f * Mathf.PI) / period)
                                    * intensity;
    }
}
