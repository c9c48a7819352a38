/*
 * List of Interactivity triggers that StyleInteractivity clones onto each styled element.
 */
using System.Collections.Generic;
using System.Windows.Interactivity;

namespace TelriRa.Common.Behaviors
{
    public class StyleTriggers : List<TriggerBase>
    {
    }
}
