/*
 * Sets up the main menu window: the constructor looks up the signed-in worker by the static
 * DBConnection.IDuser, shows their surname, and hides each table button whose permission column in
 * that worker's Worker_Worker_Post row is empty or 0. The constructor runs ten single-value
 * queries in turn on the shared static DBConnection.connection, opening it before each query and
 * closing it after. Each click handler opens one table window, or the profile window, and hides
 * this window instead of closing it.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Data.SqlClient;

namespace WpfPCmate
{
    /// <summary>
    /// Логика взаимодействия для MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Each permission query follows the same steps: set CommandText, open the connection, run
        /// ExecuteScalar, close in finally, then hide the button for "" or "0". A new permission
        /// button needs another such block.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
            // This instance is used only for WorkerSurname; the connection and IDuser are static
            // members reached through the type.
            DBConnection db = new DBConnection();

            // Content is an object, so += joins the label's XAML content and the returned surname
            // into one string.
            lblWorkerProfile.Content += db.WorkerSurname(DBConnection.IDuser);
            // The size drops by 10 from its XAML value, for example 30 becomes 20, so the longer
            // text fits.
            lblWorkerProfile.FontSize -= 10; 

            string result = "";
            // One command object serves every query below; only its CommandText changes between
            // them.
            SqlCommand sql_command = new SqlCommand("", DBConnection.connection);
            // The @id parameter is added once and stays in the command's Parameters collection
            // when CommandText changes, so all ten queries filter on the same worker id.
            sql_command.Parameters.AddWithValue("@id", DBConnection.IDuser);

            // Every check reads one column of the same Worker_Worker_Post row; if no row matches
            // IDuser, ExecuteScalar returns null, Convert.ToString makes it "" and the button is
            // hidden as for 0.
            sql_command.CommandText = "select [Post_Table]  from [dbo].[Worker_Worker_Post] where [ID_Worker]=@id";
            // SqlConnection.Open throws if the connection is already open, so each query depends
            // on the previous block having closed it.
            DBConnection.connection.Open();
            try
            {
                // The value is compared as text, so a column value of 0 gives "0" and hides the
                // button, as "" does; any other value leaves the button visible.
                result = Convert.ToString(sql_command.ExecuteScalar());
            }
            finally
            {
                // Closing in finally lets the next Open succeed even if ExecuteScalar threw. The
                // exception still leaves the constructor, so later buttons keep their XAML
                // visibility.
                DBConnection.connection.Close();
            }
            // No case makes a button visible, so a value such as "1" leaves the button as XAML set
            // it. Hidden keeps the button's layout space, unlike Collapsed.
            switch (result)
            {
                case "":
                case "0":
                    btPost.Visibility = Visibility.Hidden;
                    break;
            }

            // The Worker_Table column controls btWorker, which opens WorkerTable in
            // btWorker_Click.
            sql_command.CommandText = "select [Worker_Table]  from [dbo].[Worker_Worker_Post] where [ID_Worker]=@id";
            DBConnection.connection.Open();
            try
            {
                result = Convert.ToString(sql_command.ExecuteScalar());
            }
            finally
            {
                DBConnection.connection.Close();
            }
            switch (result)
            {
                case "":
                case "0":
                    btWorker.Visibility = Visibility.Hidden;
                    break;
            }

            sql_command.CommandText = "select [Maker_Table]  from [dbo].[Worker_Worker_Post] where [ID_Worker]=@id";
            DBConnection.connection.Open();
            try
            {
                result = Convert.ToString(sql_command.ExecuteScalar());
            }
            finally
            {
                DBConnection.connection.Close();
            }
            switch (result)
            {
                case "":
                case "0":
                    btMaker.Visibility = Visibility.Hidden;
                    break;
            }

            sql_command.CommandText = "select [Type_Table]  from [dbo].[Worker_Worker_Post] where [ID_Worker]=@id";
            DBConnection.connection.Open();
            try
            {
                result = Convert.ToString(sql_command.ExecuteScalar());
            }
            finally
            {
                DBConnection.connection.Close();
            }
            switch (result)
            {
                case "":
                case "0":
                    btType.Visibility = Visibility.Hidden;
                    break;
            }

            sql_command.CommandText = "select [Technic_Table]  from [dbo].[Worker_Worker_Post] where [ID_Worker]=@id";
            DBConnection.connection.Open();
            try
            {
                result = Convert.ToString(sql_command.ExecuteScalar());
            }
            finally
            {
                DBConnection.connection.Close();
            }
            switch (result)
            {
                case "":
                case "0":
                    btTechnic.Visibility = Visibility.Hidden;
                    break;
            }

            // The ActOfTransfer_Table column controls btActOfTransfer, which opens
            // ActOfTransferTable.
            sql_command.CommandText = "select [ActOfTransfer_Table]  from [dbo].[Worker_Worker_Post] where [ID_Worker]=@id";
            DBConnection.connection.Open();
            try
            {
                result = Convert.ToString(sql_command.ExecuteScalar());
            }
            finally
            {
                DBConnection.connection.Close();
            }
            switch (result)
            {
                case "":
                case "0":
                    btActOfTransfer.Visibility = Visibility.Hidden;
                    break;
            }

            sql_command.CommandText = "select [State_Technic_Table]  from [dbo].[Worker_Worker_Post] where [ID_Worker]=@id";
            DBConnection.connection.Open();
            try
            {
                result = Convert.ToString(sql_command.ExecuteScalar());
            }
            finally
            {
                DBConnection.connection.Close();
            }
            switch (result)
            {
                case "":
                case "0":
                    btState_Technic.Visibility = Visibility.Hidden;
                    break;
            }

            sql_command.CommandText = "select [Support_Table]  from [dbo].[Worker_Worker_Post] where [ID_Worker]=@id";
            DBConnection.connection.Open();
            try
            {
                result = Convert.ToString(sql_command.ExecuteScalar());
            }
            finally
            {
                DBConnection.connection.Close();
            }
            switch (result)
            {
                case "":
                case "0":
                    btSupport.Visibility = Visibility.Hidden;
                    break;
            }

            sql_command.CommandText = "select [ActOfUtilize_Table]  from [dbo].[Worker_Worker_Post] where [ID_Worker]=@id";
            DBConnection.connection.Open();
            try
            {
                result = Convert.ToString(sql_command.ExecuteScalar());
            }
            finally
            {
                DBConnection.connection.Close();
            }
            switch (result)
            {
                case "":
                case "0":
                    btActOfUtilize.Visibility = Visibility.Hidden;
                    break;
            }

            // The Report column is the only one without the _Table suffix. It controls btReport,
            // which opens ReportTable.
            sql_command.CommandText = "select [Report]  from [dbo].[Worker_Worker_Post] where [ID_Worker]=@id";
            DBConnection.connection.Open();
            try
            {
                result = Convert.ToString(sql_command.ExecuteScalar());
            }
            finally
            {
                DBConnection.connection.Close();
            }
            switch (result)
            {
                case "":
                case "0":
                    btReport.Visibility = Visibility.Hidden;
                    break;
            }
        }

        /// <summary>
        /// Every click handler opens a new window instance, so repeated clicks can open several
        /// copies of the same table.
        /// </summary>
        private void btWorker_Click(object sender, RoutedEventArgs e)
        {
            WorkerTable workerTable = new WorkerTable();
            workerTable.Show();
            // Show does not block, so this line runs at once. The menu stays alive but hidden, and
            // this handler has no code that shows it again.
            this.Visibility = Visibility.Hidden;
        }

        private void btPost_Click(object sender, RoutedEventArgs e)
        {
            PostTable postTable = new PostTable();
            postTable.Show();
            this.Visibility = Visibility.Hidden;
        }

        private void btMaker_Click(object sender, RoutedEventArgs e)
        {
            MakerTable makerTable = new MakerTable();
            makerTable.Show();
            this.Visibility = Visibility.Hidden;
        }

        private void btType_Click(object sender, RoutedEventArgs e)
        {
            TypeTable typeTable = new TypeTable();
            typeTable.Show();
            this.Visibility = Visibility.Hidden;
        }

        private void btTechnic_Click(object sender, RoutedEventArgs e)
        {
            TechnicTable technicTable = new TechnicTable();
            technicTable.Show();
            this.Visibility = Visibility.Hidden;
        }

        private void btActOfTransfer_Click(object sender, RoutedEventArgs e)
        {
            ActOfTransferTable actOfTransferTable = new ActOfTransferTable();
            actOfTransferTable.Show();
            this.Visibility = Visibility.Hidden;
        }

        private void btState_Technic_Click(object sender, RoutedEventArgs e)
        {
            StateTechnicTable stateTechnicTable = new StateTechnicTable();
            stateTechnicTable.Show();
            this.Visibility = Visibility.Hidden;
        }

        private void btSupport_Click(object sender, RoutedEventArgs e)
        {
            SupportTable supportTable = new SupportTable();
            supportTable.Show();
            this.Visibility = Visibility.Hidden;
        }

        private void btActOfUtilize_Click(object sender, RoutedEventArgs e)
        {
            ActOfUtilizeTable actOfUtilizeTable = new ActOfUtilizeTable();
            actOfUtilizeTable.Show();
            this.Visibility = Visibility.Hidden;
        }

        private void btReport_Click(object sender, RoutedEventArgs e)
        {
            ReportTable reportTable = new ReportTable();
            reportTable.Show();
            this.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// btProfile is not among the buttons the constructor can hide, so the profile window is
        /// available to every worker.
        /// </summary>
        private void btProfile_Click(object sender, RoutedEventArgs e)
        {
            WorkerProfile workerProfile = new WorkerProfile();
            workerProfile.Show();
            this.Visibility = Visibility.Hidden;
        }
    }
}
