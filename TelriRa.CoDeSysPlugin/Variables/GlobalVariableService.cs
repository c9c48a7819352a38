/*
 * Manages variable declarations in CODESYS global variable lists through an object manager. It can
 * add, remove and update single declarations, read declarations back as portal Variable objects,
 * and synchronise a whole list against a supplied set. Adding resolves the target list by name,
 * creates the list under the portal folder if it is missing, and skips names that are already
 * declared. Removing and updating first locate the declaring object through the language model
 * signature, then open it for editing. DeclareInGvl compares the requested variables with the
 * current list, applies removals, additions and updates in that order, and then selects input
 * variables in the symbol configuration.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.LanguageModel;
using _3S.CoDeSys.Core.Objects;
using TelriRa.CoDeSysPlugin.Contract;
using TelriRa.CoDeSysPlugin.Services;
using TelriRa.CoDeSysPlugin.Services.Objects;
using TelriRa.CoDeSysPlugin.Variables.Private;
using _3S.CoDeSys.GVLObject;
using Portal.Api.Contract;
using _3S.CoDeSys.DUTObject;
using _3S.CoDeSys.VarDeclObject;
using _3S.CoDeSys.SymbolConfigObject;
using ArrayVariable = Portal.Api.Contract.ArrayVariable;
using Variable = Portal.Api.Contract.Variable;

namespace TelriRa.CoDeSysPlugin.Variables
{
    /// <summary>
    /// Exported through MEF as IGlobalVariableService, so consumers receive an instance built by
    /// the importing constructor below.
    /// </summary>
    [Export(typeof(IGlobalVariableService))]
    public class GlobalVariableService : IGlobalVariableService
    {
        private readonly ICodesysObjectManager m_CodesysObjectManager;
        private readonly IVarDeclarationProvider m_VarDeclarationProvider;
        private readonly IObjectCreator m_ObjectCreator;
        private readonly ICodesysProjectService m_ProjectService;

        /// <summary>
        /// Empty declaration section used as the body of newly created lists; CreateGvlObject puts
        /// the linkalways attribute in front of it.
        /// </summary>
        private const string EmptyGvlText = "VAR_GLOBAL\n\nEND_VAR";

        [ImportingConstructor]
        public GlobalVariableService(
            ICodesysObjectManager objectManager,
            IVarDeclarationProvider varDeclarationProvider,
            IObjectCreator objectCreator,
            ICodesysProjectService projectService,
            ILogService logService)
        {
            m_CodesysObjectManager = objectManager;
            m_VarDeclarationProvider = varDeclarationProvider;
            m_ObjectCreator = objectCreator;
            m_ProjectService = projectService;
            LogService = logService;
        }
        
        private ILogService LogService { get; }

        /// <summary>
        /// Returns silently when the list or the variable is not found. Otherwise it edits the list
        /// that FindGlobalVariable resolved, and a failed removal is logged instead of being thrown
        /// to the caller.
        /// </summary>
        public void RemoveGlobalVariable(string rootName, string variableName)
        {
            var globalObject = FindGlobalVariable(rootName, variableName);
            if (globalObject == null) return;

            // FindGlobalVariable returns the list's declaration interface, not the variable, so
            // its owner's GUID identifies the list to edit.
            using (var global = m_CodesysObjectManager.EditObject<IGVLObject>(globalObject.OwnerObject.MetaObject.ObjectGuid))
            {
                try
                {
                    LogService.LogUser($"Removing global variable {variableName} from {rootName}.", LogLevel.Info);
                    ((IVarDeclObject2)global.Object.Interface).RemoveDeclaration(variableName);
                }
                catch (Exception)
                {
                    LogService.LogUser($"Failed to remove variable: {variableName}.", LogLevel.Error);
                }
            }
        }

        /// <summary>
        /// Builds the declaration with ProvideIOGlobalVariable and always targets the IO variables
        /// list.
        /// </summary>
        public void AddGlobalVariable(string name)
        {
            AddGlobalVariableToRoot(
                CoDeSysProjectConstants.IOVariablesGvlName,
                m_VarDeclarationProvider.ProvideIOGlobalVariable(name));
        }

        /// <summary>
        /// Resolves the object by name and materialises the lazy iterator, so the compile context
        /// is queried once per call.
        /// </summary>
        public List<Variable> GetGvlDeclarations(string objectName)
        {
            var metaObject = m_CodesysObjectManager.GetMetaObject(objectName);
            return GetGvlDeclarations(metaObject).ToList();
        }

        public void AddGlobalVariable(string name, string type)
        {
            AddGlobalVariable(CoDeSysProjectConstants.IOVariablesGvlName, name, type);
        }

        /// <summary>
        /// Builds the declaration from plain name, type and comment strings; the comment defaults
        /// to empty.
        /// </summary>
        public void AddGlobalVariable(string rootName, string name, string type, string comment = "")
        {
            var variableDeclaration = m_VarDeclarationProvider.Provide(name, type, comment);
            AddGlobalVariableToRoot(rootName, variableDeclaration);
        }

        /// <summary>
        /// The lookup uses the provided declaration's name and ignores case. When the variable is
        /// absent, it is added only if createIfAbsent is set; otherwise nothing happens.
        /// </summary>
        public void UpdateGlobalVariable(string rootName, Variable variable, bool createIfAbsent = false)
        {
            var variableDeclaration = m_VarDeclarationProvider.Provide(variable);
            var globalObject = FindGlobalVariable(rootName, variableDeclaration.Name);
            if (globalObject == null)
            {
                if (createIfAbsent)
                {
                    AddGlobalVariableToRoot(
                        rootName,
                        variableDeclaration);
                }
                
                return;
            }

            using (var global = m_CodesysObjectManager.EditObject<IGVLObject>(globalObject.OwnerObject.MetaObject.ObjectGuid))
            {
                try
                {
                    // The old declaration is replaced under variable.Name, which is the same name
                    // the declaration was built from.
                    LogService.LogUser($"Updating variable {variableDeclaration.Name} in {rootName}.", LogLevel.Info);
                    ((IVarDeclObject2)global.Object.Interface).ReplaceDeclaration(variable.Name, variableDeclaration);
                }
                catch (Exception)
                {
                    LogService.LogUser($"Failed to update variable: {variableDeclaration.Name}.", LogLevel.Error);
                }
            }
        }

        /// <summary>
        /// Synchronises the warp list with the requested set using exact, case-sensitive name
        /// comparisons. For example, declared {A:INT, B:BOOL} and requested {B:WORD, C:INT} remove
        /// A, add C and update B. A variable that matches on name, type and comment is left
        /// untouched.
        /// </summary>
        public void DeclareInGvl(List<Variable> variables)
        {
            var rootName = CoDeSysProjectConstants.WarpGvlName;
            var declaredVariables = GetVariables(rootName);
            // This query is lazy, but it compares against the declaredVariables snapshot, so the
            // removals below do not change its result.
            var variablesAdded = variables.Where(variable =>
                declaredVariables.All(declaredVariable => declaredVariable.Name != variable.Name));
            // Materialised so that Except below works on a fixed set.
            var variablesDeleted = declaredVariables.Where(declaredVariable =>
                variables.All(variable => declaredVariable.Name != variable.Name)).ToArray();
            var variablesMaybeChanged = new List<Variable>();
            // A variable counts as changed when its comment or type string differs; types are
            // compared as the text GetVariables produced.
            foreach(var existingVariable in declaredVariables.Except(variablesDeleted))
            {
                var changedVariable = variables.FirstOrDefault(v =>
                    v.Name == existingVariable.Name &&
                    (v.Comment != existingVariable.Comment || v.Type != existingVariable.Type));
                if (changedVariable != null)
                {
                    variablesMaybeChanged.Add(changedVariable);
                }
            }

            // Removals run first, then additions, then updates.
            foreach (var variableInfo in variablesDeleted)
            {
                RemoveGlobalVariable(rootName, variableInfo.Name);
            }
            
            foreach (var variable in variablesAdded)
            {
                AddGlobalVariable(rootName, variable);
            }
            
            foreach (var variable in variablesMaybeChanged)
            {
                UpdateGlobalVariable(rootName, variable); 
            }

            // Add input variables to symbol configuration.
            var inputVariables = variables.Where(v => v.GetAllStandardVariables().Any(u => u.Ix)).ToArray();
            // Only variables with at least one standard part flagged Ix are selected, and the
            // symbol configuration is not touched when there are none.
            if (inputVariables.Any())
            {
                var variableNames = inputVariables.Select(v => v.Name).ToArray();
                AddVariablesToSymbolConfiguration(rootName, variableNames);
            }
        }

        /// <summary>
        /// Selects the named variables of one top-level signature in the symbol configuration. If
        /// no configuration exists, it only logs a warning. If the object has the wrong interface
        /// or the signature is not available, it reverts and returns. A signature that is not yet
        /// selected is created first; variables already selected are skipped, so repeated calls add
        /// no duplicates.
        /// </summary>
        public void AddVariablesToSymbolConfiguration(string pouName, string[] variableNames)
        {
            try
            {
            var symbolConfiguration = m_CodesysObjectManager.GetToModify<ISymbolConfigObject4>(null);
            if (symbolConfiguration == null)
            {
                LogService.LogUser("No symbol configuration has been created.", LogLevel.Warning);
                return;
            }

            // The configuration has been obtained for modification, so each early exit from here
            // on reverts it.
            if (!(symbolConfiguration.Object is ISymbolConfigObject4 symbolObject))
            {
                m_CodesysObjectManager.Revert(symbolConfiguration);
                return;
            }

            var globalSignature = symbolObject.GetAvailableTopLevelSignatures(true).FirstOrDefault(scs => scs.Name == pouName);
            if (globalSignature == null)
            {
                m_CodesysObjectManager.Revert(symbolConfiguration);
                return;
            }

            var selectedSignatures = symbolObject.SelectedSignatures;
            var targetSignature = selectedSignatures.FirstOrDefault(ss => ss.Name == pouName);
            if (targetSignature == null)
            {
                var newSignature = symbolObject.CreateSignature(
                    globalSignature.Name,
                    globalSignature.LibraryId,
                    globalSignature.SignatureGuid);
                selectedSignatures.Add(newSignature);
                targetSignature = newSignature;
            }
            
            // Nothing is committed until the whole loop finishes, so a failure partway through
            // leaves earlier additions in this call uncommitted.
            foreach (var variableName in variableNames)
            {
                if (targetSignature.Variables.All(variable => variable.Name != variableName))
                {
                    var variableToSelect = globalSignature.Variables.FirstOrDefault(variable => variable.Name == variableName);
                    if (variableToSelect == null)
                    {
                        m_CodesysObjectManager.Revert(symbolConfiguration);
                        // This exception is caught by the handler below, so the caller sees only a
                        // log entry and never the exception itself.
                        throw new Exception($"Did not find variable to select with name {variableName}");
                    }

                    LogService.LogUser($"Adding variable {variableName} to symbol configuration.", LogLevel.Info);
                    // New selections always get PlcReadPlcWritePlcVariable access, while the
                    // maximal access and variable kind are copied from the available signature.
                    var selectedVariable = targetSignature.CreateVariable(
                                    variableToSelect.Name,
                                    variableToSelect.Type,
                                    SymbolAccess.PlcReadPlcWritePlcVariable,
                                    variableToSelect.MaximalAccess,
                                    variableToSelect.VariableType);
                    targetSignature.Variables.Add(selectedVariable);
                }
            }
            
            m_CodesysObjectManager.Commit(symbolConfiguration);
            }
            catch (Exception e)
            {
                // Any failure, including the missing-variable case above, is logged at Info level
                // together with the full exception text.
                LogService.LogUser("Exception in AddVariablesToSymbolConfiguration: " + e, LogLevel.Info);
            } 
            
        }

        /// <summary>
        /// Converts a portal Variable into a declaration and adds it through the shared add path.
        /// </summary>
        private void AddGlobalVariable(string rootName, Variable variable)
        {
            AddGlobalVariableToRoot(rootName, m_VarDeclarationProvider.Provide(variable));
        }

        /// <summary>
        /// Creates the list when it does not exist, then returns without change if a variable with
        /// the same name, compared ignoring case, is already declared. Only after these checks is
        /// the declaration added through the list's interface. Declaration errors such as invalid
        /// names are logged, not thrown.
        /// </summary>
        private void AddGlobalVariableToRoot(string rootName, IVarDeclaration variableDeclaration)
        {
            LogService.LogUser($"Adding global variable \"{variableDeclaration.Name}\" to \"{rootName}\" with type \"{variableDeclaration.Type}\"", LogLevel.Info);
            if (!m_CodesysObjectManager.ObjectExists<IGVLObject>(rootName))
            {
                CreateGvlObject(rootName);
            }

            var globalObject = FindGlobalVariable(rootName, variableDeclaration.Name);
            if (globalObject != null)
            {
                return;
            }

            using (var global = m_CodesysObjectManager.EditObject<IGVLObject>(rootName))
            {
                try
                {
                    global.Object.Interface.Declare(variableDeclaration);
                }
                catch (Exception)
                {
                    LogService.LogUser($"Failed to declare variable: {variableDeclaration.Name}: {variableDeclaration.Type}. Is the variable name invalid?", LogLevel.Error);
                }
            }
        }

        /// <summary>
        /// Returns the list's IVarDeclObject2 only when the list exists, can be read as a GVL, and
        /// its language model signature contains the name, compared ignoring case. Any other
        /// outcome yields null, which callers treat as "not declared".
        /// </summary>
        private IVarDeclObject2 FindGlobalVariable(string rootName, string variableName)
        {
            var gvlMetaObject = m_CodesysObjectManager.GetMetaObject<IGVLObject>(rootName);
            if (gvlMetaObject == null) return null;
            
            var gvlObjectToRead = m_CodesysObjectManager.GetToRead(gvlMetaObject.ObjectGuid);
            if (!(gvlObjectToRead.Object is IGVLObject gvlObject)) return null;

            var signature = SystemInstances.LanguageModelMgr.FindSignature(gvlObjectToRead.ObjectGuid, out _);
            if (!(gvlObject.Interface is IVarDeclObject2 declObject &&
                  signature?.All != null &&
                  signature.All.Any() &&
                  signature.All.FirstOrDefault(v => string.Equals(v.Name, variableName, StringComparison.OrdinalIgnoreCase)) != null))
            {
                return null;
            }

            return declObject;
        }

        /// <summary>
        /// Reads the declarations of a GVL or DUT as name, type and comment records. It returns an
        /// empty array when the object is missing, has no usable declaration interface, or has no
        /// signature. Names use OrgName, so callers get the declared spelling.
        /// </summary>
        private VariableInfo[] GetVariables(string objectName)
        {
            // The object is obtained for modification even though it is only read, which is why
            // the finally block commits it.
            var objectToModify = m_CodesysObjectManager.GetToModify(objectName);
            if (objectToModify == null)
            {
                return new VariableInfo[] { };
            }

            try
            {
                var variableDeclObject = GetVarDeclObject(objectToModify);
                if (variableDeclObject == null)
                {
                    return new VariableInfo[] { };
                }

                var signature = SystemInstances.LanguageModelMgr.FindSignature(objectToModify.ObjectGuid, out _);
                if (signature == null)
                {
                    return new VariableInfo[] { };
                }

                return signature.All.Select(variable => new VariableInfo
                {
                    Name = variable.OrgName,
                    Type = variable.Type.ToString(),
                    Comment = variable.Comment
                }).ToArray();
            }
            finally
            {
                // Runs on every exit after the object is obtained, including the empty returns, so
                // the modify handle is always committed.
                m_CodesysObjectManager.Commit(objectToModify);
            }
        }

        /// <summary>
        /// Lazily yields every variable from the GVL signatures of the active application's compile
        /// context whose ObjectGuid matches the given meta object.
        /// </summary>
        private IEnumerable<Variable> GetGvlDeclarations(IMetaObjectStub metaObject)
        {
            var compileContext = SystemInstances.LanguageModelMgr.GetCompileContext(SystemInstances.Engine.Projects
                .PrimaryProject.ActiveApplication);
            foreach (var signature in compileContext.GVLSignatures.Where(x => x.ObjectGuid == metaObject.ObjectGuid))
            {
                foreach (var variable in signature.All)
                {
                    yield return CreateVariable(variable, signature);
                }
            }
        }

        /// <summary>
        /// Creates a list whose text starts with the linkalways attribute followed by an empty
        /// VAR_GLOBAL section, and adds it to the portal folder under a freshly generated GUID.
        /// </summary>
        private void CreateGvlObject(string objectName)
        {
            var initialText = $"{{attribute 'linkalways'}}\n{EmptyGvlText}";
            var gvl = m_ObjectCreator.CreateGlobalVariableList(initialText);
            var guid = Guid.NewGuid();

            var portalFolder = m_ProjectService.GetPortalFolderNode();
            portalFolder.AddNode(guid, gvl, objectName, -1);
        }

        /// <summary>
        /// The GVL check comes before the DUT check. The result is null for any other object type,
        /// or when the interface does not implement IVarDeclObject2.
        /// </summary>
        private static IVarDeclObject2 GetVarDeclObject(IMetaObject gvlMetaObject)
        {
            IVarDeclObject2 variableDeclObject = null;
            var gvlObject = gvlMetaObject.Object as IGVLObject;
            var dutObject = gvlMetaObject.Object as IDUTObject;
            if (gvlObject != null)
            {
                variableDeclObject = gvlObject.Interface as IVarDeclObject2;
            }
            else if (dutObject != null)
            {
                variableDeclObject = dutObject.Interface as IVarDeclObject2;
            }

            return variableDeclObject;
        }
        
        /// <summary>
        /// Maps a language-model variable to a portal Variable. Array types become ArrayVariable,
        /// with borders evaluated in a scope built from the signature and the active application;
        /// every other type becomes StandardVariable. Ix is always set to true, and InitialValue is
        /// empty when there is no initializer.
        /// </summary>
        private Variable CreateVariable(IVariable variableFrom, ISignature signature)
        {
            Variable variable;
            if (variableFrom.OriginalType.Class == TypeClass.MpArray)
            {
                var scope = SystemInstances.LanguageModelMgr.CreateScope(
                    signature,
                    SystemInstances.Engine.Projects.PrimaryProject.ActiveApplication);
                // Only the first dimension is read, so ARRAY[0..3, 1..5] OF INT gives LowerBorder
                // 0 and UpperBorder 3.
                var lowerBorder = ((IArrayType) variableFrom.OriginalType).Dimensions[0].LowerBorderInt(out var isBorderConstant, scope);
                var upperBorder = ((IArrayType) variableFrom.OriginalType).Dimensions[0].UpperBorderInt(ref isBorderConstant, scope);
                variable = new ArrayVariable
                {
                    LowerBorder = lowerBorder,
                    UpperBorder = upperBorder,
                };
            }
            else
            {
                variable = new StandardVariable();
            }

            variable.Name = variableFrom.OrgName;
            variable.Type = variableFrom.OriginalType.ToString();
            variable.Ix = true;
            variable.IsConstant = variableFrom.HasFlag(VarFlag.Constant);
            variable.InitialValue = variableFrom.Initial != null ? variableFrom.Initial.ToString() : string.Empty;
            return variable;
        }
    }
}
