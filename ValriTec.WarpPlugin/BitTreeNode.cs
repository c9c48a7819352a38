/// <summary>
/// Tree node holding a leaf flag, a 16-bit symbol and two child links.
/// </summary>
internal sealed class BitTreeNode
{
    internal bool IsLeaf;
    internal ushort Symbol;
    internal BitTreeNode Zero;
    internal BitTreeNode One;

    public BitTreeNode()
    {
    }
}
