/*
 * Toggles which of two UI groups is active on each click, choosing by whether the info group is
 * active now, and swaps the button sprite between two icon names to match.
 */
using UnityEngine;

public class LevelInfoGUIModeSwitchButton : MonoBehaviour
{
    public GameObject infoGroup;
    public GameObject highScoresGroup;
    public UISprite sprite;

    void OnClick()
    {
        if (infoGroup.active)
        {
            infoGroup.SetActiveRecursively(false);
            highScoresGroup.SetActiveRecursively(true);
            sprite.spriteName = "infoicon";
        }
        else
        {
            highScoresGroup.SetActiveRecursively(false);
            infoGroup.SetActiveRecursively(true);
            sprite.spriteName = "worldicon";
        }
    }
}
