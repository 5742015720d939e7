using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Npgsql;

namespace DBSwitch_2.Tests
{
    /// <summary>
    /// The Oracle hosts of a test: one PostgreSQL database a host, made fresh from
    /// stubs/duplex.sql on the server that DUPLEX_PG names, and dropped on Dispose.
    /// </summary>
    sealed class Hosts : IDisposable
    {
        readonly string[] names;

        public Hosts(params string[] names)
        {
            this.names = names;
            string schema = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "duplex.sql"));
            foreach (string host in names)
            {
                Drop(host);
                Rows("postgres", "CREATE DATABASE \"" + host + "\"");
                Rows(host, schema);
            }
        }

        public static void Drop(string host)
        {
            Rows("postgres", "DROP DATABASE IF EXISTS \"" + host + "\" WITH (FORCE)");
        }

        /// <summary>Runs SQL on a host's database, the values bound as @p0, @p1, ...; each row's
        /// columns joined by '|'.</summary>
        public static List<string> Rows(string host, string sql, params object[] values)
        {
            var builder = new NpgsqlConnectionStringBuilder(Environment.GetEnvironmentVariable("DUPLEX_PG")) { Database = host };
            using (var connection = new NpgsqlConnection(builder.ConnectionString))
            using (var command = new NpgsqlCommand(sql, connection))
            {
                for (int i = 0; i < values.Length; i++)
                    command.Parameters.AddWithValue("p" + i, values[i]);
                connection.Open();
                var rows = new List<string>();
                using (var reader = command.ExecuteReader())
                    while (reader.Read())
                        rows.Add(string.Join("|", Enumerable.Range(0, reader.FieldCount).Select(reader.GetValue)));
                return rows;
            }
        }

        public void Dispose()
        {
            foreach (string host in names)
                Drop(host);
        }
    }
}
