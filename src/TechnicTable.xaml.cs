/*
 * Shows the Technic table in a data grid, keeps it current through SQL change notifications, and
 * edits it through DBProcedure stored-procedure calls. The constructor reads the current worker's
 * Post_Status and disables edit buttons to match it. Window_Loaded copies the shared query from
 * DBConnection.qrTechnic into QR, and every later refill reuses QR. The maker and type combo boxes
 * supply integer foreign keys for insert and update. Direct queries share the static
 * DBConnection.connection, which is closed in a finally block after each use.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Windows;
using System.Windows.Controls;

namespace WpfPCmate
{
    /// <summary>
    /// Логика взаимодействия для TechnicTable.xaml
    /// </summary>
    public partial class TechnicTable : Window
    {

        private void SystemChek()
        {
        }
        private bool startup = true;

        /// <summary>
        /// Holds the query text reused by every refill; Window_Loaded copies it from
        /// DBConnection.qrTechnic.
        /// </summary>
        string QR = "";
        DBProcedure procedures = new DBProcedure();
        public SqlDependency Dependency = new SqlDependency();
        /// <summary>
        /// Uses the shared static connection and runs once, in the constructor, to read the
        /// worker's post.
        /// </summary>
        SqlCommand command = new SqlCommand("", DBConnection.connection);

        //Constructor
        public TechnicTable()
        {
            SystemChek();
            if (startup)
            {
                InitializeComponent();
            }
            else Close();
            // The post is read after InitializeComponent because the switch disables buttons that
            // only exist once the XAML is loaded. A missing worker row makes ExecuteScalar return
            // null, which becomes "" and disables all three buttons.
            string post = "";
            command.CommandText = "select [Post_Status]  from [dbo].[Worker_Worker_Post] where [ID_Worker]=@ID_Worker";
            command.Parameters.AddWithValue("@ID_Worker", DBConnection.IDuser);
            // Open throws on a connection that is already open; since this one is static and
            // shared, the finally below closes it for every later user.
            DBConnection.connection.Open();
            try
            {
                post = Convert.ToString(command.ExecuteScalar());
            }
            finally
            {
                DBConnection.connection.Close();
            }
            // The enabled buttons per code are: 0 insert, 1 update, 2 delete, 3 insert and update,
            // 4 insert and delete, 5 update and delete, 6 all. Any value not listed leaves
            // everything enabled.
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
            // Change notifications reach Dependency_OnChange on a thread-pool thread, so the grid
            // is rebuilt on the UI thread through Dispatcher.Invoke.
            Action action = delegate
            {
                var technicConnection = new DBConnection();
                // Writes the query to the static field before TechnicFill runs.
                DBConnection.qrTechnic = qr;
                technicConnection.TechnicFill();
                // The subscription is renewed on each refill, because a SqlDependency notification
                // fires only once.
                technicConnection.Dependency.OnChange += new OnChangeEventHandler(Dependency_OnChange);
                dgTechnic.ItemsSource = technicConnection.dtTechnic.DefaultView;
                dgTechnic.Columns[0].Visibility = Visibility.Collapsed;
                // Hides the first, fifth and sixth generated columns; the indices assume the query
                // yields at least six columns, or this throws.
                dgTechnic.Columns[4].Visibility = Visibility.Collapsed;
                dgTechnic.Columns[5].Visibility = Visibility.Collapsed;
            };
            this.Dispatcher.Invoke(action);

        }

        //Method dependency
        private void Dependency_OnChange(object sender, SqlNotificationEventArgs e)
        {

            // For an Invalid notification, dgFill is not called, so no new subscription is made
            // and automatic refreshes stop.
            if (e.Info != SqlNotificationInfo.Invalid)
                dgFill(QR);
        }

        //combobox maker fiil
        private void cbMaker()
        {
            var DBconnection = new DBConnection();
            DBconnection.MakerFill();
            cbMaker_ID.ItemsSource = DBconnection.dtMaker.DefaultView;
            // The maker's ID becomes SelectedValue while its title is displayed.
            cbMaker_ID.SelectedValuePath = "ID_Maker";
            cbMaker_ID.DisplayMemberPath = "Maker_Title";
        }
        //combobox type fiil
        private void cbType()
        {
            var DBconnection = new DBConnection();
            DBconnection.TypeFill();
            cbType_ID.ItemsSource = DBconnection.dtType.DefaultView;
            // The type's ID becomes SelectedValue, and insert and update pass it as an int.
            cbType_ID.SelectedValuePath = "ID_Type";
            cbType_ID.DisplayMemberPath = "Type_Title";
        }

        //Return on MainWindow
        private void btMainWindow_Click(object sender, RoutedEventArgs e)
        {
            MainWindow mainWindow = new MainWindow();
            mainWindow.Show();
            // Collapses this window instead of closing it, so it stays alive behind the new
            // MainWindow.
            this.Visibility = Visibility.Collapsed;
        }

        private void btClose_Click(object sender, RoutedEventArgs e)
        {
            // Ends the whole application.
            Application.Current.Shutdown();
        }
        //window load
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // QR has to be filled before dgFill, which stores it back into DBConnection.qrTechnic.
            QR = DBConnection.qrTechnic;
            dgFill(QR);
            statisticFill();
            cbMaker();
            cbType();
        }
        //Method for counting rows in dataBase (Statistic)
        private void statisticFill()
        {
            SqlCommand statistic = new SqlCommand("", DBConnection.connection);
            statistic.CommandText = "SELECT COUNT(*) FROM [dbo].[Technic]";
            DBConnection.connection.Open();
            try
            {
                // The COUNT(*) result is shown as its text, so 25 rows appear as "25".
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
            // Both maker and type must be selected, or nothing is inserted.
            if (cbMaker_ID.SelectedValue == null || cbType_ID.SelectedValue == null) return;
            // The three text boxes go in as plain strings, and the IDs are converted through
            // ToString to int; for example, a maker value of 3 becomes 3.
            procedures.spTechnic_insert(tbModel_Technic.Text, tbDelivery_Date.Text, tbWay_Use.Text,
                Convert.ToInt32(cbMaker_ID.SelectedValue.ToString()), Convert.ToInt32(cbType_ID.SelectedValue.ToString()));
            dgFill(QR);
            statisticFill();
        }
        //Button Update
        private void btUpdate_Click(object sender, RoutedEventArgs e)
        {
            // The first selected row is updated; with no selection, or maker or type empty,
            // nothing is.
            if (dgTechnic.SelectedItems.Count == 0 || cbMaker_ID.SelectedValue == null || cbType_ID.SelectedValue == null) return;
            // The ID is read by column name, so hiding column 0 does not affect it.
            var updateTechnic = (DataRowView)dgTechnic.SelectedItems[0];
            procedures.spTechnic_update(Convert.ToInt32(updateTechnic["ID_Technic"]), tbModel_Technic.Text, tbDelivery_Date.Text, tbWay_Use.Text,
                Convert.ToInt32(cbMaker_ID.SelectedValue.ToString()), Convert.ToInt32(cbType_ID.SelectedValue.ToString()));
            // An update leaves the count label untouched, since statisticFill runs only after
            // insert and delete.
            dgFill(QR);
        }
        //Button delete
        private void btDelete_Click(object sender, RoutedEventArgs e)
        {
            if (dgTechnic.SelectedItems.Count == 0) return;
            // Only a Yes answer deletes; No matches no case.
            MessageBoxResult result = MessageBox.Show("Удалить выбранную запись?", "Удаление записи", MessageBoxButton.YesNo, MessageBoxImage.Warning);
            switch (result)
            {
                case MessageBoxResult.Yes:
                    var deleteTechnic = (DataRowView)dgTechnic.SelectedItems[0];
                    procedures.spTechnic_delete(Convert.ToInt32(deleteTechnic["ID_Technic"]));
                    dgFill(QR);
                    statisticFill();
                    break;
            }
        }

        //Changes the data columns
        private void dgTechnic_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            // Only headers that are strings are matched against column names; unmatched names keep
            // their original header.
            if (e.Column.Header is string str)
            {
                switch (str)
                {
                    case "Model_Technic":
                        e.Column.Header = "Модель";
                        break;
                    case "Delivery_Date":
                        e.Column.Header = "Дата";
                        break;
                    case "Way_Use":
                        e.Column.Header = "Способ использования";
                        break;
                    case "Maker_Title":
                        e.Column.Header = "Производитель";
                        break;
                    case "Type_Title":
                        e.Column.Header = "Вид";
                        break;
                }
            }
        }

        //Method search
        private void btSearch_Click(object sender, RoutedEventArgs e)
        {
            // Each match replaces SelectedItem, so the last matching row ends selected; if nothing
            // matches, the selection is unchanged.
            foreach (DataRowView row in dgTechnic.ItemsSource)
            {
                // Tests cells 1 to 7 for an exact string match against the search text.
                if (row.Row.ItemArray[1].ToString() == tbSearch.Text ||
                    row.Row.ItemArray[2].ToString() == tbSearch.Text ||
                    row.Row.ItemArray[3].ToString() == tbSearch.Text ||
                    row.Row.ItemArray[4].ToString() == tbSearch.Text ||
                    row.Row.ItemArray[5].ToString() == tbSearch.Text ||
                    row.Row.ItemArray[6].ToString() == tbSearch.Text ||
                    row.Row.ItemArray[7].ToString() == tbSearch.Text)
                {
                    dgTechnic.SelectedItem = row;
                }
            }
        }
    }

}
