// A stand-in for SQL Server Compact's SqlCeConnection: hands the work on to SQLite, which opens
// the .sdf file named in the connection string as an SQLite database file.
using System.Data.SQLite;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeConnection : IDisposable
    {
        private readonly SQLiteConnection _connection;

        public SqlCeConnection(string connectionString)
        {
            _connection = new SQLiteConnection(connectionString);
        }

        public void Open() => _connection.Open();

        public SqlCeCommand CreateCommand() => new SqlCeCommand(_connection.CreateCommand());

        public void Dispose() => _connection.Dispose();
    }
}
