/*
 * Exposes the shared InventoryData fields as properties and keeps the inventory on disk through
 * the scene's FileManager object. At Start it first asks FileManager to read saved data, writing
 * the current values out when that read returns false. It then reassigns gold, gems and lives so
 * that their setters push the values to UIManager. The data is saved again on quit, and on each
 * pause or resume once the FileManager has been found.
 */
using UnityEngine;
public class InventoryManager : MonoBehaviour {
	FileManager fileManager;
	public int Gold {
		get { return InventoryData.Instance.goldCount; }
		set {
			InventoryData.Instance.goldCount = value;
			UIManager.instance.DisplayGoldCount(value);
		}
	}

	public int Gems {
		get { return InventoryData.Instance.gemCount; }
		set { 
			InventoryData.Instance.gemCount = value;
			UIManager.instance.DisplayGemCount(value);
		}
	}
	public int Lives {
		get { return InventoryData.Instance.livesCount; }
		set { 
			InventoryData.Instance.livesCount = value;
			UIManager.instance.DisplayLifeCount(value);
		}
	}

	public int MagicSwapCount {
		get{ return InventoryData.Instance.magicSwapCount; }
		set { InventoryData.Instance.magicSwapCount = value; }
	}

	public int CoconutCount {
		get{ return InventoryData.Instance.coconutCount; }
		set { InventoryData.Instance.coconutCount = value; }
	}

	public int WhirlpoolCount {
		get{ return InventoryData.Instance.whirlpoolCount; }
		set { InventoryData.Instance.whirlpoolCount = value; }
	}

	public int LightningCount {
		get{ return InventoryData.Instance.lightningCount; }
		set { InventoryData.Instance.lightningCount = value; }
	}

	public int ShovelCount {
		get{ return InventoryData.Instance.shovelCount; }
		set { InventoryData.Instance.shovelCount = value; }
	}
	public int ExtraLivesCount {
		get{ return InventoryData.Instance.extraLivesCount; }
		set { InventoryData.Instance.extraLivesCount = value; }
	}

	void Awake()
	{
		// The static instance is set in Awake so that other scripts can reach it before any Start
		// runs.
		instance = GetComponent<InventoryManager> ();
	}

	void Start()
	{
		SaveInventory ();
		LoadInventory ();
	}

	public void SaveInventory()
	{
		fileManager = GameObject.Find ("FileManager").GetComponent<FileManager> ();
		if (!fileManager.readInventoryDataFromSDCard ()) {
			fileManager.saveInventoryDataToSDCard ();
		}
	}
	void LoadInventory()
	{
		// Each value is assigned back to itself only to run its setter, which updates the
		// UIManager display; the power-up counts have no display call.
		Gold = InventoryData.Instance.goldCount;
		Gems = InventoryData.Instance.gemCount;
		Lives = InventoryData.Instance.livesCount;
	}

	private void OnApplicationQuit()
	{
		fileManager.saveInventoryDataToSDCard ();
	}

	private void OnApplicationPause(bool pause)
	{
		// fileManager is assigned only in SaveInventory, so a pause event before Start has run
		// skips the save.
		if (fileManager != null) {
			fileManager.saveInventoryDataToSDCard ();
		}
	}

	public void ResetPowerUpPrices()
	{
		// Restores each current price to its base price; for example, a coconut base price of 25
		// becomes a current coconut price of 25.
		InventoryData.Instance.currentCoconutPrice = InventoryData.Instance.coconutPrice;
		InventoryData.Instance.currentShovelPrice = InventoryData.Instance.shovelPrice;
		InventoryData.Instance.currentMagicSwapPrice = InventoryData.Instance.magicSwapPrice;
		InventoryData.Instance.currentWhirlpoolPrice = InventoryData.Instance.whirlpoolPrice;
		InventoryData.Instance.currentLightningPrice = InventoryData.Instance.lightningPrice;
		InventoryData.Instance.currentExtraLivesprice = InventoryData.Instance.extraLivesprice;

	}

	public static InventoryManager instance;
}
