/*
 * Builds variable trees from type descriptions. It also keeps the project's registered struct
 * types in a repository object, which is fetched or created lazily and dropped when the project
 * closes. CreateVariable dispatches on the kind of type. Struct and struct array kinds call the
 * public method again for each member. A standard type whose name matches a registered struct is
 * expanded as that struct. Types must therefore be registered before variables of them are
 * created, or those variables come out as plain standard variables.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Repository;
using TelriRa.AutomationPortal.Api.Variables;
using TelriRa.Common.Project;
using TelriRa.AutomationPortal.Project;
using Portal.Api.Contract;

namespace TelriRa.AutomationPortal.Variables.Services
{
    [Export(typeof(IVariableService))]
    internal class VariableService : IVariableService, IProjectAware
    {
        public static readonly string[] DefaultPrimitiveTypes = { "UINT", "INT", "LREAL", "REAL", "DINT", "DWORD", "LINT", "LWORD" };
        /// <summary>
        /// Static fields initialise in textual order, so DefaultPrimitiveTypes must stay above this
        /// line. The result is BOOL followed by the eight defaults.
        /// </summary>
        public static readonly string[] PrimitiveTypes = new[] { Bool }.Concat(DefaultPrimitiveTypes).ToArray();
        public static readonly string[] IntegralTypes = { "INT", "LREAL", "REAL", "DWORD", "LINT", "LWORD"};
        public const string Real = "REAL";
        public const string Bool = "BOOL";

        private readonly IProjectAwareService _projectAwareService;
        private readonly IRepository<IPortalObject> _repository;

        private VariablesServicePortalObject _variablesServicePortalObject;

        [ImportingConstructor]
        public VariableService(IProjectAwareService projectAwareService, IRepository<IPortalObject> repository)
        {
            _projectAwareService = projectAwareService;
            _repository = repository;
            // Registers for the project lifecycle callbacks below; ProjectClosed resets the cached
            // repository object.
            _projectAwareService.Register(this);
        }

        public void RegisterStructVariableType(StructVariableType variableType)
        {
            _variablesService.Add(variableType);
        }

        public List<StructVariableType> StructVariableTypes => _variablesService.VariableTypes;

        /// <summary>
        /// Looks in order at the cache, then the first matching object in the repository, then a
        /// new object added to the repository. Later calls reuse the same object until the cache is
        /// cleared.
        /// </summary>
        private VariablesServicePortalObject _variablesService
        {
            get
            {
                // Already cached
                if (_variablesServicePortalObject != null)
                {
                    return _variablesServicePortalObject;
                }

                _variablesServicePortalObject = _repository.GetOfType<VariablesServicePortalObject>().FirstOrDefault();

                if (_variablesServicePortalObject != null)
                {
                    return _variablesServicePortalObject;
                }

                _variablesServicePortalObject = new VariablesServicePortalObject();
                _repository.Add(_variablesServicePortalObject);
                return _variablesServicePortalObject;
            }
        }

        public Variable CreateVariable(IVariableType variableType, string variableName, string solutionPropertyReferenceName)
        {
            // Cases are tested in order and the first matching pattern wins; an unknown kind, or
            // null, returns null.
            switch (variableType)
            {
                case StructVariableType structVariableType:
                    return CreateVariable(structVariableType, variableName, solutionPropertyReferenceName);
                case ArrayVariableType arrayVariableInfo:
                    return CreateVariable(arrayVariableInfo, variableName, solutionPropertyReferenceName);
                case StandardVariableType standardVariableType:
                    return CreateVariable(standardVariableType, variableName, solutionPropertyReferenceName);
                case StructArrayVariableType structArrayVariableType:
                    return CreateVariable(structArrayVariableType, variableName, solutionPropertyReferenceName);
                default:
                    return null;
            }
        }
        
        private Variable CreateVariable(IStructVariableType structVariableType, string variableName, string solutionPropertyReferenceName)
        {
            // A struct variable always gets Ix set to true, while the other kinds take it from
            // their type.
            var structVariable = new StructVariable
            {
                Name = variableName,
                Type = structVariableType.Type,
                Ix = true,
                SolutionPropertyReferenceName = solutionPropertyReferenceName
            };

            foreach (var variableType in structVariableType.VariableTypes)
            {
                // Each member gets its type's name as its variable name and an empty reference
                // name; only the top-level variable carries the caller's reference.
                structVariable.Variables.Add(CreateVariable(variableType, variableType.Name, string.Empty));
            }

            return structVariable;
        }

        private static Variable CreateVariable(IArrayVariableType arrayVariableType, string variableName, string solutionPropertyReferenceName)
        {
            // Copies the bounds and base type as given; no element variables are created here.
            return new ArrayVariable
            {
                Name = variableName,
                Type = arrayVariableType.Type,
                BaseType = arrayVariableType.BaseType,
                Ix = arrayVariableType.UseInIx,
                SolutionPropertyReferenceName = solutionPropertyReferenceName,
                LowerBorder = arrayVariableType.LowerBorder,
                UpperBorder = arrayVariableType.UpperBorder
            };
        }

        private Variable CreateVariable(IStandardVariableType standardVariableType, string variableName, string solutionPropertyReferenceName)
        {
            // Example: a standard type whose Type equals a registered struct's Type yields a
            // StructVariable with that struct's members, not a StandardVariable.
            var structVariableType = StructVariableTypes.FirstOrDefault(x => x.Type == standardVariableType.Type);

            if (structVariableType != null)
            {
                return CreateVariable(structVariableType, variableName, solutionPropertyReferenceName);
            }

            return new StandardVariable
            {
                Name = variableName,
                Type = standardVariableType.Type,
                SolutionPropertyReferenceName = solutionPropertyReferenceName,
                Ix = standardVariableType.UseInIx
            };
        }

        private Variable CreateVariable(StructArrayVariableType variableType, string variableName, string solutionPropertyReferenceName)
        {
            var variable = new StructArrayVariable
            {
                Name = variableName,
                Type = variableType.Type,
                BaseType = variableType.BaseType,
                Ix = variableType.UseInIx,
                SolutionPropertyReferenceName = solutionPropertyReferenceName,
                LowerBorder = variableType.LowerBorder,
                UpperBorder = variableType.UpperBorder
            };

            foreach (var type in variableType.VariableTypes)
            {
                // Members are built once from the struct description, not once per index between
                // LowerBorder and UpperBorder.
                variable.Variables.Add(CreateVariable(type, type.Name, string.Empty));
            }

            return variable;
        }

        public void ProjectOpened()
        {
        }

        public void ProjectClosing()
        {
        }

        public void ProjectClosed()
        {
            // Clearing the cache makes the next access look up the repository object of whichever
            // project is open at that time.
            _variablesServicePortalObject = null;
        }
    }
}
