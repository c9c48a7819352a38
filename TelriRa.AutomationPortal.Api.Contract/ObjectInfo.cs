using System;

namespace Portal.Api.Contract
{
    /// <summary>
    /// Every field is part of the serialized form, including fields of derived types.
    /// </summary>
    [Serializable]
    public class ObjectInfo
    {
        public ObjectInfo()
        {
            // Objects are shared by default until a caller clears the flag.
            Shared = true;
        }

        /// <summary>
        /// The name of the object (of all derived classes) including the path of the file where it is defined.
        /// Cannot be empty.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// CoDeSys: The path of the CoDeSys project where the object is defined.
        /// May be empty.
        /// </summary>
        public string ProjectPath { get; set; }

        /// <summary>
        /// TBD: The relative path of the object in the file structure.
        /// May be empty.
        /// </summary>
        public string RelativePath { get; set; }

        /// <summary>
        /// TBD: <b>true</b> if a shared object shall be generated.
        /// </summary>
        public bool Shared { get; set; }

        /// <summary>
        /// The type of the object.
        /// May be empty.
        /// </summary>
        public virtual string Type
        {
            // Derived types override this; the base always reports the literal "Object".
            get { return "Object"; }
        }

        /// <summary>
        /// The image source which is used for UI representation.
        /// May be empty.
        /// </summary>
        public virtual string ImageSource
        {
            // The base returns an empty string rather than null, so callers need no null check.
            get { return string.Empty; }
        }
    }
}
