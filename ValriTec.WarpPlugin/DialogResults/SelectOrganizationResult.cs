/*
 * Holds the organization picked in a selection dialog together with the dialog's boolean result.
 */
using TelriRa.ValriTec.WarpPlugin.Dtos;

namespace TelriRa.ValriTec.WarpPlugin.DialogResults
{
    public class SelectOrganizationResult
    {
        public OrganizationDto SelectedItem { get; set; }

        public bool DialogResult { get; set; }
    }
}
