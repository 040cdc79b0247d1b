/*
 * Runs an action once after a delay counted in real time since startup, so Time.timeScale does not
 * affect it, even when it is 0. Each Attach call adds a new component, so one object can carry
 * several timers.
 */
using UnityEngine;
using System;

public class RealTimeActionTimer : MonoBehaviour {

    private Action action;
    private float timeActionIsFired;

    private void Update() {
        if(Time.realtimeSinceStartup >= timeActionIsFired) {
            if(action != null) {
                action();
                // The action is cleared and only this component is destroyed, not its GameObject.
                // A delay of zero or less fires on the first Update.
                action = null;
            }
            Destroy(this);
        }
    }

    public static RealTimeActionTimer AttachActionTimerWithAction(GameObject gameObject, float timeUntilAction, Action action) {
        RealTimeActionTimer actionTimer = gameObject.AddComponent<RealTimeActionTimer>();
        actionTimer.action = action;
        actionTimer.timeActionIsFired = Time.realtimeSinceStartup + timeUntilAction;
        return actionTimer;
    }

	public static RealTimeActionTimer AttachActionTimerWithAction(MonoBehaviour monoBehav, float timeUntilAction, Action action) {
		return AttachActionTimerWithAction(monoBehav.gameObject, timeUntilAction, action);	
	}

    public static RealTimeActionTimer AttachActionTimerWithAction(string gameObjName, float timeUntilAction, Action action) {
        GameObject gameObject = GameObject.Find(gameObjName);
        return AttachActionTimerWithAction(gameObject, timeUntilAction, action);
    }

}
