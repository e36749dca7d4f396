/// <summary>
/// Holds animation names as compile-time string constants, such as the attack.
/// </summary>
public static class AnimationNames
{
	public const string ATTACK = "Attack";
}
