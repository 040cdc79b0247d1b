/*
 * Drives a UISlider as a progress bar for tile loading. A start event carrying the tile count
 * resets the bar to zero, and each tile-loaded event moves it on by one tile's share. The
 * component removes itself when its object has no slider.
 */
using System;

using UnityEngine;

public class LevelLoadProgress : MonoBehaviour, IGMEventListener
{
    private UISlider slider;

    private int tileCount;
    private int completedTiles;

    void Start ()
    {
        if (slider == null)
        {
            slider = GetComponent<UISlider>();
        }
        if (slider == null)
        {
            Debug.LogError("LevelLoadProgress attached to GameObject without UISlider component.");
            Destroy(this);
            return;
        }
        slider.sliderValue = 0;

        GameManager.Instance.RegisterIGMEventListener(this);
    }

    private void OnDestroy()
    {
        GameManager.DeregisterIGMEventListener(this);
    }

    #region IGMEventListener Members

    public void EventFired(GMEvent e)
    {
        // Only a start event whose single argument is a boxed int is accepted; any other form is
        // ignored and the previous count stays.
        if (e.EventType == "TileDownloadsStarted" && e.EventArgs.Length == 1 && e.EventArgs[0].GetType() == typeof(int))
        {
            tileCount = (int)e.EventArgs[0];
            completedTiles = 0;
            slider.sliderValue = 0;
            slider.ForceUpdate();
        }
        else if (e.EventType == "TileLoaded")
        {
            completedTiles++;
            // For example, 3 loaded tiles out of 12 gives 0.25; ForceUpdate redraws the slider at
            // once.
            slider.sliderValue = (float)completedTiles / (float)tileCount;
            slider.ForceUpdate();
        }
    }
    #endregion
}
