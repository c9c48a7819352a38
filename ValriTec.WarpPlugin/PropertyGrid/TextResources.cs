/*
 * Holds string constants that serve as keys for property grid categories, display names and
 * descriptions; each value is "PropertyGrid_", then the kind (Category, DisplayName or
 * Description), an underscore and the subject.
 */
namespace TelriRa.ValriTec.WarpPlugin.PropertyGrid
{
    public static class TextResources
    {
        /// <summary>
        /// Because these are const, their values are copied into each compiled caller, so changing
        /// a value means rebuilding every assembly that uses it.
        /// </summary>
        public const string CategoryIdentification = "PropertyGrid_Category_Identification";
        public const string CategoryGeneral = "PropertyGrid_Category_General";
        public const string CategoryInfo = "PropertyGrid_Category_Info";
        public const string CategoryAuthorization = "PropertyGrid_Category_Authorization";
        public const string DisplayNameCloudName = "PropertyGrid_DisplayName_CloudName";
        public const string DisplayNameApiUrl = "PropertyGrid_DisplayName_ApiUrl";
        public const string DisplayNameOrganization = "PropertyGrid_DisplayName_Organization";
        public const string DisplayNameUserLoginDisplayName = "PropertyGrid_DisplayName_UserLoginDisplayName";
        public const string DisplayNameDeviceName = "PropertyGrid_DisplayName_DeviceName";
        public const string DisplayNameDeviceVersion = "PropertyGrid_DisplayName_DeviceVersion";
        public const string DisplayNameSsoConfigResource = "PropertyGrid_DisplayName_SsoConfigResource";
        public const string DisplayNameSsoConfigClientId = "PropertyGrid_DisplayName_SsoConfigClientId";

        /// <summary>
        /// Descriptions exist for only five subjects; ApiUrl and the two SsoConfig entries have
        /// display names but no description key.
        /// </summary>
        public const string DescriptionCloudName = "PropertyGrid_Description_CloudName";
        public const string DescriptionOrganization = "PropertyGrid_Description_Organization";
        public const string DescriptionUserLoginDisplayName = "PropertyGrid_Description_UserLoginDisplayName";
        public const string DescriptionDeviceName = "PropertyGrid_Description_DeviceName";
        public const string DescriptionDeviceVersion = "PropertyGrid_Description_DeviceVersion";
    }
}
