/*
 * Wraps a caller-supplied composition delegate behind IPartComposer, and asserts that neither the
 * delegate nor any part passed to Compose is null.
 */
using TelriRa.CommonSystemServices.Assertion;
using System;

namespace TelriRa.Common.Composition
{
  public class PartComposer : IPartComposer
  {
    private readonly Action<object> m_Compose;

    public PartComposer(Action<object> compose)
    {
      Assert.IsNotNull(compose, "compose must not be null");

      this.m_Compose = compose;
    }

    public void Compose(object part)
    {
      Assert.IsNotNull(part, "Part must not be null.");
      this.m_Compose(part);
    }
  }
}
