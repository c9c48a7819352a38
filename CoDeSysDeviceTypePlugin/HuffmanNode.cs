/// <summary>
/// Decoding-tree node; leaves carry a symbol in Value, inner nodes have children.
/// </summary>
internal sealed class HuffmanNode
{
    internal bool IsLeaf;
    internal ushort Value;
    internal HuffmanNode Left;
    internal HuffmanNode Right;
}
