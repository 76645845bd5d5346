/// <summary>
/// The player's saved top score, which DataManager loads and stores.
/// </summary>
public class PlayerData
{
    public int TopScore;
}
