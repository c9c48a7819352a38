/*
 * Supplies DrawingDevice and DrawingPortalObject as extra types to serialization through MEF,
 * building a new two-element array on each read.
 */
namespace TelriRa.DrawingPlugin.Serialization
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using TelriRa.AutomationPortal.Api.Serialization;

    [Export(typeof(IExtraTypesProvider))]
    internal class ExtraTypesProvider : IExtraTypesProvider
    {
        public Type[] ExtraTypes
        {
            get
            {
                return new List<Type>
                {
                    typeof(DrawingDevice),
                    typeof(DrawingPortalObject),
                }.ToArray();
            }
        }
    }
}
