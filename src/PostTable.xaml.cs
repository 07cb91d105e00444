/*
 * The window lists posts in a grid and inserts, updates or deletes them through DBProcedure
 * wrappers. Which of those three buttons stay enabled is decided in the constructor from the
 * current user's post status. dgFill has DBConnection run a query held in the static
 * DBConnection.qrPost, binds the resulting table and subscribes to its SQL dependency, so a change
 * notification refills the grid with the same query, which Window_Loaded stores in QR. All
 * database work shares the static DBConnection.connection, opened and closed around each command.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace WpfPCmate
{
    /// <summary>
    /// Логика взаимодействия для PostTable.xaml
    /// </summary>
    public partial class PostTable : Window
    {
        void SystemChek()
        {
        }
        bool startup = true;

        DBProcedure procedures = new DBProcedure();
        String QR = "";

        /// <summary>
        /// Created once per window on the shared static connection; the constructor adds its only
        /// parameter.
        /// </summary>
        SqlCommand command = new SqlCommand("", DBConnection.connection);
        public PostTable()
        {
            InitializeComponent();
            SystemChek();
            if (startup == true)
            {
                InitializeComponent();
            }
            else
            {
                Close();
            }
            string str = "";
            command.CommandText = "select [Post_Status]  from [dbo].[Worker_Worker_Post] where [ID_Worker]=@ID_Worker";
            command.Parameters.AddWithValue("@ID_Worker", DBConnection.IDuser);
            // The finally block closes the shared connection even when ExecuteScalar throws, so
            // the next command that opens it does not find it already open.
            DBConnection.connection.Open();
            try
            {
                // The scalar is the current user's Post_Status, stored as the status combo box index,
                // so each value is one of the seven access levels; with no row it is null, and the ""
                // that Convert.ToString makes of it disables all three buttons.
                str = Convert.ToString(command.ExecuteScalar());
            }
            finally
            {
                DBConnection.connection.Close();
            }
            // Each status disables a fixed set of buttons; for example "3" disables only Delete,
            // "6" leaves all three enabled, and a value matching no case also leaves every button
            // enabled.
            switch (str)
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

        private void dgFill(String qr)
        {
            // Dependency_OnChange calls dgFill from a SQL notification thread, so the work is
            // marshalled to the window's dispatcher thread, where the grid may be changed.
            Action action = delegate
            {
                DBConnection bc = new DBConnection();
                // The query is passed through the static DBConnection.qrPost rather than as an
                // argument, so it is written before bc.PostFill is called.
                DBConnection.qrPost = qr;
                bc.PostFill();
                bc.Dependency.OnChange += new OnChangeEventHandler(Dependency_OnChange);
                dgPost.ItemsSource = bc.dtPost.DefaultView;
                // Hiding the first column does not remove it from the row views, so update and
                // delete can still read ID_Post from them.
                dgPost.Columns[0].Visibility = Visibility.Collapsed;
            };
            this.Dispatcher.Invoke(action);
        }

        private void Dependency_OnChange(object sender, SqlNotificationEventArgs e)
        {
            // Notifications carrying Invalid are ignored; any other change info triggers a refill,
            // which builds a new DBConnection and a new subscription.
            if (e.Info != SqlNotificationInfo.Invalid)
                dgFill(QR);
        }

        private void btInsert_Click(object sender, RoutedEventArgs e)
        {
            // Convert.ToInt32 on a boxed bool? gives 1 for checked and 0 for unchecked or null;
            // SelectedIndex is -1 when no status is chosen.
            procedures.spPost_insert(this.tbPost_Title.Text, cbPost_Status.SelectedIndex,
                Convert.ToInt32(this.tbPost_Table.IsChecked),
                Convert.ToInt32(this.tbWorker_Table.IsChecked),
                Convert.ToInt32(this.tbMaker_Table.IsChecked),
                Convert.ToInt32(this.tbType_Table.IsChecked),
                Convert.ToInt32(this.tbTechnic_Table.IsChecked),
                Convert.ToInt32(this.tbActOfTransfer_Table.IsChecked),
                Convert.ToInt32(this.tbState_Technic_Table.IsChecked),
                Convert.ToInt32(this.tbSupport_Table.IsChecked),
                Convert.ToInt32(this.tbActOfUtilize_Table.IsChecked),
                Convert.ToInt32(this.tbReport.IsChecked));
            // After the insert the grid is refilled with the loaded query and the worker count is
            // refreshed.
            dgFill(QR);
            statisticFill();
        }

        private void btUpdate_Click(object sender, RoutedEventArgs e)
        {
            if (dgPost.SelectedItems.Count == 0) return;
            // With several rows selected, only the first is updated.
            DataRowView currentrowview = (DataRowView)dgPost.SelectedItems[0];
            procedures.spPost_update(Convert.ToInt32(currentrowview["ID_Post"]), this.tbPost_Title.Text, cbPost_Status.SelectedIndex,
                Convert.ToInt32(this.tbPost_Table.IsChecked),
                Convert.ToInt32(this.tbWorker_Table.IsChecked),
                Convert.ToInt32(this.tbMaker_Table.IsChecked),
                Convert.ToInt32(this.tbType_Table.IsChecked),
                Convert.ToInt32(this.tbTechnic_Table.IsChecked),
                Convert.ToInt32(this.tbActOfTransfer_Table.IsChecked),
                Convert.ToInt32(this.tbState_Technic_Table.IsChecked),
                Convert.ToInt32(this.tbSupport_Table.IsChecked),
                Convert.ToInt32(this.tbActOfUtilize_Table.IsChecked),
                Convert.ToInt32(this.tbReport.IsChecked));
            dgFill(QR);
            statisticFill();
        }

        private void btDelete_Click(object sender, RoutedEventArgs e)
        {
            if (dgPost.SelectedItems.Count == 0) return;
            // Any answer other than Yes leaves the record untouched.
            MessageBoxResult result = MessageBox.Show("Удалить выбранную запись?", "Удаление записи", MessageBoxButton.YesNo, MessageBoxImage.Warning);
            if (result != MessageBoxResult.Yes)
            {
                return;
            }
            DataRowView currentrowview = (DataRowView)dgPost.SelectedItems[0];
            procedures.spPost_delete(Convert.ToInt32(currentrowview["ID_Post"]));
            dgFill(QR);
        }

        private void statisticFill()
        {
            // Counts rows in the Worker table, not posts, and shows the count as text; it is
            // refreshed only after insert or update.
            SqlCommand wrkrCount = new SqlCommand("", DBConnection.connection);
            wrkrCount.CommandText = "SELECT COUNT(*) FROM [dbo].[Worker]";
            DBConnection.connection.Open();
            try
            {
                lblCountValue.Content = wrkrCount.ExecuteScalar().ToString();
            }
            finally
            {
                DBConnection.connection.Close();
            }
        }

        private void dgPost_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            // Only these two columns get translated headers; the others keep their database column
            // names.
            switch (e.Column.Header as string)
            {
                case "Post_Title":
                    e.Column.Header = "Должность";
                    break;
                case "Salary":
                    e.Column.Header = "Оклад";
                    break;
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The query current in DBConnection.qrPost at load time is kept in QR, so later
            // refills reuse it even if qrPost changes.
            QR = DBConnection.qrPost;
            dgFill(QR);
        }

        private void btSearch_Click(object sender, RoutedEventArgs e)
        {
            // Columns 1 to 7 are compared whole and case-sensitively with the search text, and the
            // hidden first column is skipped. Each match overwrites SelectedItem, so with several
            // matches the last one stays selected.
            foreach (DataRowView dr in dgPost.ItemsSource)
            {
                if (dr.Row.ItemArray[1].ToString() == tbSearch.Text || dr.Row.ItemArray[2].ToString() == tbSearch.Text ||
                   dr.Row.ItemArray[3].ToString() == tbSearch.Text || dr.Row.ItemArray[4].ToString() == tbSearch.Text ||
                   dr.Row.ItemArray[5].ToString() == tbSearch.Text || dr.Row.ItemArray[6].ToString() == tbSearch.Text ||
                   dr.Row.ItemArray[7].ToString() == tbSearch.Text)
                    dgPost.SelectedItem = dr;
            }
        }

        private void btMainWindow_Click(object sender, RoutedEventArgs e)
        {
            MainWindow mw = new MainWindow();
            mw.Show();
            // The window is collapsed rather than closed, so it stays alive behind the new
            // MainWindow.
            this.Visibility = Visibility.Collapsed;
        }

        private void btClose_Click(object sender, RoutedEventArgs e)
        {
            // Shutdown ends the whole application, not only this window.
            Application.Current.Shutdown();
        }
    }
}
