/*
 * Drives the login window. The enter button passes the typed login and password to DBConnection.
 * It then reads the static UserCount and Dostup values to decide whether to warn, clear the fields
 * or open the worker profile. The registration button replaces this window with RegWindow.
 */
using System.Windows;
using System.Windows.Controls;

namespace WpfPCmate
{
    /// <summary>
    /// Interaction logic for Autorization.xaml
    /// </summary>
    public partial class Autorization : Window
    {
        public Autorization()
        {
            InitializeComponent();
        }

        private void btEnter_Click(object sender, RoutedEventArgs e)
        {
            DBConnection connection= new DBConnection();
            // The outcome is read afterwards from the static DBConnection.UserCount, where 0 is
            // treated as a failed login.
            connection.dbEnterAu(tbUser_Login.Text, tbUser_Password.Text);

            switch (tbUser_Password.Text)
            {
                // Only an empty password is caught here. An empty login with a password goes on to
                // the UserCount check.
                case "":
                    MessageBox.Show("Логин или пароль не указаны! " +
                        "\n Повторите попытку ввода!", "Авторизация", MessageBoxButton.OK, MessageBoxImage.Warning);
                    break;
                default:
                    switch (DBConnection.UserCount)
                    {
                        case 0:
                            MessageBox.Show("Не верно введён логин или пароль! " +
                                            "\n Повторите попытку ввода!", "Авторизация", MessageBoxButton.OK, MessageBoxImage.Warning);
                            // Both boxes are cleared so the next attempt starts empty.
                            tbUser_Password.Text = "";
                            tbUser_Login.Text = "";
                            break;
                        default:
                            // dbEnter and dtDostup run before the switch, which reads the static
                            // Dostup afterwards.
                            connection.dbEnter(tbUser_Login.Text, tbUser_Password.Text);
                            connection.dtDostup(tbUser_Login.Text);
                            switch (DBConnection.Dostup)
                            {

                                // Only the role "Worker" is handled. Any other value leaves this
                                // window open with no message.
                                case "Worker":
                                    WorkerProfile workerProfile = new WorkerProfile();
                                    workerProfile.Show();
                                    // Hide keeps this window instance alive instead of closing it.
                                    this.Hide();
                                    break;
                            }
                            break;
                    }
                    break;
            }

        }

        private void btRegistration_Click(object sender, RoutedEventArgs e)
        {
            RegWindow regWindow = new RegWindow();
            regWindow.Show();
            this.Hide();
        }
    }
}
