/*
 * Shows a modal dialog listing the given organizations and returns whether the user confirmed it,
 * together with the chosen item. The list is copied once, and an empty list returns at once
 * without showing anything. Otherwise a view and its view model are wired together with an OK
 * command, and then the dialog is awaited.
 */
namespace TelriRa.ValriTec.WarpPlugin.Workspace.Services
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows;
    using TelriRa.ValriTec.WarpPlugin.DialogResults;
    using TelriRa.ValriTec.WarpPlugin.Dtos;
    using TelriRa.ValriTec.WarpPlugin.Extensions;
    using TelriRa.ValriTec.WarpPlugin.Workspace.ViewModels;
    using TelriRa.ValriTec.WarpPlugin.Workspace.Views;
    using TelriRa.AutomationPortal.Api.Commands;

    /// <summary>
    /// Service for selecting a <see cref="OrganizationDto"/>
    /// </summary>
    [Export(typeof(ISelectOrganizationService))]
    public sealed class SelectOrganizationService : ISelectOrganizationService
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SelectOrganizationService"/> class.
        /// </summary>
        [ImportingConstructor]
        public SelectOrganizationService()
        {
        }

        /// <inheritdoc />
        public async Task<SelectOrganizationResult> SelectOrganizationAsync(IEnumerable<OrganizationDto> organizations)
        {
            // The incoming sequence is enumerated only once, and the copy serves both the
            // emptiness check and the view model.
            var org = organizations.ToList();

            if (org.Any() == false)
            {
                // With no organizations the result reports false, and SelectedItem keeps its
                // default.
                return new SelectOrganizationResult
                {
                    DialogResult = false,
                };
            }

            var view = new SelectOrganizationWindowView();
            var viewModel = new SelectOrganizationWindowViewModel(org);
            // OK can run only while the view model reports OkEnabled, and running it sets the
            // view's dialog result to true and closes the view; this is the only place in the
            // method that sets a true result.
            viewModel.OkCommand = new RelayCommand(
                _ => viewModel.OkEnabled,
                _ =>
                {
                    view.DialogResult = true;
                    view.Close();
                });

            view.DataContext = viewModel;
            var viewResult = await view.ShowDialogAsync();

            var dialogOk = viewResult == true; // note that this might also be null something else then true, so equal true is explicitely used here.
            // The selection is returned only on confirmation, and any other outcome yields a null
            // SelectedItem.
            return new SelectOrganizationResult
            {
                DialogResult = dialogOk,
                SelectedItem = dialogOk ? viewModel.SelectedItem : null,
            };
        }
    }
}
