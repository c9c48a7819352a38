/*
 * Defines the object-info types for CODESYS items, built on ObjectInfo. The base type reports a
 * fixed type string and image path, and each of its six subclasses overrides only the type string.
 * The KnownType list names all six subclasses, so a data contract serializer can restore a derived
 * instance where the base type is declared.
 */
using System;
using System.Runtime.Serialization;
using Portal.Api.Contract;

namespace TelriRa.CoDeSysPlugin.Contract
{
	[Serializable]
	[KnownType(typeof(CodesysPouObject))]
	[KnownType(typeof(CodesysFunctionBlockObject))]
	[KnownType(typeof(CodesysLibraryObject))]
	[KnownType(typeof(CodesysStructObject))]
	[KnownType(typeof(CodesysEnumObject))]
	[KnownType(typeof(CodesysGvlObject))]
	public class CodesysObjectInfo: ObjectInfo
	{
		public override string Type
		{
			get
			{
				return "CodesysObject";
			}
		}
    
		public override string ImageSource
		{
			get
			{
				// No subclass overrides this, so every derived object shows the same relative
				// image.
				return "Resources\\Pou.png";
			}
		}
	}
    
  [Serializable]
	public class CodesysPouObject: CodesysObjectInfo
	{
		public override string Type
		{
			get
			{
				return "CodesysPouObject";
			}
		}
	}

  [Serializable]
  public class CodesysFunctionBlockObject : CodesysObjectInfo
  {
    public override string Type
    {
      get
      {
        return "CodesysFunctionBlockObject";
      }
    }
  }

  [Serializable]
  public class CodesysLibraryObject : CodesysObjectInfo
  {
    public override string Type
    {
      get
      {
        return "CodesysLibraryObject";
      }
    }

    /// <summary>
    /// Only the library object carries a path. The other subclasses add no data of their own.
    /// </summary>
    public string LibraryPath { get; set; }
  }

  [Serializable]
  public class CodesysEnumObject : CodesysObjectInfo
  {
    public override string Type
    {
      get
      {
        return "CodesysEnumObject";
      }
    }
  }

  [Serializable]
  public class CodesysStructObject : CodesysObjectInfo
  {
    public override string Type
    {
      get
      {
        return "CodesysStructObject";
      }
    }
  }

  [Serializable]
  public class CodesysGvlObject : CodesysObjectInfo
  {
    public override string Type
    {
      get
      {
        return "CodesysGvlObject";
      }
    }
  }
}
