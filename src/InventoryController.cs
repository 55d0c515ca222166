/*
 * Keeps the player's owned items by ID and a lookup of shop entries by NameID, built from the
 * Inspector list at Start. UpdateShop relabels the buttons of every owned item that appears in the
 * shop, and HasItem answers ownership checks such as the no_ads item.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

//Holds ShopItems 
[Serializable]
public class ShopItem
{
	public string NameID;
	public Text AdsButton;
	public Text BuyButton;
	public Text Price;
	public Sprite Icon;
	public GameLevel Mode;
	public bool IsConsumable;
	public Button PlayButton;
}
public class InventoryController : MonoBehaviour {

	public static InventoryController Current;
	private Dictionary<string,InventoryItem> _inventory;
	public Dictionary<string,ShopItem> currentShopItem;

	public List<ShopItem> shopItem;

	void Awake(){
		Current = this;
		currentShopItem = new Dictionary<string, ShopItem>();
		_inventory = new Dictionary<string, InventoryItem>();
	}

	//Cache Shop Items
	void Start(){
		for(int i = 0; i < shopItem.Count; i++ ){
			// Dictionary.Add throws on a repeated NameID, so each shop entry needs a distinct one.
			currentShopItem.Add(shopItem[i].NameID,shopItem[i]);
		}
	}

	public void AddItemToInventory(InventoryItem item){
		// An item that is already held is ignored, so the first entry for an ID is kept.
		if(!_inventory.ContainsKey(item.ID)){
			_inventory.Add(item.ID,item);
		}
	}

	public void UpdateShop(){
		foreach(KeyValuePair<string,InventoryItem> item in _inventory){
			if(currentShopItem.ContainsKey(item.Key)){
				if(currentShopItem[item.Key].IsConsumable)
				{
					currentShopItem[item.Key].AdsButton.text = "PLAY";
					currentShopItem[item.Key].BuyButton.text = "Bought";
				}
				else
				{
					currentShopItem[item.Key].AdsButton.text = "Unconsumable";
					currentShopItem[item.Key].BuyButton.text = "Bought";
				}

			}
		}
	}

	public bool HasItem(string ID){
		return _inventory.ContainsKey(ID);
	}
}
