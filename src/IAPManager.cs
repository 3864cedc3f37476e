/*
 * Wraps the Unibiller store for the game. Start hooks five Unibiller events and then initialises
 * the biller, and the buy methods map a product to its store ID and start a purchase through
 * commonBuy. Only one purchase callback and one restore callback are held at a time, and each
 * event handler calls the held callback once and then clears it. When the biller reports ready, a
 * critical error turns purchasing off. Otherwise a one-time restore grants owned items that the
 * saved game state lacks.
 */
using System;
using UnityEngine;

public class IAPManager : MonoBehaviour {


	public const string ItemNukeAds = "com.norlaria.familyvideofrenzy.item_nukeads";
	public const string ItemPBBlaster = "com.norlaria.familyvideofrenzy.item_pbblaster";
	
	// Coins ("Game Currency")
	public const string CoinPile = "com.norlaria.familyvideofrenzy.coin_pile";
	public const string CoinCDB = "com.norlaria.familyvideofrenzy.coin_cdb";
	public const string CoinNachos = "com.norlaria.familyvideofrenzy.coin_nachos";
	public const string CoinSoda = "com.norlaria.familyvideofrenzy.coin_soda";
	public const string CoinPopcorn = "com.norlaria.familyvideofrenzy.coin_popcorn";

	// Game items
	public const string GameRetro = "com.norlaria.familyvideofrenzy.game_retro";

	public const decimal RetroPrice = 0.99m;

	public delegate void PurchaseCompleteDelegate(PurchaseState state);
	public delegate void RestorationCompleteDelegate(bool success);


	private PurchaseCompleteDelegate _onPurchase;
	private RestorationCompleteDelegate _onRestore;

	private bool _enabled = true;
	

	/// <summary>
	/// Handlers are attached before Initialise so the ready event raised by initialisation already
	/// has a listener.
	/// </summary>
	public void Start() {
		Unibiller.onBillerReady += onBillerReady;
		Unibiller.onPurchaseComplete += onPurchaseComplete;
		Unibiller.onPurchaseCancelled += onPurchaseCancelled;
		Unibiller.onPurchaseFailed += onPurchaseFailed;
		Unibiller.onTransactionsRestored += onTransactionsRestored;

		Unibiller.Initialise();
	}

	/// <summary>
	/// Only NukeAds and PBBlaster are sold through this method; any other type throws.
	/// </summary>
	public void buyItem(Item.Type type, PurchaseCompleteDelegate dg) {

		switch (type) {
			case Item.Type.NukeAds:
				commonBuy(dg, ItemNukeAds);
				break;
			case Item.Type.PBBlaster:
				commonBuy(dg, ItemPBBlaster);
				break;
		default:
			throw new UnityException("Consistency failure");
		}
	}
	
	public void buyCoinIAP(CoinIAP coinIAP, PurchaseCompleteDelegate dg) {
		commonBuy(dg, coinIAP.iapID);
	}

	public void buyRetro(PurchaseCompleteDelegate dg) {
		commonBuy(dg, GameRetro);
	}

	/// <summary>
	/// This replaces any earlier pending restore callback, which is then never called.
	/// </summary>
	public void restorePurchases(RestorationCompleteDelegate dg) {

		this._onRestore = dg;
		Unibiller.restoreTransactions();

	}

	public int purchaseCount(string id) {

		return Unibiller.GetPurchaseCount(id);

	}

	/// <summary>
	/// When purchasing is off, the callback fires at once with Failed and no store call is made.
	/// Otherwise the callback replaces any pending one, so starting a second buy before the first
	/// finishes drops the first callback.
	/// </summary>
	private void commonBuy(PurchaseCompleteDelegate dg, string id) {

		if (!_enabled) {

			dg(PurchaseState.Failed);

		} else {

			this._onPurchase = dg;
			Unibiller.initiatePurchase(id);

		}
	}
	
	private void onBillerReady(UnibillState state) {
		
		Debug.Log("IAP: Biller ready: " + state);
		
		// Nothing shown sets _enabled back to true, so after a critical error every later buy
		// reports Failed.
		if (state == UnibillState.CRITICAL_ERROR) {
			
			_enabled = false;
			
		} else {

			// The PlayerPrefs flag is written only after a successful restore, so a failed restore
			// is tried again the next time the biller is ready. Each item is granted only if the
			// store counts at least one purchase and the game state lacks it, so repeated restores
			// grant nothing twice.
			if (!PlayerPrefs.HasKey("IAPRestoredPurchases")) {
				restorePurchases(delegate(bool success) {
				
					if (success) {
						
						PlayerPrefs.SetString("IAPRestoredPurchases", "true");
						PlayerPrefs.Save();
						
						GameState gs = PersistentObjects.gameState;
						
						if (!gs.haveNukeAds() && purchaseCount(IAPManager.ItemNukeAds) > 0) {
							gs.giveItem(Item.Type.NukeAds);
						} 
						
						if (!gs.havePBBlaster() && purchaseCount(IAPManager.ItemPBBlaster) > 0) {
							gs.giveItem(Item.Type.PBBlaster);
						} 
						
						if (!gs.isRetroUnlocked() && purchaseCount(IAPManager.GameRetro) > 0) {
							gs.unlockRetro();
						}
					}
				
				});
			} 

		}
	}


	private void onPurchaseComplete(PurchasableItem item)
	{
		Debug.Log("IAP: Purchase complete: " + item.Id + ", item has now been bought " + Unibiller.GetPurchaseCount(item.Id) + " times");
		// The null check covers events that arrive with no pending request, and clearing the field
		// makes each callback fire at most once.
		if (_onPurchase != null) {
			_onPurchase(PurchaseState.Bought);
			_onPurchase = null;
		}
	}
	
	private void onPurchaseCancelled(PurchasableItem item)
	{
		Debug.Log("IAP: Purchase canceled: " + item.Id);
		if (_onPurchase != null) {
			_onPurchase(PurchaseState.Canceled);
			_onPurchase = null;
		}
	}
	
	private void onPurchaseFailed(PurchasableItem item)
	{
		Debug.Log("IAP: Purchase failed: " + item.Id);
		if (_onPurchase != null) {
			_onPurchase(PurchaseState.Failed);
			_onPurchase = null;
		}
	}
	
	private void onTransactionsRestored(bool success)
	{
		Debug.Log("IAP: Transaction restoration successful?: " + success);
		if (_onRestore != null) {
			_onRestore(success);
			_onRestore = null;
		}
	}
}
