/*
 * Holds the player's currency, power-up counts and power-up prices as one serializable object,
 * reached through a static instance that InventoryManager reads and writes.
 */
using UnityEngine;

[System.Serializable]
public class InventoryData {
	public int goldCount = 100;
	public int gemCount = 500;
	public int livesCount = 5;

	public int magicSwapCount = 10;
	public int coconutCount = 10;
	public int shovelCount = 10;
	public int extraLivesCount = 10;
	public int whirlpoolCount = 10;
	public int lightningCount = 10;

	public int whirlpoolPrice = 25;
	public int lightningPrice = 25;
	public int extraLivesprice = 25;
	public int shovelPrice = 25;
	public int magicSwapPrice = 25;
	public int coconutPrice = 25;

	/// <summary>
	/// The current prices stay zero until InventoryManager.ResetPowerUpPrices copies the base
	/// prices above into them.
	/// </summary>
	public int currentWhirlpoolPrice = 0;
	public int currentLightningPrice = 0;
	public int currentExtraLivesprice = 0;
	public int currentShovelPrice = 0;
	public int currentMagicSwapPrice = 0;
	public int currentCoconutPrice = 0;
	public int priceMultiplier = 2;
	static InventoryData instance;
	public static InventoryData Instance {
		get {
			// The instance is created on first access, so any read before saved data replaces it
			// sees the defaults above.
			if (instance == null)
				instance = new InventoryData();
			return instance;
		}
		set{ instance = value; }
	}




}
