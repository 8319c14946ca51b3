/*
 * Runs the game's menus as a single shared component: OpenUi hides every section list and shows
 * the chosen one, remembering the section it left so BackUI can return there. Shop entries are
 * built from PowerUpManager's powerups and wired to unlock and upgrade handlers. Those handlers
 * spend PlayerScript currency, save, and mark tutorial steps done. Most actions end in
 * UpdateAllUi, which copies coins, currency and high score into their texts. After a run, a
 * coroutine counts the car total up through RewardsManager's tiers and pays coin rewards as
 * targets are passed. A dictionary of dictionaries at the end creates inner maps on first read.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

using System.Collections.Generic;
using UnityEngine.Audio;
using UnityEngine.Purchasing;

public class UiManager : MonoBehaviour 
{
	/// <summary>
	/// Set by the first UiManager to wake; other scripts and the static coroutine's callers reach
	/// the manager through it.
	/// </summary>
	public static UiManager instance;
	public Text googlePlayDebugText;
	/// <summary>
	/// Tracks objects switched on through ToggleObject and drops them when switched off.
	/// </summary>
	public List<GameObject> ActiveUi;
	public List<GameObject> showInGameUi;
	public List<GameObject> mainUi;
	public GameObject shopItemPrefab;
	public GameObject shopContainer;
	public GameObject shopUiGo;
	public GameObject debugMenu;
	public List<Text> currentRunTotalCoins;
	public List<Text> currencyUiList;
	public Text highScoreText;
	public Text debugText;
    [SerializeField]
	private List<GameObject> mainMenuList;
    [SerializeField]
	private List<GameObject> shopUIList;
    [SerializeField]
	private List<GameObject> optionsList;
    [SerializeField]
	private List<GameObject> retryList;
    [SerializeField]
	private List<GameObject> pauseList;
    [SerializeField]
	private List<GameObject> playUiList;
    [SerializeField]
	List<List<GameObject>> ListOfLists;
	/// <summary>
	/// Both hold UiSection values as ints; starting equal keeps the first OpenUi of MainMenu from
	/// being treated as a request to go back.
	/// </summary>
	public int currentUI = (int)UiSection.MainMenu;
	public int previousUI = (int)UiSection.MainMenu;
    [SerializeField]
	Text debugMenuText;
    [SerializeField]
    Sprite coinSprite;
    [SerializeField]
    Animator rewardAnim;
    [SerializeField]
    Image rewardImg;
    [SerializeField]
    Text rewardAnimAmount;

	GameManager gm;
	PlayerScript ps;
	PowerUpManager pm;

	/// <summary>
	/// Shop item instances made by CreateShopItem, kept so DestroyShopItems can remove them.
	/// </summary>
	List<GameObject> toDestroy = new List<GameObject> ();

	// Use this for initialization
	void Awake () 
	{
		// A second UiManager removes only its own component, not its GameObject, and leaves
		// instance pointing at the first.
		if (instance == null)
		{
			instance = this;

		} 
		else
		{
			Debug.Log ("Found another ui manager at " + gameObject.name);
			Destroy (this);
		}
	}

	void Start()
	{
		// Other managers are read here rather than in Awake, so their own Awake has had the chance
		// to set their instance.
		ps = PlayerScript.instance;
		pm = PowerUpManager.instance;
		gm = GameManager.instance;


		ListOfLists = new List<List<GameObject>> ();
		ListOfLists.Add (mainMenuList);
		ListOfLists.Add (shopUIList);
		ListOfLists.Add (optionsList);
		ListOfLists.Add (playUiList);
		ListOfLists.Add (retryList);
		ListOfLists.Add (pauseList);

	}
		

	#region Open and Close Ui

	public void ToggleShopUI()
	{
		UpdateAllUi();

	}

	/// <summary>
	/// Adds one item per powerup on each call, so DestroyShopItems must run between calls or the
	/// items double up.
	/// </summary>
	public void PopulateShop ()
	{
        AnalyticsManager.instance.EnteredShop();
		debugMenuText.text = "Starting population of powerups";
		// Fetched again in case this runs before Start has cached the manager.
		if (!pm)
		{
			pm = PowerUpManager.instance;
		}

		foreach (PowerupInfo pui in pm.allPowerups)
		{
			if (pui != null)
			{
				CreateShopItem (pui);

			} else
				debugMenuText.text = "Some Shop Items are null";
		}
	}
		
	/// <summary>
	/// Builds one shop entry by finding children by name; the prefab must contain Description,
	/// AmountBackround/Amount, PowerupContainer/Powerup, BuyBtn, UnlockBtn and levelMeter.
	/// </summary>
	void CreateShopItem (PowerupInfo _powerupInfo)
	{
		GameObject tempGo = Instantiate (shopItemPrefab, shopContainer.transform);
		toDestroy.Add (tempGo);
		tempGo.transform.Find ("Description").GetChild (0).GetComponent<Text> ().text = "<b>" + _powerupInfo.Title + "</b> \n" + _powerupInfo.description;
		Text amount = tempGo.transform.Find ("AmountBackround").Find ("Amount").GetComponent<Text> ();

		tempGo.transform.Find ("PowerupContainer").Find ("Powerup").GetComponent<Image> ().sprite = _powerupInfo.UiSprite;
		// An available powerup shows its next level's price on Buy; a locked one shows initialCost
		// on Unlock and hides Buy.
		if (_powerupInfo.available)
		{
			tempGo.transform.Find ("BuyBtn").GetChild (0).GetComponent<Text> ().text = "Buy\n" + _powerupInfo.levelInfo [_powerupInfo.lvl].nextLevelCost;
			tempGo.transform.Find ("BuyBtn").GetComponent<Button> ().onClick.AddListener (() => BuyUpgradeOld (_powerupInfo, tempGo));
			tempGo.transform.Find ("UnlockBtn").gameObject.SetActive (false);

			GameObject meter = tempGo.transform.Find ("levelMeter").gameObject;
			// The meter gets lvl blocks here plus one after the loop, so a powerup at lvl 2 shows
			// three blocks.
			for (int i = 0; i < _powerupInfo.lvl; i++)
			{
				
				if (meter.GetComponent<PowerupUILevelMeter> ())
				{
					Debug.Log ("Found metergo");
				} else
				{
					Debug.Log ("Didnt Find Metergo");
				}
				meter.GetComponent<PowerupUILevelMeter> ().ActivateBlock ();

			}
			meter.GetComponent<PowerupUILevelMeter> ().ActivateBlock ();



		} else
		{
			tempGo.transform.Find ("UnlockBtn").GetChild (0).GetComponent<Text> ().text = "Unlock\n" + _powerupInfo.initialCost;
			// The lambda keeps this powerup and item, so each button acts on its own entry.
			tempGo.transform.Find ("UnlockBtn").GetComponent<Button> ().onClick.AddListener (() => UnlockItemOld (_powerupInfo, tempGo));
			tempGo.transform.Find ("BuyBtn").gameObject.SetActive (false);
		}
   
	}


	public void DestroyShopItems ()
	{
		if (toDestroy.Count > 0)
		{
			foreach (GameObject go in toDestroy)
			{
				Destroy (go);
			}
			toDestroy.Clear ();
		}
	}

	/// <summary>
	/// Run coins are written only to active texts and only while a run exists; currency and high
	/// score are always rewritten, rounded with no decimals.
	/// </summary>
	public void UpdateAllUi ()
	{
        foreach (Text rTc in currentRunTotalCoins)
        {
            if (rTc.IsActive())
            {
                if (GameManager.instance.currentRun != null)
                {
                    rTc.text = GameManager.instance.currentRun.coinsCollected.ToString();
                }
            }
        }

        foreach (Text t in currencyUiList)
        {
			t.text = PlayerScript.instance.playerData.currency.ToString ("F0");
		}
		highScoreText.text = PlayerScript.instance.playerData.highScore.ToString ("F0");
	}

	public void Save ()
	{
		PlayerScript.instance.SaveLocalGameData ();
	}

	/// <summary>
	/// activeInHierarchy is read after SetActive, so an object switched on under an inactive parent
	/// is treated as off and removed from ActiveUi.
	/// </summary>
	public void ToggleObject (GameObject go)
	{
		go.SetActive (!go.activeInHierarchy);
		if (go.activeInHierarchy)
		{
			ActiveUi.Add (go);
		} else
		{
			ActiveUi.Remove (go);
		}
	}

	#endregion

	/// <summary>
	/// meterGo is the shop item root; its meter component holds the unlock and buy buttons. Without
	/// enough currency nothing changes but the texts are refreshed.
	/// </summary>
	private void UnlockItemOld (PowerupInfo _powerup, GameObject meterGo)
	{
	
		if (PlayerScript.instance.playerData.currency >= _powerup.initialCost)
		{
            AnalyticsManager.LogEventString("Item_Unlocked", "Item_Name", _powerup.Title);
			_powerup.available = true;
			PlayerScript.instance.playerData.currency -= _powerup.initialCost;
			PowerupUILevelMeter ld = meterGo.transform.GetComponentInChildren<PowerupUILevelMeter> ();
			ld.ActivateBlock ();

			ld.unlockBtn.SetActive (false);
			ld.buyBtn.SetActive (true);
			// Unlocking leaves lvl as it was, so the first price shown is that of level 0, and the
			// buy button gains the listener it lacked while locked.
			ld.buyBtn.GetComponentInChildren<Text> ().text = "Buy\n" + _powerup.levelInfo [0].nextLevelCost;
			ld.buyBtn.GetComponent<Button> ().onClick.AddListener (() => BuyUpgradeOld (_powerup, meterGo));
			Save ();

			// Unlocking or buying counts as finishing the shop tutorial, so both the PlayerPrefs
			// keys and TutorialManager flags are set and written at once.
			PlayerPrefs.SetInt ("TutorialPart2", 1);
			TutorialManager tm = TutorialManager.instance;
			tm.partTwoDone = true;

			PlayerPrefs.SetInt ("ShopTutorial", 1);
			tm.shopTutDone = true;

			tm.didBuyPowerup = true;
			PlayerPrefs.Save ();
		

		}
		UpdateAllUi ();
	}


	public void BuyUpgradeOld (PowerupInfo _powerup, GameObject meterGo)
	{
		// Upgrades are allowed only below level 5; the price is the current level's nextLevelCost,
		// so levelInfo must have an entry for each level reached, including 5.
		if (PlayerScript.instance.playerData.currency >= _powerup.levelInfo [_powerup.lvl].nextLevelCost && _powerup.lvl < 5)
		{
            AnalyticsManager.LogEventInt("item_bought", _powerup.Title, _powerup.lvl+1);
            Debug.Log ("Bought Powerup");
			PlayerScript.instance.playerData.currency -= _powerup.levelInfo [_powerup.lvl].nextLevelCost;

			_powerup.lvl++;
			PowerupUILevelMeter ld = meterGo.transform.GetComponentInChildren<PowerupUILevelMeter> ();
			// lvl was raised just before, so this shows the price of the following level.
			ld.buyBtn.GetComponentInChildren<Text> ().text = "Buy\n" + _powerup.levelInfo [_powerup.lvl].nextLevelCost;
			meterGo.transform.GetComponentInChildren<PowerupUILevelMeter> ().ActivateBlock ();

			Save ();
			TutorialManager tm = TutorialManager.instance;
			tm.didBuyPowerup = true;
			tm.partTwoDone = true;
			PlayerPrefs.SetInt ("TutorialPart2", 1);

			tm.shopTutDone = true;
			PlayerPrefs.SetInt ("ShopTutorial", 1);

			PlayerPrefs.Save ();


		} else if (PlayerScript.instance.playerData.currency >= _powerup.levelInfo [_powerup.lvl].nextLevelCost && _powerup.lvl <= 5)
		{
			Save ();

		} else
			Debug.Log ("No Moneys");
		UpdateAllUi ();
	}

	public void GoogleDebugText (string msg)
	{
		googlePlayDebugText.text = msg;
	}
	public void ToggleDebugMenu ()
	{
		debugMenu.SetActive (!debugMenu.activeInHierarchy);
	}

	public void ShowAchievementUi ()
	{
		PlayerScript.ShowAchievementUi ();
	}

	public void ShowLeaderboardUi ()
	{
		PlayerScript.ShowLeaderboardUi ();
	}

	public void DebugMsg (string msg)
	{
		if (debugText)
		{
			debugText.text = msg;
		}
	}

	public void ShowRewardAd(int adCode)
	{
		// In the editor the ad is skipped and play resumes straight away, whatever adCode was
		// passed.
		if (Application.isEditor)
		{
			GameManager.instance.KeepPlaying();
		} else
		{
			AdmobService.instance.adCode = adCode;
			AdmobService.instance.ShowRewardAd();
		}
	}

	/// <summary>
	/// OpenUi swaps currentUI and previousUI, so repeated BackUI calls flip between the last two
	/// sections: going Main to Shop then back leaves currentUI Main and previousUI Shop.
	/// </summary>
	public void BackUI()
	{
		TestDeubg();

		OpenUi(previousUI);
		
	}

	public enum UiSection
	{
		None =0,
		MainMenu,
		Shop,
		Options,
		Play,
		Retry,
        Pause
	}

	/// <summary>
	/// Takes a UiSection value as an int; a value outside the enum falls through to default and
	/// leaves every section hidden.
	/// </summary>
	public void OpenUi(int uiAreaINT)
	{

        // Opening the section that is already current goes back to previousUI instead, unless
        // previousUI is that section too, as at start.
        if (currentUI == uiAreaINT && previousUI != uiAreaINT)
        {
            BackUI();
            return;
        }

        // Recorded before switching so BackUI has a section to return to.
        previousUI = currentUI;
        currentUI = uiAreaINT;

        foreach (List<GameObject> goList in ListOfLists)
        {
            foreach (GameObject go in goList)
            {
                go.SetActive(false);
            }
        }

		UiSection uiArea = (UiSection)uiAreaINT;

		foreach (List<GameObject> goList in ListOfLists)
		{
			foreach (GameObject go in goList)
			{
				go.SetActive (false);

			}
		}
		
		switch (uiArea)
		{
			case UiSection.None:
				break;

			case UiSection.MainMenu:
				for (int i = 0; i < mainMenuList.Count; i++)
				{
					mainMenuList [i].SetActive (true);
                    // The game is cleared once per main menu object shown, so an empty list leaves
                    // it uncleared.
                    GameManager.instance.ClearGame();
				}
				break;

			case UiSection.Shop:
				for (int i = 0; i < shopUIList.Count; i++)
				{
					shopUIList [i].SetActive (true);
					// Refreshes the counters once per shop object shown.
					ToggleShopUI ();
				}
				break;

			case UiSection.Options:
				for (int i = 0; i < optionsList.Count; i++)
				{
					optionsList [i].SetActive (true);
				}
				break;

			case UiSection.Play:
				for (int i = 0; i < playUiList.Count; i++)
				{
					playUiList [i].SetActive (true);
				}
				break;

			case UiSection.Retry:
				for (int i = 0; i < retryList.Count; i++)
				{
					retryList [i].SetActive (true);
				}
				break;

            case UiSection.Pause:
                for (int i = 0; i < pauseList.Count; i++)
                {
                    pauseList[i].SetActive(true);
                }
                break;


            default:
				break;

		}
		UpdateAllUi ();

	}


	public void ToggleMusic ()
	{
		GameManager.instance.musicOn = !GameManager.instance.musicOn;
		if (GameManager.instance.musicOn)
		{
			// 0 dB plays the group at full level and -80 dB, the mixer's lowest setting, silences
			// it; the exposed parameter names must match the mixer.
			GameManager.instance.masterMixer.SetFloat ("MusicVol", 0);
		} else
		{
			GameManager.instance.masterMixer.SetFloat ("MusicVol", -80);
		}
	}

	public void ToggleEffects ()
	{
		GameManager.instance.soundFxOn = !GameManager.instance.soundFxOn;
		if (GameManager.instance.soundFxOn)
		{
			GameManager.instance.masterMixer.SetFloat ("SoundEffectVol", 0);
		} else
		{
			GameManager.instance.masterMixer.SetFloat ("SoundEffectVol", -80);
		}
	}

	public void RunningNumbers (float startNum, float targetNum, Text _text)
	{
		StartCoroutine (RunNumbers (startNum, targetNum, _text));
	}

	/// <summary>
	/// Shows targetNum scaled by elapsed time over one second, so a target of 200 reads 100
	/// halfway; the final lines write the exact target after the loop.
	/// </summary>
	public static IEnumerator RunNumbers (float startNum, float targetNum, Text _text)
	{

		float duration = 1;
		float modifiedNum = startNum;
		for (float t = 0; t < duration; t += Time.deltaTime)
		{
			modifiedNum = targetNum * (t / duration);
			_text.text = Mathf.RoundToInt(modifiedNum).ToString("F0");
			yield return modifiedNum;
		}
		modifiedNum = targetNum;
		_text.text = Mathf.RoundToInt(modifiedNum).ToString("F0");
	}

	public void RunningTotalCarsNumbers (Text _text, Slider _slider, Text amount, Image img)
	{
		StartCoroutine (RunTotalCarsNumbers (_text, _slider, amount, img));
	}

	/// <summary>
	/// Counts from the saved car total up by this run's cars over two seconds, filling the slider
	/// within the current reward tier.
	/// </summary>
	public IEnumerator RunTotalCarsNumbers (Text _text, Slider _slider, Text amount, Image img)
	{
		
		yield return new WaitForSeconds (.05f);
		 
		int startNum = PlayerScript.instance.playerData.totalCars;

		RewardsManager rm = RewardsManager.instance;


		float duration = 2;
		// Starts at the last tier so a total outside every range still has a tier to show.
		int tier = rm.rewardList.Count - 1;

		// Picks the first tier whose range holds the starting total. A tier is paid only once the
		// count goes past its target, so a total on a target is still in that tier. A total past
		// every tier stays in the last one.
		for (int i = 0; i < rm.rewardList.Count; i++)
		{
			if (startNum >= rm.rewardList[i].startingAmount && startNum <= rm.rewardList[i].targetAmount)
			{
				tier = i;
				break;
			}

		}

		for (float t = 0; t <= duration; t += Time.deltaTime)
		{

            if (rm.rewardList[tier].rewardInfo.type == RewardsManager.RewardType.Coin)
            {
                img.sprite = UiManager.instance.coinSprite;
            }
            else
            {
                img.sprite = rm.rewardList[tier].rewardInfo.displaySprite;
            }
			
			// With 30 cars this run and a saved total of 90, halfway through reads 30 × 0.5 + 90 =
			// 105.
			float currentNumber = (GameManager.instance.currentRun.totalCarsThisRun * (t / duration) + startNum);

			// Passing a tier's targetAmount advances to the next tier. Only Coin tiers add coins
			// and play the reward animation; other types just advance. The last tier has no next
			// one, so the count runs on inside it.
			if (currentNumber > rm.rewardList[tier].targetAmount && tier < rm.rewardList.Count - 1)
            {
                if(rm.rewardList[tier].rewardInfo.type == RewardsManager.RewardType.Coin)
                {
                    AnalyticsManager.LogEventInt("reward_tier_unlocked", "reward_tier", tier);
                    rewardImg.sprite = coinSprite;
                    rewardAnim.SetTrigger("Trigger");
                    rewardAnimAmount.text = "X" + rm.rewardList[tier].rewardInfo.amount.ToString();
                    PlayerScript.instance.AddCoins(rm.rewardList[tier].rewardInfo.amount);
                }
				tier++;
			}



			amount.text = "X" + rm.rewardList[tier].rewardInfo.amount;
			_slider.value = (currentNumber - rm.rewardList[tier].startingAmount) / (rm.rewardList[tier].targetAmount - rm.rewardList[tier].startingAmount);
			_text.text = Mathf.RoundToInt (currentNumber).ToString ("F0") + "/" + rm.rewardList[tier].targetAmount;
			yield return currentNumber;
		}
		// The run's cars are added to the saved total only after the count ends, and the run
		// counter is zeroed so a second call adds nothing.
		ps.playerData.totalCars += gm.currentRun.totalCarsThisRun;
		gm.currentRun.totalCarsThisRun = 0;
	}


	#region IAP Buttons

	public void BuyGold1 ()
	{
		IAPManager.instance.BuyGold1 ();
	}

	public void BuyGold2 ()
	{
		IAPManager.instance.BuyGold2 ();
	}

	public void BuyGold3 ()
	{
		IAPManager.instance.BuyGold3 ();
	}

	public void BuyNoAds ()
	{
		IAPManager.instance.BuyNoAds ();
	}
	#endregion

	public void TestDeubg()
	{
	}

}
	

#pragma warning disable
public class MultiKeyDictionary<T1, T2, T3> : Dictionary<T1, Dictionary<T2, T3>> 
{
	/// <summary>
	/// Reading a missing first key adds and returns an empty inner dictionary, so plain reads grow
	/// the outer map; this indexer has no setter.
	/// </summary>
	public Dictionary<T2, T3> this[T1 key]
	{
		get
		{
			if (!ContainsKey (key))
			{
				Add (key, new Dictionary<T2, T3> ());
			}

			TryGetValue (key, out var value);
			return value;
		}
	}

	/// <summary>
	/// Checks both keys without creating anything; an absent first key leaves dicValue null and
	/// gives false.
	/// </summary>
	public bool ContainsKey (T1 key1, T2 key2)
	{
		TryGetValue (key1, out var dicValue);

		if (dicValue == null)
			return false;
		else
			return dicValue.ContainsKey (key2);
	}
}
