/*
 * Shows the utilization-act table in a grid with insert, update, delete and exact-value search,
 * enabling only the buttons allowed by the logged-in worker's Post_Status. The constructor reads
 * that status over the shared static DBConnection.connection. Window_Loaded copies
 * DBConnection.qrActOfUtilize into QR and fills the grid, the transfer-act and support combo boxes
 * and the row count. Changes go through DBProcedure calls, after which dgFill reloads the grid,
 * and statisticFill reloads the count for inserts and deletes. A change notification from the
 * DBConnection made in dgFill triggers another reload, run on the UI thread.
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
    /// Логика взаимодействия для ActOfUtilizeTable.xaml
    /// </summary>
    public partial class ActOfUtilizeTable : Window
    {
        void SystemChek()
        {
        }
        bool startup = true;

        /// <summary>
        /// Grid query kept for the reloads after each change and each notification; it is set in
        /// Window_Loaded.
        /// </summary>
        string QR = "";
        DBProcedure procedures = new DBProcedure();
        public SqlDependency Dependency = new SqlDependency();
        /// <summary>
        /// Uses the shared static connection; only the constructor's status query runs on it.
        /// </summary>
        SqlCommand command = new SqlCommand("", DBConnection.connection);

        #region Конструктор окна ActOfUtilizeTable
        public ActOfUtilizeTable()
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
            // The role comes from the logged-in worker's row. With no row, ExecuteScalar returns
            // null, Convert.ToString makes it "" and all three buttons are disabled.
            command.Parameters.AddWithValue("@ID_Worker", DBConnection.IDuser);
            // The connection is static and shared with the other windows, so it must be closed
            // right after the query, in finally, even when it throws.
            DBConnection.connection.Open();
            try
            {
                result = Convert.ToString(command.ExecuteScalar());
            }
            finally
            {
                DBConnection.connection.Close();
            }
            // Status to enabled buttons: "0" Insert only, "1" Update only, "2" Delete only, "3"
            // Insert and Update, "4" Insert and Delete, "5" Update and Delete, "6" all three.
            // Values without a case leave the buttons untouched.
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
            // Wrapped for the Dispatcher since the notification handler may call this off the UI
            // thread. A fresh DBConnection per call fills dtActOfUtilize and its Dependency gets
            // this window's handler, so later changes are watched through the newest object.
            Action action = () =>
            {
                DBConnection dBConnection = new DBConnection();
                // The static query field is overwritten with QR before the fill reads it.
                DBConnection.qrActOfUtilize = qr;
                dBConnection.ActOfUtilizeFill();
                dBConnection.Dependency.OnChange += Dependency_OnChange;
                dgActOfUtilize.ItemsSource = dBConnection.dtActOfUtilize.DefaultView;
                // The first column is hidden, but its values remain in each DataRowView.
                dgActOfUtilize.Columns[0].Visibility = System.Windows.Visibility.Hidden;
            };
            this.Dispatcher.Invoke(action);
        }
        // Dependency 
        private void Dependency_OnChange(object sender, SqlNotificationEventArgs e)
        {
            // Any notification except Invalid reloads with the stored QR.
            if (e.Info != SqlNotificationInfo.Invalid)
                dgFill(QR);
        }
        #endregion Отображение базы данных

        #region Заполнение cb
        /// <summary>
        /// Reuses the transfer-act fill: each item shows its Date_ActOfTransfer while SelectedValue
        /// is the ID_ActOfTransfer key, so two acts with the same date look alike in the list.
        /// </summary>
        private void cbActOfTransfer()
        {
            DBConnection dBConnection = new DBConnection();
            dBConnection.ActOfTransferFill();
            cbActOfTransfer_ID.ItemsSource = dBConnection.dtActOfTransfer.DefaultView;
            cbActOfTransfer_ID.SelectedValuePath = "ID_ActOfTransfer";
            cbActOfTransfer_ID.DisplayMemberPath = "Date_ActOfTransfer";
        }

        /// <summary>
        /// Items show State_Technic_Title; SelectedValue is ID_Support, which the insert and update
        /// handlers convert to an int.
        /// </summary>
        private void cbSupport()
        {
            DBConnection dBConnection = new DBConnection();
            dBConnection.SupportFill();
            cbSupport_ID.ItemsSource = dBConnection.dtSupport.DefaultView;
            cbSupport_ID.SelectedValuePath = "ID_Support";
            cbSupport_ID.DisplayMemberPath = "State_Technic_Title";
        }
        #endregion Заполнение cb

        #region Событие кнопки btMainWindow_Click
        // событие кнопки btMainWindow_Click
        private void btMainWindow_Click(object sender, RoutedEventArgs e)
        {
            // Opens a new MainWindow every time; this window is hidden and stays alive rather than
            // closing.
            MainWindow window = new MainWindow();
            window.Show();
            this.Visibility = System.Windows.Visibility.Hidden;
        }
        #endregion btMainWindow_Click

        private void btClose_Click(object sender, RoutedEventArgs e)
        {
            // Shuts down the whole application.
            Application.Current.Shutdown();
        }

        #region События таблицы ActOfUtilize
        //update ActOfUtilize
        //delete ActOfUtilize
        //insert ActOfUtilize
        private void btInsert_Click(object sender, RoutedEventArgs e)
        {
            // The first number is the support ID and the second is the transfer act ID, in that
            // order. Either combo box left empty inserts nothing.
            if (cbSupport_ID.SelectedValue == null || cbActOfTransfer_ID.SelectedValue == null) return;
            procedures.spActOfUtilize_insert(tbDate_ActOfUtilize.Text,
                  Convert.ToInt32(cbSupport_ID.SelectedValue.ToString()),
                  Convert.ToInt32(cbActOfTransfer_ID.SelectedValue.ToString()));
            // An insert changes the row total, so the grid and the count are both refreshed.
            dgFill(QR);
            statisticFill();
        }

        private void btUpdate_Click(object sender, RoutedEventArgs e)
        {
            // Nothing changes if no grid row is selected or a combo box is empty.
            if (dgActOfUtilize.SelectedItems.Count == 0 || cbSupport_ID.SelectedValue == null || cbActOfTransfer_ID.SelectedValue == null) return;
            DataRowView dr = (DataRowView)dgActOfUtilize.SelectedItems[0];
            // The row key is read from ID_ActOfUtilize of the first selected grid row; the
            // arguments go key, date text, support ID, transfer act ID. The count is left alone
            // since an update keeps the row total.
            procedures.spActOfUtilize_update(Convert.ToInt32(dr["ID_ActOfUtilize"]),
                tbDate_ActOfUtilize.Text,
                Convert.ToInt32(cbSupport_ID.SelectedValue.ToString()),
                Convert.ToInt32(cbActOfTransfer_ID.SelectedValue.ToString()));
            dgFill(QR);
        }

        private void btDelete_Click(object sender, RoutedEventArgs e)
        {
            if (dgActOfUtilize.SelectedItems.Count == 0) return;
            // Deletion happens only on Yes.
            MessageBoxResult showMessageBoxResult = MessageBox.Show("Удалить выбранную запись?", "Удаление записи", MessageBoxButton.YesNo, MessageBoxImage.Warning);
            if (showMessageBoxResult == MessageBoxResult.Yes)
            {
                DataRowView dr = (DataRowView)dgActOfUtilize.SelectedItems[0];
                procedures.spActOfUtilize_delete(Convert.ToInt32(dr["ID_ActOfUtilize"]));
                dgFill(QR);
            }
            // Runs on both answers, so the count is reloaded even when nothing was deleted.
            statisticFill();
        }
        #region статистика
        /// <summary>
        /// Shows the total row count of ActOfUtilize, independent of the grid query. It opens the
        /// static connection and closes it in finally, so calling it while that connection is open
        /// would make Open throw.
        /// </summary>
        private void statisticFill()
        {
            SqlCommand comand = new SqlCommand("", DBConnection.connection);
            comand.CommandText = "SELECT COUNT(*) FROM [dbo].[ActOfUtilize]";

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
        #endregion events ActOfUtilize

        #region Событие открытия окна
        //событие открытия окна
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Reads the static grid query; dgFill writes it back each time before filling.
            QR = DBConnection.qrActOfUtilize;
            dgFill(QR);
            cbActOfTransfer();
            cbSupport();
            statisticFill();

        }
        #endregion Событие открытия окна

        #region Отображение названия столбцов
        /// <summary>
        /// Only these three column names get Russian headers, and the others keep their generated
        /// names. "Support_Tytle" has to match the result column's name exactly to be renamed.
        /// </summary>
        private void dgActOfUtilize_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            switch (e.Column.Header as string)
            {
                case "Date_ActOfUtilize":
                    e.Column.Header = "Дата";
                    break;
                case "Support_Tytle":
                    e.Column.Header = "состояние";
                    break;
                case "Date_ActOfTransfer":
                    e.Column.Header = "Дата передачи";
                    break;
            }
        }
        #endregion Отображение названия столбцов

        #region Search
        private void btSearch_Click(object sender, RoutedEventArgs e)
        {
            // Checks ItemArray indexes 1 to 7 for an exact string match with tbSearch.Text, and
            // the last matching row ends up selected. For example, "3" matches a cell "3" but not
            // "30", and an empty box matches any row with a null in those columns.
            foreach (DataRowView rowView in dgActOfUtilize.ItemsSource)
            {
                if (rowView.Row.ItemArray[1].ToString() == tbSearch.Text
                    || rowView.Row.ItemArray[2].ToString() == tbSearch.Text
                    || rowView.Row.ItemArray[3].ToString() == tbSearch.Text
                    || rowView.Row.ItemArray[4].ToString() == tbSearch.Text
                    || rowView.Row.ItemArray[5].ToString() == tbSearch.Text
                    || rowView.Row.ItemArray[6].ToString() == tbSearch.Text
                    || rowView.Row.ItemArray[7].ToString() == tbSearch.Text
                    )
                {
                    dgActOfUtilize.SelectedItem = rowView;
                }
            }
        }
        #endregion Search    
    }
}
