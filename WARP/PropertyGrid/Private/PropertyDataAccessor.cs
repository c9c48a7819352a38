/*
 * Adapts one solution Property, which holds its value as text, to the Actipro property grid's
 * accessor contract. Name, display name, category, description, read-only flag and value template
 * key are read from the Property, with the display name falling back to Name and the template key
 * falling back to the base default. When the Property has any Values, the grid is limited to those
 * entries' names as its standard values. A write stores the value's string form only when it
 * differs and then tells the owner, so the owner hears only of real changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ActiproSoftware.Windows.Controls.PropertyGrid.Primitives;
using TelriRa.AutomationPortal.Api.AutomationSolution;

namespace TelriRa.AutomationPortal.PropertyGrid.Private
{
    /// <summary>
    /// The accessor cannot be reset, has no target object, is never merged across a multi-selection
    /// and never reports itself as modified.
    /// </summary>
    public class PropertyDataAccessor : CachedPropertyDataAccessorBase
    {
        /// <summary>
        /// The wrapped Property; each grid-facing member reads from it, and the value setter writes
        /// to it.
        /// </summary>
        private readonly Property m_Property;
        /// <summary>
        /// Optional owner that is told about changed values; when it is null, writes still update
        /// the Property but nobody is notified.
        /// </summary>
        private readonly IPropertyOwner m_Owner;

        public PropertyDataAccessor(Property property, IPropertyOwner owner)
        {
            m_Property = property;
            m_Owner = owner;
        }

        /// <inheritdoc />
        public override void Reset()
        {
        }

        /// <inheritdoc />
        public override bool CanReset => false;
        /// <inheritdoc />
        public override object Target => null;

        /// <inheritdoc />
        protected override bool IsLimitedToStandardValuesInternal => m_Property.Values.Any();

        /// <inheritdoc />
        protected override IEnumerable<string> StandardValuesAsStringsInternal => m_Property.Values.Select(ev => ev.Name);

        /// <inheritdoc />
        protected override IEnumerable StandardValuesInternal => m_Property.Values.Select(ev => ev.Name);

        /// <inheritdoc />
        protected override bool IsMergableInternal => false;

        /// <inheritdoc />
        protected override bool IsModifiedInternal => false;

        /// <inheritdoc />
        protected override bool IsReadOnlyInternal => m_Property.IsReadOnly;

        /// <inheritdoc />
        protected override object ValueInternal
        {
            get => m_Property.Value;
            set
            {
                // Comparing string forms means picking "On" while Value is already "On" returns
                // here, with no write and no owner call.
                if (m_Property.Value == value.ToString())
                {
                    return;
                }

                // The Property only holds text, so any value from an editor is stored through
                // ToString, which matches the string value type the accessor reports.
                m_Property.Value = value.ToString();

                if (m_Owner != null)
                {
                    // This call comes after the new value is stored, so the owner sees the updated
                    // Value when it handles the change.
                    m_Owner.PropertyValueChanged(m_Property);
                }

            }
        }

        /// <inheritdoc />
        protected override string ValueNameInternal => m_Property.Name;

        /// <inheritdoc />
        protected override Type ValueTypeInternal => typeof(string);

        /// <inheritdoc />
        protected override string DescriptionInternal => m_Property.Description;

        /// <inheritdoc />
        protected override string DisplayNameInternal => m_Property.DisplayName ?? m_Property.Name;

        /// <inheritdoc />
        protected override string CategoryInternal => m_Property.Category;

        /// <inheritdoc />
        public override object ValueTemplateKey => m_Property.ValueTemplateKey ?? base.ValueTemplateKey;

    }
}
