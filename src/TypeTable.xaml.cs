/*
 * Shows the Type lookup table in a data grid, keeps it current through SQL change notifications,
 * and edits it through DBProcedure calls that take only a title. The constructor reads the current
 * worker's Post_Status and disables the insert, update and delete buttons to match it.
 * Window_Loaded copies the shared query from DBConnection.qrType into QR, and each edit reloads
 * the grid with it.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Windows;
using System.Windows.Controls;

namespace WpfPCmate
{
    /// <summary>
    /// Логика взаимодействия для TypeTable.xaml
    /// </summary>
    public partial class TypeTable : Window
    {

        private void SystemChek()
        {
        }
        private bool startup = true;

        /// <summary>
        /// Holds the query reused by each refill; Window_Loaded copies it from DBConnection.qrType.
        /// </summary>
        string QR = "";
        DBProcedure procedures = new DBProcedure();
        public SqlDependency Dependency = new SqlDependency();

        /// <summary>
        /// Runs once, in the constructor, on the shared static connection.
        /// </summary>
        SqlCommand command = new SqlCommand("", DBConnection.connection);

        public TypeTable()
        {
            SystemChek();
            if (startup)
            {
                InitializeComponent();
            }
            else Close();
            // Buttons are disabled only after InitializeComponent has created them. A worker with
            // no post row makes ExecuteScalar return null, which becomes "" and disables all three.
            string post = "";
            command.CommandText = "select [Post_Status]  from [dbo].[Worker_Worker_Post] where [ID_Worker]=@ID_Worker";
            command.Parameters.AddWithValue("@ID_Worker", DBConnection.IDuser);
            // The shared connection must be closed again in the finally block below, because Open
            // on an already open connection throws.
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
            // 4 insert and delete, 5 update and delete, 6 all. Unlisted values leave every button
            // enabled.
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
            // Marshals the rebuild onto the UI thread, because change notifications arrive on a
            // thread-pool thread.
            Action action = delegate
            {
                var typeConnection = new DBConnection();
                DBConnection.qrType = qr;
                typeConnection.TypeFill();
                // Renews the subscription on every refill, because each SqlDependency notification
                // fires only once.
                typeConnection.Dependency.OnChange += new OnChangeEventHandler(Dependency_OnChange);
                dgType.ItemsSource = typeConnection.dtType.DefaultView;
                // Hides the first generated column; rows are still identified through the named
                // ID_Type column.
                dgType.Columns[0].Visibility = Visibility.Collapsed;
            };
            this.Dispatcher.Invoke(action);

        }

        //Method dependency
        private void Dependency_OnChange(object sender, SqlNotificationEventArgs e)
        {

            // Invalid notifications cause no refill, so no new subscription is made and live
            // updates end.
            if (e.Info != SqlNotificationInfo.Invalid)
                dgFill(QR);
        }

        //Changes the data columns
        private void dgType_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            // Only string headers are matched; any column other than Type_Title keeps its name.
            if (e.Column.Header is string str)
            {
                switch (str)
                {
                    case "Type_Title":
                        e.Column.Header = "Вид";
                        break;
                }
            }
        }
        //Window load
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // QR is filled first, because dgFill writes it back into DBConnection.qrType.
            QR = DBConnection.qrType;
            dgFill(QR);
        }

        //Button Insert
        private void btInsert_Click(object sender, RoutedEventArgs e)
        {
            // Sends the title text as it is, with no selection or emptiness check; this window has
            // no count label to refresh.
            procedures.spType_insert(tbType_Title.Text);
            dgFill(QR);
        }
        //Button Update
        private void btUpdate_Click(object sender, RoutedEventArgs e)
        {
            // Uses the first selected row; with no selection nothing changes.
            if (dgType.SelectedItems.Count == 0) return;
            var updateType = (DataRowView)dgType.SelectedItems[0];
            // The new title from the text box replaces the title of the first selected row, found
            // by its ID_Type.
            procedures.spType_update(Convert.ToInt32(updateType["ID_Type"]), tbType_Title.Text);
            dgFill(QR);
        }
        //Button delete
        private void btDelete_Click(object sender, RoutedEventArgs e)
        {
            if (dgType.SelectedItems.Count == 0) return;
            // Only Yes leads to a delete; No matches no case and changes nothing.
            MessageBoxResult result = MessageBox.Show("Удалить выбранную запись?", "Удаление записи", MessageBoxButton.YesNo, MessageBoxImage.Warning);
            switch (result)
            {
                case MessageBoxResult.Yes:
                    var deleteType = (DataRowView)dgType.SelectedItems[0];
                    procedures.spType_delete(Convert.ToInt32(deleteType["ID_Type"]));
                    dgFill(QR);
                    break;
            }
        }

        //Button search
        private void btSearch_Click(object sender, RoutedEventArgs e)
        {
            foreach (DataRowView row in dgType.ItemsSource)
            {
                // Only cell 1 is compared, by exact string equality; the last matching row is left
                // selected.
                if (row.Row.ItemArray[1].ToString() == tbSearch.Text)
                {
                    dgType.SelectedItem = row;
                }
            }
        }

        //Return on MainWindow
        private void btMainWindow_Click(object sender, RoutedEventArgs e)
        {
            MainWindow mainWindow = new MainWindow();
            mainWindow.Show();
            // Collapses this window, which stays alive, while the new MainWindow is shown.
            this.Visibility = Visibility.Collapsed;
        }

        private void btClose_Click(object sender, RoutedEventArgs e)
        {
            // Ends the whole application.
            Application.Current.Shutdown();
        }
    }

}
