/*
 * Describes one level's number, experience value and reward. Through IRewardItem it presents the
 * reward as a coin grant whose quantity is the constructor's reward value.
 */
using Solmevio.Persistency;

[System.Diagnostics.DebuggerDisplayAttribute("lv.{m_iLevelId}, Exp = {m_iExperience}, Reward = {m_iReward}")]
public class LevelData : IRewardItem {
    protected int m_iLevelId;
    protected int m_iExperience;
    protected int m_iReward;

    public LevelData(int iLevelId, int iExperience, int iReward) {
        this.m_iLevelId = iLevelId;
        this.m_iExperience = iExperience;
        this.m_iReward = iReward;
    }

    // Inherited from IRewardItem.
    public ITEM_TYPE GetRewardType() {
        return ITEM_TYPE.Coin;
    }

    public string GetRewardName() {
        return "coin";
    }

    public int GetRewardQuantity() {
        return m_iReward;
    }

    public int GetLevel() {
        return m_iLevelId;
    }

    public int GetExperience() {
        return m_iExperience;
    }
}
