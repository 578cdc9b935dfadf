// A stand-in for SQL Server Compact's SqlCeCommand: runs its text through an SQLite command.
using System.Data.Common;
using System.Data.SQLite;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeCommand
    {
        private readonly SQLiteCommand _command;

        internal SqlCeCommand(SQLiteCommand command)
        {
            _command = command;
        }

        public string CommandText
        {
            get => _command.CommandText;
            set => _command.CommandText = value;
        }

        public DbDataReader ExecuteReader() => _command.ExecuteReader();
    }
}
