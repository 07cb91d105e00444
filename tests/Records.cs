/*
 * Builds linked rows through DBProcedure's insert procedures and gets each new row's ID by reading
 * a fresh fill and matching a column value that only that row holds. Each fill delegate runs one
 * of DBConnection's fill methods and returns the table it filled. The helpers call one another:
 * Transfer needs a worker and a technic, State needs a transfer, Support creates a state, and
 * Utilize creates a support, so one call can build a whole chain. Titles get unique suffixes
 * because Row demands exactly one match.
 */
using System;
using System.Data;
using System.Linq;
using Xunit;

namespace WpfPCmate.Tests
{
    /// <summary>
    /// Rows that the tests add through DBProcedure, and the grids' fills that read them back.
    /// </summary>
    internal static class Records
    {
        /// <summary>
        /// None of these delegates creates a connection. Rows passes each one a new DBConnection,
        /// so every read comes from a fresh fill.
        /// </summary>
        public static readonly Func<DBConnection, DataTable> Posts = c => { c.PostFill(); return c.dtPost; };
        public static readonly Func<DBConnection, DataTable> Workers = c => { c.WorkerFill(); return c.dtWorker; };
        public static readonly Func<DBConnection, DataTable> Makers = c => { c.MakerFill(); return c.dtMaker; };
        public static readonly Func<DBConnection, DataTable> Types = c => { c.TypeFill(); return c.dtType; };
        public static readonly Func<DBConnection, DataTable> Technics = c => { c.TechnicFill(); return c.dtTechnic; };
        public static readonly Func<DBConnection, DataTable> Transfers = c => { c.ActOfTransferFill(); return c.dtActOfTransfer; };
        public static readonly Func<DBConnection, DataTable> States = c => { c.State_TechnicFill(); return c.dtState_Technic; };
        public static readonly Func<DBConnection, DataTable> Supports = c => { c.SupportFill(); return c.dtSupport; };
        public static readonly Func<DBConnection, DataTable> Utilizes = c => { c.ActOfUtilizeFill(); return c.dtActOfUtilize; };
        public static readonly Func<DBConnection, DataTable> Reports = c => { c.ReportFill(); return c.dtReport; };

        public static readonly DBProcedure Procedures = new DBProcedure();

        /// <summary>
        /// Adds the first eight hex digits of a new GUID, for example "Maker 3f9a0c1b", so two
        /// calls are unlikely to give the same title.
        /// </summary>
        public static string Unique(string prefix) => prefix + " " + Guid.NewGuid().ToString("N").Substring(0, 8);

        /// <summary>
        /// The rows of a fresh fill whose column holds the value.
        /// </summary>
        public static DataRow[] Rows(Func<DBConnection, DataTable> fill, string column, object value) =>
            fill(new DBConnection()).Rows.Cast<DataRow>().Where(row => Equals(row[column], value)).ToArray();

        /// <summary>
        /// Assert.Single fails when the value matches no row or more than one, which is why callers
        /// look rows up only by unique titles or new IDs.
        /// </summary>
        public static DataRow Row(Func<DBConnection, DataTable> fill, string column, object value) =>
            Assert.Single(Rows(fill, column, value));

        /// <summary>
        /// The ten flags go to the post's ten table columns in order. With fewer than ten, the call
        /// throws IndexOutOfRangeException before anything is inserted.
        /// </summary>
        public static int Post(string title, params int[] tables)
        {
            Procedures.spPost_insert(title, 6, tables[0], tables[1], tables[2], tables[3], tables[4], tables[5],
                tables[6], tables[7], tables[8], tables[9]);
            return (int)Row(Posts, "Post_Title", title)["ID_Post"];
        }

        public static int Worker(string surname, int post)
        {
            // The login is the only unique field, because every worker made here has the same
            // names and passport values. That is why the lookup below uses the login.
            string login = Unique("login");
            Procedures.spWorker_insert(surname, "Пётр", "Петрович", "4515", "348896", login, "secret", "Принят", post);
            return (int)Row(Workers, "Worker_Login", login)["ID_Worker"];
        }

        public static int Technic(string model)
        {
            string maker = Unique("Maker"), type = Unique("Type");
            Procedures.spMaker_insert(maker, "Работает");
            Procedures.spType_insert(type);
            // The maker and type are created first and their IDs read back, because the technic
            // insert takes them as references. The delivery date is sent as a string, and
            // SqlCommand sends strings untyped so the server converts them.
            Procedures.spTechnic_insert(model, "2024-01-15", "Офис", (int)Row(Makers, "Maker_Title", maker)["ID_Maker"],
                (int)Row(Types, "Type_Title", type)["ID_Type"]);
            return (int)Row(Technics, "Model_Technic", model)["ID_Technic"];
        }

        public static int Transfer(int worker, int technic)
        {
            Procedures.spActOfTransfer_insert("2024-02-01", worker, technic);
            // Looks the act up by technic ID, which is unique while the technic is new. A second
            // transfer of the same technic would make Row fail.
            return (int)Row(Transfers, "Technic_ID", technic)["ID_ActOfTransfer"];
        }

        /// <summary>
        /// A transfer of new equipment to a new worker of the seeded post.
        /// </summary>
        public static int Transfer() => Transfer(Worker(Unique("Сидоров"), 1), Technic(Unique("Model")));

        public static int State(string title, int transfer)
        {
            Procedures.spState_Technic_insert(title, "Не включается", "2024-03-01", transfer);
            return (int)Row(States, "State_Technic_Title", title)["ID_State_Technic"];
        }

        public static int Support(string reason, int transfer)
        {
            // Each support gets its own newly created state on the given transfer, so a caller
            // needs only the transfer.
            Procedures.spSupport_insert("2024-03-05", reason, "Осмотр", "Списать", 1, State(Unique("Сломан"), transfer));
            return (int)Row(Supports, "Reason", reason)["ID_Support"];
        }

        public static int Utilize(int transfer)
        {
            // Looks the act up by its transfer, so a second utilization act on the same transfer
            // would make Row fail.
            Procedures.spActOfUtilize_insert("2024-04-01", Support(Unique("Износ"), transfer), transfer);
            return (int)Row(Utilizes, "ActOfTransfer_ID", transfer)["ID_ActOfUtilize"];
        }
    }
}
