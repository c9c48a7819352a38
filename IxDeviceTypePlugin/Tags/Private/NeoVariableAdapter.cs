/*
 * Flattens variables into plain StandardVariable entries. The public method keeps only those with
 * Ix set. Arrays become one entry per index, struct arrays become cloned per-index structs, and
 * structs are expanded into their members. Nested members go back through the public method.
 * Results are produced lazily: arrays first, then struct arrays, then structs, then plain
 * variables.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;

using TelriRa.IxDeviceTypePlugin.Common;
using Portal.Api.Contract;

#endregion

namespace TelriRa.IxDeviceTypePlugin.Tags.Private
{
  [Export(typeof(INeoVariableAdapter))]
  internal class NeoVariableAdapter : INeoVariableAdapter
  {
    public IEnumerable<StandardVariable> GetStandardVariables(IEnumerable<Variable> x)
    {
      // Materialized once so the four type passes below share one filtered snapshot.
      Variable[] y = x.Where(v => v.Ix).ToArray<Variable>();
      foreach (ArrayVariable a in y.OfType<ArrayVariable>())
      {
        foreach (StandardVariable j in this.GetStandardVariables(a))
        {
          yield return j;
        }
      }
      foreach (StructArrayVariable a in y.OfType<StructArrayVariable>())
      {
        foreach (StructVariable s in this.GetStructVariables(a))
        {
          foreach (StandardVariable j in this.GetStandardVariables(s))
          {
            yield return j;
          }
        }
      }
      foreach (StructVariable s in y.OfType<StructVariable>())
      {
        foreach (StandardVariable j in this.GetStandardVariables(s))
        {
          yield return j;
        }
      }
      foreach (StandardVariable t in y.OfType<StandardVariable>())
      {
        yield return t;
      }
    }

    private IEnumerable<StandardVariable> GetStandardVariables(ArrayVariable x)
    {
      if (x != null)
      {
        // Bounds are inclusive: LowerBorder 2 and UpperBorder 4 yield elements 2, 3 and 4, and a
        // lower bound above the upper yields nothing.
        for (int i = x.LowerBorder; i <= x.UpperBorder; ++i)
        {
          yield return new StandardVariable()
          {
            Type = x.BaseType,
            Name = string.Format(ArrayElementFormats.Get(421), x.FullName, i),
            Ix = x.Ix,
            Address = string.Format(ArrayElementFormats.Get(348), x.FullAddress, i),
            StationNumber = x.StationNumber
          };
        }
      }
    }

    private IEnumerable<StandardVariable> GetStandardVariables(StructVariable x)
    {
      if (x != null)
      {
        // Direct standard members are returned without an Ix check. Only the remaining members
        // pass through the public method, which drops those without Ix.
        foreach (StandardVariable standardVariable in x.Variables.OfType<StandardVariable>())
        {
          yield return standardVariable;
        }
        foreach (StandardVariable t in this.GetStandardVariables(x.Variables.Except<Variable>((IEnumerable<Variable>) x.Variables.OfType<StandardVariable>())))
          yield return t;
      }
    }

    private IEnumerable<StructVariable> GetStructVariables(StructArrayVariable x)
    {
      if (x != null)
      {
        for (int i = x.LowerBorder; i <= x.UpperBorder; ++i)
        {
          StructVariable y = new StructVariable()
          {
            Name = string.Format(ArrayElementFormats.Get(343), x.FullName, i),
            Address = string.Format(ArrayElementFormats.Get(334), x.FullAddress, i),
            Type = x.BaseType,
            Ix = x.Ix,
            VariableArray = x.VariableArray.Select<Variable, object>((Func<Variable, object>) (v => ((ICloneable) v).Clone())).Cast<Variable>().ToArray<Variable>(),
            StationNumber = x.StationNumber
          };
          yield return y;
        }
      }
    }
  }
}
