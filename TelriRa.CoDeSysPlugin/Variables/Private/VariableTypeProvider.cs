/*
 * Converts a compiled CoDeSys variable, paired with its signature, into a portal VariableType tree
 * and exports the converter through MEF. Struct variables and arrays of structs recurse through
 * Provide over the members found in the struct's signature. Arrays of either kind also get their
 * first dimension's bounds evaluated in a global scope. All other variables become a standard
 * type. Enum types, and struct types with no signature found, yield an empty member list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using _3S.CoDeSys;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.LanguageModel;
using Portal.Api.Contract;

namespace TelriRa.CoDeSysPlugin.Variables.Private
{
    [Export(typeof(IVariableTypeProvider))]
    internal class VariableTypeProvider
        : IVariableTypeProvider
    {
        public VariableType Provide(Tuple<ISignature, IVariable> variableTuple)
        {
            var variable = variableTuple.Item2;

            VariableType variableType;

            // A struct is recognised by its type class's text matching Userdef, ignoring case.
            if (VariableIsStruct(variable))
            {
                variableType = new StructVariableType
                {
                    Name = variable.OrgName,
                    Type = variable.OriginalType.ToString(),
                    VariableTypes = GetVariablesDeclaredInStruct(variable.OriginalType)
                        .Select(Provide)
                        .ToList()
                };
            }
            else if (variable.OriginalType.Class == TypeClass.Array)
            {
                if (VariableIsStructArray(variable))
                {
                    // For a struct array, the members come from the element type. Name, Type and
                    // bounds for both array kinds are filled in by SetupArrayType afterwards.
                    variableType = new StructArrayVariableType
                    {
                        VariableTypes = GetVariablesDeclaredInStruct(variable.OriginalType.BaseType)
                        .Select(Provide)
                        .ToList()
                    };
                }
                else
                {
                    variableType = new ArrayVariableType();
                }
                SetupArrayType((IArrayVariableType)variableType, variableTuple);
            }
            else
            {
                variableType = new StandardVariableType
                {
                    Name = variable.OrgName,
                    Type = variable.OriginalType.ToString(),
                    UseInIx = true,
                };
            }

            return variableType;
        }

        private IEnumerable<Tuple<ISignature, IVariable>> GetVariablesDeclaredInStruct(ICompiledType type)
        {
            // An enum has no member variables to expand, so it returns empty before any signature
            // lookup.
            if (type.Class == TypeClass.Enum)
            {
                return Enumerable.Empty<Tuple<ISignature, IVariable>>();
            }
           
            var precompileContext = SystemInstances.LanguageModelMgr.GetPrecompileContext(SystemInstances.Engine.Projects.PrimaryProject.ActiveApplication);
            // The signature is found by the type's text in the active application's precompile
            // context. If several match, the first is used.
            var structSignature = precompileContext.FindSignature(type.ToString()).FirstOrDefault();

            if (structSignature != null)
            {
                return structSignature.All.Select(x => new Tuple<ISignature, IVariable>(structSignature, x));
            }

            return Enumerable.Empty<Tuple<ISignature, IVariable>>();
        }

        private bool VariableIsStruct(IVariable variable)
        {
            return variable.OriginalType.Class.ToString().Equals("Userdef", StringComparison.InvariantCultureIgnoreCase);
        }

        private bool VariableIsStructArray(IVariable variable)
        {
            return variable.OriginalType.Class == TypeClass.Array
                    && variable.OriginalType.BaseType.Class.ToString().Equals("Userdef", StringComparison.InvariantCultureIgnoreCase);
        }

        private void SetupArrayType(IArrayVariableType arrayVariableType, Tuple<ISignature, IVariable> variableTuple)
        {
            var variable = variableTuple.Item2;
            // The scope comes from the first compile context, or is null when there are none.
            var iScope = SystemInstances.LanguageModelMgr.CompileContexts.FirstOrDefault()?.CreateGlobalIScope();

            var variableCompiledType = variable.OriginalType as IArrayType;

            Int32 low;
            bool hasErr;
            // Only the first dimension is read, so ARRAY[1..3, 0..4] gives bounds 1 and 3. hasErr
            // comes from the lower-border call and is passed by reference to the upper-border
            // call.
            low = variableCompiledType.Dimensions[0].LowerBorderInt(out hasErr, iScope);
            Int32 high = variableCompiledType.Dimensions[0].UpperBorderInt(ref hasErr, iScope);

            arrayVariableType.LowerBorder = low;
            arrayVariableType.UpperBorder = high;
            arrayVariableType.Name = variable.OrgName;
            arrayVariableType.Type = variable.OriginalType.ToString();
            arrayVariableType.BaseType = variable.OriginalType.BaseType.ToString();
            arrayVariableType.UseInIx = true;
        }
    }
}
