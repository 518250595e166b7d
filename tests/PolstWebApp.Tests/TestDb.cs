using System;
using Npgsql;

namespace PolstWebApp.Tests
{
    /// <summary>Direct access to the running program's database, to lay out a test's data and read what a page stored.</summary>
    public static class TestDb
    {
        public static readonly string ConnectionString =
            "Host=127.0.0.1;Port=5432;Database=" + (Environment.GetEnvironmentVariable("POLST_DB") ?? "polst") + ";Username=polst;Password=polst";

        /// <summary>Runs the SQL with @p0, @p1, ... bound to the values; returns the first column of the first row.</summary>
        public static object Scalar(string sql, params object[] values)
        {
            using (var connection = new NpgsqlConnection(ConnectionString))
            using (var command = new NpgsqlCommand(sql, connection))
            {
                for (int i = 0; i < values.Length; i++)
                    command.Parameters.AddWithValue("p" + i, values[i] ?? DBNull.Value);
                connection.Open();
                var result = command.ExecuteScalar();
                return result == DBNull.Value ? null : result;
            }
        }
    }
}
