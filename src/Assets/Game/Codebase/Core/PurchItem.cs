/*
 * Four purchasable item identifiers, numbered zero to three in declaration order.
 */
using UnityEngine;

public enum PurchItem
{
	FFEnergyPack1,
	FFEnergyPack2,
	FFEnergyPack3,
	FFEnergyPack4
}
