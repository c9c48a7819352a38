/*
 * Pairs an Excel column heading with the name of the property it maps to; the one-argument
 * constructor uses the heading as the property name too.
 */
namespace TelriRa.AutomationPortal.Excel
{
	public class ExcelColumnInfo
	{
		readonly string m_Name;
		readonly string m_PropertyName;


		public ExcelColumnInfo(string name)
			: this(name, name)
		{
		}


		public ExcelColumnInfo(string name, string propertyName)
		{
			m_Name = name;
			m_PropertyName = propertyName;
		}


		public string Name
		{
			get { return m_Name; }
		}


		public string PropertyName
		{
			get { return m_PropertyName; }
		}
	}
}
