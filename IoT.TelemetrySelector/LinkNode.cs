/// <summary>
/// Holds a flag, a 16-bit weight, and left and right links to other nodes.
/// </summary>
internal sealed class LinkNode
{
    internal bool Flag;
    internal ushort Weight;
    internal LinkNode Left;
    internal LinkNode Right;
}
