using UnityEngine;

/// <summary>
/// This is an NGUI workaround to allow world-space widgets. Because NGUI 2.x depends
/// on collider sizes, it becomes useful to scale colliders in world space that have
/// a screenspace scale on the parent. To allow for this, the children of an MMScaler
/// behave in world space while the parent is scaled to the screen.
/// </summary>
public class MMScaler : MonoBehaviour
{
    private void Awake()
    {
        transform.localScale = new Vector3(Screen.width, Screen.height, 1);
        transform.FindChild("Inverter").localScale = new Vector3(1f / Screen.width, 1f / Screen.height, 1);
    }
}
