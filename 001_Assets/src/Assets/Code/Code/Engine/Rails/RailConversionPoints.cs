/// <summary>
/// Marked serializable but declares no fields, so it holds no data of its own.
/// </summary>
[System.Serializable]
public class RailConversionPoints
{
}
