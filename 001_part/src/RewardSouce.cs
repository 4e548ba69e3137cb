/// <summary>
/// Lists where a reward came from; Invalid is -1, so AdVideo is 0.
/// </summary>
public enum RewardSouce
{ Invalid = -1
, AdVideo
, CrateKey
, DailyGift
, Facebook
, Festival
, FortuneWheel
, Quest
, Tournament
, Tutorial
}
