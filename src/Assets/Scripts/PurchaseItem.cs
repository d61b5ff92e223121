/*
 * Holds one store item's id, name, consumable flag and price text.
 */
using UnityEngine;

public class PurchaseItem
{
	public string id;
    public string name;
    public bool consumable;
	public string formattedPrice;
}
