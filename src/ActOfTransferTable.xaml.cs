/*
 * Shows the transfer-act table in a grid and lets a worker insert, update, delete and search its
 * rows, enabling only the buttons that the worker's Post_Status value allows. The constructor
 * reads that status over the shared static DBConnection.connection and disables buttons to match.
 * Window_Loaded then takes the grid query from DBConnection.qrActOfTransfer and fills the grid,
 * the worker and technic combo boxes and the row count. Each change goes through a DBProcedure
 * call, after which dgFill reloads the grid, and inserts and deletes also reload the count through
 * statisticFill. dgFill subscribes to a change notification from the DBConnection it creates, so a
 * database change reloads the grid again on the UI thread.
 */
using System;
using System.Data.SqlClient;
using System.Linq;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
namespace WpfPCmate
{
    /// <summary>
    /// Логика взаимодействия для ActOfTransferTable.xaml
    /// </summary>
    public partial class ActOfTransferTable : Window
    {
        void SystemChek()
        {
        }
        bool startup = true;

        /// <summary>
        /// Query text used for every reload; it stays empty until Window_Loaded copies it in, and
        /// each dgFill writes it back into DBConnection.qrActOfTransfer before filling.
        /// </summary>
        string QR = "";
        /// <summary>
        /// One DBProcedure instance serves the insert, update and delete handlers.
        /// </summary>
        DBProcedure procedures = new DBProcedure();
        public SqlDependency Dependency = new SqlDependency();
        /// <summary>
        /// Built on the shared static connection and used only by the constructor's status query.
        /// </summary>
        SqlCommand command = new SqlCommand("", DBConnection.connection);

        #region Конструктор окна ActOfTransferTable
        public ActOfTransferTable()
        {
            SystemChek();
            if (!startup)
            {
                this.Close();
            }
            else
            {
                this.InitializeComponent();
            }
            var result = "";
            command.CommandText = "select [Post_Status]" +
                " from [dbo].[Worker_Worker_Post]" +
                " where [ID_Worker]=@ID_Worker";
            // The role comes from the row of the logged-in worker, so DBConnection.IDuser has to
            // be set before this window is created. If there is no matching row, ExecuteScalar
            // returns null, Convert.ToString makes it "" and all three buttons are disabled.
            command.Parameters.AddWithValue("@ID_Worker", DBConnection.IDuser);
            // The connection is static and shared, so it has to be closed again before any other
            // code here opens it. Close runs in finally, even when the query throws.
            DBConnection.connection.Open();
            try
            {
                result = Convert.ToString(command.ExecuteScalar());
            }
            finally
            {
                DBConnection.connection.Close();
            }
            // Each status leaves a fixed set of buttons enabled: "0" only Insert, "1" only Update,
            // "2" only Delete, "3" Insert and Update, "4" Insert and Delete, "5" Update and
            // Delete, "6" all three. A value with no case here changes no button.
            switch (result)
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
        #endregion Конструктор

        #region Отображение базы данных в dg
        // отображение базы данных в dg
        private void dgFill(string qr)
        {
            // The body runs through the Dispatcher because the change notification can arrive on a
            // thread other than the UI thread, and the grid may only be touched on its own thread.
            // Each call makes a fresh DBConnection, fills its table and hooks its Dependency, so
            // later changes are watched through the newest object.
            Action action = () =>
            {
                DBConnection dBConnection = new DBConnection();
                DBConnection.qrActOfTransfer = qr;
                dBConnection.ActOfTransferFill();
                dBConnection.Dependency.OnChange += Dependency_OnChange;
                dgActOfTransfer.ItemsSource = dBConnection.dtActOfTransfer.DefaultView;
                // Hides the grid's first column; its values stay readable through each row's
                // DataRowView.
                dgActOfTransfer.Columns[0].Visibility = System.Windows.Visibility.Hidden;
            };
            this.Dispatcher.Invoke(action);
        }
        // Dependency 
        private void Dependency_OnChange(object sender, SqlNotificationEventArgs e)
        {
            // An Invalid notification is ignored; every other kind reloads the grid with the
            // stored QR.
            if (e.Info != SqlNotificationInfo.Invalid)
                dgFill(QR);
        }
        #endregion Отображение базы данных

        #region Заполнение cb
        /// <summary>
        /// The combo shows Worker_Surname but its SelectedValue is the ID_Worker key, so a row with
        /// ID 7 shown as its surname gives SelectedValue 7, which the insert and update handlers
        /// convert to an int.
        /// </summary>
        private void cbWorker()
        {
            DBConnection dBConnection = new DBConnection();
            dBConnection.WorkerFill();
            cbWorker_ID.ItemsSource = dBConnection.dtWorker.DefaultView;
            cbWorker_ID.SelectedValuePath = "ID_Worker";
            cbWorker_ID.DisplayMemberPath = "Worker_Surname";
        }

        /// <summary>
        /// Same pattern for technic: SelectedValue is ID_Technic and Model_Technic is the visible
        /// text.
        /// </summary>
        private void cbTechnic()
        {
            DBConnection dBConnection = new DBConnection();
            dBConnection.TechnicFill();
            cbTechnic_ID.ItemsSource = dBConnection.dtTechnic.DefaultView;
            cbTechnic_ID.SelectedValuePath = "ID_Technic";
            cbTechnic_ID.DisplayMemberPath = "Model_Technic";
        }
        #endregion Заполнение cb

        #region Событие кнопки btMainWindow_Click
        // событие кнопки btMainWindow_Click
        private void btMainWindow_Click(object sender, RoutedEventArgs e)
        {
            // A new MainWindow is made on each click, and this window is only hidden, not closed,
            // so it stays alive.
            MainWindow window = new MainWindow();
            window.Show();
            this.Visibility = System.Windows.Visibility.Hidden;
        }
        #endregion btMainWindow_Click

        private void btClose_Click(object sender, RoutedEventArgs e)
        {
            // Ends the whole application, not only this window.
            Application.Current.Shutdown();
        }

        #region События таблицы ActOfTransfer
        //update ActOfTransfer
        //delete ActOfTransfer
        //insert ActOfTransfer
        private void btInsert_Click(object sender, RoutedEventArgs e)
        {
            // A null SelectedValue, meaning nothing picked in a combo box, inserts nothing. The date
            // text is passed on exactly as typed, with no check.
            if (cbWorker_ID.SelectedValue == null || cbTechnic_ID.SelectedValue == null) return;
            procedures.spActOfTransfer_insert(tbDate_ActOfTransfer.Text,
                  Convert.ToInt32(cbWorker_ID.SelectedValue.ToString()),
                  Convert.ToInt32(cbTechnic_ID.SelectedValue.ToString()));
            // An insert adds a row, so both the grid and the count are reloaded.
            dgFill(QR);
            statisticFill();
        }

        private void btUpdate_Click(object sender, RoutedEventArgs e)
        {
            // Needs a selected grid row and both combo boxes; without them nothing changes.
            if (dgActOfTransfer.SelectedItems.Count == 0 || cbWorker_ID.SelectedValue == null || cbTechnic_ID.SelectedValue == null) return;
            DataRowView dr = (DataRowView)dgActOfTransfer.SelectedItems[0];
            // The key comes from ID_ActOfTransfer of the first selected grid row, not from the
            // combo boxes; the count is not reloaded because an update keeps the row total.
            procedures.spActOfTransfer_update(Convert.ToInt32(dr["ID_ActOfTransfer"]),
                tbDate_ActOfTransfer.Text,
                Convert.ToInt32(cbWorker_ID.SelectedValue.ToString()),
                Convert.ToInt32(cbTechnic_ID.SelectedValue.ToString()));
            dgFill(QR);
        }

        private void btDelete_Click(object sender, RoutedEventArgs e)
        {
            if (dgActOfTransfer.SelectedItems.Count == 0) return;
            // Only a Yes answer deletes; No just closes the box.
            MessageBoxResult showMessageBoxResult = MessageBox.Show("Удалить выбранную запись?", "Удаление записи", MessageBoxButton.YesNo, MessageBoxImage.Warning);
            if (showMessageBoxResult == MessageBoxResult.Yes)
            {
                DataRowView dr = (DataRowView)dgActOfTransfer.SelectedItems[0];
                procedures.spActOfTransfer_delete(Convert.ToInt32(dr["ID_ActOfTransfer"]));
                dgFill(QR);
            }
            // The count is reloaded whether or not the user confirmed.
            statisticFill();
        }
        #region статистика
        /// <summary>
        /// Counts every row of ActOfTransfer, whatever query fills the grid, and shows it in
        /// lblCountValue. It opens the shared static connection itself and closes it in finally, so
        /// calling it while that connection is already open would make Open throw.
        /// </summary>
        private void statisticFill()
        {
            SqlCommand comand = new SqlCommand("", DBConnection.connection);
            comand.CommandText = "SELECT COUNT(*) FROM [dbo].[ActOfTransfer]";

            DBConnection.connection.Open();
            try
            {
                lblCountValue.Content = comand.ExecuteScalar().ToString();
            }
            finally
            {
                DBConnection.connection.Close();
            }
        }
        #endregion
        #endregion events ActOfTransfer

        #region Событие открытия окна
        //событие открытия окна
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Takes the grid query from the static field; dgFill writes the same text back before
            // each fill.
            QR = DBConnection.qrActOfTransfer;
            dgFill(QR);
            cbWorker();
            cbTechnic();
            statisticFill();
           
        }
        #endregion Событие открытия окна

        #region Отображение названия столбцов
        /// <summary>
        /// Gives Russian headers to three known column names; any other generated column keeps its
        /// database name as header.
        /// </summary>
        private void dgActOfTransfer_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            switch (e.Column.Header as string)
            {
                case "Date_ActOfTransfer":
                    e.Column.Header = "Дата";
                    break;
                case "Worker_Surname":
                    e.Column.Header = "Фамилия";
                    break;
                case "Model_Technic":
                    e.Column.Header = "Оборудование";
                    break;
            }
        }
        #endregion Отображение названия столбцов

        #region Search
        private void btSearch_Click(object sender, RoutedEventArgs e)
        {
            // Search needs exact, whole-value equality. It reads ItemArray indexes 1 to 5, the
            // columns after the key that qrActOfTransfer returns. Every match is made the selection
            // in turn, so the last matching row ends up selected.
            foreach (DataRowView rowView in dgActOfTransfer.ItemsSource)
            {
                // Example: searching "5" selects only a row where one of these five cells is
                // exactly "5", not "15". A null cell prints as "", so an empty search box selects
                // rows with a null in these columns.
                if (rowView.Row.ItemArray[1].ToString() == tbSearch.Text
                    || rowView.Row.ItemArray[2].ToString() == tbSearch.Text
                    || rowView.Row.ItemArray[3].ToString() == tbSearch.Text
                    || rowView.Row.ItemArray[4].ToString() == tbSearch.Text
                    || rowView.Row.ItemArray[5].ToString() == tbSearch.Text
                    )
                {
                    dgActOfTransfer.SelectedItem = rowView;
                }
            }
        }
        #endregion Search    
    }
}
