// Stand-in for SQL Server's query notifications (SqlDependency): a dependency added to a command
// watches the tables that the command's query names, and fires OnChange once, on a background
// thread, when PostgreSQL NOTIFYs a change to one of them (db/PCmate.sql's triggers, channel
// table_change, payload "Table:INSERT").
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Npgsql;

namespace System.Data.SqlClient
{
    public delegate void OnChangeEventHandler(object sender, SqlNotificationEventArgs e);

    public enum SqlNotificationInfo
    {
        Invalid,
        Insert,
        Update,
        Delete
    }

    public sealed class SqlNotificationEventArgs : EventArgs
    {
        public SqlNotificationEventArgs(SqlNotificationInfo info)
        {
            Info = info;
        }

        public SqlNotificationInfo Info { get; }
    }

    public sealed class SqlDependency
    {
        private static readonly List<SqlDependency> watching = new List<SqlDependency>();
        private static readonly HashSet<string> listening = new HashSet<string>();
        private readonly HashSet<string> tables = new HashSet<string>();

        public event OnChangeEventHandler OnChange;

        public void AddCommandDependency(SqlCommand command)
        {
            command.Notification = this;
        }

        /// <summary>
        /// Listens for changes on the database of this connection string; once for each string.
        /// </summary>
        public static void Start(string connectionString)
        {
            lock (listening)
            {
                if (!listening.Add(connectionString)) return;
                var listener = new NpgsqlConnection(SqlConnection.ToNpgsql(connectionString));
                listener.Open();
                listener.Notification += (sender, e) => Changed(e.Payload);
                using (var listen = new NpgsqlCommand("LISTEN table_change", listener)) listen.ExecuteNonQuery();
                new Thread(() =>
                {
                    try { while (true) listener.Wait(); }
                    catch (Exception) { lock (listening) listening.Remove(connectionString); }
                }) { IsBackground = true }.Start();
            }
        }

        /// <summary>
        /// Called by SqlCommand before it runs a query that this dependency was added to.
        /// </summary>
        internal void Watch(string sql)
        {
            lock (watching)
            {
                foreach (Match table in Regex.Matches(sql, "\"dbo\"\\.\"(\\w+)\""))
                    tables.Add(table.Groups[1].Value);
                if (!watching.Contains(this)) watching.Add(this);
            }
        }

        private static void Changed(string payload)
        {
            string[] tableAndOperation = payload.Split(':');
            SqlNotificationInfo info;
            switch (tableAndOperation[1])
            {
                case "INSERT": info = SqlNotificationInfo.Insert; break;
                case "UPDATE": info = SqlNotificationInfo.Update; break;
                case "DELETE": info = SqlNotificationInfo.Delete; break;
                default: info = SqlNotificationInfo.Invalid; break;
            }
            List<SqlDependency> fired;
            lock (watching)
            {
                fired = watching.Where(d => d.tables.Contains(tableAndOperation[0])).ToList();
                watching.RemoveAll(fired.Contains);
            }
            foreach (SqlDependency dependency in fired)
                ThreadPool.QueueUserWorkItem(_ => dependency.OnChange?.Invoke(dependency, new SqlNotificationEventArgs(info)));
        }
    }
}
