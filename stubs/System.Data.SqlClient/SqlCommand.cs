// Stand-in for SQL Server's SqlCommand: it turns the program's T-SQL into PostgreSQL's
// ([dbo].[Post] becomes "dbo"."Post", a stored procedure becomes a CALL with its arguments bound
// by name) and runs it through Npgsql.
using System.Data.Common;
using System.Linq;
using System.Text;
using Npgsql;
using NpgsqlTypes;

namespace System.Data.SqlClient
{
    public sealed class SqlCommand
    {
        private readonly NpgsqlCommand inner = new NpgsqlCommand();
        private readonly SqlConnection connection;

        public SqlCommand(string commandText, SqlConnection connection)
        {
            CommandText = commandText;
            this.connection = connection;
        }

        public string CommandText { get; set; }

        public CommandType CommandType { get; set; } = CommandType.Text;

        public NpgsqlParameterCollection Parameters => inner.Parameters;

        /// <summary>
        /// The SqlDependency that AddCommandDependency put here; null for none.
        /// </summary>
        public object Notification { get; set; }

        public object ExecuteScalar() => Prepare().ExecuteScalar();

        public int ExecuteNonQuery() => Prepare().ExecuteNonQuery();

        public DbDataReader ExecuteReader() => Prepare().ExecuteReader();

        private NpgsqlCommand Prepare()
        {
            string sql = Translate(CommandText);
            if (CommandType == CommandType.StoredProcedure)
            {
                // SQL Server binds a procedure's arguments by name: so does PostgreSQL's "name => value".
                sql = "CALL " + sql + "(" + string.Join(", ", inner.Parameters.Select(p =>
                    p.ParameterName.TrimStart('@') + " => @" + p.ParameterName.TrimStart('@'))) + ")";
            }
            // SQL Server converts a string to the column's type (a date typed as text); sent untyped,
            // PostgreSQL does the same.
            foreach (NpgsqlParameter parameter in inner.Parameters)
                if (parameter.Value is string) parameter.NpgsqlDbType = NpgsqlDbType.Unknown;
            (Notification as SqlDependency)?.Watch(sql);
            inner.Connection = connection.Inner;
            inner.CommandText = sql;
            return inner;
        }

        /// <summary>
        /// Brackets outside string literals become double quotes.
        /// </summary>
        private static string Translate(string sql)
        {
            var result = new StringBuilder(sql.Length);
            bool inString = false;
            foreach (char c in sql)
            {
                if (c == '\'') inString = !inString;
                result.Append(!inString && (c == '[' || c == ']') ? '"' : c);
            }
            return result.ToString();
        }
    }
}
