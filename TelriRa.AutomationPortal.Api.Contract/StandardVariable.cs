using System;
using System.Globalization;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Portal.Api.Contract
{
    public class StandardVariable : Variable
    {
        public const double DefaultVariableMin = 0;
        public const double DefaultVariableMax = 100;

        private double _gain;
        private double _offset;
        private double _max;
        private double _min;
        private bool _isScalable;
        private string _ioAddress;

        private bool _canConnectToIO;
        private string _contextFullName;
        private double _vmin;
        private double _vmax;
        private double _ioMin;
        private double _ioMax;
        private bool _ioIsInput;

        /// <summary>
        /// Gain 1 and Offset 0 are the neutral values, so a new variable needs no conversion. Min
        /// and Max start at 0, while the IO and variable ranges start at 0..100.
        /// </summary>
        public StandardVariable()
        {
            IOAddress = string.Empty;
            IsScalable = false;
            Min = 0;
            Max = 0;
            Offset = 0;
            Gain = 1;
            IOMin = 0;
            IOMax = DefaultVariableMax;
            VariableMin = 0;
            VariableMax = DefaultVariableMax;
        }

        /// <summary>
        /// Gets or sets the full name of the viewcontext.
        /// </summary>
        [XmlIgnore]
        public string ContextFullName
        {
            get { return _contextFullName; }
            set { _contextFullName = value; }
        }

        [XmlIgnore]
        public override string FullName
        {
            get
            {
                // A child's name is prefixed by its parent's full name, applied recursively. For
                // example, parent "Motor" and name "Speed" give "Motor::Speed".
                if (Parent != null)
                {
                    return $"{Parent.FullName}::{Name}";
                }
                return base.FullName;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance can connect to I/O.
        /// </summary>
        [DataMember]
        public bool CanConnectToIO
        {
            // True exactly when IOAddress is non-empty. There is no setter, so this cannot be set
            // independently.
            get { return !string.IsNullOrEmpty(IOAddress); }
        }
        /// <summary>
        /// Gets or sets the IHMI address.
        /// </summary>
        /// <value>
        /// The IHMI address.
        /// </value>
        [DataMember]
        public virtual string IOAddress
        {
            get { return _ioAddress; }
            set
            {
                // PropertyChanged fires only on a real change. IsScalable, Min, Max, Offset and
                // Gain follow the same rule. The IO range, variable range and IoIsInput setters
                // raise nothing.
                if (_ioAddress != value)
                {
                    _ioAddress = value;
                    FirePropertyChanged(nameof(IOAddress));
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is scalable.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is scalable; otherwise, <c>false</c>.
        /// </value>
        [DataMember]
        public bool IsScalable
        {
            get { return _isScalable; }
            set
            {
                if (_isScalable != value)
                {
                    _isScalable = value;
                    FirePropertyChanged(nameof(IsScalable));
                }
            }
        }

        /// <summary>
        /// Gets or sets the min.
        /// </summary>
        /// <value>
        /// The min.
        /// </value>
        [DataMember]
        public double Min
        {
            get { return _min; }
            set
            {
                if (_min != value)
                {
                    _min = value;
                    FirePropertyChanged(nameof(Min));
                }
            }
        }

        /// <summary>
        /// Gets or sets the max.
        /// </summary>
        /// <value>
        /// The max.
        /// </value>
        [DataMember]
        public double Max
        {
            get { return _max; }
            set
            {
                if (_max != value)
                {
                    _max = value;
                    FirePropertyChanged(nameof(Max));
                }
            }
        }

        /// <summary>
        /// Gets or sets the offset.
        /// </summary>
        /// <value>
        /// The offset.
        /// </value>
        [DataMember]
        public double Offset
        {
            get { return _offset; }
            set
            {
                if (_offset != value)
                {
                    _offset = value;
                    FirePropertyChanged(nameof(Offset));
                }
            }
        }

        /// <summary>
        /// Gets or sets the gain.
        /// </summary>
        /// <value>
        /// The gain.
        /// </value>
        [DataMember]
        public double Gain
        {
            get { return _gain; }
            set
            {
                if (_gain != value)
                {
                    _gain = value;
                    FirePropertyChanged(nameof(Gain));
                }
            }
        }

        /// <summary>
        /// Gets or sets the i o min.
        /// </summary>
        /// <value>
        /// The i o min.
        /// </value>
        [DataMember]
        public double IOMin
        {
            get { return _ioMin; }
            set { _ioMin = value; }
        }

        /// <summary>
        /// Gets or sets the i o max.
        /// </summary>
        /// <value>
        /// The i o max.
        /// </value>
        [DataMember]
        public double IOMax
        {
            get { return _ioMax; }
            set { _ioMax = value; }
        }

        /// <summary>
        /// Gets or sets the v min.
        /// </summary>
        /// <value>
        /// The v min.
        /// </value>
        [DataMember]
        public double VariableMin
        {
            get { return _vmin; }
            set { _vmin = value; }
        }

        /// <summary>
        /// Gets or sets the v max.
        /// </summary>
        /// <value>
        /// The v max.
        /// </value>
        [DataMember]
        public double VariableMax
        {
            get { return _vmax; }
            set { _vmax = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [io is input].
        /// </summary>
        /// <value>
        /// <c>true</c> if [io is input]; otherwise, <c>false</c>.
        /// </value>
        [DataMember]
        public bool IoIsInput
        {
            get { return _ioIsInput; }
            set { _ioIsInput = value; }
        }

        /// <summary>
        /// Gets a value indicating whether [io is digital].
        /// </summary>
        /// <value>
        /// <c>true</c> if [io is digital]; otherwise, <c>false</c>.
        /// </value>
        [XmlIgnore]
        public bool IoIsDigital
        {
            get
            {
                if (!string.IsNullOrEmpty(IOAddress))
                {
                    // This is a case-sensitive substring match anywhere in the address. An address
                    // holding both "_DQ" and "_AQ" counts as both digital and analog.
                    return IOAddress.Contains("_DI") || IOAddress.Contains("_DQ");
                }
                return false;
            }
        }

        /// <summary>
        /// Gets a value indicating whether [io is analog].
        /// </summary>
        /// <value>
        /// <c>true</c> if [io is analog]; otherwise, <c>false</c>.
        /// </value>
        [XmlIgnore]
        public bool IoIsAnalog
        {
            get
            {
                if (!string.IsNullOrEmpty(IOAddress))
                {
                    return IOAddress.Contains("_AI") || IOAddress.Contains("_AQ");
                }
                return false;
            }
        }

        /// <summary>
        /// Does this analog variable have a non-default offset or gain?
        /// </summary>
        public bool HasOffsetGain
        {
            get
            {
                // Digital or unaddressed variables never report offset or gain, even when these
                // are set.
                return IoIsAnalog && (Offset != 0 || Gain != 1);
            }
        }

        /// <summary>
        /// Gets or sets the unit.
        /// </summary>
        /// <value>
        /// The unit.
        /// </value>
        [DataMember]
        public string Unit { get; set; }

        public override System.Collections.Generic.List<StandardVariable> GetAllStandardVariables()
        {
            return new System.Collections.Generic.List<StandardVariable>() { this };
        }

        /// <summary>
        /// Returns the variable declaration strings for the standard variable (.Net versions of the interface).
        /// </summary>
        /// <param name="ioType">Type of the io.</param>
        /// <returns></returns>
        public string GetVariableDeclarationString(string ioType)
        {
            // This is the same test as HasOffsetGain. Invariant culture keeps the decimal point,
            // so a gain of 0.5 prints "0.5", never "0,5".
            bool needsConversion = (Gain != 1 || Offset != 0) && IoIsAnalog;
            string gain = Gain != 1 && IoIsAnalog ? $".HmiBuild::Types.StandardDynamicVariable.IO_CONVERSION.Gain({Gain.ToString(CultureInfo.InvariantCulture)})" : "";
            string offset = Offset != 0 && IoIsAnalog ? $".HmiBuild::Types.StandardDynamicVariable.IO_CONVERSION.Offset({Offset.ToString(CultureInfo.InvariantCulture)})" : "";
            string variableType = string.Empty;
            string conversionHint = string.Empty;
            string type = Type;
            // When converting, the arithmetic side becomes System.Double: the IO side for inputs,
            // the variable side for outputs.
            if (needsConversion)
            {
                if (IoIsInput)
                {
                    ioType = "System.Double";
                }
                else
                {
                    type = "System.Double";
                }
            }
            // The cast text always reads "target = (source);". For example, an input of Type
            // System.Int32 on an ioType of System.Int16 gives "System.Int16 = (System.Int32);".
            if (IoIsInput)
            {
                if (type != ioType)
                {
                    //variable type IO-Type; example: (int) = (short);
                    variableType = ioType + " = (" + type + ");";
                }
            }
            else
            {
                if (type != ioType)
                {
                    variableType = type + " = (" + ioType + ");";
                }
            }
            // AnalogScale is added whenever the types differ, even for digital or unscaled
            // variables.
            if (!string.IsNullOrEmpty(variableType))
            {
                conversionHint += ".HmiBuild::Types.StandardDynamicVariable.IO_CONVERSION.AnalogScale()";
            }
            // Inputs put FullName in the Handler and IOAddress on the second line; outputs swap
            // the two. For example, an input "Motor::Speed" on "X_AI1" with Gain 2, Offset 0 and
            // both types System.Int32 gives "...AnalogScale().Handler(Motor::Speed)System.Double =
            // (System.Int32);...Gain(2);\nX_AI1;".
            if (IoIsInput)
            {
                return string.Format("{5}.Handler({0}){4}{2}{3};\n{1};", FullName, IOAddress, gain, offset, variableType, conversionHint);
            }
            else
            {
                return string.Format("{5}.Handler({0}){4}{2}{3};\n{1};", IOAddress, FullName, gain, offset, variableType, conversionHint);
            }
        }

    }
}
