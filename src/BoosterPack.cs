/*
 * Plain data holder for a booster pack's id, type number and amount.
 */
using UnityEngine;

public class BoosterPack {

	public int BoosterPackId;
	public int BoosterType;
	public int Amount;

	public BoosterPack() { }
}
