/*
 * Keeps one padlock widget per door key under this object. A key-start event instantiates the
 * prefab, tints it for the key and stacks it below the earlier ones. Key-acquired and key-reset
 * events find the widget whose assigned key matches and open or reset it. Registration happens in
 * Awake, so events fired before Start still arrive.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using UnityEngine;

/// <summary>
/// LockWidgetDisplay is attached to a GameObject that is a parent of LockWidget prefabs.
/// Its script listens for DoorKey events to create and open/close padlock widgets.
/// </summary>
public class LockWidgetDisplay : MonoBehaviour, IGMEventListener {

    public GameObject lockWidgetPrefab;

    /// <summary>
    /// Widgets in creation order. Lookups stop at the first match, so if a key is started twice it
    /// gets two widgets, but only the first is ever opened or reset.
    /// </summary>
    List<LockWidget> lockWidgets;

    /// <summary>
    /// Never decremented; it picks the vertical slot for each new widget.
    /// </summary>
    private int widgetsCreated;

    private void Awake()
    {
        GameManager.Instance.RegisterIGMEventListener(this);
        lockWidgets = new List<LockWidget>();
    }

    private void OnDestroy()
    {
        GameManager.DeregisterIGMEventListener(this);
    }

    #region IGMEventListener Members

    public void EventFired(GMEvent e)
    {
        if (e.EventType == "EVENT_DOOR_KEY_ACQUIRED")
        {
            if (e.EventArgs.Length > 0 && e.EventArgs[0] is DoorKey)
            {
                OpenLock(e.EventArgs[0] as DoorKey);
            }
        }
        else if (e.EventType == "EVENT_DOOR_KEY_RESET")
        {
            if (e.EventArgs.Length > 0 && e.EventArgs[0] is DoorKey)
            {
                ResetLock(e.EventArgs[0] as DoorKey);
            }
        }
        else if (e.EventType == "EVENT_DOOR_KEY_START" && e.EventArgs.Length > 0)
        {
            if (e.EventArgs[0] is DoorKey)
            {
                CreateLockWidget(e.EventArgs[0] as DoorKey);
            }
        }
    }
    #endregion

    private void CreateLockWidget(DoorKey key)
    {

        // The LockWidget script may sit on a child of the prefab root. If there is none, the
        // instance is destroyed and nothing is counted.
        GameObject instance = Instantiate(lockWidgetPrefab) as GameObject;
        LockWidget lw = instance.GetComponentInChildren<LockWidget>();
        if (lw == null)
        {
            Debug.LogError("LockWidgetDisplay: Lock widget prefab does not contiain LockWidget script.");
            Destroy(instance);
            return;
        }

        // Slots step down by 50 units from -75: the first widget sits at -75, the second at -125
        // and the third at -175.
        int height = -75 - widgetsCreated * 50;

        instance.transform.parent = this.transform;
        instance.transform.localPosition = new Vector3(0, height, 0);
        instance.transform.localScale = Vector3.one;
        // The key is assigned after placement because the setter records the widget's current
        // local pose as its rest pose.
        lw.AssignedKey = key;
        lockWidgets.Add(lw);

        widgetsCreated++;
    }

    private void OpenLock(DoorKey key)
    {
        for (int i = 0; i < lockWidgets.Count; i++)
        {
            if (lockWidgets[i].AssignedKey == key)
            {
                lockWidgets[i].Open();
                break;
            }
        }
    }

    private void ResetLock(DoorKey key)
    {
        for (int i = 0; i < lockWidgets.Count; i++)
        {
            if (lockWidgets[i].AssignedKey == key)
            {
                lockWidgets[i].Reset();
                break;
            }
        }
    }
}
