using UnityEngine;

/// <summary>
/// One achievement's stage and progress values, stored as plain fields.
/// </summary>
public class UserAchievement
{
    public int AchievementId;	// ID
    public int CurStage;		// 当前阶段
    public int RewardedStage;	// 已领取阶段
    public int CurProgress;		// 完成度 
}
