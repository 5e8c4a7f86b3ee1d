/// <summary>
/// The stages one round of a course may play (CourseSetting).
/// </summary>
[System.Serializable]
public class StageGroup
{
    public int[] stageIds;
}
