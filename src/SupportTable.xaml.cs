/*
 * Shows the Support table in a data grid, keeps it current through SQL change notifications, and
 * edits it through DBProcedure stored-procedure calls. The constructor reads the current worker's
 * Post_Status and disables edit buttons to match it. Window_Loaded copies the shared query from
 * DBConnection.qrSupport into QR, and every later refill reuses QR. Insert and delete then refresh
 * both the grid and the row-count label. All direct queries share the static
 * DBConnection.connection, opening it just before use and closing it in a finally block.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Windows;
using System.Windows.Controls;

namespace WpfPCmate
{
    /// <summary>
    /// Логика взаимодействия для SupportTable.xaml
    /// </summary>
    public partial class SupportTable : Window
    {

        private void SystemChek()
        {
        }
        private bool startup = true;

        /// <summary>
        /// Query text used for every grid refill; it stays empty until Window_Loaded copies it from
        /// DBConnection.qrSupport.
        /// </summary>
        string QR = "";
        DBProcedure procedures = new DBProcedure();
        public SqlDependency Dependency = new SqlDependency();
        SqlCommand command = new SqlCommand("", DBConnection.connection);

        //Constructor
        public SupportTable()
        {
            SystemChek();
            if (startup)
            {
                InitializeComponent();
            }
            else Close();
            string post = "";
            // ExecuteScalar returns null when the worker has no row here; Convert.ToString makes it
            // "", and the switch then disables all three buttons.
            command.CommandText = "select [Post_Status]  from [dbo].[Worker_Worker_Post] where [ID_Worker]=@ID_Worker";
            command.Parameters.AddWithValue("@ID_Worker", DBConnection.IDuser);
            // The connection is static and shared, and Open throws if it is already open, so the
            // finally below must close it for statisticFill and the other windows to open it
            // again.
            DBConnection.connection.Open();
            try
            {
                post = Convert.ToString(command.ExecuteScalar());
            }
            finally
            {
                DBConnection.connection.Close();
            }
            // Each code leaves a fixed set of buttons enabled: 0 leaves insert, 1 update, 2
            // delete, 3 insert and update, 4 insert and delete, 5 update and delete, and 6 all
            // three. A value not listed matches no case, so every button stays enabled.
            switch (post)
            {
                case "0":
                    btUpdate.IsEnabled = false;
                    btDelete.IsEnabled = false;
                    break;
                case "1":
                    btInsert.IsEnabled = false;
                    btDelete.IsEnabled = false;
                    break;
                case "2":
                    btInsert.IsEnabled = false;
                    btUpdate.IsEnabled = false;
                    break;
                case "3":
                    btDelete.IsEnabled = false;
                    break;
                case "4":
                    btUpdate.IsEnabled = false;
                    break;
                case "5":
                    btInsert.IsEnabled = false;
                    break;
                case "6":
                    break;
                case "":
                    btInsert.IsEnabled = false;
                    btUpdate.IsEnabled = false;
                    btDelete.IsEnabled = false;
                    break;
            }
        }


        //the method fills dataGrid
        private void dgFill(string qr)
        {
            // SqlDependency raises OnChange on a thread-pool thread, and Dependency_OnChange calls
            // this method, so the grid work is sent to the UI thread through Dispatcher.Invoke.
            Action action = delegate
            {
                var supportConnection = new DBConnection();
                // Stores the query in the static field before SupportFill runs; Window_Loaded
                // reads the same static field into QR.
                DBConnection.qrSupport = qr;
                supportConnection.SupportFill();
                // A SqlDependency notification fires only once, so each refill subscribes again on
                // the new DBConnection, which keeps later changes arriving.
                supportConnection.Dependency.OnChange += new OnChangeEventHandler(Dependency_OnChange);
                dgSupport.ItemsSource = supportConnection.dtSupport.DefaultView;
                // Hides the first generated column, which the AutoGeneratingColumn handler gives
                // no Russian header; if the query returns no columns, this index throws.
                dgSupport.Columns[0].Visibility = Visibility.Collapsed;
            };
            this.Dispatcher.Invoke(action);

        }

        //Method dependency
        private void Dependency_OnChange(object sender, SqlNotificationEventArgs e)
        {

            // An Invalid notification triggers no refill, so no new subscription is made and
            // automatic updates stop until something else calls dgFill.
            if (e.Info != SqlNotificationInfo.Invalid)
                dgFill(QR);
        }

        //combobox worker fiil
        private void cbWorker()
        {
            var DBconnection = new DBConnection();
            DBconnection.WorkerFill();
            cbWorker_ID.ItemsSource = DBconnection.dtWorker.DefaultView;
            // SelectedValue becomes the worker's ID while the surname is shown, and the insert and
            // update handlers convert it to int.
            cbWorker_ID.SelectedValuePath = "ID_Worker";
            cbWorker_ID.DisplayMemberPath = "Worker_Surname";
        }
        //combobox state_technic fill
        private void cbState_Technic()
        {
            var DBconnection = new DBConnection();
            DBconnection.State_TechnicFill();
            cbState_Technic_ID.ItemsSource = DBconnection.dtState_Technic.DefaultView;
            cbState_Technic_ID.SelectedValuePath = "ID_State_Technic";
            cbState_Technic_ID.DisplayMemberPath = "State_Technic_Title";
        }
        //Return on MainWindow
        private void btMainWindow_Click(object sender, RoutedEventArgs e)
        {
            MainWindow mainWindow = new MainWindow();
            mainWindow.Show();
            // Hides this window instead of closing it, so the instance remains in memory while the
            // new MainWindow is shown.
            this.Visibility = Visibility.Collapsed;
        }

        private void btClose_Click(object sender, RoutedEventArgs e)
        {
            // Shuts down the whole application, not only this window.
            Application.Current.Shutdown();
        }
        //window load
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // QR must be set before dgFill, because dgFill writes it back to
            // DBConnection.qrSupport.
            QR = DBConnection.qrSupport;
            dgFill(QR);
            statisticFill();
            cbWorker();
            cbState_Technic();
        }
        //Changes the data columns
        private void dgSupport_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            // Only string headers, taken from the column names, are renamed; other columns keep
            // their generated header.
            if (e.Column.Header is string str)
            {
                switch (str)
                {
                    case "Survey_Date":
                        e.Column.Header = "Дата";
                        break;
                    case "Reason":
                        e.Column.Header = "Причина";
                        break;
                    case "Note":
                        e.Column.Header = "Примичание";
                        break;
                    case "Result":
                        e.Column.Header = "Результат";
                        break;
                    case "Worker_Surname":
                        e.Column.Header = "Фамилия";
                        break;
                    case "State_Technic_Title":
                        e.Column.Header = "Состояние";
                        break;
                }
            }
        }
        //Method for counting rows in dataBase (Statistic)
        private void statisticFill()
        {
            SqlCommand statistic = new SqlCommand("", DBConnection.connection);
            statistic.CommandText = "SELECT COUNT(*) FROM [dbo].[Support]";
            DBConnection.connection.Open();
            try
            {
                // COUNT(*) returns a number, which is shown as text; for example, 12 rows display
                // as "12".
                lblCountValue.Content = statistic.ExecuteScalar().ToString();
            }
            finally
            {
                DBConnection.connection.Close();
            }
        }

        //Button Insert
        private void btInsert_Click(object sender, RoutedEventArgs e)
        {
            // Both combo boxes need a selection; SelectedValue is null otherwise and the procedure
            // is not called.
            if (cbWorker_ID.SelectedValue == null || cbState_Technic_ID.SelectedValue == null) return;
            // Both IDs go through ToString and then Convert.ToInt32; for example, a selected value
            // of 7 becomes "7" and then 7.
            procedures.spSupport_insert(tbSurvey_Date.Text, tbReason.Text, tbNote.Text, tbResult.Text,
                Convert.ToInt32(cbWorker_ID.SelectedValue.ToString()), Convert.ToInt32(cbState_Technic_ID.SelectedValue.ToString()));
            dgFill(QR);
            // Only insert and delete refresh the count label; update leaves it as it is.
            statisticFill();
        }
        //Button Update
        private void btUpdate_Click(object sender, RoutedEventArgs e)
        {
            // Uses the first selected row; with nothing selected, or a combo box empty, nothing
            // changes.
            if (dgSupport.SelectedItems.Count == 0 || cbWorker_ID.SelectedValue == null || cbState_Technic_ID.SelectedValue == null) return;
            // The row's ID is read by column name, so it still works while the first column is
            // hidden.
            var updateSupport = (DataRowView)dgSupport.SelectedItems[0];
            procedures.spSupport_update(Convert.ToInt32(updateSupport["ID_Support"]), tbSurvey_Date.Text, tbReason.Text, tbNote.Text, tbResult.Text,
                Convert.ToInt32(cbWorker_ID.SelectedValue.ToString()), Convert.ToInt32(cbState_Technic_ID.SelectedValue.ToString()));
            dgFill(QR);
        }
        //Button delete
        private void btDelete_Click(object sender, RoutedEventArgs e)
        {
            if (dgSupport.SelectedItems.Count == 0) return;
            // Only Yes matches a case below; No falls through the switch and nothing is deleted.
            MessageBoxResult result = MessageBox.Show("Удалить выбранную запись?", "Удаление записи", MessageBoxButton.YesNo, MessageBoxImage.Warning);
            switch (result)
            {
                case MessageBoxResult.Yes:
                    var deleteSupport = (DataRowView)dgSupport.SelectedItems[0];
                    procedures.spSupport_delete(Convert.ToInt32(deleteSupport["ID_Support"]));
                    dgFill(QR);
                    statisticFill();
                    break;
            }
        }

        //Method search
        private void btSearch_Click(object sender, RoutedEventArgs e)
        {
            // Each matching row overwrites SelectedItem, so after the loop the last match is
            // selected, and with no match the earlier selection stays.
            foreach (DataRowView row in dgSupport.ItemsSource)
            {
                // Compares cells 1 to 7 to the search box with exact, case-sensitive string
                // equality on ToString, skipping cell 0.
                if (row.Row.ItemArray[1].ToString() == tbSearch.Text ||
                    row.Row.ItemArray[2].ToString() == tbSearch.Text ||
                    row.Row.ItemArray[3].ToString() == tbSearch.Text ||
                    row.Row.ItemArray[4].ToString() == tbSearch.Text ||
                    row.Row.ItemArray[5].ToString() == tbSearch.Text ||
                    row.Row.ItemArray[6].ToString() == tbSearch.Text ||
                    row.Row.ItemArray[7].ToString() == tbSearch.Text)
                {
                    dgSupport.SelectedItem = row;
                }
            }
        }
    }

}
