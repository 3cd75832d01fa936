/*
 * Login form page that fills its labels from the localization resources and refills them whenever
 * the shared settings manager reports a language change. Its sign-up button navigates to a new
 * registration page, and its sign-in button to a new profile page, without reading the entered
 * fields.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using ThermoAppDekstop.Panels.UsualElements;
using ThermoAppDekstop.Resources;
using ThermoAppDekstop.Services;

namespace ThermoAppDekstop.Pages.Profile
{
    /// <summary>
    /// Логика взаимодействия для UPage_Authorization.xaml
    /// </summary>
    public partial class UPage_Authorization : Page
    {
        public UPage_Authorization()
        {
            InitializeComponent();
            UpdateLanguage();
            // Handlers are attached only after InitializeComponent has created the named buttons
            // they reach through.
            MakeEvents();
        }

        public void MakeEvents()
        {
            // The long-lived singleton now holds a delegate to this page, which keeps the page
            // reachable and updating even after navigation leaves it.
            SettingsManager.Instance.LanguageChanged += UpdateLanguage; 
            Button_Registrate.ButtonInUC.Click += Button_Registrate_Click;
            Button_LogIn.ButtonInUC.Click += Button_LogIn_Click;

        }

        public void Button_Registrate_Click(object sender, EventArgs e)
        {

            var uPage_Registration = new UPage_Registration();
            this.NavigationService.Navigate(uPage_Registration);

        }


        public void Button_LogIn_Click(object sender, EventArgs e)
        {

            var uPage_Profile = new UPage_Profile();
            this.NavigationService.Navigate(uPage_Profile);

        }

        private void UpdateLanguage()
        {

            Title.Text = LocalizationResource.Authorization;
            LoginTitle.Text = LocalizationResource.Login + ":";
            PaswordTitle.Text = LocalizationResource.Password + ":";
            Button_ForgotPassword.Content = LocalizationResource.Forgot_password + "?";
            Checkbox_RememberUser.Content = LocalizationResource.Remember_me;
            Button_LogIn.ButtonLabel = LocalizationResource.Sign_in;
            Button_Registrate.ButtonLabel = LocalizationResource.Sign_up;
        }
    }
}
