/*
 * Struct variable whose member swap removes the old entry and appends the new one at the end.
 */
namespace Portal.Api.Contract
{
    public class StructVariable : StructVariableBase
    {

        public void OverwriteVariable(Variable existingVariable, Variable newVariable)
        {
            Variables.Remove(existingVariable);
            Variables.Add(newVariable);
        }
    }
}
