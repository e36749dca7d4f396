/// <summary>
/// The strings the obfuscator took out of AndroidAccountLogin, by their ids.
/// </summary>
internal static class StringTable
{
    public static string Get(int id)
    {
        switch (id)
        {
            case 32332: return "com.unity3d.player.UnityPlayer";
            case 32367: return "currentActivity";
            case 39965: return "android.accounts.AccountManager";
            case 39997: return "get";
            case 39985: return "getAccountsByType";
            case 40007: return "com.google";
            case 25313: return "name";
            case 39941: return "Android";
            default: return string.Empty;
        }
    }
}
