/*
 * Lazily created, scene-surviving wrapper around the billing library (Unibiller). Creating it
 * initialises the biller. Purchases and restores are handed to the biller; its answers are relayed
 * as GMEvents on the next frame, as a store's answer would arrive: "InAppPurchasesUpdated" (no
 * arguments) after a completed purchase or a restore, "InAppPurchaseCancelled" (the purchase id)
 * when a purchase does not go through. Ownership of a pack is asked of Unibiller.GetPurchaseCount.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UnibillManager : MonoBehaviour {

	public const string EVENT_PURCHASES_UPDATED = "InAppPurchasesUpdated";
	public const string EVENT_PURCHASE_CANCELLED = "InAppPurchaseCancelled";

	private static UnibillManager instance = null;

	public static UnibillManager Instance {
		get {
			if (instance == null) {
				instance = FindObjectOfType(typeof(UnibillManager)) as UnibillManager;
				if (instance == null) {
					GameObject go = new GameObject("_UnibillManager");
					instance = go.AddComponent<UnibillManager>();
					DontDestroyOnLoad(go);
				}
			}
			return instance;
		}
	}

	private List<GMEvent> pendingEvents = new List<GMEvent>();

	void Awake() {
		if (instance == null)
			instance = this;

		Unibiller.onPurchaseComplete += OnPurchaseComplete;
		Unibiller.onPurchaseCancelled += OnPurchaseCancelled;
		Unibiller.onTransactionsRestored += OnTransactionsRestored;

		if (!Unibiller.Initialised)
			Unibiller.Initialise();
	}

	void OnDestroy() {
		Unibiller.onPurchaseComplete -= OnPurchaseComplete;
		Unibiller.onPurchaseCancelled -= OnPurchaseCancelled;
		Unibiller.onTransactionsRestored -= OnTransactionsRestored;
		if (instance == this)
			instance = null;
	}

	void Update() {
		if (pendingEvents.Count == 0)
			return;
		List<GMEvent> events = new List<GMEvent>(pendingEvents);
		pendingEvents.Clear();
		foreach (GMEvent e in events)
			GameManager.Instance.FireEvent(e);
	}

	public void InitiatePurchase(string purchaseId) {
		Debug.Log("UnibillManager: Purchasing " + purchaseId);
		Unibiller.initiatePurchase(purchaseId);
	}

	public void RestoreTransactions() {
		Debug.Log("UnibillManager: Restoring transactions");
		Unibiller.restoreTransactions();
	}

	private void OnPurchaseComplete(string purchaseId) {
		Debug.Log("UnibillManager: Purchase complete: " + purchaseId);
		QueuePurchasesUpdated();
	}

	private void OnPurchaseCancelled(string purchaseId) {
		Debug.Log("UnibillManager: Purchase cancelled: " + purchaseId);
		pendingEvents.Add(new GMEvent(EVENT_PURCHASE_CANCELLED, purchaseId));
	}

	private void OnTransactionsRestored(bool success) {
		Debug.Log("UnibillManager: Transactions restored: " + success);
		if (success)
			QueuePurchasesUpdated();
	}

	private void QueuePurchasesUpdated() {
		foreach (GMEvent e in pendingEvents)
			if (e.EventType == EVENT_PURCHASES_UPDATED)
				return;
		pendingEvents.Add(new GMEvent(EVENT_PURCHASES_UPDATED, new object[0]));
	}
}
