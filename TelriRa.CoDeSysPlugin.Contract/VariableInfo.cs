/*
 * Plain class naming a variable, its type and a comment, with no data contract attributes.
 */
namespace TelriRa.CoDeSysPlugin.Contract
{
    public class VariableInfo
    {
        public string Name { get; set; }
        public string Type { get; set; }
        public string Comment { get; set; }
    }
}
