/*
 * Handles deletion for one supported type, providing confirmation details for an object and
 * deleting it.
 */
using System;

namespace TelriRa.AutomationPortal.Workspace.Delete
{
    public interface IDeleteWorkspaceObjects
    {
        Type SupportedType { get; }

        IDeleteConfirmationInformation ProvideDeleteConfirmation(object objectToBeDeleted);

        void Delete(object objectToBeDeleted);
    }
}
