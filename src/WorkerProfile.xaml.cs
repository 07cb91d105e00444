/*
 * Shows the signed-in worker's own details and the equipment transfer acts tied to them, and lets
 * the worker report a fault on one act. The constructor appends DBConnection lookups, keyed by the
 * static IDuser, to the labels. Window_Loaded calls dgFill with the query stored in
 * DBConnection.qrProfile. The grid's Loaded handler calls dgFill with a query limited to this
 * worker, so the grid shows whichever query runs last. dgFill fills the grid only for the status
 * "Принят", and it hides the working controls for the two not-accepted spellings.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace WpfPCmate
{
    /// <summary>
    /// Interaction logic for WorkerProfile.xaml
    /// </summary>
    public partial class WorkerProfile : Window
    {
        private DBProcedure procedures = new DBProcedure();//инициализируем процедуры
        private bool startup = true;
        /// <summary>
        /// Holds the base query. Window_Loaded sets it from qrProfile, and dgProfile_Loaded sets it
        /// to the unfiltered ActOfTransfer_Profile select.
        /// </summary>
        private string QR = "";


        /// <summary>
        /// Used by dgProfile_Loaded to look up the worker ID for the filter.
        /// </summary>
        DBConnection connection = new DBConnection();//создание экземпляра класса


        /// <summary>
        /// вывод данных о сотруднике
        /// </summary>
        public WorkerProfile()
        {
            InitializeComponent();//Инициализация
            DBConnection connectionW = new DBConnection();//создание экземпляра класса
            connectionW.userInfo(DBConnection.IDuser);
            // Each label keeps its designer text as a prefix, and the looked-up value is appended
            // after it.
            lblPost.Content = lblPost.Content + connectionW.userInfo(DBConnection.IDuser);
            lblSurname.Content = lblSurname.Content + connectionW.WorkerSurname(DBConnection.IDuser);
            lblName.Content = lblName.Content + connectionW.WorkerName(DBConnection.IDuser);
            lblMiddleName.Content = lblMiddleName.Content + connectionW.WorkerMiddleName(DBConnection.IDuser);
            lblSeriyanumber.Content = lblSeriyanumber.Content + connectionW.WorkerSeriya(DBConnection.IDuser);

        }
        private void dgFill(string qr)
        {
            // An IDuser of 0 is refused. The whole application shuts down, and return stops the
            // rest of this method, since Shutdown does not end it at once.
            if (DBConnection.IDuser==0)
            {
                MessageBox.Show("Вход на форму невозможен!", "PCmate", MessageBoxButton.OK, MessageBoxImage.Stop);
                Application.Current.Shutdown();
                return;
            }


            DBConnection connectionS = new DBConnection();//экземпляр класса
            Action action = null;
            string workerStatus = connectionS.WorkerStatus(DBConnection.IDuser);

            // action is set only for "Принят". Any status other than the three listed changes
            // nothing on the form.
            switch (workerStatus) {
                case "Принят":
                    action = () => {

                        // The query goes through the static qrProfile before ProfileFill is
                        // called, so these two lines must stay in this order.
                        DBConnection.qrProfile = qr;
                        connectionS.ProfileFill();
                        dgProfile.ItemsSource = connectionS.dtProfile.DefaultView;
                        // Indexes follow the SELECT list in dgProfile_Loaded. Only 1
                        // (Date_ActOfTransfer), 9 (Model_Technic), 14 (Maker_Title) and 15
                        // (Type_Title) stay visible. A result with fewer than 14 columns makes
                        // this indexing throw.
                        dgProfile.Columns[0].Visibility = Visibility.Hidden;
                        dgProfile.Columns[2].Visibility = Visibility.Hidden;
                        dgProfile.Columns[3].Visibility = Visibility.Hidden;
                        dgProfile.Columns[4].Visibility = Visibility.Hidden;
                        dgProfile.Columns[5].Visibility = Visibility.Hidden;
                        dgProfile.Columns[6].Visibility = Visibility.Hidden;
                        dgProfile.Columns[7].Visibility = Visibility.Hidden;
                        dgProfile.Columns[8].Visibility = Visibility.Hidden;
                        dgProfile.Columns[10].Visibility = Visibility.Hidden;
                        dgProfile.Columns[11].Visibility = Visibility.Hidden;
                        dgProfile.Columns[12].Visibility = Visibility.Hidden;
                        dgProfile.Columns[13].Visibility = Visibility.Hidden;
                    };
                    // Both callers are Loaded handlers, already on the UI thread, so Invoke runs
                    // the action synchronously.
                    Dispatcher.Invoke(action);
                    break;
                // Both spellings of the not-accepted status hide the same controls and leave only
                // the personal labels.
                case "Непринят":
                    btMainWindow.Visibility = Visibility.Hidden;
                    lblPost.Visibility = Visibility.Hidden;
                    btSupport.Visibility = Visibility.Hidden;
                    dgProfile.Visibility = Visibility.Hidden;
                    break;
                case "Не принят":
                    btMainWindow.Visibility = Visibility.Hidden;
                    lblPost.Visibility = Visibility.Hidden;
                    btSupport.Visibility = Visibility.Hidden;
                    dgProfile.Visibility = Visibility.Hidden;
                    break;
            }
            
          
            

        }

        private void btMainWindow_Click(object sender, RoutedEventArgs e)
        {
            MainWindow winMain = new MainWindow();
            winMain.Show();
            Visibility = Visibility.Hidden;
        }

        private void dgProfile_Loaded(object sender, RoutedEventArgs e)
        {
            
            QR = "select " +
                  "[ID_ActOfTransfer]," +
                  "[Date_ActOfTransfer]," +
                  "[Worker_ID]," +
                  "[Technic_ID]," +
                  "[Worker_Surname]," +
                  "[Worker_Name]," +
                  "[Worker_MiddleName]," +
                  "[Post_ID]," +
                  "[Post_Title], " +
                  "[Model_Technic]," +
                  "[Delivery_Date]," +
                  "[Way_Use]," +
                  "[Maker_ID]," +
                  "[Type_ID]," +
                  "[Maker_Title], " +
                  "[Type_Title] from " +
                  "[dbo].[ActOfTransfer_Profile] " ;
            // The value from WorkerID is wrapped in quotes and compared with Worker_ID, so the
            // grid lists only this worker's acts.
            string qps = QR + " where [Worker_ID] = '" + connection.WorkerID(DBConnection.IDuser) + "'";
      


            dgFill(qps);

        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // After any dgFill for an accepted worker, qrProfile holds the last query shown.
            QR = DBConnection.qrProfile;
            dgFill(QR);
        }

        /// <summary>
        /// Headers not listed keep their column names. The hidden ID columns need no caption.
        /// </summary>
        private void dgProfile_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            switch (e.Column.Header as string)
            {
                case "Date_ActOfTransfer":
                    e.Column.Header = "Дата передачи";
                    break;
                case "Model_Technic":
                    e.Column.Header = "Модель";
                    break;
                case "Delivery_Date":
                    e.Column.Header = "Дата поставки";
                    break;
                case "Maker_Title":
                    e.Column.Header = "Производитель";
                    break;
                case "Type_Title":
                    e.Column.Header = "Вид";
                    break;
                case "Worker_Surname":
                    e.Column.Header = "Фамилия";
                    break;
                case "Worker_Name":
                    e.Column.Header = "Имя";
                    break;
                case "Worker_MiddleName":
                    e.Column.Header = "Отчество";
                    break;
                case "Post_Title":
                    e.Column.Header = "Должность";
                    break;

            }
        }

        private void btSupport_Click(object sender, RoutedEventArgs e)
        {
            // Each control takes the window's own Visibility, which is Visible while the window is
            // shown, so this reveals the fault report fields.
            lblDate_Fail.Visibility = Visibility;
            lblInstructions.Visibility = Visibility;
            lblState_Technic_Title.Visibility = Visibility;
            tbDate_Fail.Visibility = Visibility;
            tbInstructions.Visibility = Visibility;
            tbState_Technic_Title.Visibility = Visibility;
            btInsert.Visibility = Visibility;
        }

        private void btInsert_Click(object sender, RoutedEventArgs e)
        {
            // The fault is recorded against the transfer selected in the grid; with none, nothing
            // is sent.
            if (dgProfile.SelectedItems.Count == 0) return;
            DataRowView currentrowview = (DataRowView)dgProfile.SelectedItems[0];
            // The fault date is passed as the raw text of tbDate_Fail. The act ID comes from the
            // selected row's ID_ActOfTransfer.
            procedures.spState_Technic_insert(tbState_Technic_Title.Text, tbInstructions.Text, tbDate_Fail.Text,
                Convert.ToInt32(currentrowview["ID_ActOfTransfer"]));
        }
    }
}
