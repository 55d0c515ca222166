/*
 * Plain record of an owned item: its ID, display name and optional purchase time.
 */
using UnityEngine;
using System;
public class InventoryItem {

	public string ID { get; set;}
	public string Name { get; set;}
	public DateTime? PurchasedTime { get; set;}

	public InventoryItem(string id, string name, DateTime? purchased){
		ID = id;
		Name = name;
		PurchasedTime = purchased;
	}
}
