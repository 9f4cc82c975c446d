using System;
using System.Data;
using System.IO;
using System.Reflection;
using Microsoft.Data.Sqlite;

namespace SQLiteHelper
{
    /// <summary>
    /// The program's SQLite database, a file beside the program. It is made from the schema
    /// script Database\drasara.sql the first time it is opened.
    /// </summary>
    public class SQLiteDatabase
    {
        public static readonly string DatabasePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "drasara.db");
        private static readonly object createLock = new object();

        public SQLiteDatabase()
        {
            lock (createLock)
            {
                if (!File.Exists(DatabasePath))
                {
                    using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("drasara.sql"))
                    using (StreamReader reader = new StreamReader(stream))
                    {
                        ExecuteNonQuery(reader.ReadToEnd());
                    }
                }
            }
        }

        /// <summary>
        /// Runs a query and returns its rows. Values given after the text are bound to @p0, @p1...
        /// </summary>
        public DataTable GetDataTable(string sql, params object[] values)
        {
            DataTable dt = new DataTable();
            using (SqliteConnection connection = Open())
            using (SqliteCommand command = Command(connection, sql, values))
            using (SqliteDataReader reader = command.ExecuteReader())
            {
                for (int i = 0; i < reader.FieldCount; i++)
                {
                    dt.Columns.Add(reader.GetName(i), typeof(object));
                }
                while (reader.Read())
                {
                    object[] row = new object[reader.FieldCount];
                    reader.GetValues(row);
                    dt.Rows.Add(row);
                }
            }
            return dt;
        }

        /// <summary>
        /// Runs every statement of the text, as given and with no transaction around it, and
        /// returns the number of rows changed.
        /// </summary>
        public int ExecuteNonQuery(string sql, params object[] values)
        {
            using (SqliteConnection connection = Open())
            using (SqliteCommand command = Command(connection, sql, values))
            {
                return command.ExecuteNonQuery();
            }
        }

        private static SqliteConnection Open()
        {
            SqliteConnection connection = new SqliteConnection("Data Source=" + DatabasePath + ";Pooling=False");
            connection.Open();
            return connection;
        }

        private static SqliteCommand Command(SqliteConnection connection, string sql, object[] values)
        {
            SqliteCommand command = connection.CreateCommand();
            command.CommandText = sql;
            for (int i = 0; i < values.Length; i++)
            {
                command.Parameters.AddWithValue("@p" + i, values[i] ?? DBNull.Value);
            }
            return command;
        }
    }

    /// <summary>
    /// The same database under the name that the screens' look-ups use.
    /// </summary>
    public class SQLiteOperations : SQLiteDatabase
    {
        public DataTable operation_Select(string sql)
        {
            return GetDataTable(sql);
        }
    }
}
