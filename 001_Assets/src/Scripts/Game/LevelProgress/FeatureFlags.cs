/// <summary>
/// The features that are switched on in this build.
/// </summary>
public static class FeatureFlags
{
    public static bool UnlockIncentiveEnabled()
    {
        return false;
    }
}
