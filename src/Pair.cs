/// <summary>
/// Two values; a struct, so equal pairs are equal (DistinctUntilChanged relies on it).
/// </summary>
public struct Pair<T1, T2>
{
    public readonly T1 left;
    public readonly T2 right;

    public Pair(T1 left, T2 right)
    {
        this.left = left;
        this.right = right;
    }
}
