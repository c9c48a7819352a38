// Stand-in for Microsoft SQL Server Compact (System.Data.SqlServerCe), a database engine of the panels that is not
// rebuilt: plain. A connection opens and a command can be made, but reading fails with SqlCeException, as when no
// engine is installed; the panel protocol library catches that and reports no database tables.
namespace System.Data.SqlServerCe
{
    public sealed class SqlCeConnection : IDisposable
    {
        public SqlCeConnection(string connectionString)
        {
        }

        public void Open()
        {
        }

        public SqlCeCommand CreateCommand()
        {
            return new SqlCeCommand();
        }

        public void Dispose()
        {
        }
    }

    public sealed class SqlCeCommand : IDisposable
    {
        public string CommandText { get; set; }

        public CommandType CommandType { get; set; }

        public IDataReader ExecuteReader(CommandBehavior behavior)
        {
            throw new SqlCeException("SQL Server Compact is not installed.");
        }

        public void Dispose()
        {
        }
    }

    public sealed class SqlCeException : Exception
    {
        public SqlCeException(string message) : base(message)
        {
        }
    }
}
