/// <summary>
/// Holds a root node and a current node of a binary tree built from BitTreeNode, plus a static
/// lookup that turns a few integer codes into fixed negative values.
/// </summary>
internal sealed class BitTree
{
    internal BitTreeNode Root;
    internal BitTreeNode Current;

    public BitTree()
    {
    }

    /// <summary>
    /// Each of the eight listed codes maps to its own negative value; every other code, negative
    /// ones included, falls to the default and yields -1.
    /// </summary>
    internal static int MapCode(int code)
    {
        switch (code)
        {
            case 122:
                return -243;
            case 123:
                return -252;
            case 124:
                return -251;
            case 128:
                return -241;
            case 131:
                return -19;
            case 136:
                return -244;
            case 138:
                return -22;
            case 142:
                return -246;
            default:
                return -1;
        }
    }
}
