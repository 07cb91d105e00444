/*
 * Registers a new worker. On load the post combo box is filled from DBConnection's post table. On
 * submit the login is looked up through bc.dbEnterAu, empty fields and an unchosen post are
 * rejected, and spWorker_insert is called with the status "Не принят" before returning to the
 * Autorization window. Whether the login is taken is read from the static DBConnection.UserCount
 * set by that lookup. Preview handlers limit which characters several text boxes accept.
 */
using System;
using System.Net.Mail;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace WpfPCmate
{
    /// <summary>
    /// Логика взаимодействия для RegWindow.xaml
    /// </summary>
    public partial class RegWindow : Window
    {
        bool startup = true;
        DBProcedure procedures = new DBProcedure();
        public RegWindow()
        {
            InitializeComponent();
        }
        private void btClose_Click(object sender, RoutedEventArgs e)
        {
            // Returns to the login window; this window is hidden rather than closed.
            Autorization au = new Autorization();
            au.Show();
            Hide();
        }

        private void cbPost()
        {
            DBConnection bc = new DBConnection();
            bc.PostFill();
            this.cbPost_ID.ItemsSource = bc.dtPost.DefaultView;
            // SelectedValue becomes the post's ID_Post, which btReg_Click passes to
            // spWorker_insert, while Post_Title is what the user sees.
            this.cbPost_ID.SelectedValuePath = "ID_Post";
            this.cbPost_ID.DisplayMemberPath = "Post_Title";
        }
        /// <summary>
        /// Login lookup runs first; DBConnection.UserCount staying 0 is taken to mean the login is
        /// free.
        /// </summary>
        private void btReg_Click(object sender, RoutedEventArgs e)
        {
            DBConnection bc = new DBConnection();
            bc.dbEnterAu(this.tbLogin.Text, this.tbPassword.Text);

            // An empty login or password stops registration before anything is inserted.
            switch (this.tbPassword.Text.Length == 0 ? "" : this.tbLogin.Text)
            {
                case "":
                    MessageBox.Show("Логин или пароль не указаны! \n Повторите попытку ввода!", "Авторизация", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
            }
            // So does a post left unchosen.
            if (this.cbPost_ID.SelectedValue == null)
            {
                MessageBox.Show("Должность не выбрана! \n Выберите должность!", "Регистрация", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // For example, a UserCount of 0 inserts the worker, and 1 or any other value shows the
            // "login exists" warning instead.
            if (DBConnection.UserCount == 0)
            {
                // SelectedValue is known to be non-null here, and the ID_Post is converted through
                // its string form to an int.
                procedures.spWorker_insert(this.tbSurname.Text, this.tbName.Text, this.tbMiddleName.Text, this.tbSeriya.Text, this.tbNumber.Text, this.tbLogin.Text,
                    this.tbPassword.Text, "Не принят", Convert.ToInt32(this.cbPost_ID.SelectedValue.ToString()));
                Autorization au = new Autorization();
                au.Show();
                Hide();
            }
            else
            {
                MessageBox.Show("Такой логин уже существует! \n Введете другой!", "Регистрация", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        private void tbFamiliya_Sotrudnic_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Handled set to true blocks the input, so only Cyrillic letters pass: "ж" is
            // accepted, "z" is rejected.
            e.Handled = "йцукенгшщзхъфывапролджэячсмитьбюЙЦУКЕНГШЩЗХЪФЫВАПРОЛДЖЭЯЧСМИТЬБЮ".IndexOf(e.Text) < 0;
        }

        private void tbSeriya_Pasporta_Sotr_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Lets only digits, spaces and commas into the passport series field.
            e.Handled = "0123456789 ,".IndexOf(e.Text) < 0;
        }

        private void tbStatus_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Any substring of "Принят Непринят" passes, so "я" or "Н" is accepted while "а" is
            // rejected.
            e.Handled = "Принят Непринят".IndexOf(e.Text) < 0;
        }

        private void tbApplicant_Seriya_Pasport_MouseEnter(object sender, MouseEventArgs e)
        {
            // The sample is shown as a tooltip while the field is empty, so it never becomes part of
            // the typed or saved data.
            if (this.tbSeriya.Text.Length == 0)
                this.tbSeriya.ToolTip = "Пример: 4515";
        }

        private void tbApplicant_Number_Pasport_MouseEnter(object sender, MouseEventArgs e)
        {
            // As with the series field, the sample appears only as a tooltip while the number
            // field is empty.
            if (this.tbNumber.Text.Length == 0)
                this.tbNumber.ToolTip = "Пример: 348896";
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The post list is loaded once, when the window first loads.
            cbPost();
        }
    }
}
