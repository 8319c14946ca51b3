/*
 * A shop entry for a powerup, an in-app purchase or a car, chosen by the serialized type and
 * itemNumber. Start fills the level meter for powerups. OnEnable sets which button is visible and
 * its price text each time the entry is shown. UnlockPowerup, BuyPowerupUpgrade and BuyCar check
 * the player's currency against the price from PowerUpManager, deduct it, update meter and
 * buttons, save, and refresh the UI. IAP entries get no meter script and no purchase logic here.
 */
using UnityEngine;
using UnityEngine.UI;
public class ShopItemScript : MonoBehaviour {
    [SerializeField] ItemType type;
    private enum ItemType { Powerup, IAP, Car };
    [SerializeField] int itemNumber;
    [SerializeField] Button buyBtn;
    [SerializeField] Button unlockBtn;
    [SerializeField] GameObject meterGo;

    private PowerUpManager pm;
    private UiManager um;
    private PowerupUILevelMeter meterScript;
    // Start is called before the first frame update
    void Start() {
        pm = PowerUpManager.instance;
        um = UiManager.instance;
        // IAP entries have no meter, so meterGo is not read for them.
        if (type != ItemType.IAP) {
            meterScript = meterGo.GetComponent<PowerupUILevelMeter>();
        }
        if (type == ItemType.Powerup) {
            PowerupInfo tempPowerup = pm.GetPowerupById(itemNumber);
            // One block is lit for being available plus one per level, so an unlocked powerup at
            // lvl 2 shows three blocks.
            if (tempPowerup.available) {
                meterScript.ActivateBlock();
            }
            for (int i = 0; i < tempPowerup.lvl; i++) {
                meterScript.ActivateBlock();
            }

        }
    }

    /// <summary>
    /// On first enable this runs before Start, so the manager references are fetched here too. On
    /// later enables it re-reads prices and owned state.
    /// </summary>
    private void OnEnable() {
        pm = PowerUpManager.instance;
        um = UiManager.instance;
        if (type != ItemType.IAP) {
            meterScript = meterGo.GetComponent<PowerupUILevelMeter>();
        }
        if (type == ItemType.Powerup) {
            PowerupInfo tempPowerup = pm.GetPowerupById(itemNumber);

            if (tempPowerup.available) {
                unlockBtn.gameObject.SetActive(false);
                buyBtn.gameObject.SetActive(true);
                // levelInfo is indexed by the current level, so at lvl 0 the button shows the cost
                // of reaching level 1.
                buyBtn.GetComponentInChildren<Text>().text = tempPowerup.levelInfo[tempPowerup.lvl].nextLevelCost.ToString();
            } else {
                unlockBtn.transform.GetChild(0).GetComponent<Text>().text = tempPowerup.initialCost.ToString();

                unlockBtn.gameObject.SetActive(true);
                buyBtn.gameObject.SetActive(false);
            }
        } else if (type == ItemType.Car) {
            CarInfo tempCar = pm.GetCarById(itemNumber);
            buyBtn.GetComponentInChildren<Text>().text = tempCar.cost.ToString();

            if (pm.CheckIfCarOwned(itemNumber)) {
                buyBtn.interactable = false;
                meterGo.GetComponent<PowerupUILevelMeter>().ActivateOwned();
            }
        }
    }

    public void SetPrice() {

    }

    public void UnlockPowerup() {
        if (pm == null) {
            pm = PowerUpManager.instance;
        }
        PowerupInfo temp = pm.GetPowerupById(itemNumber);

        // Currency exactly equal to initialCost is enough to unlock.
        if (PlayerScript.instance.playerData.currency >= temp.initialCost) {
            AnalyticsManager.LogEventString("Item_Unlocked", "Item_Name", temp.Title);

            temp.available = true;
            PlayerScript.instance.playerData.currency -= temp.initialCost;
            if (meterGo) {
                PowerupUILevelMeter meterScript = meterGo.transform.GetComponent<PowerupUILevelMeter>();
                meterScript.ActivateBlock();
                unlockBtn.gameObject.SetActive(false);
                buyBtn.gameObject.SetActive(true);
                buyBtn.GetComponentInChildren<Text>().text = temp.levelInfo[0].nextLevelCost.ToString();
            }
            um.Save();
        }
        // The UI is refreshed even when the player could not afford the unlock.
        um.UpdateAllUi();
    }

    public void BuyPowerupUpgrade() {
        if (pm == null) {
            pm = PowerUpManager.instance;
        }
        PowerupInfo temp = pm.GetPowerupById(itemNumber);
        // A purchase needs currency of at least the current level's nextLevelCost and lvl below 5.
        // For example, with lvl 1 and a cost of 100, currency 100 buys level 2 and leaves 0.
        if (PlayerScript.instance.playerData.currency >= temp.levelInfo[temp.lvl].nextLevelCost && temp.lvl < 5) {
            AnalyticsManager.LogEventInt("item_bought", temp.Title, temp.lvl + 1);

            Debug.Log("Bought Powerup");
            PlayerScript.instance.playerData.currency -= temp.levelInfo[temp.lvl].nextLevelCost;
            // The price is taken before lvl is incremented, so the player pays for the old level
            // and the button then shows the next step's price.
            temp.lvl++;
            if (meterGo) {
                var meterScript = meterGo.GetComponent<PowerupUILevelMeter>();
                meterScript.buyBtn.GetComponentInChildren<Text>().text = temp.levelInfo[temp.lvl].nextLevelCost.ToString();
                meterGo.transform.GetComponentInChildren<PowerupUILevelMeter>().ActivateBlock();
            }
            um.Save();

        } else if (PlayerScript.instance.playerData.currency >= temp.levelInfo[temp.lvl].nextLevelCost && temp.lvl <= 5) {
            um.Save();
        } else {
            Debug.Log("No Moneys");
        }
        um.UpdateAllUi();
    }
    public void BuyCar() {
        // pm is set in Start or OnEnable, which must have run before this button handler is used.
        CarInfo tempCar = pm.GetCarById(itemNumber);

        // A car already in the owned list cannot be bought twice. On success it is added to
        // carList and saved through PlayerScript.
        if (PlayerScript.instance.playerData.currency >= tempCar.cost && !pm.CheckIfCarOwned(itemNumber)) {
            PlayerScript.instance.playerData.currency -= tempCar.cost;
            PlayerScript.instance.playerData.carList.Add(itemNumber);
            buyBtn.interactable = false;
            PlayerScript.instance.SaveLocalGameData();
            um.UpdateAllUi();
            meterGo.GetComponent<PowerupUILevelMeter>().ActivateOwned();
        }
    }
}
