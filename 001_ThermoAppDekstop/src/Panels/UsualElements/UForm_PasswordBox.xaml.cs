/*
 * Password input control that switches between a masked PasswordBox and a plain TextBox. Each
 * switch copies the text across, so the newly shown control holds what was typed. The button's
 * image swaps between the show and hide icons to match the current mode.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace ThermoAppDekstop.Panels.UsualElements
{
    public partial class UForm_PasswordBox : UserControl
    {
        /// <summary>
        /// Both icons are loaded for each instance from application pack resources during
        /// construction, before the constructor body sets the starting image.
        /// </summary>
        public ImageSource ShowButtonImagePath = new BitmapImage(new System.Uri(@"pack://application:,,,/Resources/Profile/ShowPassword.png"));
        public ImageSource HideButtonImagePath = new BitmapImage(new System.Uri(@"pack://application:,,,/Resources/Profile/HidePassword.png"));

        bool IsTextVisible = false;
        public UForm_PasswordBox()
        {
            InitializeComponent();

            ButtonImage.Source = ShowButtonImagePath;

            PasswordBox.Visibility = Visibility.Visible;
            TextBox_Password.Visibility = Visibility.Hidden;
        }

        private void Button_ShowHidePassword_Click(object sender, RoutedEventArgs e)
        {
            // Typed text reaches the other control only during this toggle. Between toggles the
            // hidden control may hold an outdated value, so callers must read from whichever
            // control is currently visible.
            IsTextVisible = !IsTextVisible;

            if (!IsTextVisible)
            {
                PasswordBox.Visibility = Visibility.Visible;
                TextBox_Password.Visibility = Visibility.Hidden;
                PasswordBox.Password = TextBox_Password.Text;
                ButtonImage.Source = ShowButtonImagePath;
            }
            else
            {
                PasswordBox.Visibility = Visibility.Hidden;
                TextBox_Password.Visibility = Visibility.Visible;
                TextBox_Password.Text = PasswordBox.Password;
                ButtonImage.Source = HideButtonImagePath;
            }
        }
    }
}
