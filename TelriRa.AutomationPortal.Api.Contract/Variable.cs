/*
 * Variable is a base data model for named variables, serializable both as a data contract and as
 * XML, with change notification. Most setters raise PropertyChanged only when the value actually
 * changes. Variables chain through Parent to build a dotted FullAddress. Binding a
 * SolutionProperty keeps Name in step with that property's Value and records its name. Copies are
 * made by an XML serialize/deserialize round trip.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Portal.Api.Contract
{
    /// <summary>
    /// The KnownType attributes let the data contract serializer accept these four subclasses
    /// wherever a Variable is declared.
    /// </summary>
    [DataContract]
    [KnownType(typeof(StructVariable))]
    [KnownType(typeof(StandardVariable))]
    [KnownType(typeof(ArrayVariable))]
    [KnownType(typeof(StructArrayVariable))]
    public class Variable : INotifyPropertyChanged, ICloneable
    {
        private string id;
        private string name;
        private ISolutionProperty solutionProperty;
        private bool ix;
        private bool ixAlwaysActive;
        private string type;
        private string comment;
        private string solutionPropertyReferenceName;
        private string initialValue;
        private string address;
        private bool isConstant;
        private Variable parent;
        private string stationNumber;

        [DataMember]
        public string Id
        {
            get => id;
            set
            {
                // This equality guard, repeated in the other notifying setters, makes assigning
                // the same value silent, so listeners see only real changes.
                if (id == value)
                {
                    return;
                }

                id = value;

                FirePropertyChanged(nameof(Id));
            }
        }

        [DataMember]
        public string Name
        {
            get => name;
            set
            {
                if (name == value)
                {
                    return;
                }

                name = value;

                FirePropertyChanged(nameof(Name));
            }
        }

        [XmlIgnore]
        public virtual string FullName => Name;

        [XmlIgnore]
        public string FullAddress => Parent == null ? Address : Parent.FullAddress + (@".") + Address;

        [XmlIgnore]
        public string Address
        {
            // With no explicit address, this falls back to Name. Assigning null restores the
            // fallback.
            get => address ?? Name;
            set => address = value;
        }

        [DataMember]
        public bool IsConstant
        {
            get => isConstant;
            // Unlike most setters here, IsConstant and InitialValue raise no PropertyChanged.
            set => isConstant = value;
        }

        [DataMember]
        public virtual bool Ix
        {
            get => ix;
            set
            {
                if (ix == value)
                {
                    return;
                }

                ix = value;

                FirePropertyChanged(nameof(Ix));
            }
        }

        [DataMember]
        public bool IxAlwaysActive
        {
            get => ixAlwaysActive;
            set
            {
                if (ixAlwaysActive == value)
                {
                    return;
                }

                ixAlwaysActive = value;

                FirePropertyChanged(nameof(IxAlwaysActive));
            }
        }

        [DataMember]
        public string Type
        {
            get => type;
            set
            {
                if (type == value)
                {
                    return;
                }

                type = value;
                FirePropertyChanged(nameof(Type));
            }
        }

        [DataMember]
        public string Comment
        {
            get => comment;
            set
            {
                if (comment == value)
                {
                    return;
                }

                comment = value;
                FirePropertyChanged(nameof(Comment));
            }
        }

        [DataMember]
        public string SolutionPropertyReferenceName
        {
            get => solutionPropertyReferenceName;
            set
            {
                if (solutionPropertyReferenceName == value)
                {
                    return;
                }

                solutionPropertyReferenceName = value;
                FirePropertyChanged(nameof(SolutionPropertyReferenceName));
            }
        }

        [DataMember]
        public string InitialValue { get => initialValue; set => initialValue = value; }

        [XmlIgnore]
        public ISolutionProperty SolutionProperty
        {
            get => solutionProperty;
            // The handler is removed from the old property before the new one is attached, so a
            // replaced property no longer renames this variable. Assigning null detaches it and
            // clears the reference name.
            set
            {
                if (solutionProperty is not null)
                {
                    solutionProperty.PropertyChanged -= SolutionProperty_PropertyChanged;
                }

                solutionProperty = value;
                if (solutionProperty is not null)
                {
                    solutionProperty.PropertyChanged += SolutionProperty_PropertyChanged;
                }

                // This goes through the property setter, so listeners also get a
                // SolutionPropertyReferenceName change.
                SolutionPropertyReferenceName = value?.Name;
            }
        }

        [XmlIgnore]
        public Variable Parent { get => parent; set => parent = value; }

        [XmlIgnore]
        public virtual string StationNumber { get => stationNumber; set => stationNumber = value; }

        public event PropertyChangedEventHandler PropertyChanged;

        public Variable()
        {
            // Every new instance gets a fresh Guid, and its strings start empty rather than null.
            // XML deserialization also runs this constructor and then overwrites Id with the
            // stored value.
            Id = Guid.NewGuid().ToString();
            Name = string.Empty;
            Ix = false;
            Type = string.Empty;
            Comment = string.Empty;
        }

        public virtual List<StandardVariable> GetAllStandardVariables()
        {
            return new List<StandardVariable>();
        }

        private void SolutionProperty_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only changes to Value rename the variable. Going through the Name setter passes the
            // change on to this variable's own listeners.
            if (e.PropertyName == nameof(ISolutionProperty.Value))
            {
                Name = solutionProperty.Value;
            }
        }

        protected void FirePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// This is an explicit interface implementation, so callers must cast to ICloneable. The
        /// copy holds only XML-serialized members: Parent, SolutionProperty, Address and
        /// StationNumber are XmlIgnore and are lost, event subscribers are not copied, and Id is
        /// carried over unchanged.
        /// </summary>
        object ICloneable.Clone()
        {
            using MemoryStream memoryStream = new MemoryStream();
            XmlSerializer serializer = new XmlSerializer(
                typeof(Variable),
                new[]
                {
                    typeof(StructVariable),
                    typeof(StandardVariable),
                    typeof(StructArrayVariable),
                    typeof(ArrayVariable),
                });
            serializer.Serialize(memoryStream, this);
            // The stream is rewound after writing so that deserialization reads from the start,
            // not from the end.
            memoryStream.Position = 0;
            return serializer.Deserialize(memoryStream);
        }
    }
}
