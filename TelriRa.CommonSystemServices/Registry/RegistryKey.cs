/*
 * Immutable pair of a registry subkey path and the name of the value to read under it.
 */
using System;

using JetBrains.Annotations;



namespace TelriRa.CommonSystemServices.Registry
{
    public class RegistryKey
    {
        [NotNull]
        [UsedImplicitly]
        public string Name { get; }

        [CanBeNull]
        [UsedImplicitly]
        public string? ValueName { get; }

        /// <summary>
        /// Whitespace-only names also raise ArgumentNullException; a null valueName is allowed and
        /// selects the key's default unnamed value.
        /// </summary>
        public RegistryKey([NotNull] string name, [CanBeNull] string valueName)
        {
            if (string.IsNullOrWhiteSpace(name))
            { throw new ArgumentNullException(nameof(name)); }

            Name = name;
            ValueName = valueName;
        }
    }
}
