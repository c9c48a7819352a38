using System;
using System.ComponentModel.Composition;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Serialization;
using TelriRa.CommonSystemServices.Assertion;
using Portal.Api.Contract;

namespace TelriRa.AutomationPortal.Api.Connection.Private.Serialization
{
    /// <summary>
    /// Provides the Type[] of the classes used during serialization for the ConnectionCommunicator
    /// </summary>
    [Export(typeof(IExtraTypesProvider))]
    internal class ExtraTypesProvider : IExtraTypesProvider
    {
        /// <summary>
        /// Gets the Type[] of the classes used during serialization.
        /// </summary>
        /// <value>
        /// The Type[] of the classes used during serialization.
        /// </value>
        public Type[] ExtraTypes
        {
            // A new array is built on every read, so a caller that changes it does not affect
            // other callers. A type that is stored through a base-class member must be listed here
            // to be serialized, as HmiProtocolTarget is for ProtocolTarget.
            get
            {
                return new[]
                {
                    typeof (EthernetPort), typeof (SerialPort),typeof(EthernetConnectionObject),typeof(SerialConnectionObject),
                    typeof(VariableType), typeof(StandardVariableType), typeof(ArrayVariableType), typeof(StructArrayVariableType),
                    typeof(StructVariableType), typeof(Variable), typeof(StructVariable), typeof(StandardVariable),
                    typeof(ArrayVariable), typeof(StructArrayVariable),
                    typeof(DevDescFile), typeof(CodesysLibraryFile),typeof(HmiProtocolTarget)
                };
            }
        }
    }
}
