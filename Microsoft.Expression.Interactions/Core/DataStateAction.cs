using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Interactivity;

namespace Microsoft.Expression.Interactivity.Core
{
    /// <summary>
    /// This action changes states based on the value of a databound Value versus a base test Value..
    /// </summary>
    public class DataStateAction : TargetedTriggerAction<FrameworkElement>
    {
        /// <summary>
        /// The current data value.
        /// </summary>
        public static readonly DependencyProperty BindingProperty =
            DependencyProperty.Register("Binding", typeof(object), typeof(DataStateAction));

        /// <summary>
        /// The test value that the current data value is compared to.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(object), typeof(DataStateAction));

        /// <summary>
        /// The state to go to if the Data and Value properties are equal.
        /// </summary>
        public static readonly DependencyProperty TrueStateProperty =
            DependencyProperty.Register("TrueState", typeof(string), typeof(DataStateAction));

        /// <summary>
        /// The state to go to if the Data and Value properties are not equal.
        /// </summary>
        public static readonly DependencyProperty FalseStateProperty =
            DependencyProperty.Register("FalseState", typeof(string), typeof(DataStateAction));

        /// <summary>
        /// The UseTransitions indicates whether or not to use visual state
        /// transitions when calling GoToState.
        /// </summary>
        public static readonly DependencyProperty UseTransitionsProperty =
            DependencyProperty.Register("UseTransitions", typeof(bool), typeof(DataStateAction), new PropertyMetadata(true));

        /// <summary>
        /// The data source. For example {Binding SelectedItem, ElementName=MyListBox}.
        /// </summary>
        public object Binding
        {
            get
            {
                return GetValue(BindingProperty);
            }
            set
            {
                SetValue(BindingProperty, value);
            }
        }

        /// <summary>
        /// The value to compare with the data source.
        /// </summary>
        public object Value
        {
            get
            {
                return GetValue(ValueProperty);
            }
            set
            {
                SetValue(ValueProperty, value);
            }
        }

        /// <summary>
        /// The name of the state to go to if the data and value properties are equal.
        /// </summary>
        public string TrueState
        {
            get
            {
                return GetValue(TrueStateProperty) as string;
            }
            set
            {
                SetValue(TrueStateProperty, value);
            }
        }

        /// <summary>
        /// The name of the state to go to if the data and value properties are not equal.
        /// </summary>
        public string FalseState
        {
            get
            {
                return GetValue(FalseStateProperty) as string;
            }
            set
            {
                SetValue(FalseStateProperty, value);
            }
        }

        /// <summary>
        /// If true, then the UseTransitions will cause the control to use VisualStateManager
        /// transitions when changing states. The default value is true.
        /// </summary>
        public bool UseTransitions
        {
            get
            {
                return (bool)GetValue(UseTransitionsProperty);
            }
            set
            {
                SetValue(UseTransitionsProperty, value);
            }
        }

        /// <summary>
        /// Evaluate data and go to the flag's corresponding state.
        /// </summary>
        protected override void Invoke(object parameter)
        {
            // While the action is not attached, invoking it does nothing, not even validation.
            if (AssociatedObject != null)
            {
                // Both names are checked before comparing, so an unknown name throws
                // ArgumentException even when the other branch would be taken. Null or empty names
                // pass and make GoToState do nothing.
                ValidateState(TrueState);
                ValidateState(FalseState);

                // Determine whether these conditions are met.
                bool conditionsAreMet = AreEqual(Binding, Value);

                // Determine which state to browse to from this.
                string desiredState = conditionsAreMet ? TrueState : FalseState;

                // The state is set on Target, the same element whose groups ValidateState
                // searched.
                VisualStateUtilities.GoToState(Target, desiredState, UseTransitions);
            }
        }

        /// <summary>
        /// When the types differ, right is converted to left's type before comparing. For example,
        /// Binding holding the int 5 and Value holding the XAML string "5" go through
        /// Int32Converter, become 5 and 5, and are equal. If no converter accepts right's type, the
        /// raw values are compared and are usually unequal.
        /// </summary>
        private static bool AreEqual(object left, object right)
        {
            if (left != null && right != null && left.GetType() != right.GetType())
            {
                TypeConverter converter = TypeDescriptor.GetConverter(left.GetType());
                if (converter != null && converter.CanConvertFrom(right.GetType()))
                {
                    try
                    {
                        // The invariant culture makes a text value such as "1.5" parse the same
                        // way whatever the UI culture is.
                        right = converter.ConvertFrom(null, CultureInfo.InvariantCulture, right);
                    }
                    catch (Exception)
                    {
                        // A value that cannot be converted counts as unequal, so FalseState is
                        // chosen rather than an exception escaping.
                        return false;
                    }
                }
            }
            return Object.Equals(left, right);
        }

        private void ValidateState(string stateName)
        {
            if (AssociatedObject != null && !string.IsNullOrEmpty(stateName))
            {
                // The name match is ordinal and case-sensitive, across every state group of the
                // target.
                bool stateNameFound = VisualStates.FirstOrDefault(vs => vs.Name == stateName) != null;

                if (!stateNameFound)
                {
                    throw new ArgumentException(String.Format(Properties.Resources.ElementStateValueChanged_StateNameNotFoundTargetFormat, stateName, Target.GetType()));
                }
            }
        }

        private IEnumerable<VisualState> VisualStates
        {
            get
            {
                // These are the same groups that VisualStateUtilities.GoToState looks in. Without
                // a Target the list is empty, so every non-empty state name fails validation.
                return this.Target != null
                    ? VisualStateUtilities.GetVisualStateGroups(Target).Cast<VisualStateGroup>().SelectMany(vsg => vsg.States.Cast<VisualState>()) : Enumerable.Empty<VisualState>();
            }
        }
    }
}
