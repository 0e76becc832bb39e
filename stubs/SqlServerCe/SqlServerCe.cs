// Stand-in for System.Data.SqlServerCe (SQL Server Compact 4.0), which does not exist on this machine.
// It hands every call on to SQLite through Mono.Data.Sqlite and keeps the Compact behaviour the game
// code relies on: parameter names match without regard to case (the SQL may write @Parent where the
// caller adds @parent), and "Data Source=...;Password=...;encrypt database=TRUE" connection strings
// parse. SQLite here has no encryption: the password is accepted and not used.
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public class SqlCeConnection : IDisposable
    {
        internal SqliteConnection Inner;

        public SqlCeConnection(string connectionString)
        {
            DataSource = ParseDataSource(connectionString);
            Inner = new SqliteConnection("Data Source=" + DataSource + ";Pooling=False");
        }

        public string DataSource { get; }

        public ConnectionState State => Inner.State;

        /// <summary>Like SQL Server Compact, refuses a missing file or one that is not a database.</summary>
        public void Open()
        {
            if (!IO.File.Exists(DataSource))
            {
                throw new IO.FileNotFoundException("The database file cannot be found.", DataSource);
            }
            Inner.Open();
            try
            {
                using (SqliteCommand cmd = new SqliteCommand("select count(*) from sqlite_master", Inner))
                {
                    cmd.ExecuteScalar();
                }
            }
            catch (Exception)
            {
                Inner.Close();
                throw;
            }
        }

        public void Close() => Inner.Close();

        public void Dispose() => Inner.Dispose();

        internal static string ParseDataSource(string connectionString)
        {
            foreach (string part in connectionString.Split(';'))
            {
                int eq = part.IndexOf('=');
                if (eq < 0)
                {
                    continue;
                }
                string key = part.Substring(0, eq).Replace(" ", "").Trim();
                if (key.Equals("DataSource", StringComparison.OrdinalIgnoreCase))
                {
                    return part.Substring(eq + 1).Trim();
                }
            }
            throw new ArgumentException("The connection string names no Data Source.");
        }
    }

    public class SqlCeParameter
    {
        public SqlCeParameter(string name, object value)
        {
            ParameterName = name;
            Value = value;
        }

        public string ParameterName { get; set; }
        public object Value { get; set; }
    }

    public class SqlCeParameterCollection
    {
        internal readonly List<SqlCeParameter> Items = new List<SqlCeParameter>();

        public SqlCeParameter AddWithValue(string parameterName, object value)
        {
            SqlCeParameter p = new SqlCeParameter(parameterName, value);
            Items.Add(p);
            return p;
        }
    }

    public class SqlCeCommand : IDisposable
    {
        private readonly string sql;
        private readonly SqlCeConnection connection;

        public SqlCeCommand(string commandText, SqlCeConnection connection)
        {
            sql = commandText;
            this.connection = connection;
        }

        public SqlCeParameterCollection Parameters { get; } = new SqlCeParameterCollection();

        public int ExecuteNonQuery()
        {
            using (SqliteCommand cmd = Build())
            {
                return cmd.ExecuteNonQuery();
            }
        }

        public object ExecuteScalar()
        {
            using (SqliteCommand cmd = Build())
            {
                return cmd.ExecuteScalar();
            }
        }

        public SqlCeDataReader ExecuteReader()
        {
            return new SqlCeDataReader(Build());
        }

        public void Dispose()
        {
        }

        // Each parameter the SQL names is bound under the SQL's own spelling to the value that was
        // added under any spelling of that name.
        private SqliteCommand Build()
        {
            SqliteCommand cmd = new SqliteCommand(sql, connection.Inner);
            HashSet<string> bound = new HashSet<string>();
            foreach (Match m in Regex.Matches(sql, @"@\w+"))
            {
                if (!bound.Add(m.Value))
                {
                    continue;
                }
                SqlCeParameter p = Parameters.Items.Find(x => string.Equals(x.ParameterName, m.Value, StringComparison.OrdinalIgnoreCase));
                if (p == null)
                {
                    throw new InvalidOperationException("The parameter " + m.Value + " was not supplied.");
                }
                cmd.Parameters.Add(new SqliteParameter(m.Value, p.Value ?? DBNull.Value));
            }
            return cmd;
        }
    }

    /// <summary>
    /// Reads all rows when the command runs and releases the SQLite statement at once, so no statement
    /// outlives its connection when a caller never closes the reader.
    /// </summary>
    public class SqlCeDataReader : IDisposable
    {
        private readonly List<object[]> rows = new List<object[]>();
        private readonly Dictionary<string, int> columns = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
        private int current = -1;

        internal SqlCeDataReader(SqliteCommand command)
        {
            using (command)
            using (SqliteDataReader reader = command.ExecuteReader())
            {
                for (int i = 0; i < reader.FieldCount; i++)
                {
                    columns[reader.GetName(i)] = i;
                }
                while (reader.Read())
                {
                    object[] row = new object[reader.FieldCount];
                    reader.GetValues(row);
                    rows.Add(row);
                }
            }
        }

        public object this[string name] => rows[current][columns[name]];

        public object this[int index] => rows[current][index];

        public bool Read() => ++current < rows.Count;

        public string GetString(int index)
        {
            if (rows[current][index] is DBNull)
            {
                throw new System.Data.SqlTypes.SqlNullValueException();
            }
            return (string)rows[current][index];
        }

        public void Close()
        {
        }

        public void Dispose() => Close();
    }

    public class SqlCeEngine : IDisposable
    {
        private readonly string source;

        public SqlCeEngine(string connectionString)
        {
            source = SqlCeConnection.ParseDataSource(connectionString);
        }

        /// <summary>Creates the empty database file that the connection string names.</summary>
        public void CreateDatabase()
        {
            if (System.IO.File.Exists(source))
            {
                throw new InvalidOperationException("The database file already exists: " + source);
            }
            using (SqliteConnection c = new SqliteConnection("Data Source=" + source + ";Pooling=False"))
            {
                c.Open();
                using (SqliteCommand cmd = new SqliteCommand("PRAGMA user_version = 1", c))
                {
                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>Writes a compacted copy of the source database to the target connection string's file.</summary>
        public void Compact(string targetConnectionString)
        {
            string target = SqlCeConnection.ParseDataSource(targetConnectionString);
            using (SqliteConnection c = new SqliteConnection("Data Source=" + source + ";Pooling=False"))
            {
                c.Open();
                using (SqliteCommand cmd = new SqliteCommand("VACUUM INTO @target", c))
                {
                    cmd.Parameters.Add(new SqliteParameter("@target", target));
                    cmd.ExecuteNonQuery();
                }
            }
        }

        public void Dispose()
        {
        }
    }
}
