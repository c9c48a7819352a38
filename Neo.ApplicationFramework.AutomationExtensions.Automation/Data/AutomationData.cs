/*
 * Defines the data contracts for automation: a base type carrying Name, then result, data item,
 * logger, recipe, project and report types built on it, plus two settings types without a Name.
 * Collection members are created in the parameterless constructors, so objects built in code start
 * with empty lists.
 */
using System.Collections.Generic;
using System.IO.Ports;
using System.Runtime.Serialization;

namespace Neo.ApplicationFramework.AutomationExtensions.Automation.Data
{
	/// <summary>
	/// Base contract that supplies the Name member inherited by most contracts here.
	/// </summary>
	[DataContract]
	public class AutomationBaseDto
	{
		[DataMember]
		public string Name { get; set; }
	}

	[DataContract]
	public class AutomationResultDto : AutomationBaseDto
	{
		[DataMember]
		public string ActualName { get; set; }

		[DataMember]
		public bool Succeeded { get; set; }

		[DataMember]
		public string ErrorMessage { get; set; }

		public AutomationResultDto()
		{
		}

		/// <summary>
		/// Leaves ErrorMessage null.
		/// </summary>
		public AutomationResultDto(string name, string actualName, bool succeeded)
		{
			Name = name;
			ActualName = actualName;
			Succeeded = succeeded;
		}
	}

	[DataContract]
	public class DataItemDto : AutomationBaseDto
	{
		[DataMember]
		public string Address { get; set; }

		public DataItemDto()
		{
		}

		public DataItemDto(string name, string address)
		{
			Name = name;
			Address = address;
		}

		/// <summary>
		/// Joins Name and Address with a dash. A null member adds empty text, so Name "Tag1" with a
		/// null Address gives "Tag1 - ".
		/// </summary>
		public override string ToString()
		{
			return $"{Name} - {Address}";
		}
	}

	[DataContract]
	public class DataLoggerDto : AutomationBaseDto
	{
		[DataMember]
		public string TriggerDataConnection { get; set; }

		[DataMember]
		public int LogIntervall { get; set; }

		/// <summary>
		/// The setter is private, so callers add to the list created in the constructor instead of
		/// replacing it.
		/// </summary>
		[DataMember]
		public List<LogItemDto> LogItems { get; private set; }

		public DataLoggerDto()
		{
			LogItems = new List<LogItemDto>();
		}
	}

	[DataContract]
	public class LogItemDto : AutomationBaseDto
	{
		[DataMember]
		public string DataConnection { get; set; }
	}

	[DataContract]
	public class ProjectDto : AutomationBaseDto
	{
		[DataMember]
		public string ProjectPath { get; set; }

		/// <summary>
		/// Typed as IEnumerable with no initializer, so it stays null until something assigns it.
		/// </summary>
		[DataMember]
		public IEnumerable<Controller.DriverSettings.ControllerDto> Controllers { get; set; }
	}

	[DataContract]
	public class ReportDto : AutomationBaseDto
	{
	}

	[DataContract]
	public class RecipeDto : AutomationBaseDto
	{
		[DataMember]
		public List<RecipeItemDto> RecipeItems { get; private set; }

		public RecipeDto()
		{
			RecipeItems = new List<RecipeItemDto>();
		}
	}

	[DataContract]
	public class RecipeItemDto : AutomationBaseDto
	{
		[DataMember]
		public string DataConnection { get; set; }
	}

	/// <summary>
	/// Unlike the contracts above, the two settings contracts carry no Name member.
	/// </summary>
	[DataContract]
	public class VncSettingsDto
	{
		[DataMember]
		public bool Enable { get; set; }

		[DataMember]
		public string ViewOnlyPassword { get; set; }

		[DataMember]
		public string FullAccessPassword { get; set; }

		[DataMember]
		public uint ViewerPort { get; set; }

		[DataMember]
		public uint BrowserPort { get; set; }
	}

	[DataContract]
	public class WebServerSettingsDto
	{
		[DataMember]
		public bool Enable { get; set; }

		[DataMember]
		public int Port { get; set; }

		[DataMember]
		public bool EnableFormsAuthentication { get; set; }

		[DataMember]
		public string Username { get; set; }

		[DataMember]
		public string Password { get; set; }
	}
}
