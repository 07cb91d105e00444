/*
 * Wraps the database's stored procedures for posts, workers, makers, types, technic, transfer
 * acts, technic states, support records, utilization acts and reports, with one insert, update and
 * delete method for each. Every method first calls commandConfig to point the shared command at
 * one procedure and drop the old parameters. It then adds one named parameter per argument and
 * runs ExecuteNonQuery between opening and closing DBConnection.connection. Nothing is returned:
 * the affected-row count is discarded and any SqlException passes up to the caller. Both the
 * command and the connection are shared, so calls must run one at a time and never overlap.
 */
using System.Data.SqlClient;
using System.Data;

namespace WpfPCmate
{
    /// <summary>
    /// Callers create their own instance, as MakerTable does. Each instance has its own command,
    /// but all instances use the same static DBConnection.connection, so only one call across all
    /// instances can have it open at once.
    /// </summary>
    class DBProcedure
    {
        /// <summary>
        /// Created once per instance and reused by every method below. commandConfig rewrites its
        /// text and its parameter list, so two calls on one instance running at the same time would
        /// overwrite each other's setup.
        /// </summary>
        private SqlCommand command = new SqlCommand("", DBConnection.connection);
        /// <summary>
        /// Readies the shared command for one procedure. It must run before any parameter is added,
        /// because it empties the parameter list.
        /// </summary>
        void commandConfig(string config)
        {
            // With StoredProcedure set, the text is treated as a procedure name, and the
            // parameters are bound by name. The order of the AddWithValue calls in each method
            // therefore does not matter.
            command.CommandType = System.Data.CommandType.StoredProcedure;
            // Adds the schema and brackets, so callers pass the bare name: "Maker_update" becomes
            // "[dbo].[Maker_update]". The name is pasted into the text rather than sent as a
            // parameter, and every caller in this class passes a fixed literal.
            command.CommandText = "[dbo].[" + config + "]";
            // Without this, parameters from the previous call would stay on the reused command.
            // The next procedure would then receive names it does not declare, or duplicates, and
            // SQL Server would reject the call.
            command.Parameters.Clear();
        }

        /// <summary>
        /// Calls Post_insert with the title and eleven integers, each sent under a parameter named
        /// after its argument. AddWithValue infers the SQL type from the .NET value, so the title
        /// goes as nvarchar and the integers as int.
        /// </summary>
        public void spPost_insert(string Post_Title, int Post_Status, int Post_Table, int Worker_Table, int Maker_Table, int Type_Table, int Technic_Table, int ActOfTransfer_Table, int State_Technic_Table, int Support_Table, int ActOfUtilize_Table, int Report)
        {
            commandConfig("Post_insert");
            // A null string gives a parameter whose Value is null, and ADO.NET does not send such
            // a parameter at all. The procedure then uses its declared default or fails with a
            // missing-parameter error. This holds for every string argument in this class.
            command.Parameters.AddWithValue("@Post_Title", Post_Title);
            command.Parameters.AddWithValue("@Post_Status", Post_Status);
            command.Parameters.AddWithValue("@Post_Table", Post_Table);
            command.Parameters.AddWithValue("@Worker_Table", Worker_Table);
            command.Parameters.AddWithValue("@Maker_Table", Maker_Table);
            command.Parameters.AddWithValue("@Type_Table", Type_Table);
            command.Parameters.AddWithValue("@Technic_Table", Technic_Table);
            command.Parameters.AddWithValue("@ActOfTransfer_Table", ActOfTransfer_Table);
            command.Parameters.AddWithValue("@State_Technic_Table", State_Technic_Table);
            command.Parameters.AddWithValue("@Support_Table", Support_Table);
            command.Parameters.AddWithValue("@ActOfUtilize_Table", ActOfUtilize_Table);
            command.Parameters.AddWithValue("@Report", Report);
            // The shared connection is opened and closed around each single call, closed in finally
            // even when the call throws. Open throws if the connection is already open, so no
            // other code may hold it open when this runs.
            DBConnection.connection.Open();
            try
            {
                // An error raised by the procedure, such as a constraint violation, leaves through
                // this call only after finally has closed the connection. The connection is
                // therefore ready for the next call.
                command.ExecuteNonQuery();
            }
            finally
            {
                DBConnection.connection.Close();
            }
        }
        public void spPost_update(int ID_Post, string Post_Title, int Post_Status, int Post_Table, int Worker_Table, int Maker_Table, int Type_Table, int Technic_Table, int ActOfTransfer_Table, int State_Technic_Table, int Support_Table, int ActOfUtilize_Table, int Report)
        {
            commandConfig("Post_update");
            command.Parameters.AddWithValue("@ID_Post", ID_Post);
            command.Parameters.AddWithValue("@Post_Title", Post_Title);
            command.Parameters.AddWithValue("@Post_Status", Post_Status);
            command.Parameters.AddWithValue("@Post_Table", Post_Table);
            command.Parameters.AddWithValue("@Worker_Table", Worker_Table);
            command.Parameters.AddWithValue("@Maker_Table", Maker_Table);
            command.Parameters.AddWithValue("@Type_Table", Type_Table);
            command.Parameters.AddWithValue("@Technic_Table", Technic_Table);
            command.Parameters.AddWithValue("@ActOfTransfer_Table", ActOfTransfer_Table);
            command.Parameters.AddWithValue("@State_Technic_Table", State_Technic_Table);
            command.Parameters.AddWithValue("@Support_Table", Support_Table);
            command.Parameters.AddWithValue("@ActOfUtilize_Table", ActOfUtilize_Table);
            command.Parameters.AddWithValue("@Report", Report);
            DBConnection.connection.Open();
            try
            {
                // The row count returned here is ignored. An update whose ID matches no row
                // therefore finishes without any error reaching the caller.
                command.ExecuteNonQuery();
            }
            finally
            {
                DBConnection.connection.Close();
            }
        }
        /// <summary>
        /// Sends only the ID to Post_delete. If no row has that ID, the call still completes
        /// quietly, because the affected-row count is not checked.
        /// </summary>
        public void spPost_delete(int ID_Post)
        {
            commandConfig("Post_delete");
            command.Parameters.AddWithValue("@ID_Post", ID_Post);
            DBConnection.connection.Open();
            try
            {
                command.ExecuteNonQuery();
            }
            finally
            {
                DBConnection.connection.Close();
            }
        }

        /// <summary>
        /// Calls Worker_insert with eight strings and the integer Post_ID. The passport series and
        /// number go as strings, so the text is passed exactly as given, leading zeros included.
        /// The login and password are sent as plain string parameters like the rest.
        /// </summary>
        public void spWorker_insert(string Worker_Surname, string Worker_Name, string Worker_MiddleName, string Worker_Seriya_Pasport, string Worker_Number_Pasport, string Worker_Login, string Worker_Password, string Worker_Status, int Post_ID)
        {
            commandConfig("Worker_insert");
            command.Parameters.AddWithValue("@Worker_Surname", Worker_Surname);
            command.Parameters.AddWithValue("@Worker_Name", Worker_Name);
            command.Parameters.AddWithValue("@Worker_MiddleName", Worker_MiddleName);
            command.Parameters.AddWithValue("@Worker_Seriya_Pasport", Worker_Seriya_Pasport);
            command.Parameters.AddWithValue("@Worker_Number_Pasport", Worker_Number_Pasport);
            command.Parameters.AddWithValue("@Worker_Login", Worker_Login);
            command.Parameters.AddWithValue("@Worker_Password", Worker_Password);
            command.Parameters.AddWithValue("@Worker_Status", Worker_Status);
            command.Parameters.AddWithValue("@Post_ID", Post_ID);
            DBConnection.connection.Open();
            try
            {
                command.ExecuteNonQuery();
            }
            finally
            {
                DBConnection.connection.Close();
            }
        }
        public void spWorker_update(int ID_Worker, string Worker_Surname, string Worker_Name, string Worker_MiddleName, string Worker_Seriya_Pasport, string Worker_Number_Pasport, string Worker_Login, string Worker_Password, string Worker_Status, int Post_ID)
        {
            commandConfig("Worker_update");
            command.Parameters.AddWithValue("@ID_Worker", ID_Worker);
            command.Parameters.AddWithValue("@Worker_Surname", Worker_Surname);
            command.Parameters.AddWithValue("@Worker_Name", Worker_Name);
            command.Parameters.AddWithValue("@Worker_MiddleName", Worker_MiddleName);
            command.Parameters.AddWithValue("@Worker_Seriya_Pasport", Worker_Seriya_Pasport);
            command.Parameters.AddWithValue("@Worker_Number_Pasport", Worker_Number_Pasport);
            command.Parameters.AddWithValue("@Worker_Login", Worker_Login);
            command.Parameters.AddWithValue("@Worker_Password", Worker_Password);
            command.Parameters.AddWithValue("@Worker_Status", Worker_Status);
            command.Parameters.AddWithValue("@Post_ID", Post_ID);
            DBConnection.connection.Open();
            try
            {
                command.ExecuteNonQuery();
            }
            finally
            {
                DBConnection.connection.Close();
            }
        }
        public void spWorker_delete(int ID_Worker)
        {
            commandConfig("Worker_delete");
            command.Parameters.AddWithValue("@ID_Worker", ID_Worker);
            DBConnection.connection.Open();
            try
            {
                command.ExecuteNonQuery();
            }
            finally
            {
                DBConnection.connection.Close();
            }
        }

        /// <summary>
        /// MakerTable's insert button calls this with two text box values. TextBox.Text is an empty
        /// string rather than null when nothing is typed, so both parameters are always sent.
        /// </summary>
        public void spMaker_insert(string Maker_Title, string Maker_State)
        {
            commandConfig("Maker_insert");
            command.Parameters.AddWithValue("@Maker_Title", Maker_Title);
            command.Parameters.AddWithValue("@Maker_State", Maker_State);
            DBConnection.connection.Open();
            try
            {
                command.ExecuteNonQuery();
            }
            finally
            {
                DBConnection.connection.Close();
            }
        }

        /// <summary>
        /// MakerTable takes the ID from the selected grid row with Convert.ToInt32(row["ID_Maker"])
        /// and passes the current text box values as the new title and state.
        /// </summary>
        public void spMaker_update(int ID_Maker, string Maker_Title, string Maker_State)
        {
            commandConfig("Maker_update");
            command.Parameters.AddWithValue("@ID_Maker", ID_Maker);
            command.Parameters.AddWithValue("@Maker_Title", Maker_Title);
            command.Parameters.AddWithValue("@Maker_State", Maker_State);
            DBConnection.connection.Open();
            try
            {
                command.ExecuteNonQuery();
            }
            finally
            {
                DBConnection.connection.Close();
            }
        }

        /// <summary>
        /// MakerTable calls this only after the user confirms the deletion. An ID with no matching
        /// row is not reported back.
        /// </summary>
        public void spMaker_delete(int ID_Maker)
        {
            commandConfig("Maker_delete");
            command.Parameters.AddWithValue("@ID_Maker", ID_Maker);
            DBConnection.connection.Open();
            try
            {
                command.ExecuteNonQuery();
            }
            finally
            {
                DBConnection.connection.Close();
            }
        }
        /// <summary>
        /// Calls Type_insert with the single title string.
        /// </summary>
        public void spType_insert(string Type_Title)
        {
            commandConfig("Type_insert");
            command.Parameters.AddWithValue("@Type_Title", Type_Title);
            DBConnection.connection.Open();
            try
            {
                command.ExecuteNonQuery();
            }
            finally
            {
                DBConnection.connection.Close();
            }
        }
        public void spType_update(int ID_Type, string Type_Title)
        {
            commandConfig("Type_update");
            command.Parameters.AddWithValue("@ID_Type", ID_Type);
            command.Parameters.AddWithValue("@Type_Title", Type_Title);
            DBConnection.connection.Open();
            try
            {
                command.ExecuteNonQuery();
            }
            finally
            {
                DBConnection.connection.Close();
            }
        }
        public void spType_delete(int ID_Type)
        {
            commandConfig("Type_delete");
            command.Parameters.AddWithValue("@ID_Type", ID_Type);
            DBConnection.connection.Open();
            try
            {
                command.ExecuteNonQuery();
            }
            finally
            {
                DBConnection.connection.Close();
            }
        }
        /// <summary>
        /// Calls Technic_insert with three strings and two integer IDs. Delivery_Date travels as
        /// text, so if the procedure declares a date type, SQL Server converts it. How an ambiguous
        /// day and month order is read then depends on the session's date format settings.
        /// </summary>
        public void spTechnic_insert(string Model_Technic, string Delivery_Date, string Way_Use, int Maker_ID, int Type_ID)
        {
            commandConfig("Technic_insert");
            command.Parameters.AddWithValue("@Model_Technic", Model_Technic);
            command.Parameters.AddWithValue("@Delivery_Date", Delivery_Date);
            command.Parameters.AddWithValue("@Way_Use", Way_Use);
            command.Parameters.AddWithValue("@Maker_ID", Maker_ID);
            command.Parameters.AddWithValue("@Type_ID", Type_ID);
            DBConnection.connection.Open();
            try
            {
                command.ExecuteNonQuery();
            }
            finally
            {
                DBConnection.connection.Close();
            }
        }
        public void spTechnic_update(int ID_Technic, string Model_Technic, string Delivery_Date, string Way_Use, int Maker_ID, int Type_ID)
        {
            commandConfig("Technic_update");
            command.Parameters.AddWithValue("@ID_Technic", ID_Technic);
            command.Parameters.AddWithValue("@Model_Technic", Model_Technic);
            command.Parameters.AddWithValue("@Delivery_Date", Delivery_Date);
            command.Parameters.AddWithValue("@Way_Use", Way_Use);
            command.Parameters.AddWithValue("@Maker_ID", Maker_ID);
            command.Parameters.AddWithValue("@Type_ID", Type_ID);
            DBConnection.connection.Open();
            try
            {
                command.ExecuteNonQuery();
            }
            finally
            {
                DBConnection.connection.Close();
            }
        }
        public void spTechnic_delete(int ID_Technic)
        {
            commandConfig("Technic_delete");
            command.Parameters.AddWithValue("@ID_Technic", ID_Technic);
            DBConnection.connection.Open();
            try
            {
                command.ExecuteNonQuery();
            }
            finally
            {
                DBConnection.connection.Close();
            }
        }

        /// <summary>
        /// Calls ActOfTransfer_insert with the date as a string and two integers, Worker_ID and
        /// Technic_ID.
        /// </summary>
        public void spActOfTransfer_insert(string Date_ActOfTransfer, int Worker_ID, int Technic_ID)
        {
            commandConfig("ActOfTransfer_insert");
            command.Parameters.AddWithValue("@Date_ActOfTransfer", Date_ActOfTransfer);
            command.Parameters.AddWithValue("@Worker_ID", Worker_ID);
            command.Parameters.AddWithValue("@Technic_ID", Technic_ID);
            DBConnection.connection.Open();
            try
            {
                command.ExecuteNonQuery();
            }
            finally
            {
                DBConnection.connection.Close();
            }
        }
        public void spActOfTransfer_update(int ID_ActOfTransfer, string Date_ActOfTransfer, int Worker_ID, int Technic_ID)
        {
            commandConfig("ActOfTransfer_update");
            command.Parameters.AddWithValue("@ID_ActOfTransfer", ID_ActOfTransfer);
            command.Parameters.AddWithValue("@Date_ActOfTransfer", Date_ActOfTransfer);
            command.Parameters.AddWithValue("@Worker_ID", Worker_ID);
            command.Parameters.AddWithValue("@Technic_ID", Technic_ID);
            DBConnection.connection.Open();
            try
            {
                command.ExecuteNonQuery();
            }
            finally
            {
                DBConnection.connection.Close();
            }
        }
        public void spActOfTransfer_delete(int ID_ActOfTransfer)
        {
            commandConfig("ActOfTransfer_delete");
            command.Parameters.AddWithValue("@ID_ActOfTransfer", ID_ActOfTransfer);
            DBConnection.connection.Open();
            try
            {
                command.ExecuteNonQuery();
            }
            finally
            {
                DBConnection.connection.Close();
            }
        }

        /// <summary>
        /// Calls State_Technic_insert with three strings, one of them Date_Fail, and the integer
        /// ActOfTransfer_ID.
        /// </summary>
        public void spState_Technic_insert(string State_Technic_Title, string Instructions, string Date_Fail, int ActOfTransfer_ID)
        {
            commandConfig("State_Technic_insert");
            command.Parameters.AddWithValue("@State_Technic_Title", State_Technic_Title);
            command.Parameters.AddWithValue("@Instructions", Instructions);
            command.Parameters.AddWithValue("@Date_Fail", Date_Fail);
            command.Parameters.AddWithValue("@ActOfTransfer_ID", ActOfTransfer_ID);
            DBConnection.connection.Open();
            try
            {
                command.ExecuteNonQuery();
            }
            finally
            {
                DBConnection.connection.Close();
            }
        }
        public void spState_Technic_update(int ID_State_Technic, string State_Technic_Title, string Instructions, string Date_Fail, int ActOfTransfer_ID)
        {
            commandConfig("State_Technic_update");
            command.Parameters.AddWithValue("@ID_State_Technic", ID_State_Technic);
            command.Parameters.AddWithValue("@State_Technic_Title", State_Technic_Title);
            command.Parameters.AddWithValue("@Instructions", Instructions);
            command.Parameters.AddWithValue("@Date_Fail", Date_Fail);
            command.Parameters.AddWithValue("@ActOfTransfer_ID", ActOfTransfer_ID);
            DBConnection.connection.Open();
            try
            {
                command.ExecuteNonQuery();
            }
            finally
            {
                DBConnection.connection.Close();
            }
        }
        public void spState_Technic_delete(int ID_State_Technic)
        {
            commandConfig("State_Technic_delete");
            command.Parameters.AddWithValue("@ID_State_Technic", ID_State_Technic);
            DBConnection.connection.Open();
            try
            {
                command.ExecuteNonQuery();
            }
            finally
            {
                DBConnection.connection.Close();
            }
        }

        /// <summary>
        /// Calls Support_insert with four strings, Survey_Date among them, and two integers,
        /// Worker_ID and State_Technic_ID.
        /// </summary>
        public void spSupport_insert(string Survey_Date, string Reason, string Note, string Result, int Worker_ID, int State_Technic_ID)
        {
            commandConfig("Support_insert");
            command.Parameters.AddWithValue("@Survey_Date", Survey_Date);
            command.Parameters.AddWithValue("@Reason", Reason);
            command.Parameters.AddWithValue("@Note", Note);
            command.Parameters.AddWithValue("@Result", Result);
            command.Parameters.AddWithValue("@Worker_ID", Worker_ID);
            command.Parameters.AddWithValue("@State_Technic_ID", State_Technic_ID);
            DBConnection.connection.Open();
            try
            {
                command.ExecuteNonQuery();
            }
            finally
            {
                DBConnection.connection.Close();
            }
        }
        public void spSupport_update(int ID_Support, string Survey_Date, string Reason, string Note, string Result, int Worker_ID, int State_Technic_ID)
        {
            commandConfig("Support_update");
            command.Parameters.AddWithValue("@ID_Support", ID_Support);
            command.Parameters.AddWithValue("@Survey_Date", Survey_Date);
            command.Parameters.AddWithValue("@Reason", Reason);
            command.Parameters.AddWithValue("@Note", Note);
            command.Parameters.AddWithValue("@Result", Result);
            command.Parameters.AddWithValue("@Worker_ID", Worker_ID);
            command.Parameters.AddWithValue("@State_Technic_ID", State_Technic_ID);
            DBConnection.connection.Open();
            try
            {
                command.ExecuteNonQuery();
            }
            finally
            {
                DBConnection.connection.Close();
            }
        }
        public void spSupport_delete(int ID_Support)
        {
            commandConfig("Support_delete");
            command.Parameters.AddWithValue("@ID_Support", ID_Support);
            DBConnection.connection.Open();
            try
            {
                command.ExecuteNonQuery();
            }
            finally
            {
                DBConnection.connection.Close();
            }
        }

        /// <summary>
        /// Calls ActOfUtilize_insert with the date as a string and two integers, Support_ID and
        /// ActOfTransfer_ID.
        /// </summary>
        public void spActOfUtilize_insert(string Date_ActOfUtilize, int Support_ID, int ActOfTransfer_ID)
        {
            commandConfig("ActOfUtilize_insert");
            command.Parameters.AddWithValue("@Date_ActOfUtilize", Date_ActOfUtilize);
            command.Parameters.AddWithValue("@Support_ID", Support_ID);
            command.Parameters.AddWithValue("@ActOfTransfer_ID", ActOfTransfer_ID);
            DBConnection.connection.Open();
            try
            {
                command.ExecuteNonQuery();
            }
            finally
            {
                DBConnection.connection.Close();
            }
        }
        public void spActOfUtilize_update(int ID_ActOfUtilize, string Date_ActOfUtilize, int Support_ID, int ActOfTransfer_ID)
        {
            commandConfig("ActOfUtilize_update");
            command.Parameters.AddWithValue("@ID_ActOfUtilize", ID_ActOfUtilize);
            command.Parameters.AddWithValue("@Date_ActOfUtilize", Date_ActOfUtilize);
            command.Parameters.AddWithValue("@Support_ID", Support_ID);
            command.Parameters.AddWithValue("@ActOfTransfer_ID", ActOfTransfer_ID);
            DBConnection.connection.Open();
            try
            {
                command.ExecuteNonQuery();
            }
            finally
            {
                DBConnection.connection.Close();
            }
        }
        public void spActOfUtilize_delete(int ID_ActOfUtilize)
        {
            commandConfig("ActOfUtilize_delete");
            command.Parameters.AddWithValue("@ID_ActOfUtilize", ID_ActOfUtilize);
            DBConnection.connection.Open();
            try
            {
                command.ExecuteNonQuery();
            }
            finally
            {
                DBConnection.connection.Close();
            }
        }

        /// <summary>
        /// Calls Report_insert with the date as a string and two integers, ActOfTransfer_ID and
        /// ActOfUtilize_ID.
        /// </summary>
        public void spReport_insert(string Date_Report, int ActOfTransfer_ID, int ActOfUtilize_ID)
        {
            commandConfig("Report_insert");
            command.Parameters.AddWithValue("@Date_Report", Date_Report);
            command.Parameters.AddWithValue("@ActOfTransfer_ID", ActOfTransfer_ID);
            command.Parameters.AddWithValue("@ActOfUtilize_ID", ActOfUtilize_ID);
            DBConnection.connection.Open();
            try
            {
                command.ExecuteNonQuery();
            }
            finally
            {
                DBConnection.connection.Close();
            }
        }
        public void spReport_update(int ID_Report, string Date_Report, int ActOfTransfer_ID, int ActOfUtilize_ID)
        {
            commandConfig("Report_update");
            command.Parameters.AddWithValue("@ID_Report", ID_Report);
            command.Parameters.AddWithValue("@Date_Report", Date_Report);
            command.Parameters.AddWithValue("@ActOfTransfer_ID", ActOfTransfer_ID);
            command.Parameters.AddWithValue("@ActOfUtilize_ID", ActOfUtilize_ID);
            DBConnection.connection.Open();
            try
            {
                command.ExecuteNonQuery();
            }
            finally
            {
                DBConnection.connection.Close();
            }
        }
        public void spReport_delete(int ID_Report)
        {
            commandConfig("Report_delete");
            command.Parameters.AddWithValue("@ID_Report", ID_Report);
            DBConnection.connection.Open();
            try
            {
                command.ExecuteNonQuery();
            }
            finally
            {
                DBConnection.connection.Close();
            }
        }
    }
}
