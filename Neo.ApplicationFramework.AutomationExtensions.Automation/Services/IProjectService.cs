/*
 * Defines a WCF duplex service through which an outside client drives the IDE: creating, opening,
 * building, saving, deploying and retrieving projects, and reading or changing tags, screens,
 * controllers, alarms, referenced assemblies and panel settings. Data crosses the boundary as
 * DTOs, strings, bools or AutomationResultDto values, not as IDE interface types such as
 * IAlarmGroup. IProjectServiceCallback is the reverse channel, letting the service push log
 * messages and a transfer outcome to the client.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.IO.Ports;
using System.Threading.Tasks;
using Neo.ApplicationFramework.AutomationExtensions.Automation.Data;
using Neo.ApplicationFramework.AutomationExtensions.Automation.Data.Alarm;
using Neo.ApplicationFramework.AutomationExtensions.Automation.Data.Controller.DriverSettings;
using Neo.ApplicationFramework.AutomationExtensions.Automation.Data.Screen;

namespace Neo.ApplicationFramework.AutomationExtensions.Automation.Services
{
    /// <summary>
    /// CallbackContract makes this a duplex contract: the binding must support callbacks, and the
    /// service can call IProjectServiceCallback members on the connected client.
    /// </summary>
    [ServiceContract(CallbackContract = typeof(IProjectServiceCallback))]
    public interface IProjectService
    {
        #region Generic

        /// <summary>
        /// Returns ControllerResultDto values rather than a single bool, so outcomes can be
        /// reported for each controller entry passed in.
        /// </summary>
        [OperationContract]
        IEnumerable<ControllerResultDto> CreateProject(string name, string panelName, IEnumerable<ControllerDto> controllers, string destinationPath);

        [OperationContract]
        void SetResolution(int width, int height);

        [OperationContract]
        void SetNamingPrefix(string filter);

        [OperationContract]
        ProjectDto GetLoadedProject();

        #endregion

        #region IDE actions

        #region Project Operations

        [OperationContract]
        bool OpenProject(string projectFilePath);

        [OperationContract]
        void CloseProject();

        [OperationContract]
        string GetTerminalType();

        /// <summary>
        /// Declared as Task&lt;bool&gt;, so WCF treats it as a task-based asynchronous operation
        /// and the client can await the build result.
        /// </summary>
        [OperationContract]
        Task<bool> BuildProject();

        /// <summary>
        /// defaultDialogResult has a C# default of true; that default is filled in by the calling
        /// code at compile time, so every call still sends an explicit value.
        /// </summary>
        [OperationContract]
        void SetSilentMode(bool interactive, bool defaultDialogResult = true);

        /// <summary>
        /// Unlike most operations here this returns nothing; the callback contract's
        /// OnTransferCompleted carries a success flag and a message.
        /// </summary>
        [OperationContract]
        void Deploy(string ipAddress, string outputPath);

        [OperationContract]
        void RetrieveProject(string ipAddress, string saveFilePath);

        [OperationContract]
        void Save();

        [OperationContract]
        IEnumerable<ControllerResultDto> SetControllers(IEnumerable<ControllerDto> controllers);

        [OperationContract]
        bool DeleteProject(string projectFolderPath);

        [OperationContract]
        IEnumerable<ControllerDto> GetControllers();

        [OperationContract]
        IEnumerable<ScreenDto> GetScreens();

        /// <summary>
        /// Takes ScreenDto values and answers with ScreenResultDto values, mirroring the
        /// GetControllers and SetControllers pair.
        /// </summary>
        [OperationContract]
        IEnumerable<ScreenResultDto> SetScreens(IEnumerable<ScreenDto> screenFilePath);

        [OperationContract]
        bool DeleteScreen(string screenName);

        [OperationContract]
        bool SaveAs(string projectFilePath);

        /// <summary>
        /// Returns AutomationResultDto instead of bool, the same result type used by
        /// DeleteProjectItem, AddTag and the alarm add operations.
        /// </summary>
        [OperationContract]
        AutomationResultDto ImportProjectItem(string filePath);

        [OperationContract]
        AutomationResultDto DeleteProjectItem(string name);

        [OperationContract]
        bool AddReferencedAssembly(string referencedAssemblyPath);

        [OperationContract]
        bool RemoveReferencedAssembly(string referencedAssemblyPath);

        #endregion

        #region Tags

        [OperationContract]
        IEnumerable<DataItemDto> GetTags();

        /// <summary>
        /// alwaysActive defaults to false for C# callers; controller, address and dataType are
        /// passed as plain strings.
        /// </summary>
        [OperationContract]
        AutomationResultDto AddTag(string name, string controller, string address, string dataType, string comment, bool alwaysActive = false);

        [OperationContract]
        bool DeleteTag(string name);

        [OperationContract]
        [Obsolete("Not implemented yet")]
        bool RenameTag(string oldName, string newName);

        #endregion

        #region Screen

        [OperationContract]
        bool RenameScreen(string oldName, string newName);

        #endregion

        #region Controller

        [OperationContract]
        [Obsolete("Not implemented yet")]
        bool DeleteController(string name);

        #endregion

        #region Alarm

        /// <summary>
        /// Alarm adds take DTOs across the service boundary and GetAlarmGroups returns
        /// AlarmGroupDto values; deletes identify an item by group name and item name.
        /// </summary>
        [OperationContract]
        AutomationResultDto AddAlarmGroup(AlarmGroupDto alarmGroup);

        [OperationContract]
        AutomationResultDto AddAlarmItem(AlarmItemDto alarmItemInfo);

        [OperationContract]
        bool DeleteAlarmGroup(string name);

        [OperationContract]
        bool DeleteAlarmItem(string groupName, string name);

        [OperationContract]
        IEnumerable<AlarmGroupDto> GetAlarmGroups();

        #endregion

        #region DataLogger

        [OperationContract]
        [Obsolete("Waiting to be approved")]
        DataLoggerDto AddDataLogger(DataLoggerDto dataLoggerInfo);

        [OperationContract]
        [Obsolete("Waiting to be approved")]
        bool AddLogItem(string dataLoggerName, LogItemDto logItemInfo);

        [OperationContract]
        [Obsolete("Waiting to be approved")]
        bool DeleteLogger(string name);

        [OperationContract]
        [Obsolete("Waiting to be approved")]
        bool DeleteLogItem(string dataLoggerName, string logItemName);

        [OperationContract]
        [Obsolete("Waiting to be approved")]
        IList<DataLoggerDto> GetDataLoggers();

        #endregion

        #region Recipe

        [OperationContract]
        [Obsolete("Waiting to be approved")]
        RecipeDto AddRecipe(RecipeDto dataLoggerInfo);

        [OperationContract]
        [Obsolete("Waiting to be approved")]
        bool AddRecipeItem(string recipeName, RecipeItemDto recipeItemInfo);

        [OperationContract]
        [Obsolete("Waiting to be approved")]
        bool DeleteRecipe(string name);

        [OperationContract]
        [Obsolete("Waiting to be approved")]
        bool DeleteRecipeItem(string recipeName, string recipeItemName);

        [OperationContract]
        [Obsolete("Waiting to be approved")]
        IList<RecipeDto> GetRecipes();

        #endregion

        #region Report

        [OperationContract]
        [Obsolete("Not implemented yet")]
        ReportDto AddReport(ReportDto rapportInfo, string rapportTemplateFilePath);

        [OperationContract]
        [Obsolete("Not implemented yet")]
        bool DeleteReport(string name);

        [OperationContract]
        [Obsolete("Not implemented yet")]
        IList<ReportDto> GetReports();

        #endregion

        #region Generic

        /// <summary>
        /// Read counterpart of SetApplicationVisible below.
        /// </summary>
        [OperationContract]
        bool GetApplicationVisible();

        [OperationContract]
        void SetApplicationVisible(bool visible);

        [OperationContract]
        void BringApplicationToFront();

        [OperationContract]
        void SetVncSettings(VncSettingsDto vncSettingsDto);

        [OperationContract]
        void SetWebServerSettings(WebServerSettingsDto webServerSettings);

        /// <summary>
        /// Sets the mode of one named COM port from a list of SerialPortType values.
        /// </summary>
        [OperationContract]
        void SetComPortMode(string portName, List<SerialPortType> portTypes);

        [OperationContract]
        void ExportObject(string exportPath, string name);

        #endregion

        [OperationContract]
        bool IsProjectDirty();

        #endregion
    }

    /// <summary>
    /// Named as the CallbackContract of IProjectService; the client implements it and the service
    /// calls it.
    /// </summary>
    [ServiceContract]
    public interface IProjectServiceCallback
    {
        [OperationContract]
        void OnTransferCompleted(bool success, string message);

        /// <summary>
        /// showInMessagesWindow defaults to true at C# call sites, so callers omit it unless they
        /// pass false.
        /// </summary>
        [OperationContract]
        void ProgressMessage(LogMessage logMessage, bool showInMessagesWindow = true);
    }
}
