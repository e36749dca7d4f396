/// <summary>
/// Carries the foundation id that the tower-select screen is opened for.
/// </summary>
public class TowerSelectContextData
{
    public int towerFoundationId;

    public TowerSelectContextData(int towerFoundationId)
    {
        this.towerFoundationId = towerFoundationId;
    }
}
