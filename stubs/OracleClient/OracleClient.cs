// Stand-in for System.Data.OracleClient, which needs Oracle's native client that these machines
// lack. Only the members DBSwitch_2 calls. Each Oracle host is a PostgreSQL database named as the
// connect descriptor's Host= is written, the account (User ID) is the schema searched, and the
// PostgreSQL server and login come from the environment variable DUPLEX_PG (an Npgsql connection
// string). Every database error reaches the caller as OracleException.
using System.Data.Common;
using System.Text.RegularExpressions;
using Npgsql;
using NpgsqlTypes;

namespace System.Data.OracleClient
{
    public enum OracleType { VarChar }

    public sealed class OracleException : DbException
    {
        internal OracleException(Exception inner) : base(inner.Message, inner) { }

        internal static T Wrap<T>(Func<T> call)
        {
            try { return call(); }
            catch (NpgsqlException ex) { throw new OracleException(ex); }
        }
    }

    public sealed class OracleConnection
    {
        internal readonly NpgsqlConnection Connection;

        public OracleConnection(string connectionString)
        {
            var builder = new NpgsqlConnectionStringBuilder(Environment.GetEnvironmentVariable("DUPLEX_PG"));
            builder.Database = Regex.Match(connectionString, @"Host=([^)]*)\)", RegexOptions.IgnoreCase).Groups[1].Value;
            builder.SearchPath = Regex.Match(connectionString, @"User ID=\s*([^;]*)", RegexOptions.IgnoreCase).Groups[1].Value.Trim();
            Connection = new NpgsqlConnection(builder.ConnectionString);
        }

        public void Open() { OracleException.Wrap(() => { Connection.Open(); return 0; }); }

        public void Close() { Connection.Close(); }
    }

    public sealed class OracleParameterCollection
    {
        readonly NpgsqlParameterCollection parameters;

        internal OracleParameterCollection(NpgsqlParameterCollection parameters) { this.parameters = parameters; }

        public NpgsqlParameter Add(string name, OracleType type)
        {
            return parameters.Add(name, NpgsqlDbType.Varchar);
        }
    }

    public sealed class OracleCommand
    {
        readonly NpgsqlCommand command;

        public OracleCommand(string commandText, OracleConnection connection)
        {
            command = new NpgsqlCommand(commandText, connection.Connection);
            Parameters = new OracleParameterCollection(command.Parameters);
        }

        /// <summary>StoredProcedure runs the text as CALL, with () added where it has none.</summary>
        public CommandType CommandType
        {
            set
            {
                if (value == CommandType.StoredProcedure)
                    command.CommandText = "CALL " + command.CommandText + (command.CommandText.Contains("(") ? "" : "()");
            }
        }

        public OracleParameterCollection Parameters { get; }

        public object ExecuteOracleScalar() { return OracleException.Wrap(() => command.ExecuteScalar()); }

        public OracleDataReader ExecuteReader() { return OracleException.Wrap(() => new OracleDataReader(command.ExecuteReader())); }

        public int ExecuteNonQuery() { return OracleException.Wrap(() => command.ExecuteNonQuery()); }
    }

    public sealed class OracleDataReader
    {
        readonly NpgsqlDataReader reader;

        internal OracleDataReader(NpgsqlDataReader reader) { this.reader = reader; }

        public bool Read() { return OracleException.Wrap(() => reader.Read()); }

        public string GetString(int i) { return reader.GetString(i); }
    }
}
