/// <summary>
/// Holds one global flag, off by default, for other code to read.
/// </summary>
public static class Cheats {
#pragma warning disable 0162
  public static bool cheat = false;
 #pragma warning restore 0162
}
