using System;

namespace TelriRa.AutomationPortal.Api.AssociatedObject
{
    /// <summary>
    /// The Id is settable, so implementers must allow it to be assigned, for example while being
    /// read back from storage.
    /// </summary>
    public interface IIdentifiable
    {
        Guid Id { get; set; }
    }

    public interface IAssociatedObjectService
    {
        /// <summary>
        /// The class constraint rules out value types as the requested service.
        /// </summary>
        TService GetAssociated<TService>(IIdentifiable context) where TService : class;
    }

    public interface IAssociatedObjectFactory
    {
        Type ServiceType { get; }

        /// <summary>
        /// A factory for a string might return a 'StringWrapper'
        /// and in the case hat string implements INotifyPropertyChanged,
        /// you can return a 'StringWrapper' for any object that implements
        /// INotifyPropertyChanged.
        /// </summary>
        bool ImplementOnBehalfOf(Type sourceType);

        /// <summary>
        /// The source object's Id is available to the factory when it builds the associated object.
        /// </summary>
        object CreateAssociatedObject(IIdentifiable sourceObject);
    }
}
