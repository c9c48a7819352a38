/*
 * Adds a private bit-write member and a DB-string member to the partial Epl class.
 */
namespace ValriTec.WarpPlugin.PVM.PE.AreaMaps;

public partial class Epl 
{


    void Write(bool value, int bitIndex)
    {
    }

    string GetDbString()
    {
        return string.Empty;
    }
}
