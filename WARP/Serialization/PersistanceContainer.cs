using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace TelriRa.AutomationPortal.Serialization
{
    public abstract class PersistanceContainer<T> : List<object> where T : class
    {
        ///<summary>Initializes a new instance of PersistanceContainer</summary>
        public PersistanceContainer() { }
        ///<summary>Initializes a new instance of PersistanceContainer</summary>
        public PersistanceContainer(IEnumerable<T> objects) : base(objects) { }

        /// <summary>
        /// Returns only the elements that are T, in list order; other objects and nulls are left
        /// out.
        /// </summary>
        public T[] ToOriginalArray()
        {
            return this.OfType<T>().ToArray();
        }
    }
}
