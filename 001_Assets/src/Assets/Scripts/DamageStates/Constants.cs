/// <summary>
/// Animation class names for an attack and two kinds of hit reaction.
/// </summary>
public static class Constants
{
	public static class AnimationClassName
	{
		public const string ATTACK = "Attack";
		public const string REACT_ONE_HIT = "ReactOneHit";
		public const string REACT_ONE_SHOT = "ReactOneShot";
	}
}
