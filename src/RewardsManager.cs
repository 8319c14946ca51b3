using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The car-count tiers of the lose screen's reward bar.
/// </summary>
public class RewardsManager : MonoBehaviour
{
    public static RewardsManager instance;

    // A Milestone tier only advances the bar: its sprite is shown and it pays no coins.
    public enum RewardType { Coin, Milestone }

    [System.Serializable]
    public class RewardInfo
    {
        public RewardType type;
        public Sprite displaySprite;
        public int amount;
    }

    [System.Serializable]
    public class RewardTier
    {
        public int startingAmount;
        public int targetAmount;
        public RewardInfo rewardInfo;
    }

    public List<RewardTier> rewardList;

    void Awake()
    {
        if (instance == null) instance = this;
        else
        {
            Debug.Log("Found another Rewards Manager, destroying the one on : " + gameObject.name);
            Destroy(this);
        }
    }
}
