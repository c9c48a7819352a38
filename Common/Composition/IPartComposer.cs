namespace TelriRa.Common.Composition
{
  /// <summary>
  /// Composes a part (fills its imports) from the application's container.
  /// </summary>
  public interface IPartComposer
  {
    /// <summary>
    /// The part is filled in place; nothing new is returned.
    /// </summary>
    void Compose(object part);
  }
}
