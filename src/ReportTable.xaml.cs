/*
 * Shows the report rows in a grid and lets the user insert, update, delete and search them, with
 * the rows read through DBConnection and the edits sent through DBProcedure. The constructor reads
 * the current worker's post status once and disables the buttons that post may not use. On load
 * the query in DBConnection.qrReport is copied into QR. Then the grid, both act combo boxes and
 * the row count label are filled. Each grid fill subscribes to a change notification that refills
 * the grid with the same QR. The direct queries here open and close the shared static
 * DBConnection.connection around one scalar read.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace WpfPCmate
{
    public partial class ReportTable : Window
    {
        #region System

        /// <summary>
        /// Shared by the insert, update and delete handlers, which pass the form values to it.
        /// </summary>
        DBProcedure procedures = new DBProcedure();
        /// <summary>
        /// Holds the grid query for this window, so refills after edits and after change
        /// notifications all run the same text.
        /// </summary>
        string QR = "";
        public SqlDependency Dependency = new SqlDependency();
        private void SystemChek()
        {
            
        }
        /// <summary>
        /// The constructor reads this to choose between building the window and closing it.
        /// </summary>
        bool startup = true;
        /// <summary>
        /// Bound to the shared static connection and used only by the constructor's post lookup,
        /// which adds its single parameter.
        /// </summary>
        SqlCommand command = new SqlCommand("", DBConnection.connection);
        /// <summary>
        /// Builds the UI, then looks up the current user's post status and disables buttons by
        /// post. A status outside "0" to "6" matches no case and leaves all three buttons enabled.
        /// </summary>
        public ReportTable()
        {
            SystemChek();
            if (startup)
                InitializeComponent();
            else
                this.Close();
            
            string str_Post ="";
            command.CommandText ="select [Post_Status]  from [dbo].[Worker_Worker_Post] where [ID_Worker]=@ID_Worker";
            command.Parameters.AddWithValue("@ID_Worker", DBConnection.IDuser);
            // The finally closes the shared connection even if the query throws. Other methods
            // open the same connection object, and SqlConnection.Open throws if it is already
            // open.
            DBConnection.connection.Open();
            try
            {
                // ExecuteScalar returns null when the worker has no post row; Convert.ToString makes
                // it "", which disables all three buttons.
                str_Post = Convert.ToString(command.ExecuteScalar());
            }
            finally
            {
                DBConnection.connection.Close();
            }
            // Each case switches off only the buttons that post may not use. For example, "1"
            // leaves only Update enabled, and "6" leaves all three enabled.
            switch (str_Post)
            {
                    case "0": //директор

                    btUpdate.IsEnabled = false;
                    btDelete.IsEnabled = false;
                    break;

                    case "1": //Кладовщик

                    btInsert.IsEnabled = false;
                    btDelete.IsEnabled = false;
                    break;

                    case "2": //Администратор 

                    btInsert.IsEnabled = false;
                    btUpdate.IsEnabled = false;
                    break;

                    case "3": //Системный администратор

                    btDelete.IsEnabled = false;
                    break;

                    case "4": //Главный механик

                    btUpdate.IsEnabled = false;

                    break;
                    case "5": //Механик

                    btInsert.IsEnabled = false;

                    break;
                    case "6": //Менеджер


                    break;
                    case "":
                        btInsert.IsEnabled = false;
                        btUpdate.IsEnabled = false;
                        btDelete.IsEnabled = false;
                        break;
            }




        }

        #endregion

        #region Заполняет dg контента
        /// <summary>
        /// Заполняет dg контента
        /// </summary>
        /// <param name="qr">Запрос который отправится на сервер</param>
        private void dgFill(string qr)
        {
            // Each call builds a new DBConnection and stores qr in the static
            // DBConnection.qrReport before ReportFill runs.
            Action fillDg = () =>
            {
                DBConnection dbconnection = new DBConnection();
                DBConnection.qrReport = qr;
                dbconnection.ReportFill();
                // The handler is added to the new instance's Dependency on every fill, so each
                // refill, including one caused by a notification, subscribes again.
                dbconnection.Dependency.OnChange += new OnChangeEventHandler(Dependency_OnChange);
                dgReport.ItemsSource = dbconnection.dtReport.DefaultView;

                // Hides the first column; the search loop also skips it by starting at index 1.
                dgReport.Columns[0].Visibility = Visibility.Hidden;

            };
            // Dispatcher.Invoke runs the fill on the UI thread. SqlDependency raises OnChange on a
            // worker thread, and setting ItemsSource from there would fail.
            this.Dispatcher.Invoke(fillDg);
        }
        #endregion

        #region Метод для обнаружения изменения в БД
        /// <summary>
        /// Метод для обнаружения изменения в БД для dg
        /// </summary>
        private void Dependency_OnChange(object sender, SqlNotificationEventArgs e)
        {
            // A notification whose Info is Invalid reports a subscription that could not be set
            // up, so it does not reload. Any other info, such as an insert or delete, refills the
            // grid with QR.
            if (e.Info != SqlNotificationInfo.Invalid)
                dgFill(QR);
        }
        #endregion

        #region Заполняет cb актами передачи
        private void cbActOfTransfer()
        {
            DBConnection dBConnection = new DBConnection();
            dBConnection.ActOfTransferFill();
            this.cbActOfTransfer_ID.ItemsSource = dBConnection.dtActOfTransfer.DefaultView;
            // With ID_ActOfTransfer as the value path, SelectedValue is the act's ID, which the
            // insert and update handlers convert with Convert.ToInt32. The combo box shows the
            // date.
            cbActOfTransfer_ID.SelectedValuePath = "ID_ActOfTransfer";
            cbActOfTransfer_ID.DisplayMemberPath = "Date_ActOfTransfer";
        }
        
        #endregion

        #region Заполняет cb актами утилизации
        private void cbActOfUtilize()
        {
            DBConnection dBConnection = new DBConnection();

            dBConnection.ActOfUtilizeFill();

            this.cbActOfUtilize_ID.ItemsSource = dBConnection.dtActOfUtilize.DefaultView;
            // As with the transfer combo box, the ID becomes SelectedValue and the date is what
            // the user sees.
            cbActOfUtilize_ID.SelectedValuePath = "ID_ActOfUtilize";
            cbActOfUtilize_ID.DisplayMemberPath = "Date_ActOfUtilize";

        }
        #endregion

        #region Перезод на главное окно
        private void btMainWindow_Click(object sender, RoutedEventArgs e)
        {
            MainWindow mainWindow = new MainWindow();
            mainWindow.Show();
            // Hides this window instead of closing it, so it stays in memory while the new main
            // window shows.
            Visibility = Visibility.Hidden;
        }
        #endregion

        private void btClose_Click(object sender, RoutedEventArgs e)
        {
            // Ends the whole application, not only this window.
            Application.Current.Shutdown();
        }

        #region Вставка данных
        /// <summary>
        /// Both combo boxes must have a selection; with none, SelectedValue is null and nothing is
        /// inserted.
        /// </summary>
        private void btInsert_Click(object sender, RoutedEventArgs e)
        {
            if (cbActOfTransfer_ID.SelectedValue == null || cbActOfUtilize_ID.SelectedValue == null) return;

            //Вызываем процедуру передавая ей данные
            procedures.spReport_insert(
                     tbDate_Report.Text,
                     Convert.ToInt32(this.cbActOfTransfer_ID.SelectedValue.ToString()),
                     Convert.ToInt32(this.cbActOfUtilize_ID.SelectedValue.ToString()));

            // Refreshes the grid and the count right away, without waiting for a change
            // notification.
            dgFill(this.QR);
            statisticFill();
        } 
        #endregion  

        #region Изменения данных
        private void btUpdate_Click(object sender, RoutedEventArgs e)
        {
            // Needs a selected row and both combo boxes; without them nothing changes.
            if (dgReport.SelectedItems.Count == 0 || cbActOfTransfer_ID.SelectedValue == null || cbActOfUtilize_ID.SelectedValue == null) return;
            // With several rows selected, only the first one is updated, with the values currently
            // in the text box and combo boxes.
            DataRowView row = (DataRowView)dgReport.SelectedItems[0];

            //Вызываем процедуру передавая ей данные
            procedures.spReport_update(
                     Convert.ToInt32(row["ID_Report"]),
                     tbDate_Report.Text,
                     Convert.ToInt32(this.cbActOfTransfer_ID.SelectedValue.ToString()),
                     Convert.ToInt32(this.cbActOfUtilize_ID.SelectedValue.ToString()));


            // The row count does not change on update, so the label is not refreshed here.
            dgFill(this.QR);

        } 
        #endregion

        #region Удаления данных
        private void btDelete_Click(object sender, RoutedEventArgs e)
        {
            if (dgReport.SelectedItems.Count == 0) return;
            // Answering No leaves the data unchanged, but the count below is still refreshed.
            MessageBoxResult result = MessageBox.Show("Удалить выбранную запись?", "Удаление записи", MessageBoxButton.YesNo, MessageBoxImage.Warning);
            if (result == MessageBoxResult.Yes)
            {
                DataRowView row = (DataRowView)dgReport.SelectedItems[0];

                //Вызываем процедуру передавая ей данные
                procedures.spReport_delete(Convert.ToInt32(row["ID_Report"]));

                dgFill(this.QR);

            }
            // Runs whether or not the deletion was confirmed.
            statisticFill();
        }
        #endregion
        
        #region Заполняет label статистикой
        /// <summary>
        /// Заполняет label статистикой
        /// </summary>
        private void statisticFill()
        {
            // Uses a local command so the field command and its @ID_Worker parameter are left
            // untouched.
            SqlCommand command = new SqlCommand("", DBConnection.connection);
            command.CommandText = "SELECT COUNT(*) FROM [dbo].[Report]";
            DBConnection.connection.Open();
            try
            {
                // COUNT(*) always returns one row, so ExecuteScalar is not null here. It counts
                // the whole Report table, not only the rows that QR shows.
                lblCountValue.Content = command.ExecuteScalar().ToString();
            }
            finally
            {
                DBConnection.connection.Close();
            }

        } 
        #endregion

        #region Загрузка данных, заполнение таблици

        /// <summary>
        /// Загрузка данных, заполнение таблици и комбобоксов
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // QR must be set before the first fill, because later refills and notifications reuse
            // it.
            QR = DBConnection.qrReport;
            dgFill(QR);
            cbActOfTransfer();
            cbActOfUtilize();
            statisticFill();
        } 
        #endregion

        #region Переименование столбцов dg
        /// <summary>
        /// Переименование столбцов dg
        /// </summary>
        private void dgReport_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            // The header starts as the column name from the query. Names not listed here keep
            // their raw name.
            switch (e.Column.Header)
            {
                case "Date_Report":
                    e.Column.Header = "Дата отчета";
                    break;
                case "Date_ActOfTransfer":
                    e.Column.Header = "Дата передачи";
                    break;
                case "Date_ActOfUtilize":
                    e.Column.Header = "Дата утилизации";
                    break;
            }
        }
        
        #endregion
        
        #region Метод для поиска
        private void btSearch_Click(object sender, RoutedEventArgs e)
        {
            // Compares whole, case-sensitive strings. Each match overwrites SelectedItem, so the
            // last matching row stays selected, and with no match the selection is unchanged.
            foreach (DataRowView item in dgReport.ItemsSource)  //Поиск по значимым столбцам
            {
                // Indices 1 to 5: the columns after the key that qrReport returns.
                if ((item.Row.ItemArray[1].ToString() == tbSearch.Text) ||
                    (item.Row.ItemArray[2].ToString() == tbSearch.Text)||
                    (item.Row.ItemArray[3].ToString() == tbSearch.Text)|| 
                    (item.Row.ItemArray[4].ToString() == tbSearch.Text)||
                    (item.Row.ItemArray[5].ToString() == tbSearch.Text))  
                    dgReport.SelectedItem = item; //выделяем найденное значение
            }
        } 
        #endregion

    }
}
