/*
 * Registration form page that only localizes its title, button, terms checkbox and field labels,
 * and relocalizes them on each language change raised by the settings manager.
 */
using System.Windows;
using System.Windows.Controls;
using ThermoAppDekstop.Panels.UsualElements;
using ThermoAppDekstop.Resources;
using ThermoAppDekstop.Services;

namespace ThermoAppDekstop.Pages.Profile
{
    /// <summary>
    /// Логика взаимодействия для UPage_Registration.xaml
    /// </summary>
    public partial class UPage_Registration : Page
    {
        public UPage_Registration()
        {

            InitializeComponent();
            UpdateLanguage();
            // Subscribed after the first UpdateLanguage call; the singleton then holds this page,
            // and each registration page navigated to adds another subscription.
            SettingsManager.Instance.LanguageChanged += UpdateLanguage;

        }

        /// <summary>
        /// Field labels get a colon appended to the translated text.
        /// </summary>
        private void UpdateLanguage()
        {
            Title.Text = LocalizationResource.Registration;
            Button_Registrate.ButtonLabel = LocalizationResource.Sign_up;
            Accept.Content = LocalizationResource.Accept_terms;
            RepeatPassword.Text = LocalizationResource.Repeat_password + ":";
            Password.Text = LocalizationResource.Password + ":";
            Telephone.Text = LocalizationResource.Telephone + ":";
            Email.Text = LocalizationResource.Email + ":";
            NameAccount.Text = LocalizationResource.Name_account + ":";
            Name.Text = LocalizationResource.Name + ":";
            LastName.Text = LocalizationResource.Last_name + ":";
        }
    }
}
