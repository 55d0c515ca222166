/*
 * Fills one inventory row's UI with an item's name, purchase time text and icon.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
public class InventoryData : MonoBehaviour {

	public Text ItemName;
	//Or Bought
	public Text Purchased;
	public Image Icon;

	public void SetInventoryData(string name,DateTime? purchased,Sprite icon){
		ItemName.text = name;
		Purchased.text = purchased.ToString();
		Icon.sprite = icon;
	}

}
