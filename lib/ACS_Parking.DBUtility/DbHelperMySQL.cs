/*
 * Each call opens its own connection, runs one command and disposes both before returning, so
 * nothing is held between calls. A query's rows are fully loaded into a DataTable before the
 * connection closes.
 */
using System;
using System.Configuration;
using System.Data;
using MySqlConnector;

namespace ACS_Parking.DBUtility
{
    /// <summary>
    /// Query, execute and single-value helpers over MySqlConnector. The values bind to @p0, @p1, ...
    /// </summary>
    public static class DbHelperMySQL
    {
        /// <summary>
        /// Read once, when the class is first used; assigning the field later affects only later
        /// calls.
        /// </summary>
        public static string connectionString = ConfigurationManager.AppSettings["ConnectionString"];

        public static DataTable Query(string sql, params object[] parameters)
        {
            return Run(sql, parameters, command =>
            {
                DataTable table = new DataTable();
                using (MySqlDataReader reader = command.ExecuteReader())
                    table.Load(reader);
                return table;
            });
        }

        public static int ExecuteSql(string sql, params object[] parameters)
        {
            return Run(sql, parameters, command => command.ExecuteNonQuery());
        }

        public static object GetSingle(string sql, params object[] parameters)
        {
            return Run(sql, parameters, command => command.ExecuteScalar());
        }

        static T Run<T>(string sql, object[] parameters, Func<MySqlCommand, T> run)
        {
            using (MySqlConnection connection = new MySqlConnection(connectionString))
            using (MySqlCommand command = new MySqlCommand(sql, connection))
            {
                for (int i = 0; i < parameters.Length; i++)
                    command.Parameters.AddWithValue("@p" + i, parameters[i] ?? DBNull.Value);
                // Opened only after the parameters are bound; an open or SQL failure throws to the
                // caller, still disposing both.
                connection.Open();
                return run(command);
            }
        }
    }
}
