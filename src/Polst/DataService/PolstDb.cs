using System;
using System.Configuration;
using System.Data;
using Npgsql;

namespace Polst.DataService
{
    /// <summary>
    /// Access to the registry database (connection string "Polst"). Values go in as parameters.
    /// </summary>
    public static class PolstDb
    {
        /// <summary>
        /// The connection string: ConnectionStrings["Polst"] of the configuration.
        /// </summary>
        public static string ConnectionString
        {
            get
            {
                ConnectionStringSettings settings = ConfigurationManager.ConnectionStrings["Polst"];
                if (settings == null || string.IsNullOrEmpty(settings.ConnectionString))
                {
                    throw new ConfigurationErrorsException("The connection string \"Polst\" is not configured.");
                }
                return settings.ConnectionString;
            }
        }

        /// <summary>
        /// Opens a new connection; the caller disposes it.
        /// </summary>
        public static NpgsqlConnection Open()
        {
            NpgsqlConnection connection = new NpgsqlConnection(ConnectionString);
            connection.Open();
            return connection;
        }

        /// <summary>
        /// A parameter for a command; null becomes DBNull.
        /// </summary>
        public static NpgsqlParameter Param(string name, object value)
        {
            return new NpgsqlParameter(name, value ?? DBNull.Value);
        }

        /// <summary>
        /// A list entry's name as it is stored: trimmed; empty for null.
        /// </summary>
        internal static string Clean(string name)
        {
            return name == null ? string.Empty : name.Trim();
        }

        /// <summary>
        /// Runs a query and returns its rows.
        /// </summary>
        public static DataTable Fill(string sql, params NpgsqlParameter[] parameters)
        {
            DataTable table = new DataTable();
            using (NpgsqlConnection connection = Open())
            using (NpgsqlCommand command = CreateCommand(connection, sql, parameters))
            using (NpgsqlDataAdapter adapter = new NpgsqlDataAdapter(command))
            {
                adapter.Fill(table);
            }
            return table;
        }

        /// <summary>
        /// Runs a query and adds its rows to the data set as a table of the given name.
        /// </summary>
        public static DataTable FillTable(DataSet dataSet, string tableName, string sql, params NpgsqlParameter[] parameters)
        {
            DataTable table = Fill(sql, parameters);
            table.TableName = tableName;
            dataSet.Tables.Add(table);
            return table;
        }

        /// <summary>
        /// Runs a statement and returns the number of rows it touched.
        /// </summary>
        public static int Execute(string sql, params NpgsqlParameter[] parameters)
        {
            using (NpgsqlConnection connection = Open())
            using (NpgsqlCommand command = CreateCommand(connection, sql, parameters))
            {
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Runs a query and returns the first column of its first row (null when there is none or
        /// it is NULL).
        /// </summary>
        public static object Scalar(string sql, params NpgsqlParameter[] parameters)
        {
            using (NpgsqlConnection connection = Open())
            using (NpgsqlCommand command = CreateCommand(connection, sql, parameters))
            {
                object value = command.ExecuteScalar();
                return value == DBNull.Value ? null : value;
            }
        }

        /// <summary>
        /// A command on an open connection (and transaction, if given) with the parameters added.
        /// </summary>
        public static NpgsqlCommand CreateCommand(NpgsqlConnection connection, string sql, params NpgsqlParameter[] parameters)
        {
            return CreateCommand(connection, null, sql, parameters);
        }

        public static NpgsqlCommand CreateCommand(NpgsqlConnection connection, NpgsqlTransaction transaction, string sql, params NpgsqlParameter[] parameters)
        {
            NpgsqlCommand command = new NpgsqlCommand(sql, connection, transaction);
            if (parameters != null)
            {
                foreach (NpgsqlParameter parameter in parameters)
                {
                    command.Parameters.Add(parameter);
                }
            }
            return command;
        }

        /// <summary>
        /// A column value of a row converted to T; default(T) (null for strings and nullables)
        /// when it is NULL. Enums take the integer value; strings take ToString() of any value.
        /// </summary>
        public static T Value<T>(DataRow row, string column)
        {
            return ConvertValue<T>(row[column]);
        }

        /// <summary>
        /// A text column of a row; "" when it is NULL.
        /// </summary>
        public static string Text(DataRow row, string column)
        {
            return Value<string>(row, column) ?? string.Empty;
        }

        private static T ConvertValue<T>(object value)
        {
            if (value == null || value == DBNull.Value)
            {
                return default(T);
            }
            Type target = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            if (target.IsInstanceOfType(value))
            {
                return (T)value;
            }
            if (target == typeof(string))
            {
                return (T)(object)value.ToString();
            }
            if (target.IsEnum)
            {
                return (T)Enum.ToObject(target, Convert.ToInt32(value));
            }
            return (T)Convert.ChangeType(value, target);
        }
    }
}
