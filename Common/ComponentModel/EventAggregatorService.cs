/*
 * Exports a Prism event aggregator under the IEventAggregator contract for MEF composition.
 */
using System.ComponentModel.Composition;
using Microsoft.Practices.Prism.Events;

namespace TelriRa.Common.ComponentModel
{
  [Export(typeof (IEventAggregator))]
  public class EventAggregatorService : EventAggregator
  {
    public EventAggregatorService()
    {
    }
  }
}
