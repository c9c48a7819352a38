namespace TelriRa.ValriTec.WarpPlugin.Texts {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class PluginTexts {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal PluginTexts() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("TelriRa.ValriTec.WarpPlugin", typeof(PluginTexts).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string AddTagsContextMenuItemHeader {
            get {
                return ResourceManager.GetString("AddTagsContextMenuItemHeader", resourceCulture);
            }
        }
        
        public static string AddTagsErrorHeader {
            get {
                return ResourceManager.GetString("AddTagsErrorHeader", resourceCulture);
            }
        }
        
        public static string AddTagsProgress {
            get {
                return ResourceManager.GetString("AddTagsProgress", resourceCulture);
            }
        }
        
        public static string CancelButton {
            get {
                return ResourceManager.GetString("CancelButton", resourceCulture);
            }
        }
        
        public static string ClearNamespaceConfirmMessage {
            get {
                return ResourceManager.GetString("ClearNamespaceConfirmMessage", resourceCulture);
            }
        }
        
        public static string ClearNamespaceContextMenuItemHeader {
            get {
                return ResourceManager.GetString("ClearNamespaceContextMenuItemHeader", resourceCulture);
            }
        }
        
        public static string ClearNamespaceErrorHeader {
            get {
                return ResourceManager.GetString("ClearNamespaceErrorHeader", resourceCulture);
            }
        }
        
        public static string ClearNamespaceFromLockedDeviceConfirmMessage {
            get {
                return ResourceManager.GetString("ClearNamespaceFromLockedDeviceConfirmMessage", resourceCulture);
            }
        }
        
        public static string ClearNamespaceRestorePointMessage {
            get {
                return ResourceManager.GetString("ClearNamespaceRestorePointMessage", resourceCulture);
            }
        }
        
        public static string CloudConnectionErrorHeader {
            get {
                return ResourceManager.GetString("CloudConnectionErrorHeader", resourceCulture);
            }
        }
        
        public static string CloudErrorHeader {
            get {
                return ResourceManager.GetString("CloudErrorHeader", resourceCulture);
            }
        }
        
        public static string CreateCloudNamespaceFailed {
            get {
                return ResourceManager.GetString("CreateCloudNamespaceFailed", resourceCulture);
            }
        }
        
        public static string CreateNamespaceForLockedDeviceConfirmMessage {
            get {
                return ResourceManager.GetString("CreateNamespaceForLockedDeviceConfirmMessage", resourceCulture);
            }
        }
        
        public static string CreateNamespaceRestorePointMessage {
            get {
                return ResourceManager.GetString("CreateNamespaceRestorePointMessage", resourceCulture);
            }
        }
        
        public static string EditTagsContextMenuItemHeader {
            get {
                return ResourceManager.GetString("EditTagsContextMenuItemHeader", resourceCulture);
            }
        }
        
        public static string EditTagsErrorHeader {
            get {
                return ResourceManager.GetString("EditTagsErrorHeader", resourceCulture);
            }
        }
        
        public static string ErrorPrefixText {
            get {
                return ResourceManager.GetString("ErrorPrefixText", resourceCulture);
            }
        }
        
        public static string LockedDeviceWarningHeader {
            get {
                return ResourceManager.GetString("LockedDeviceWarningHeader", resourceCulture);
            }
        }
        
        public static string Login {
            get {
                return ResourceManager.GetString("Login", resourceCulture);
            }
        }
        
        public static string LoginException {
            get {
                return ResourceManager.GetString("LoginException", resourceCulture);
            }
        }
        
        public static string LoginFailedOrCancelled {
            get {
                return ResourceManager.GetString("LoginFailedOrCancelled", resourceCulture);
            }
        }
        
        public static string Logout {
            get {
                return ResourceManager.GetString("Logout", resourceCulture);
            }
        }
        
        public static string LogoutException {
            get {
                return ResourceManager.GetString("LogoutException", resourceCulture);
            }
        }
        
        public static string MustGenerateMessage {
            get {
                return ResourceManager.GetString("MustGenerateMessage", resourceCulture);
            }
        }
        
        public static string NamespaceDoesNotExistInOrganization {
            get {
                return ResourceManager.GetString("NamespaceDoesNotExistInOrganization", resourceCulture);
            }
        }
        
        public static string NamespaceId {
            get {
                return ResourceManager.GetString("NamespaceId", resourceCulture);
            }
        }
        
        public static string NamespaceName {
            get {
                return ResourceManager.GetString("NamespaceName", resourceCulture);
            }
        }
        
        public static string NamespaceNameIsEmpty {
            get {
                return ResourceManager.GetString("NamespaceNameIsEmpty", resourceCulture);
            }
        }
        
        public static string NamespaceNameProgress {
            get {
                return ResourceManager.GetString("NamespaceNameProgress", resourceCulture);
            }
        }
        
        public static string NoCloudConnected {
            get {
                return ResourceManager.GetString("NoCloudConnected", resourceCulture);
            }
        }
        
        public static string NoNamespaceInCloudEnabledDevice {
            get {
                return ResourceManager.GetString("NoNamespaceInCloudEnabledDevice", resourceCulture);
            }
        }
        
        public static string NoOrganizationAccess {
            get {
                return ResourceManager.GetString("NoOrganizationAccess", resourceCulture);
            }
        }
        
        public static string NoTagsMessage {
            get {
                return ResourceManager.GetString("NoTagsMessage", resourceCulture);
            }
        }
        
        public static string NoUserOrganization {
            get {
                return ResourceManager.GetString("NoUserOrganization", resourceCulture);
            }
        }
        
        public static string OkButton {
            get {
                return ResourceManager.GetString("OkButton", resourceCulture);
            }
        }
        
        public static string PropertyGrid_Category_Authorization {
            get {
                return ResourceManager.GetString("PropertyGrid_Category_Authorization", resourceCulture);
            }
        }
        
        public static string PropertyGrid_Category_General {
            get {
                return ResourceManager.GetString("PropertyGrid_Category_General", resourceCulture);
            }
        }
        
        public static string PropertyGrid_Category_Identification {
            get {
                return ResourceManager.GetString("PropertyGrid_Category_Identification", resourceCulture);
            }
        }
        
        public static string PropertyGrid_Category_Info {
            get {
                return ResourceManager.GetString("PropertyGrid_Category_Info", resourceCulture);
            }
        }
        
        public static string PropertyGrid_Description_CloudName {
            get {
                return ResourceManager.GetString("PropertyGrid_Description_CloudName", resourceCulture);
            }
        }
        
        public static string PropertyGrid_Description_DeviceName {
            get {
                return ResourceManager.GetString("PropertyGrid_Description_DeviceName", resourceCulture);
            }
        }
        
        public static string PropertyGrid_Description_DeviceVersion {
            get {
                return ResourceManager.GetString("PropertyGrid_Description_DeviceVersion", resourceCulture);
            }
        }
        
        public static string PropertyGrid_Description_NamespaceId {
            get {
                return ResourceManager.GetString("PropertyGrid_Description_NamespaceId", resourceCulture);
            }
        }
        
        public static string PropertyGrid_Description_NamespaceName {
            get {
                return ResourceManager.GetString("PropertyGrid_Description_NamespaceName", resourceCulture);
            }
        }
        
        public static string PropertyGrid_Description_Organization {
            get {
                return ResourceManager.GetString("PropertyGrid_Description_Organization", resourceCulture);
            }
        }
        
        public static string PropertyGrid_Description_UserLoginDisplayName {
            get {
                return ResourceManager.GetString("PropertyGrid_Description_UserLoginDisplayName", resourceCulture);
            }
        }
        
        public static string PropertyGrid_DisplayName_ApiUrl {
            get {
                return ResourceManager.GetString("PropertyGrid_DisplayName_ApiUrl", resourceCulture);
            }
        }
        
        public static string PropertyGrid_DisplayName_CloudName {
            get {
                return ResourceManager.GetString("PropertyGrid_DisplayName_CloudName", resourceCulture);
            }
        }
        
        public static string PropertyGrid_DisplayName_DeviceName {
            get {
                return ResourceManager.GetString("PropertyGrid_DisplayName_DeviceName", resourceCulture);
            }
        }
        
        public static string PropertyGrid_DisplayName_DeviceVersion {
            get {
                return ResourceManager.GetString("PropertyGrid_DisplayName_DeviceVersion", resourceCulture);
            }
        }
        
        public static string PropertyGrid_DisplayName_Namespace {
            get {
                return ResourceManager.GetString("PropertyGrid_DisplayName_Namespace", resourceCulture);
            }
        }
        
        public static string PropertyGrid_DisplayName_Organization {
            get {
                return ResourceManager.GetString("PropertyGrid_DisplayName_Organization", resourceCulture);
            }
        }
        
        public static string PropertyGrid_DisplayName_SsoConfigClientId {
            get {
                return ResourceManager.GetString("PropertyGrid_DisplayName_SsoConfigClientId", resourceCulture);
            }
        }
        
        public static string PropertyGrid_DisplayName_SsoConfigResource {
            get {
                return ResourceManager.GetString("PropertyGrid_DisplayName_SsoConfigResource", resourceCulture);
            }
        }
        
        public static string PropertyGrid_DisplayName_UserLoginDisplayName {
            get {
                return ResourceManager.GetString("PropertyGrid_DisplayName_UserLoginDisplayName", resourceCulture);
            }
        }
        
        public static string RetrieveCloudNamespacesFailed {
            get {
                return ResourceManager.GetString("RetrieveCloudNamespacesFailed", resourceCulture);
            }
        }
        
        public static string RetrieveCloudOrganizationsFailed {
            get {
                return ResourceManager.GetString("RetrieveCloudOrganizationsFailed", resourceCulture);
            }
        }
        
        public static string RetrieveCloudTagsFailed {
            get {
                return ResourceManager.GetString("RetrieveCloudTagsFailed", resourceCulture);
            }
        }
        
        public static string SelectOrganizationDescription {
            get {
                return ResourceManager.GetString("SelectOrganizationDescription", resourceCulture);
            }
        }
        
        public static string SelectOrganizationFailed {
            get {
                return ResourceManager.GetString("SelectOrganizationFailed", resourceCulture);
            }
        }
        
        public static string SelectOrganizationProgress {
            get {
                return ResourceManager.GetString("SelectOrganizationProgress", resourceCulture);
            }
        }
        
        public static string SelectOrganizationTitle {
            get {
                return ResourceManager.GetString("SelectOrganizationTitle", resourceCulture);
            }
        }
        
        public static string ValvilioExtensionError {
            get {
                return ResourceManager.GetString("ValvilioExtensionError", resourceCulture);
            }
        }
        
        public static string TroubleshootingHelp {
            get {
                return ResourceManager.GetString("TroubleshootingHelp", resourceCulture);
            }
        }
        
        public static string UploadCloudTagsFailed {
            get {
                return ResourceManager.GetString("UploadCloudTagsFailed", resourceCulture);
            }
        }
        
        public static string UploadCloudTagsProgress {
            get {
                return ResourceManager.GetString("UploadCloudTagsProgress", resourceCulture);
            }
        }
        
        public static string UploadNewTagsSuccess {
            get {
                return ResourceManager.GetString("UploadNewTagsSuccess", resourceCulture);
            }
        }
        
        public static string ViewValriTec {
            get {
                return ResourceManager.GetString("ViewValriTec", resourceCulture);
            }
        }
        
        public static string ViewValriTecErrorHeader {
            get {
                return ResourceManager.GetString("ViewValriTecErrorHeader", resourceCulture);
            }
        }
    }
}
