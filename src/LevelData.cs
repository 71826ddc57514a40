/// <summary>
/// Plain pair of a score and a star count for one level.
/// </summary>
public class LevelData
{
    public int Score;
    public int Stars;
}
