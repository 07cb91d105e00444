/*
 * Shows the technic state rows in a grid and lets the user insert, update, delete and search them,
 * with the rows read through DBConnection and the edits sent through DBProcedure. The constructor
 * reads the current worker's post status and disables the buttons that post may not use. On load
 * the query in DBConnection.qrState_Technic is copied into QR, and the grid and the act of
 * transfer combo box are filled. Each grid fill subscribes to a change notification that refills
 * the grid with the same QR. The post lookup opens and closes the shared static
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
    /// <summary>
    /// Логика взаимодействия для StateTechnicTable.xaml
    /// </summary>
    public partial class StateTechnicTable : Window
    {

        #region System

        /// <summary>
        /// Shared by the insert, update and delete handlers.
        /// </summary>
        DBProcedure procedures = new DBProcedure();
        /// <summary>
        /// Holds the grid query that every refill, after an edit or a notification, passes to
        /// dgFill.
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
        /// Bound to the shared static connection and used only by the constructor's post lookup.
        /// </summary>
        SqlCommand command = new SqlCommand("", DBConnection.connection);
        /// <summary>
        /// Builds the UI, then enables buttons by the user's post status. Statuses outside "0" to
        /// "6" match no case and leave all three buttons enabled.
        /// </summary>
        public StateTechnicTable()
        {
            SystemChek();
            if (startup)
                InitializeComponent();
            else
                this.Close();

            string str_Post = "";
            command.CommandText = "select [Post_Status]  from [dbo].[Worker_Worker_Post] where [ID_Worker]=@ID_Worker";
            command.Parameters.AddWithValue("@ID_Worker", DBConnection.IDuser);
            // Closing in finally keeps the shared connection closed after a failed query, so the
            // next Open on it does not throw.
            DBConnection.connection.Open();
            try
            {
                // If no post row exists, ExecuteScalar returns null, which becomes "" and disables
                // all buttons.
                str_Post = Convert.ToString(command.ExecuteScalar());
            }
            finally
            {
                DBConnection.connection.Close();
            }
            // Each case disables only the buttons that post may not use. For example, "3" leaves
            // Insert and Update enabled.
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
            // A new DBConnection is made on each call, and qr is written to the static
            // DBConnection.qrState_Technic before State_TechnicFill runs.
            Action fillDg = () =>
            {
                DBConnection dbconnection = new DBConnection();
                DBConnection.qrState_Technic = qr;
                dbconnection.State_TechnicFill();
                // A new handler is attached on every fill, so each refill, including one caused by
                // a notification, subscribes again.
                dbconnection.Dependency.OnChange += new OnChangeEventHandler(Dependency_OnChange);
                dgState_Technic.ItemsSource = dbconnection.dtState_Technic.DefaultView;

                // Hides the first column; the search loop also starts past it, at index 1.
                dgState_Technic.Columns[0].Visibility = Visibility.Hidden;
            };
            // Invoke moves the fill onto the UI thread, because OnChange from SqlDependency
            // arrives on a worker thread.
            this.Dispatcher.Invoke(fillDg);
        }
        #endregion


        #region Метод для обнаружения изменения в БД
        /// <summary>
        /// Метод для обнаружения изменения в БД для dg
        /// </summary>
        private void Dependency_OnChange(object sender, SqlNotificationEventArgs e)
        {
            // An Invalid info reports a subscription that could not be made, so it does not
            // reload. Any other change refills the grid with QR.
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
            // SelectedValue becomes the act's ID, which the insert and update handlers parse with
            // Convert.ToInt32. The combo box shows the date.
            cbActOfTransfer_ID.SelectedValuePath = "ID_ActOfTransfer";
            cbActOfTransfer_ID.DisplayMemberPath = "Date_ActOfTransfer";
        }

        #endregion


        #region Перезод на главное окно
        private void btMainWindow_Click(object sender, RoutedEventArgs e)
        {
            MainWindow mainWindow = new MainWindow();
            mainWindow.Show();
            // The window is hidden, not closed, so it stays in memory.
            Visibility = Visibility.Hidden;
        }
        #endregion

        private void btClose_Click(object sender, RoutedEventArgs e)
        {
            // Shuts down the whole application.
            Application.Current.Shutdown();
        }

        #region Вставка данных
        /// <summary>
        /// The combo box needs a selection; with a null SelectedValue nothing is inserted.
        /// </summary>
        private void btInsert_Click(object sender, RoutedEventArgs e)
        {
            if (cbActOfTransfer_ID.SelectedValue == null) return;

            //Вызываем процедуру передавая ей данные
            procedures.spState_Technic_insert(
                     tbState_Technic_Title.Text,
                     tbInstructions.Text,
                     tbDate_Fail.Text,
                     Convert.ToInt32(this.cbActOfTransfer_ID.SelectedValue.ToString()));

            // Refills the grid at once so the new row shows without waiting for a notification.
            dgFill(this.QR);

        }
        #endregion

        #region Изменения данных
        private void btUpdate_Click(object sender, RoutedEventArgs e)
        {
            // A row and an act of transfer must be selected; otherwise nothing changes.
            if (dgState_Technic.SelectedItems.Count == 0 || cbActOfTransfer_ID.SelectedValue == null) return;
            // Only the first selected row is updated, using the current text box and combo box
            // values.
            DataRowView row = (DataRowView)dgState_Technic.SelectedItems[0];

            //Вызываем процедуру передавая ей данные
            procedures.spState_Technic_update(
                     Convert.ToInt32(row["ID_State_Technic"]),
                     tbState_Technic_Title.Text,
                     tbInstructions.Text,
                     tbDate_Fail.Text,
                     Convert.ToInt32(this.cbActOfTransfer_ID.SelectedValue.ToString()));


            dgFill(this.QR);

        }
        #endregion

        #region Удаления данных
        private void btDelete_Click(object sender, RoutedEventArgs e)
        {
            if (dgState_Technic.SelectedItems.Count == 0) return;
            // Answering No makes no call and leaves the grid as it is.
            MessageBoxResult result = MessageBox.Show("Удалить выбранную запись?", "Удаление записи", MessageBoxButton.YesNo, MessageBoxImage.Warning);
            if (result == MessageBoxResult.Yes)
            {
                // With several rows selected, only the first one is deleted.
                DataRowView row = (DataRowView)dgState_Technic.SelectedItems[0];

                //Вызываем процедуру передавая ей данные
                procedures.spState_Technic_delete(Convert.ToInt32(row["ID_State_Technic"]));

                dgFill(this.QR);

            }
        }
        #endregion



        #region Переименование столбцов dg
        /// <summary>
        /// Переименование столбцов dg
        /// </summary>
        private void dgState_Technic_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            // The header starts as the column name from the query. Names not matched here stay
            // unchanged.
            switch (e.Column.Header)
            {
                case "State_Technic_Title":
                    e.Column.Header = "Состояние";
                    break;
                case "Instructions":
                    e.Column.Header = "Инструкция";
                    break;
                case "Date_Fail":
                    e.Column.Header = "Дата";
                    break;
                case "Date_ActOfTransfer":
                    e.Column.Header = "Дата передачи";
                    break;
            }
        }
        #endregion

        #region Загрузка данных, заполнение таблици
        /// <summary>
        /// Загрузка данных, заполнение таблици и комбобоксов
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // QR must be set before the first fill, since later refills reuse it.
            QR = DBConnection.qrState_Technic;
            dgFill(QR);
            cbActOfTransfer();
        }
        #endregion

        #region Метод для поиска
        private void btSearch_Click(object sender, RoutedEventArgs e)
        {
            // Compares whole, case-sensitive strings against the search text. Each match
            // overwrites SelectedItem, so the last matching row wins, and with no match the
            // selection stays as it was.
            foreach (DataRowView item in dgState_Technic.ItemsSource)  //Поиск по значимым столбцам
            {
                // Indices 1 to 5: the columns after the key that qrState_Technic returns.
                if ((item.Row.ItemArray[1].ToString() == tbSearch.Text) ||
                    (item.Row.ItemArray[2].ToString() == tbSearch.Text) ||
                    (item.Row.ItemArray[3].ToString() == tbSearch.Text) ||
                    (item.Row.ItemArray[4].ToString() == tbSearch.Text) ||
                    (item.Row.ItemArray[5].ToString() == tbSearch.Text))
                    dgState_Technic.SelectedItem = item; //выделяем найденное значение
            }
        }
        #endregion
    }
}
