using System;
using _3S.CoDeSys.VarDeclObject;

namespace TelriRa.CoDeSysPlugin
{
    /// <summary>
    /// Variable declaration
    /// </summary>
    [CLSCompliant(false)]
    public class VarDeclaration : IVarDeclaration
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public VarDeclaration()
        {
            // Every instance gets the raw enum value 7, and with no setter it cannot be changed
            // afterwards.
            Scope = (VarDeclarationScope)7;
            // These strings start empty rather than null. InitValue and Address are not set here
            // and start as null.
            Name = string.Empty;
            Type = string.Empty;
            Comment = string.Empty;
        }

        /// <summary>
        /// VarDeclarationScope
        /// </summary>
        public VarDeclarationScope Scope { get; }

        /// <summary>
        /// Name
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Type
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// InitValue
        /// </summary>
        public string InitValue { get; set; }

        /// <summary>
        /// Address as string.
        /// </summary>
        public string Address { get; private set; }

        /// <summary>
        /// Comment
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// VarDeclarationFlags
        /// </summary>
        public VarDeclarationFlags Flags { get; set; }
    }
}
