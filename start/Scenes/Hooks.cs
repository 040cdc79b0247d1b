// Parts of scenes that belong to other features, each added by the scene that holds it.
using UnityEngine;

public static partial class Scenes
{
}
