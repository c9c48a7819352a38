/*
 * Base for struct-like variables that own a list of child variables and keep those children tied
 * to their owner. The list's ListChanged handler sets each added child's Parent and StationNumber,
 * and every list change raises a property-changed notification with an empty name. Setting
 * StationNumber pushes the value down to the current children. GetAllStandardVariables flattens
 * the tree by recursing into each child.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Portal.Api.Contract
{
    public abstract class StructVariableBase : Variable
    {
        private string _stationNumber;
        private BindingList<Variable> _variables;

        protected StructVariableBase()
        {
            _variables = new BindingList<Variable>();
            _variables.ListChanged += VariablesListChanged;
        }

        /// <summary>
        /// Deserialization does not run the constructor, so the list and its handler are recreated
        /// here; without this, VariableArray's setter would add to a null list.
        /// </summary>
        [OnDeserializing]
        private void InitializeVariablesOnDeserializing(StreamingContext context)
        {
            _variables = new BindingList<Variable>();
            _variables.ListChanged += VariablesListChanged;
        }

        [XmlIgnore]
        public override string FullName
        {
            get
            {
                if (Parent != null)
                {
                    // Uses '::' as the separator, so parent S and name X give S::X.
                    return Parent.FullName + "::" + Name;
                }
                return base.FullName;
            }
        }

        public BindingList<Variable> Variables
        {
            get { return _variables; }
        }

        [XmlIgnore]
        [DataMember]
        public Variable[] VariableArray
        {
            get
            {
                return Variables.ToArray();
            }
            set
            {
                // Appends to any existing entries rather than replacing them; each add goes
                // through the ListChanged handler, which sets the child's parent.
                for (var i = 0; i < value.Length; i++)
                    {
                        var v = value[i];
                        Variables.Add(v);
                    }
            }
        }

        [XmlIgnore]
        public override string StationNumber
        {
            get { return _stationNumber; }
            set
            {
                _stationNumber = value;
                foreach (Variable var in Variables)
                {
                    var.StationNumber = value;
                }
            }
        }

        /// <summary>
        /// Gets all standard variables.
        /// </summary>
        /// <returns></returns>
        public override List<StandardVariable> GetAllStandardVariables()
        {
            var retVal = new List<StandardVariable>();
            // Nested structs recurse into their own children, while a StandardVariable contributes
            // itself.
            foreach (Variable var in Variables)
            {
                retVal.AddRange(var.GetAllStandardVariables());
            }

            return retVal;
        }

        private void VariablesListChanged(object sender, ListChangedEventArgs e)
        {
            switch (e.ListChangedType)
            {
                case ListChangedType.ItemAdded:
                    Variable var = _variables[e.NewIndex];
                    var.Parent = this;
                    var.StationNumber = StationNumber;
                    break;
            }
            FirePropertyChanged(string.Empty);
        }
    }
}
