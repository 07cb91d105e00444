// Stand-in for SQL Server's SqlConnection: it reads the SQL Server keys of the connection string
// (Data Source, Initial Catalog, User ID, Password) and opens a PostgreSQL connection through Npgsql.
using System.Data.Common;
using Npgsql;

namespace System.Data.SqlClient
{
    public sealed class SqlConnection
    {
        public SqlConnection(string connectionString)
        {
            ConnectionString = connectionString;
            Inner = new NpgsqlConnection(ToNpgsql(connectionString));
        }

        public string ConnectionString { get; }

        internal NpgsqlConnection Inner { get; }

        public void Open() => Inner.Open();

        public void Close() => Inner.Close();

        /// <summary>
        /// "Data Source=host,port;Initial Catalog=db;User ID=u;Password=p" as Npgsql's keys.
        /// </summary>
        internal static string ToNpgsql(string connectionString)
        {
            var given = new DbConnectionStringBuilder { ConnectionString = connectionString };
            var result = new NpgsqlConnectionStringBuilder();
            if (given.TryGetValue("Data Source", out object source))
            {
                string[] hostPort = source.ToString().Split(',');
                result.Host = hostPort[0].Trim();
                if (hostPort.Length > 1) result.Port = int.Parse(hostPort[1].Trim());
            }
            if (given.TryGetValue("Initial Catalog", out object catalog)) result.Database = catalog.ToString();
            if (given.TryGetValue("User ID", out object user)) result.Username = user.ToString();
            if (given.TryGetValue("Password", out object password)) result.Password = password.ToString();
            return result.ConnectionString;
        }
    }
}
