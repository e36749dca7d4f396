/// <summary>
/// A mutable holder of two values of any types, named left and right.
/// </summary>
public class Pair<TLeft, TRight>
{
    public TLeft left;
    public TRight right;
}
