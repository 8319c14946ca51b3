using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The lose screen: counts up the run's score and the car-reward bar when it opens.
/// </summary>
public class LoseScreenScript : MonoBehaviour
{
    public static LoseScreenScript instance;

    public GameObject doubleCoinsBtnGo;
    public GameObject tutOverlay;
    public GameObject continiueBtn;

    public Text scoreText;
    public Text totalCarsText;
    public Slider rewardSlider;
    public Text rewardAmountText;
    public Image rewardImage;

    void Awake()
    {
        if (instance == null) instance = this;
        else
        {
            Debug.Log("Found another lose screen, destroying the one on : " + gameObject.name);
            Destroy(this);
        }
    }

    void OnEnable()
    {
        UiManager.instance.RunningNumbers(0, GameManager.instance.currentRun.score, scoreText);
        UiManager.instance.RunningTotalCarsNumbers(totalCarsText, rewardSlider, rewardAmountText, rewardImage);

        // Tutorial part two starts on the lose screen of the run after part one.
        TutorialManager tm = TutorialManager.instance;
        if (tm.partOneDone && !tm.partTwoDone)
        {
            tm.HandleTutorial(6);
        }
    }
}
