/*
 * Manages the worker list. The window has a grid filled through DBConnection, a worker count, a
 * post combo, and insert, update, delete and search buttons. The constructor reads the signed-in
 * user's Post_Status and disables buttons by a 0–6 code. Window_Loaded fills the grid from
 * DBConnection.qrWorker, then the count and the combo. Each stored procedure change is followed by
 * dgFill. The grid also refills when a SqlDependency notification arrives. Scalar queries share
 * the static DBConnection.connection, which is opened and closed around each one.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Data.SqlClient; // соединение с SQL сервером

namespace WpfPCmate
{
    /// <summary>
    /// Логика взаимодействия для WorkerTable.xaml
    /// </summary>
    public partial class WorkerTable : Window
    {
        void SystemChek()
        {
            
        }
        private bool startup = true;
        private string QR = "";

        DBProcedure procedures = new DBProcedure();//инициализируем процедуры

        public SqlDependency Dependency = new SqlDependency(); // проверка таблиц на SqlDependency
        /// <summary>
        /// Built on the shared static connection and used by the constructor. statisticFill creates
        /// its own command.
        /// </summary>
        SqlCommand command = new SqlCommand("", DBConnection.connection);

        /// <summary>
        /// конструктор класса, проверка прав доступа к записям таблицы
        /// </summary>
        public WorkerTable()
        {
           
            SystemChek();
            string Status;
            // startup is never changed in this class, so the InitializeComponent branch is always
            // taken.
            if (!startup) this.Close();
            else InitializeComponent();
            Status = ""; //обнуление переменной
            // IDuser is appended as a number, so the filter matches ID_Worker directly.
            command.CommandText = "select [Post_Status] " +
                                                   " from [dbo].[Worker_Worker_Post]" +
                                                   " where [ID_Worker]=" +
                                                   DBConnection.IDuser.ToString(); //для проверки доступа
            // The connection is opened just before the query and closed in finally, so it is left
            // closed even if the query throws and later users of the shared connection can open it
            // again.
            DBConnection.connection.Open();
            try
            {
                // With no matching row, ExecuteScalar returns null, which becomes "" and disables
                // all three buttons.
                Status = Convert.ToString(command.ExecuteScalar());
            }
            finally
            {
                DBConnection.connection.Close();
            }
            // Codes map to permitted actions: 0 insert only, 1 update only, 2 delete only, 3
            // insert and update, 4 insert and delete, 5 update and delete, 6 all. Any other
            // non-empty value also leaves all three enabled.
            switch (Status)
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
                default:
                    break;
            }
        }
        // вывод заполения таблицы dgFill
        private void dgFill(string qr)
        {
            // Each call creates a fresh DBConnection and hooks Dependency_OnChange to that
            // instance's Dependency, so every refill subscribes again.
            Action action = () =>
            {
                DBConnection connectionS = new DBConnection();//экземпляр класса
                // WorkerFill runs after the static qrWorker is set. Window_Loaded also reads the
                // query back from qrWorker.
                DBConnection.qrWorker = qr;
                connectionS.WorkerFill();
                connectionS.Dependency.OnChange += Dependency_OnChange;
                dgWorker.ItemsSource = connectionS.dtWorker.DefaultView;
                // Column 0 is only hidden from view. The row's values, including the ID_Worker
                // that update and delete read, stay in the DataRowView.
                dgWorker.Columns[0].Visibility = Visibility.Hidden;
            };
            // SqlDependency raises OnChange on a background thread, so the grid work is marshalled
            // to the UI thread here.
            Dispatcher.Invoke(action);
        }
        private void Dependency_OnChange(object sender, SqlNotificationEventArgs e)// обработчик на внесение изменений в базу данных
        {
            // Invalid notifications are skipped. Every other notification kind refills the grid
            // with the stored QR.
            if (e.Info != SqlNotificationInfo.Invalid)
            {
                dgFill(QR);
            }
        }
        //ComboBox cbPost_ID
        private void cbPost() // заполнения комбобоксов
        {
            DBConnection connectionS = new DBConnection();//экземпляр класса
            connectionS.PostFill();
            cbPost_ID.ItemsSource = connectionS.dtPost.DefaultView;
            // SelectedValue becomes the row's ID_Post, which insert and update convert to int.
            cbPost_ID.SelectedValuePath = "ID_Post";
            cbPost_ID.DisplayMemberPath = "Post_Title";

        }

        private void btMainWindow_Click(object sender, RoutedEventArgs e)//метод обработки нажатия на кнопку (вызов формы:MainWindow)
        {
            MainWindow mwin = new MainWindow();
            mwin.Show();
            Visibility = Visibility.Hidden;
        }

        private void btClose_Click(object sender, RoutedEventArgs e)
        {
            // Ends the whole application, including any other windows that are only hidden.
            Application.Current.Shutdown();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e) // метод обработки загрузки формы
        {
            QR = DBConnection.qrWorker;
            dgFill(QR);
            statisticFill();
            cbPost();
        }
        private void statisticFill()// заполнение полей статистики
        {
            // This local command shadows the class field of the same name.
            SqlCommand command = new SqlCommand("", DBConnection.connection);

            command.CommandText = "SELECT COUNT(*) FROM [dbo].[Worker]";
            DBConnection.connection.Open();
            try
            {
                // COUNT(*) always returns one row, so ExecuteScalar has a value to format.
                lblCountValue.Content = command.ExecuteScalar().ToString();
            }
            finally
            {
                DBConnection.connection.Close();
            }

        }

        private void btInsert_Click(object sender, RoutedEventArgs e)// обработчик записи таблицы в БД
        {
            // If no post is chosen, nothing is inserted. The status combo passes its display text,
            // which WorkerProfile compares exactly.
            if (cbPost_ID.SelectedValue == null) return;
            // Text fields are passed as typed. The post ID is converted from SelectedValue's
            // string form.
            procedures.spWorker_insert(tbWorker_Surname.Text, tbWorker_Name.Text,
                tbWorker_MiddleName.Text,  tbWorker_Seriya_Pasport.Text,
            tbWorker_Number_Pasport.Text, tbWorker_Login.Text, tbWorker_Password.Text, cbWorker_Status.Text,
            Convert.ToInt32(cbPost_ID.SelectedValue.ToString()));
            dgFill(QR);
            // The count is refreshed after inserts and deletes because they change the number of
            // rows.
            statisticFill();
        }

        private void btUpdate_Click(object sender, RoutedEventArgs e)// обработчик обновления записи в таблице в БД
        {
            // An update needs both a selected row and a chosen post. Otherwise nothing is sent.
            if (dgWorker.SelectedItems.Count == 0 || cbPost_ID.SelectedValue == null) return;
            DataRowView row = (DataRowView)dgWorker.SelectedItems[0];

            procedures.spWorker_update(Convert.ToInt32(row["ID_Worker"]), tbWorker_Surname.Text, tbWorker_Name.Text,
                tbWorker_MiddleName.Text,  tbWorker_Seriya_Pasport.Text,
              tbWorker_Number_Pasport.Text, tbWorker_Login.Text, tbWorker_Password.Text, cbWorker_Status.Text,
              Convert.ToInt32(cbPost_ID.SelectedValue.ToString()));
            // The count is not refreshed because an update leaves the row count unchanged.
            dgFill(QR);
        }// обработчик удаления записи в таблице в БД
        private void btDelete_Click(object sender, RoutedEventArgs e)
        {
            if (dgWorker.SelectedItems.Count == 0) return;
            MessageBoxResult dialogResult = MessageBox.Show("Удалить выбранную запись?", "Удаление записи",
                                                             MessageBoxButton.YesNo, MessageBoxImage.Warning);
            // Any answer but Yes cancels the delete.
            if (dialogResult != MessageBoxResult.Yes) return;
            DataRowView row = (DataRowView)dgWorker.SelectedItems[0];
            procedures.spWorker_delete(Convert.ToInt32(row["ID_Worker"]));
            dgFill(QR);
            statisticFill();
        }

        /// <summary>
        /// Headers not listed keep their database column names.
        /// </summary>
        private void dgWorker_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            {
                switch (e.Column.Header as string)
                {
                    case "Worker_Surname":
                        e.Column.Header = "Фамилия";
                        break;
                    case "Worker_Name":
                        e.Column.Header = "Имя";
                        break;
                    case "Worker_MiddleName":
                        e.Column.Header = "Отчество";
                        break;
                    case "Worker_Seriya_Pasport":
                        e.Column.Header = "Серия";
                        break;
                    case "Worker_Number_Pasport":
                        e.Column.Header = "Номер";
                        break;
                    case "Worker_Login":
                        e.Column.Header = "Логин";
                        break;
                    case "Worker_Password":
                        e.Column.Header = "Пароль";
                        break;
                    case "Worker_Status":
                        e.Column.Header = "Статус";
                        break;
                    case "Post_Title":
                        e.Column.Header = "Должность";
                        break;

                }
            }
        }

        private void btSearch_Click(object sender, RoutedEventArgs e)
        {
            // Compares the search text exactly, case-sensitively, against the whole value of
            // columns 1 through 7. Each match is selected in turn, so the last matching row stays
            // selected. An empty search box matches rows with an empty field.
            foreach (DataRowView row in dgWorker.ItemsSource)
            {
                if (row.Row.ItemArray[1].ToString() == tbSearch.Text ||
                  row.Row.ItemArray[2].ToString() == tbSearch.Text ||
                  row.Row.ItemArray[3].ToString() == tbSearch.Text ||
                  row.Row.ItemArray[4].ToString() == tbSearch.Text || 
                  row.Row.ItemArray[5].ToString() == tbSearch.Text ||
                  row.Row.ItemArray[6].ToString() == tbSearch.Text ||
                  row.Row.ItemArray[7].ToString() == tbSearch.Text)
                {
                    dgWorker.SelectedItem = row;
                }
            }
        }
    }
}
