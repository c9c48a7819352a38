using System;

namespace JetBrains.Annotations
{
    /// <summary>
    /// Specify whether and how a method, a property, an event or a type will be used by ReSharper unused symbol analysis.
    /// </summary>
    [Flags]
    public enum ImplicitUseKindFlags
    {
        /// <summary>
        /// Combines the first three flags: 1 | 2 | 4 = 7. InstantiatedNoFixedConstructorSignature
        /// (8) is not part of the default.
        /// </summary>
        Default = Access | Assign | InstantiatedWithFixedConstructorSignature,
        /// <summary>Symbol is explicitly marked for export</summary>
        Access = 1,
        /// <summary>Symbol is assigned to wiht the context of this project or other projects</summary>
        Assign = 2,
        InstantiatedWithFixedConstructorSignature = 4,
        /// <summary>Class is instantiated by a marked constructor with the context of another project</summary>
        InstantiatedNoFixedConstructorSignature = 8
    }

    [Flags]
    public enum ImplicitUseTargetFlags
    {
        Default = Itself,
        Itself = 1,
        Members = 2,
        /// <summary>
        /// Itself | Members = 1 | 2 = 3.
        /// </summary>
        WithMembers = Itself | Members
    }
}
