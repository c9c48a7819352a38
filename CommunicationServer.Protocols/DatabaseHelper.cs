/*
 * Appends a description of a SQL Server Compact database file to an XML document. When the path is
 * an existing file with the database extension, a node named with the file name is added. The
 * database's system table is then read directly, and each row becomes a child node with table id,
 * row count and table name attributes. Static helpers map null or DBNull database values to
 * defaults.
 */
using System;
using System.Text;
using System.Xml;
using System.IO;
using System.Data.SqlServerCe;
using System.Data;

namespace CommunicationServer.Protocols
{
    public class DatabaseHelper : NodeHelper
    {
        public const string SystemTableName = "NEO_SYSTEMTABLE";

        public const string SystemTableNodeType = "SystemTableInfo";
        public const string SystemTableValueNodeType = "SystemTableValue";

        private readonly string m_DatabaseFilePath;

        public DatabaseHelper(XmlDocument xmlDocument, string databaseFilePath)
            : base(ref xmlDocument)
        {
            m_DatabaseFilePath = databaseFilePath;
        }

        public static bool IsDatabaseFile(string filePath)
        {
            // File.Exists is checked first, so a missing path returns false. Path.GetExtension
            // includes the dot, and the comparison ignores case.
            return File.Exists(filePath) && Path.GetExtension(filePath).Equals(string.Format(Resources.Strings.FileExtensionFormat, CommunicationServerConstants.DatabaseFileExtension), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Adds nothing when the path fails IsDatabaseFile.
        /// </summary>
        public void AddSystemTablesInfo(XmlElement parentElement)
        {
            if (IsDatabaseFile(m_DatabaseFilePath))
            {
                string dbName = Path.GetFileName(m_DatabaseFilePath);

                XmlElement info = AddNode(parentElement, SystemTableNodeType, Resources.Strings.DatabaseNameAttribute, dbName,true);
                FillTableData(info);
            }
        }

        private void FillTableData(XmlElement e)
        {
            using (SqlCeConnection conn = new SqlCeConnection(string.Format(Resources.Strings.ConnectionStringFormat, m_DatabaseFilePath)))
            {
                conn.Open();
                {
                    // A failed query yields a null reader. Returning early still disposes the
                    // connection through the outer using.
                    using (IDataReader reader = CreateCommand(conn))
                    {
                        if (reader == null) return;
                        while (reader.Read())
                        {
                            // All three columns are read as strings; the row count is stored as
                            // attribute text.
                            string tableID = reader.GetString(reader.GetOrdinal(Resources.Strings.TableIdColumn));
                            string tableName = reader.GetString(reader.GetOrdinal(Resources.Strings.TableNameColumn));
                            string rowCount = reader.GetString(reader.GetOrdinal(Resources.Strings.RowCountColumn));

                            XmlElement element = AddNode(e, Resources.Strings.SystemTableValueNodeType, Resources.Strings.TableIdColumn, tableID, true);

                            AddNodeAttribute(element, Resources.Strings.RowCountColumn, rowCount);

                            AddNodeAttribute(element, Resources.Strings.TableNameColumn, tableName);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// TableDirect opens the named table without SQL. CloseConnection makes closing the reader
        /// also close the connection. A SqlCeException gives null instead of propagating.
        /// </summary>
        private static IDataReader CreateCommand(SqlCeConnection conn)
        {
            using (SqlCeCommand cmd = conn.CreateCommand())
            {
                cmd.CommandText = Resources.Strings.SystemTableName;
                cmd.CommandType = CommandType.TableDirect;
                try
                {
                    return cmd.ExecuteReader(CommandBehavior.CloseConnection | CommandBehavior.SingleResult);
                }
                catch (SqlCeException)
                {
                    return null;
                }
            }

        }

        /// <summary>
        /// Null or DBNull becomes DateTime.MinValue. Other values go through Convert.ToDateTime,
        /// which throws if they cannot be converted.
        /// </summary>
        public static DateTime ToDateTime(object dateTime)
        {
            if (dateTime == null || dateTime == DBNull.Value)
                return DateTime.MinValue;

            return Convert.ToDateTime(dateTime);

        }

        /// <summary>
        /// Null or DBNull becomes an empty string.
        /// </summary>
        public static string ToStr(object str)
        {
            if (str == null || str == DBNull.Value)
                return string.Empty;

            return Convert.ToString(str);
        }
    }
}
