/// <summary>
/// Holds the two tree roots walked for literal/length symbols and distances.
/// </summary>
internal sealed class HuffmanTrees
{
    internal HuffmanNode Literals;
    internal HuffmanNode Distances;
}
