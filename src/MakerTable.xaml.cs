/*
 * Shows the Maker table in a grid, lets the user add, edit, delete and find makers, and displays
 * the row count. In the constructor, the Post_Status of the logged-in worker decides which of the
 * insert, update and delete buttons stay enabled. Window_Loaded takes the query from
 * DBConnection.qrMaker and fills the grid through dgFill, which loads through a fresh DBConnection
 * and attaches Dependency_OnChange so that later changes refill the grid. Each button calls a
 * DBProcedure method, then refills the grid, and after insert and delete it also refreshes the
 * count.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Data.SqlClient;
using System.Data;

namespace WpfPCmate
{
    /// <summary>
    /// Логика взаимодействия для MakerTable.xaml
    /// </summary>
    public partial class MakerTable : Window
    {
        /// <summary>
        /// Nothing shown ever sets this to false, and SystemChek is empty, so InitializeComponent
        /// always runs and the buttons used below exist.
        /// </summary>
        private bool startup = true;
        public MakerTable()
        {
            SystemChek();
            if (!startup)
            {
                Close();
            }
            else
                InitializeComponent();
            string post = "";
            // Field initializers run before the constructor body, so command already exists here
            // even though it is declared further down.
            command.CommandText = "select [Post_Status]  from [dbo].[Worker_Worker_Post] where [ID_Worker]=@ID_Worker";
            command.Parameters.AddWithValue("@ID_Worker", DBConnection.IDuser);
            DBConnection.connection.Open();
            try
            {
                // Convert.ToString turns a null result (no matching worker) or a DBNull into an
                // empty string, which selects case "" below.
                post = Convert.ToString(command.ExecuteScalar());
            }
            finally
            {
                DBConnection.connection.Close();
            }
            // Each code leaves a different set of buttons enabled: 0 keeps only insert, 1 only
            // update, 2 only delete, 3 insert and update, 4 insert and delete, 5 update and
            // delete, and "" none. Any other value matches no case and leaves all three enabled.
            switch (post)
            {
                case "0":
                    {
                        btUpdate.IsEnabled = false;
                        btDelete.IsEnabled = false;
                        break;
                    }
                case "1":
                    {
                        btInsert.IsEnabled = false;
                        btDelete.IsEnabled = false;
                        break;
                    }
                case "2":
                    {
                        btInsert.IsEnabled = false;
                        btUpdate.IsEnabled = false;
                        break;
                    }
                case "3":
                    {
                        btDelete.IsEnabled = false;
                        break;
                    }
                case "4":
                    {
                        btUpdate.IsEnabled = false;
                        break;
                    }
                case "5":
                    {
                        btInsert.IsEnabled = false;
                        break;
                    }
                case "":
                    btInsert.IsEnabled = false;
                    btUpdate.IsEnabled = false;
                    btDelete.IsEnabled = false;
                    break;
            }
        }
        void SystemChek()
        {
        }
        string QR = "";
        DBProcedure procedures = new DBProcedure();
        public SqlDependency Dependency = new SqlDependency();
        private SqlCommand command = new SqlCommand("", DBConnection.connection);
        private void dgFill(string qr)
        {
            // The work runs through Dispatcher.Invoke because SqlDependency raises OnChange on a
            // background thread, and the grid may only be touched on the UI thread.
            Action act = new Action(() => {
                DBConnection connection = new DBConnection();
                DBConnection.qrMaker = qr;
                connection.MakerFill();
                // A SqlDependency notification fires only once. Each fill therefore attaches the
                // handler to the new connection's dependency so the next change is also heard.
                connection.Dependency.OnChange += Dependency_OnChange;
                dgMaker.ItemsSource = connection.dtMaker.DefaultView;
                // Hides the first generated column. The update and delete buttons still read
                // ID_Maker from the selected DataRowView.
                dgMaker.Columns[0].Visibility = Visibility.Hidden;
            });
            this.Dispatcher.Invoke(act);
        }
        private void Dependency_OnChange(object sender, SqlNotificationEventArgs e)
        {
            // Invalid notifications, which are sent when the query cannot be watched, do not
            // trigger a refill.
            if (e.Info != SqlNotificationInfo.Invalid)
                dgFill(QR);
        }

        private void btMainWindow_Click(object sender, RoutedEventArgs e)
        {
            MainWindow mainWindow = new MainWindow();
            mainWindow.Show();
            // The window is hidden rather than closed, so it and its state stay alive behind the
            // new MainWindow.
            this.Visibility = Visibility.Hidden;
        }

        private void btClose_Click(object sender, RoutedEventArgs e)
        {
            Application.Current.Shutdown();
        }

        private void btInsert_Click(object sender, RoutedEventArgs e)
        {
            procedures.spMaker_insert(tbMaker_Title.Text, tbMaker_State.Text);
            dgFill(QR);
            statisticFill();
        }

        private void btUpdate_Click(object sender, RoutedEventArgs e)
        {
            if (dgMaker.SelectedItems.Count == 0) return;
            DataRowView row = (DataRowView)dgMaker.SelectedItems[0];
            procedures.spMaker_update(Convert.ToInt32(row["ID_Maker"]), tbMaker_Title.Text, tbMaker_State.Text);
            // An update leaves the row count unchanged, so only the grid is refilled.
            dgFill(QR);
        }

        private void btDelete_Click(object sender, RoutedEventArgs e)
        {
            if (dgMaker.SelectedItems.Count == 0) return;
            MessageBoxResult result = MessageBox.Show("Удалить выбранную запись?", "Удаление записи", MessageBoxButton.YesNo, MessageBoxImage.Warning);
            if (result == MessageBoxResult.Yes)
            {
                DataRowView row = (DataRowView)dgMaker.SelectedItems[0];
                procedures.spMaker_delete(Convert.ToInt32(row["ID_Maker"]));
                dgFill(QR);
            }
            // This runs after either answer, so the count is refreshed even when the deletion is
            // declined.
            statisticFill();
        }
        void statisticFill()
        {
            SqlCommand sql = new SqlCommand("", DBConnection.connection);
            sql.CommandText = "SELECT COUNT(*) FROM [dbo].[Maker]";
            DBConnection.connection.Open();
            try
            {
                lblCountValue.Content = sql.ExecuteScalar().ToString();
            }
            finally
            {
                DBConnection.connection.Close();
            }
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // QR stays empty until this runs, and dgFill needs the stored query to fill the grid.
            QR = DBConnection.qrMaker;
            dgFill(QR);
            statisticFill();
        }

        private void dgMaker_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            // Only these two columns are renamed; every other generated column keeps its column
            // name as its header.
            if (e.Column.Header is string str)
            {
                switch (str)
                {
                    case "Maker_Title":
                        {
                            e.Column.Header = "Наименование";
                            break;
                        }
                    case "Maker_State":
                        {
                            e.Column.Header = "Страна производителя";
                            break;
                        }
                }
            }
        }

        private void btSearch_Click(object sender, RoutedEventArgs e)
        {
            foreach (DataRowView datarow in dgMaker.ItemsSource)
            {
                // Compares the second and third fields by exact, case-sensitive text. A DBNull
                // field becomes an empty string, so an empty search box matches it. When several
                // rows match, the last match is the one assigned last.
                if (datarow.Row.ItemArray[1].ToString() == tbSearch.Text ||
                    datarow.Row.ItemArray[2].ToString() == tbSearch.Text)
                {
                    dgMaker.SelectedItem = datarow;
                }
            }
        }
    }
}
