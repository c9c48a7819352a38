/// <summary>
/// Groups two LinkNode references as one object, held in First and Second.
/// </summary>
internal sealed class NodePair
{
    internal LinkNode First;
    internal LinkNode Second;
}
