/// <summary>
/// Pairs an achievement key with its Google and Game Center ids and a step count.
/// </summary>
public class AchievementTemplate
{
    public string Key;
    public string GoogleId;
    public string GameCenterId;
    public int StepCount;
}
