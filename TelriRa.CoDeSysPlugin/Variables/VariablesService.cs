/*
 * Answers questions about a CoDeSys object's variables and renames objects. Type discovery starts
 * from the named object's signature members and its cross-references, converts each one to a
 * VariableType, and recursively scans the types that do not come from a library. A shared set of
 * visited names stops repeats. The results are then split into distinct library paths or
 * project-local types. Renaming changes the object in the primary project and then renames,
 * through the refactoring service, each variable returned by FindRequiredGvlDeclarations.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using System.ComponentModel.Composition;
using _3S.CoDeSys;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.Core.Objects;
using TelriRa.CoDeSysPlugin.Variables.Private;
using _3S.CoDeSys.Core.LanguageModel;
using TelriRa.CoDeSysPlugin.Services.Objects;
using Portal.Api.Contract;
using TelriRa.CoDeSysPlugin.CrossReference;
using _3S.CoDeSys.Refactoring;
using _3S.CoDeSys.POUObject;

namespace TelriRa.CoDeSysPlugin.Variables
{
    [Export(typeof(IVariablesService))]
    internal partial class VariablesService :
        IVariablesService
    {
        private readonly ICodesysObjectManager m_CodesysObjectManager;
        private readonly IVariableTypeProvider m_VariableTypeProvider;
        private readonly ICrossReferenceService m_CrossReferenceService;

        [ImportingConstructor]
        public VariablesService(ICodesysObjectManager codesysObjectManager, IVariableTypeProvider variableTypeProvider, ICrossReferenceService crossReferenceService)
        {
            m_CodesysObjectManager = codesysObjectManager;
            m_VariableTypeProvider = variableTypeProvider;
            m_CrossReferenceService = crossReferenceService;
        }

        public List<string> RenameItemAndReferences(string oldName, string newName)
        {
            // The result starts with oldName, followed by the OrgName of each variable passed to
            // the refactoring.
            var renamedVariables = new List<string>() { oldName };
            Guid oldNameObjectGuid;

            // The object is opened for editing only to read its GUID, and the using block releases
            // it before the rename.
            using (var editObject = m_CodesysObjectManager.EditObject<IPOUObject>(oldName))
            {
                oldNameObjectGuid = editObject.MetaObject.ObjectGuid;
            }
            var hProject = SystemInstances.Engine.Projects.PrimaryProject.Handle;

            SystemInstances.ObjectMgr.RenameObject(hProject, oldNameObjectGuid, newName);

            var refactoringService = ComponentManager.Singleton.GetSystemInstance<IRefactoringService>();
            // The lookup uses the new name, so it depends on the rename above having taken effect.
            var renamedItemMetaStub = m_CodesysObjectManager.GetMetaObject(newName);
            var findLocalVariables = FindRequiredGvlDeclarations(renamedItemMetaStub);
            foreach (var localVarItem in findLocalVariables)
            {
                // The new variable name is the OrgName with _QXZ appended, so Speed becomes
                // Speed_QXZ.
                IRefactoringRenameVariableOperation varRenameOperation =
                   refactoringService.Factories.CreateRenameVariableOperation(localVarItem.Item1, localVarItem.Item2, "Create smart object.", localVarItem.Item2.OrgName + "_QXZ");

                refactoringService.PerformRefactoring(varRenameOperation, null);
                renamedVariables.Add(localVarItem.Item2.OrgName);
            }

            return renamedVariables;
        }

        public List<string> GetRequiredLibraries(string objectName)
        {
            var preCompileContext = SystemInstances.LanguageModelMgr.GetCompileContext(SystemInstances.Engine.Projects.PrimaryProject.ActiveApplication);
            // Distinct collapses several types from the same library into one path entry.
            return GetAllRequiredVariableTypes(objectName)
                .Where(x => HasLibraryDependency(preCompileContext, x))
                .Select(x => GetLibraryDependency(preCompileContext, x))
                .Distinct()
                .ToList();
        }

        private string GetLibraryDependency(ICompileContext preCompileContext, VariableType structType) {
            // Only the text after the last dot is looked up, so Lib.MyStruct is searched as
            // MyStruct.
            var signatureName = structType.Type.Split('.').Last();
            return preCompileContext.GetSignature(signatureName).LibraryPath;
        }

        public List<VariableType> GetRequiredVariableTypes(string objectName)
        {
            var compileContext = SystemInstances.LanguageModelMgr.GetCompileContext(SystemInstances.Engine.Projects.PrimaryProject.ActiveApplication);
            // Complements GetRequiredLibraries by keeping the types whose signature has no library
            // path, including types with no signature found.
            return GetAllRequiredVariableTypes(objectName)
                .Where(x => !HasLibraryDependency(compileContext, x))
                .ToList<VariableType>();
        }

        private bool HasLibraryDependency(ICompileContext compileContext, VariableType structType)
        {
            var signatureName = structType.Type.Split('.').Last();
            // A null signature, or one that is not ISignature6, counts as having no library
            // dependency.
            if (!(compileContext.GetSignature(signatureName) is ISignature6 signature)) {
                return false;
            }
            return !String.IsNullOrEmpty(signature.LibraryPath);
        }

        private List<VariableType> GetAllRequiredVariableTypes(string objectName)
        {
            var preCompileContext = SystemInstances.LanguageModelMgr.GetCompileContext(SystemInstances.Engine.Projects.PrimaryProject.ActiveApplication);
            // Each top-level call gets a fresh visited set, and ToList runs the lazy recursion to
            // the end.
            return GetAllRequiredVariableTypes(preCompileContext, new HashSet<string>(), objectName).ToList<VariableType>();
        }

        private IEnumerable<VariableType> GetAllRequiredVariableTypes(ICompileContext preCompileContext, HashSet<string> investigatedTypes, string objectName)
        {
            // A name already scanned ends the branch at once, which stops cycles such as two
            // structs that refer to each other.
            if (investigatedTypes.Contains(objectName))
            {
                yield break;
            }
            
            var metaObject = m_CodesysObjectManager.GetMetaObject(objectName);
            if (null == metaObject) yield break;

            var localVariableTypes = FindLocalVariableDeclarations(metaObject)
                .Select(m_VariableTypeProvider.Provide);

            var crossReferenceTypes = m_CrossReferenceService
                .GetCrossReferences(metaObject)
                .Select(CreateVariableType);

            var requiredTypes = localVariableTypes.Concat(crossReferenceTypes);

            // requiredTypes is lazy, so its member and cross-reference queries run in the loop
            // below, after the name has been marked visited.
            investigatedTypes.Add(objectName);
            foreach (var requiredType in requiredTypes)
            {
                if (requiredType == null)
                {
                        continue;
                }
                
                yield return requiredType;

                // Library types are returned but not expanded. An array is expanded through its
                // element type, so ARRAY OF MyStruct scans MyStruct; other types are expanded
                // through their Type text.
                if (!HasLibraryDependency(preCompileContext, requiredType)){
                    // Recursive scan
                    foreach (var type in GetAllRequiredVariableTypes(preCompileContext, investigatedTypes, requiredType is IArrayVariableType arrayType ? arrayType.BaseType : requiredType.Type)){
                        yield return type;
                    }
                }
            }
        }

        private IEnumerable<Tuple<ISignature, IVariable>> FindLocalVariableDeclarations(IMetaObjectStub metaObject)
        {
            var preCompileContext = SystemInstances.LanguageModelMgr.GetCompileContext(SystemInstances.Engine.Projects.PrimaryProject.ActiveApplication);

            // Without a signature for the object's name, no local variables are reported.
            var programSignature = preCompileContext.GetSignature(metaObject.Name);

            if (programSignature == null)
            {
                return Enumerable.Empty<Tuple<ISignature, IVariable>>();
            }

            return programSignature.All.Select(x => new Tuple<ISignature, IVariable>(programSignature, x));
        }

        private VariableType CreateVariableType(IMetaObjectStub metaObject)
        {
            // A cross-referenced object becomes a struct type named after it, whose members come
            // from its signature and are each converted by the type provider.
            var structType = new StructVariableType { Name = metaObject.Name };

            var declaredVariableTypes = GetVariablesDeclaredInStruct(structType.Name)
                .Select(x => m_VariableTypeProvider.Provide(x));

            foreach (var item in declaredVariableTypes)
            {
                structType.VariableTypes.Add(item);
            }

            return structType;
        }

        private IEnumerable<Tuple<ISignature, IVariable>> GetVariablesDeclaredInStruct(string structName)
        {
            var preCompileContext = SystemInstances.LanguageModelMgr.GetCompileContext(SystemInstances.Engine.Projects.PrimaryProject.ActiveApplication);
            // This lookup uses GetSignature by exact name on the compile context and does not
            // treat enums specially, unlike the helper in VariableTypeProvider.
            var structSignature = preCompileContext.GetSignature(structName);

            if (structSignature != null)
            {
                return structSignature.All.Select(x => new Tuple<ISignature, IVariable>(structSignature, x));
            }

            return Enumerable.Empty<Tuple<ISignature, IVariable>>();
        }
    }
}
