/*
 * Lazily created singleton that stores the active level player, level editor and current tiled
 * level, and relays GMEvents to registered listeners. Listeners register once, with null and
 * duplicates ignored, and FireEvent calls them synchronously in registration order;
 * FireEventWithName wraps a name and arguments in a GMEvent first. Deregistration is static and
 * returns early when no instance exists, so calling it from OnDestroy never creates a manager.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GameManager {
	
	public const bool PRINT_DEBUG = false;
	
	private GameManager() {
		gmEventListeners = new List<IGMEventListener>();
	}
	
	private static GameManager instance = null;
	
	public static GameManager Instance {
		get {
			if (instance == null)
				instance = new GameManager();
			return instance;
		}
	}
	
	public static bool Exists {
		get { return (instance != null); }
	}
	
	// event handling
	private List<IGMEventListener> gmEventListeners;
	
	// misc data
	private TiledLevel currentTiledLevel;
	
	// level editor
	private LevelEditor levelEditor;
	public LevelEditor ActiveLevelEditor {
		get { return levelEditor; }
		set { levelEditor = value; }
	}
	
	// level player
	private LevelPlayer levelPlayer;
	public LevelPlayer ActiveLevelPlayer {
		get { return levelPlayer; }
		set { levelPlayer = value; }
	}
	
	// misc gamemanager methods
	//-------------------------------------------------------------------------
	
	public TiledLevel GetCurrentTiledLevel() {
		return currentTiledLevel;
	}
	
	public void SetCurrentTiledLevel(TiledLevel tl) {
		currentTiledLevel = tl;
	}
	
	// event handling
	//-------------------------------------------------------------------------
	
	public void RegisterIGMEventListener(IGMEventListener listener) {
		
		if(listener == null)
			return;
		
		if(!gmEventListeners.Contains(listener))
			gmEventListeners.Add(listener);
	}
	
	private void DeregisterIGMEventListener_Internal(IGMEventListener listener) {
		
		if(listener == null)
			return;
		
		if(gmEventListeners.Contains(listener))
			gmEventListeners.Remove(listener);
	}
	
	public static void DeregisterIGMEventListener(IGMEventListener listener) {
		if(instance == null) return;
		instance.DeregisterIGMEventListener_Internal(listener);
	}
	
	public void FireEvent(GMEvent e) {
		// Count is read on every pass, so a listener registered during dispatch also receives the
		// current event.
		for(int i=0; i<gmEventListeners.Count; i++) {
			gmEventListeners[i].EventFired(e);
		}
	}
	
	public void FireEventWithName(string eventName, params object[] args) {
		FireEvent(new GMEvent(eventName, args));
	}
}
