/*
 * Reads data from a SQL Server database for a WPF client: a login check, single-value lookups by
 * worker or post id, and loading joined result sets into named DataTables. Every method uses the
 * one static SqlConnection and this instance's one SqlCommand: it sets CommandText (and parameters
 * where used), opens the connection, runs the command, and closes the connection in a finally
 * block. The login helpers return nothing and write their results into the static fields
 * UserCount, IDuser and Dostup, which callers read after the call. Because the connection is
 * shared and opened per call, calls must not overlap, since Open on an already open SqlConnection
 * throws.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace WpfPCmate
{
    /// <summary>
    /// Holds one command and eleven DataTables per instance, while the connection and the login
    /// results are static and shared by all instances.
    /// </summary>
    internal class DBConnection
    {
        /// <summary>
        /// Number of Authorization_Table rows that match the last login and password given to
        /// dbEnterAu, so 0 means no match.
        /// </summary>
        public static int UserCount = 0;

        /// <summary>
        /// ID_Authorization of the row found by dbEnter. Methods below that take a parameter also
        /// named IDuser use that parameter, not this field.
        /// </summary>
        public static int IDuser;

        /// <summary>
        /// Static, so every DBConnection instance opens and closes this same connection; the
        /// connection string comes from the application settings.
        /// </summary>
        public static SqlConnection connection = new SqlConnection(Properties.Settings.Default.PCmateConnectionString);


        /// <summary>
        /// Created with an empty text and reused by every method, each of which overwrites
        /// CommandText before executing.
        /// </summary>
        private SqlCommand command = new SqlCommand("", connection);

        /// <summary>
        /// Created once and given the shared command on every dtFill call, so its
        /// query-notification request covers each fill query run through it.
        /// </summary>
        public SqlDependency Dependency = new SqlDependency();

        /// <summary>
        /// Each DataTable is filled by the matching *Fill method below from the matching qr* query.
        /// </summary>
        public DataTable dtPost = new DataTable("Post");
        public DataTable dtWorker = new DataTable("Worker");
        public DataTable dtMaker = new DataTable("Maker");
        public DataTable dtType = new DataTable("Type");
        public DataTable dtTechnic = new DataTable("Technic");
        public DataTable dtActOfTransfer = new DataTable("ActOfTransfer");
        public DataTable dtState_Technic = new DataTable("State_Technic");
        public DataTable dtSupport = new DataTable("Support");
        public DataTable dtActOfUtilize = new DataTable("ActOfUtilize");
        public DataTable dtReport = new DataTable("Report");
        public DataTable dtProfile = new DataTable("ActOfTransfer_Profile");

        /// <summary>
        /// Besides the post itself, reads one column per data table (Post_Table through Report);
        /// the *_TableStatus methods read the same column names per worker.
        /// </summary>
        public static string qrPost = "SELECT [ID_Post], [Post_Title], [Post_Status],  [Post_Table], [Worker_Table], [Maker_Table]," +
            "[Type_Table],  [Technic_Table], [ActOfTransfer_Table], [State_Technic_Table],  [Support_Table]," +
            "[ActOfUtilize_Table], [Report]  FROM [dbo].[Post]";

        /// <summary>
        /// Inner join, so a worker whose Post_ID has no matching Post row is left out; Post_Title
        /// is added from the joined post.
        /// </summary>
        public static string qrWorker = "SELECT [ID_Worker], [Worker_Surname], [Worker_Name], [Worker_MiddleName], [Worker_Seriya_Pasport]," +
            " [Worker_Number_Pasport], " +
            " [Worker_Login], [Worker_Password],[Worker_Status],[Post_ID], [Post_Title] " +
            "FROM [dbo].[Worker] inner join [dbo].[Post] on [dbo].[Worker].[Post_ID] = [dbo].[Post].[ID_Post]";

        public static string qrMaker = "SELECT [ID_Maker],[Maker_Title], [Maker_State]  FROM [dbo].[Maker]";

        public static string qrType = "SELECT [ID_Type], [Type_Title]  FROM [dbo].[Type]";

        /// <summary>
        /// Two inner joins add the maker and type titles, so a technic row appears only when both
        /// its Maker_ID and Type_ID match existing rows.
        /// </summary>
        public static string qrTechnic = "SELECT [ID_Technic], [Model_Technic],[Delivery_Date],[Way_Use],[Maker_ID],[Type_ID] , [Maker_Title]," +
            " [Type_Title] FROM [dbo].[Technic]" +
            " inner join [dbo].[Maker] on [dbo].[Technic].[Maker_ID] = [dbo].[Maker].[ID_Maker] inner join [dbo].[Type] on [dbo].[Technic].[Type_ID] = [dbo].[Type].[ID_Type]";

        /// <summary>
        /// Adds the worker surname and technic model to each act; acts whose worker or technic row
        /// is missing are dropped by the inner joins.
        /// </summary>
        public static string qrActOfTransfer = "SELECT [ID_ActOfTransfer], [Date_ActOfTransfer],[Worker_ID],[Technic_ID], " +
            "[Worker_Surname], [Model_Technic]  FROM [dbo].[ActOfTransfer] inner join [dbo].[Worker] on [dbo].[ActOfTransfer].[Worker_ID] = [dbo].[Worker].[ID_Worker] inner join [dbo].[Technic] on [dbo].[ActOfTransfer].[Technic_ID] = [dbo].[Technic].[ID_Technic]";

        /// <summary>
        /// Adds the transfer date of the act that each state row refers to.
        /// </summary>
        public static string qrState_Technic = "SELECT [ID_State_Technic], [State_Technic_Title],[Instructions],[Date_Fail],[ActOfTransfer_ID] ," +
            " [Date_ActOfTransfer] FROM [dbo].[State_Technic] inner join [dbo].[ActOfTransfer] on [dbo].[State_Technic].[ActOfTransfer_ID] =" +
            " [dbo].[ActOfTransfer].[ID_ActOfTransfer]";

        /// <summary>
        /// Joins each support record to its worker and technic state to add Worker_Surname and
        /// State_Technic_Title.
        /// </summary>
        public static string qrSupport = "SELECT [ID_Support], [Survey_Date],[Reason],[Note],[Result],[Worker_ID],[State_Technic_ID]," +
            " [Worker_Surname], [State_Technic_Title]  " +
            "FROM [dbo].[Support] inner join [dbo].[Worker] on [dbo].[Support].[Worker_ID] = [dbo].[Worker].[ID_Worker] inner join [dbo].[State_Technic] on [dbo].[Support].[State_Technic_ID] = [dbo].[State_Technic].[ID_State_Technic]";

        /// <summary>
        /// Joins each utilisation act to its support record and its transfer act, adding the survey
        /// fields and the transfer date.
        /// </summary>
        public static string qrActOfUtilize = "SELECT [ID_ActOfUtilize], [Date_ActOfUtilize],[Support_ID],[ActOfTransfer_ID] ," +
            " [Survey_Date],[Reason],[Note],[Result], [Date_ActOfTransfer] FROM [dbo].[ActOfUtilize] inner join [dbo].[Support] on" +
            " [dbo].[ActOfUtilize].[Support_ID] = [dbo].[Support].[ID_Support] inner join [dbo].[ActOfTransfer] " +
            "on [dbo].[ActOfUtilize].[ActOfTransfer_ID] = [dbo].[ActOfTransfer].[ID_ActOfTransfer]";

        /// <summary>
        /// Reads ActOfTransfer_Profile as it is, with no joins written here; the columns already
        /// combine act, worker, post and technic data.
        /// </summary>
        public static string qrProfile = "select [ID_ActOfTransfer],[Date_ActOfTransfer],[Worker_ID],[Technic_ID],[Worker_Surname],[Worker_Name],[Worker_MiddleName]" +
                ",[Post_ID],[Post_Title], [Model_Technic],[Delivery_Date],[Way_Use],[Maker_ID],[Type_ID],[Maker_Title], [Type_Title] from [dbo].[ActOfTransfer_Profile] ";

        /// <summary>
        /// Report's ActOfTransfer_ID is qualified with its table because the joined ActOfUtilize
        /// also has an ActOfTransfer_ID column, and an unqualified name would be ambiguous.
        /// </summary>
        public static string qrReport = "SELECT [ID_Report], [Date_Report],[dbo].[Report].[ActOfTransfer_ID],[ActOfUtilize_ID], [Date_ActOfTransfer] , [Date_ActOfUtilize]" +
            " FROM [dbo].[Report] inner join [dbo].[ActOfTransfer] on [dbo].[Report].[ActOfTransfer_ID] = [dbo].[ActOfTransfer].[ID_ActOfTransfer]" +
            " inner join [dbo].[ActOfUtilize] on [dbo].[Report].[ActOfUtilize_ID] = [dbo].[ActOfUtilize].[ID_ActOfUtilize]";


        /// <summary>
        /// Status value of the last login passed to dtDostup; empty until that method has run.
        /// </summary>
        public static string Dostup = "";

        /// <summary>
        /// Проверка данных авторизации
        /// </summary>
        public void dbEnterAu(string login, string password)
        {
            // The connection is opened before the try, so if Open throws, the finally block and
            // its Close do not run.
            connection.Open();
            try
            {
                // Login and password are passed as parameters. A null argument is sent as DBNull,
                // and a comparison with NULL matches no row, so the count is then 0.
                command.CommandText = "SELECT count(*) FROM [dbo].[Authorization_Table] where [Login_User] = @login and [Password_User] = @password";
                command.Parameters.Clear();
                command.Parameters.AddWithValue("@login", (object)login ?? DBNull.Value);
                command.Parameters.AddWithValue("@password", (object)password ?? DBNull.Value);
                // count(*) is always a single integer. For example, one matching row gives 1 and
                // none gives 0.
                UserCount = Convert.ToInt32(command.ExecuteScalar().ToString());
                command.Parameters.Clear();
            }
            finally
            {
                connection.Close();
            }
        }

        /// <summary>
        /// Авторизация пользователя
        /// </summary>
        public void dbEnter(string login, string password)
        {
            // Same filter as dbEnterAu, but returns the row's id. It expects a matching row,
            // because ExecuteScalar returns null when nothing matches and ToString on that throws.
            // Callers can check UserCount from dbEnterAu first.
            command.CommandText = "SELECT [ID_Authorization] FROM [dbo].[Authorization_Table] where [Login_User] = @login and [Password_User] = @password";
            command.Parameters.Clear();
            command.Parameters.AddWithValue("@login", (object)login ?? DBNull.Value);
            command.Parameters.AddWithValue("@password", (object)password ?? DBNull.Value);
            connection.Open();
            try
            {
                // If several rows match, ExecuteScalar returns the first column of the first row
                // only.
                IDuser = Convert.ToInt32(command.ExecuteScalar().ToString());
                command.Parameters.Clear();
            }
            finally
            {
                connection.Close();
            }
        }

        /// <summary>
        /// Shared loader for every *Fill method. It attaches the command to Dependency and starts
        /// the SqlDependency listener for this connection string before setting the query, so the
        /// notification request applies to the query executed next. DataTable.Load then reads all
        /// rows from the reader.
        /// </summary>
        private void dtFill(DataTable table, string query)
        {
            // Clears any notification request already attached to the command before Dependency
            // attaches its own.
            command.Notification = null;
            Dependency.AddCommandDependency(command);
            // Called on every fill with the same connection string.
            SqlDependency.Start(connection.ConnectionString);
            command.CommandText = query;
            connection.Open();
            try
            {
                // The table is not cleared first, so calling the same *Fill method again loads
                // into what the table already holds.
                table.Load(command.ExecuteReader());
            }
            finally
            {
                connection.Close();
            }
        }

        /// <summary>
        /// Заполнить данные профиля
        /// </summary>
        public void ProfileFill()
        {
            // Each *Fill method pairs one DataTable field with its query through dtFill.
            dtFill(dtProfile, qrProfile);
        }

        /// <summary>
        /// Заполнить данные должностей
        /// </summary>
        public void PostFill()
          {
              dtFill(dtPost, qrPost);
          }

        /// <summary>
        /// Заполнить данные работников
        /// </summary>
        public void WorkerFill()
        {
            dtFill(dtWorker, qrWorker);
        }

        /// <summary>
        /// Заполнить данные производителя
        /// </summary>
        public void MakerFill()
        {
         dtFill(dtMaker, qrMaker);
        }

        /// <summary>
        /// Заполнить данные вида техники
        /// </summary>
        public void TypeFill()   
        {
            dtFill(dtType, qrType);
        }

        /// <summary>
        /// Заполнить данные техники
        /// </summary>
        public void TechnicFill()
        {
            dtFill(dtTechnic, qrTechnic);
        }

        /// <summary>
        /// Заполнить данные акта приема-сдачи
        /// </summary>
        public void ActOfTransferFill()
        {
           dtFill(dtActOfTransfer, qrActOfTransfer);
        }

        /// <summary>
        /// Заполнить данные состояния техники
        /// </summary>
        public void State_TechnicFill()
        {
           dtFill(dtState_Technic, qrState_Technic);
        }

        /// <summary>
        /// Заполнить данные обследования техники
        /// </summary>
        public void SupportFill()
        {
           dtFill(dtSupport, qrSupport);
        }

        /// <summary>
        /// Заполнить данные акта на списание
        /// </summary>
        public void ActOfUtilizeFill()
        {
           dtFill(dtActOfUtilize, qrActOfUtilize);
        }

        /// <summary>
        /// Заполнить данные отчета
        /// </summary>
        public void ReportFill()
        {
           dtFill(dtReport, qrReport);
        }

        /// <summary>
        /// Доступ в таблице
        /// </summary>
        public void dtDostup(string login)
        {
            // Sets CommandType to Text explicitly; the other methods use whatever CommandType the
            // shared command already has, which is Text by default.
            command.CommandType = CommandType.Text;
            command.CommandText = "SELECT [Status] FROM [dbo].[Authorization_Table] where [Login_User] = @login";
            command.Parameters.Clear();
            command.Parameters.AddWithValue("@login", (object)login ?? DBNull.Value);
            connection.Open();
            try
            {
                // Takes the Status of the first row with this login; a NULL Status gives an empty
                // string, and no row at all makes ToString throw.
                Dostup = command.ExecuteScalar().ToString();
                command.Parameters.Clear();
            }
            finally
            {
                connection.Close();
            }
        }

        /// <summary>
        /// Иднтификатор работника
        /// </summary>
        public string WorkerID(int IDrecord)
        {
            // Returns the worker id back as a string, found through Worker_Worker_Post, so the
            // result is non-empty only if that worker has a row there.
            string wID = "";
            // The id is an int put straight into the SQL text, so its digits are the whole value.
            // For example, 7 produces "... where [ID_Worker]=7".
            command.CommandText = "select [ID_Worker]  from [dbo].[Worker_Worker_Post] where [ID_Worker]=" + IDrecord.ToString();
            connection.Open();
            try
            {
                wID = command.ExecuteScalar().ToString();
            }
            finally
            {
                connection.Close();
            }
            return wID;
        }

        /// <summary>
        /// Должность работника
        /// </summary>
        public string userInfo(int IDrecord)
        {
            string wPostTitle = "";
            // Reads the post title of the worker's first matching row; a NULL column becomes ""
            // through DBNull.ToString.
            command.CommandText = "select [Post_Title]  from [dbo].[Worker_Worker_Post] where [ID_Worker]=" + IDrecord.ToString();
            connection.Open();
            try
            {
                wPostTitle = command.ExecuteScalar().ToString();
            }
            finally
            {
                connection.Close();
            }
            return wPostTitle;
        }

        /// <summary>
        /// Статус работника
        /// </summary>
        public string WorkerStatus(int IDuser)
        {
            string wstatus = "";
            // Reads from the Worker table directly rather than from Worker_Worker_Post, so it does
            // not depend on the worker having a post.
            command.CommandText = "select [Worker_Status]  from [dbo].[Worker] where [ID_Worker]=" + IDuser.ToString();
            connection.Open();
            try
            {
                wstatus = command.ExecuteScalar().ToString();
            }
            finally
            {
                connection.Close();
            }
            return wstatus;
        }

        /// <summary>
        /// Статус должности
        /// </summary>
        public string PostStatus(int IDuser)
        {
            string post = "";
            // Despite the parameter name, the value is matched against ID_Post, so callers must
            // pass a post id.
            command.CommandText = "select [Post_Status]  from [dbo].[Post] where [ID_Post]=" + IDuser.ToString();
            connection.Open();
            try
            {
                post = command.ExecuteScalar().ToString();
            }
            finally
            {
                connection.Close();
            }
            return post;
        }

        /// <summary>
        /// Статус доступности таблицы должностей
        /// </summary>
        public string Post_TableStatus(int IDuser)
        {
            string table = "";
            // Each *_TableStatus method reads the per-table column of the same name from the
            // worker's row and returns it as text. These are the same columns that qrPost selects.
            command.CommandText = "select [Post_Table]  from [dbo].[Worker_Worker_Post] where [ID_Worker]=" + IDuser.ToString();
            connection.Open();
            try
            {
                table = command.ExecuteScalar().ToString();
            }
            finally
            {
                connection.Close();
            }
            return table;
        }

        /// <summary>
        /// Статус доступности таблицы работников
        /// </summary>
        public string Worker_TableStatus(int IDuser)
        {
            string table = "";
            command.CommandText = "select [Worker_Table]  from [dbo].[Worker_Worker_Post] where [ID_Worker]=" + IDuser.ToString();
            connection.Open();
            try
            {
                table = command.ExecuteScalar().ToString();
            }
            finally
            {
                connection.Close();
            }
            return table;
        }

        /// <summary>
        /// Статус доступности таблицы производителя
        /// </summary>
        public string Maker_TableStatus(int IDuser)
        {
            string table = "";
            command.CommandText = "select [Maker_Table]  from [dbo].[Worker_Worker_Post] where [ID_Worker]=" + IDuser.ToString();
            connection.Open();
            try
            {
                table = command.ExecuteScalar().ToString();
            }
            finally
            {
                connection.Close();
            }
            return table;
        }

        /// <summary>
        /// Статус доступности таблицы видов техники
        /// </summary>
        public string Type_TableStatus(int IDuser)
        {
            string table = "";
            command.CommandText = "select [Type_Table]  from [dbo].[Worker_Worker_Post] where [ID_Worker]=" + IDuser.ToString();
            connection.Open();
            try
            {
                table = command.ExecuteScalar().ToString();
            }
            finally
            {
                connection.Close();
            }
            return table;
        }

        /// <summary>
        /// Статус доступности таблицы техники
        /// </summary>
        public string Technic_TableStatus(int IDuser)
        {
            string table = "";
            command.CommandText = "select [Technic_Table]  from [dbo].[Worker_Worker_Post] where [ID_Worker]=" + IDuser.ToString();
            connection.Open();
            try
            {
                table = command.ExecuteScalar().ToString();
            }
            finally
            {
                connection.Close();
            }
            return table;
        }

        /// <summary>
        /// Статус доступности таблицы акта приема-сдачи
        /// </summary>
        public string ActOfTransfer_TableStatus(int IDuser)
        {
            string table = "";
            command.CommandText = "select [ActOfTransfer_Table]  from [dbo].[Worker_Worker_Post] where [ID_Worker]=" + IDuser.ToString();
            connection.Open();
            try
            {
                table = command.ExecuteScalar().ToString();
            }
            finally
            {
                connection.Close();
            }
            return table;
        }

        /// <summary>
        /// Статус доступности таблицы состояния техники
        /// </summary>
        public string State_Technic_TableStatus(int IDuser)
        {
            string table = "";
            command.CommandText = "select [State_Technic_Table]  from [dbo].[Worker_Worker_Post] where [ID_Worker]=" + IDuser.ToString();
            connection.Open();
            try
            {
                table = command.ExecuteScalar().ToString();
            }
            finally
            {
                connection.Close();
            }
            return table;
        }

        /// <summary>
        /// Статус доступности таблицы обследования техники
        /// </summary>
        public string Support_TableStatus(int IDuser)
        {
            string table = "";
            command.CommandText = "select [Support_Table]  from [dbo].[Worker_Worker_Post] where [ID_Worker]=" + IDuser.ToString();
            connection.Open();
            try
            {
                table = command.ExecuteScalar().ToString();
            }
            finally
            {
                connection.Close();
            }
            return table;
        }

        /// <summary>
        /// Статус доступности таблицы акта на списание
        /// </summary>
        public string ActOfUtilize_TableStatus(int IDuser)
        {
            string table = "";
            command.CommandText = "select [ActOfUtilize_Table]  from [dbo].[Worker_Worker_Post] where [ID_Worker]=" + IDuser.ToString();
            connection.Open();
            try
            {
                table = command.ExecuteScalar().ToString();
            }
            finally
            {
                connection.Close();
            }
            return table;
        }

        /// <summary>
        /// Статус доступности таблицы отчета
        /// </summary>
        public string Report_TableStatus(int IDuser)
        {
            string table = "";
            // The report flag column is named just Report, unlike the other *_Table columns.
            command.CommandText = "select [Report]  from [dbo].[Worker_Worker_Post] where [ID_Worker]=" + IDuser.ToString();
            connection.Open();
            try
            {
                table = command.ExecuteScalar().ToString();
            }
            finally
            {
                connection.Close();
            }
            return table;
        }


        /// <summary>
        /// Фамилия работника в профиле
        /// </summary>
        public string WorkerSurname(int IDuser)
        {
            string Surname = "";
            command.CommandText = "select [Worker_Surname] from [dbo].[Worker] where [ID_Worker]=" + IDuser.ToString();
            connection.Open();
            try
            {
                // Uses Convert.ToString, which gives an empty string when ExecuteScalar returns
                // null (no worker with this id). The name lookups below call ToString directly,
                // which throws in that case.
                Surname = Convert.ToString(command.ExecuteScalar());
            }
            finally
            {
                connection.Close();
            }
            return Surname;
        }

        /// <summary>
        /// Имя работника в профиле
        /// </summary>
        public string WorkerName(int IDuser)
        {
            string Name = "";
            command.CommandText = "select [Worker_Name] from [dbo].[Worker] where [ID_Worker]=" + IDuser.ToString();
            connection.Open();
            try
            {
                // A NULL name gives "" through DBNull.ToString; a missing worker row makes
                // ToString throw.
                Name = command.ExecuteScalar().ToString();
            }
            finally
            {
                connection.Close();
            }
            return Name;
        }

        /// <summary>
        /// Отчество работника в профиле
        /// </summary>
        public string WorkerMiddleName(int IDuser)
        {
            string MiddleName = "";
            command.CommandText = "select [Worker_MiddleName] from [dbo].[Worker] where [ID_Worker]=" + IDuser.ToString();
            connection.Open();
            try
            {
                MiddleName = command.ExecuteScalar().ToString();
            }
            finally
            {
                connection.Close();
            }
            return MiddleName;
        }

        /// <summary>
        /// Серия и номер работника в профиле
        /// </summary>
        public string WorkerSeriya(int IDuser)
        {
            string SeriyaNomer = "";
            // Joins series and number with one space in SQL. For example, "1234" and "567890" give
            // "1234 567890". Under the default null-concatenation setting, a NULL in either column
            // makes the whole value NULL, which ToString turns into "".
            command.CommandText = "select [Worker_Seriya_Pasport] +' '+[Worker_Number_Pasport] from [dbo].[Worker] where [ID_Worker]=" + IDuser.ToString();
            connection.Open();
            try
            {
                SeriyaNomer = command.ExecuteScalar().ToString();
            }
            finally
            {
                connection.Close();
            }
            return SeriyaNomer;
        }
    }
}
