/*
 * Personal account page that holds seven string values as dependency properties, wrapped in CLR
 * properties that also raise INotifyPropertyChanged. The constructor builds the visual tree,
 * localizes the labels and subscribes to language changes. It then assigns fixed profile values
 * and an image resource path through the wrappers. UpdateLanguage rewrites the title, button
 * labels, group headers and row labels from the localization resources whenever the settings
 * manager raises LanguageChanged.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using ThermoAppDekstop.Panels.UsualElements;
using ThermoAppDekstop.Pages.Settings;
using ThermoAppDekstop.Pages.Settings.SettingsPages;
using ThermoAppDekstop.Resources;
using ThermoAppDekstop.Services;

namespace ThermoAppDekstop.Pages.Profile
{
    /// <summary>
    /// Логика взаимодействия для UPage_Profile.xaml
    /// </summary>
    public partial class UPage_Profile : Page, INotifyPropertyChanged
    {
        /// <summary>
        /// Raised only by the CLR setters below; values set through SetValue or a binding bypass
        /// the wrappers and fire only the dependency property's own change notification.
        /// </summary>
        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// Each registered name matches its wrapper property so bindings and XAML resolve it, and
        /// the string.Empty default means a getter returns an empty string, not null, until a value
        /// is set.
        /// </summary>
        public static readonly DependencyProperty ProfileNameProperty = DependencyProperty.Register("ProfileName", typeof(string), typeof(UPage_Profile), new PropertyMetadata(string.Empty));
        public static readonly DependencyProperty ProfileTelephoneNumberProperty = DependencyProperty.Register("ProfileTelephoneNumber", typeof(string), typeof(UPage_Profile), new PropertyMetadata(string.Empty));
        public static readonly DependencyProperty ProfileMailProperty = DependencyProperty.Register("ProfileMail", typeof(string), typeof(UPage_Profile), new PropertyMetadata(string.Empty));
        public static readonly DependencyProperty UserNameProperty = DependencyProperty.Register("UserName", typeof(string), typeof(UPage_Profile), new PropertyMetadata(string.Empty));
        public static readonly DependencyProperty UserSurnameProperty = DependencyProperty.Register("UserSurname", typeof(string), typeof(UPage_Profile), new PropertyMetadata(string.Empty));
        public static readonly DependencyProperty UserCountryProperty = DependencyProperty.Register("UserCountry", typeof(string), typeof(UPage_Profile), new PropertyMetadata(string.Empty));
        /// <summary>
        /// Stores the image as a path string, not an image object.
        /// </summary>
        public static readonly DependencyProperty ProfileImageProperty = DependencyProperty.Register("ProfileImage", typeof(string), typeof(UPage_Profile), new PropertyMetadata(string.Empty));

        public string ProfileName
        {
            get { return (string)GetValue(ProfileNameProperty); }
            // SetValue runs before the event, so handlers reading ProfileName already see the new
            // value.
            set { SetValue(ProfileNameProperty, value); PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ProfileName))); }
        }

        public string ProfileTelephoneNumber
        {
            get { return (string)GetValue(ProfileTelephoneNumberProperty); }
            set { SetValue(ProfileTelephoneNumberProperty, value); PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ProfileTelephoneNumber))); }
        }

        public string ProfileMail
        {
            get { return (string)GetValue(ProfileMailProperty); }
            set { SetValue(ProfileMailProperty, value); PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ProfileMail))); }
        }

        public string UserName
        {
            get { return (string)GetValue(UserNameProperty); }
            set { SetValue(UserNameProperty, value); PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(UserName))); }
        }

        public string UserSurname
        {
            get { return (string)GetValue(UserSurnameProperty); }
            set { SetValue(UserSurnameProperty, value); PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(UserSurname))); }
        }

        public string UserCountry
        {
            get { return (string)GetValue(UserCountryProperty); }
            set { SetValue(UserCountryProperty, value); PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(UserCountry))); }
        }

        public string ProfileImage
        {
            get { return (string)GetValue(ProfileImageProperty); }
            set { SetValue(ProfileImageProperty, value); PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ProfileImage))); }
        }

        /// <summary>
        /// Order matters: InitializeComponent must create the named elements before UpdateLanguage
        /// writes to them.
        /// </summary>
        public UPage_Profile()
        {

            InitializeComponent();
            UpdateLanguage();
            // The singleton keeps a delegate to this page, so every profile page created stays
            // subscribed and keeps relocalizing.
            SettingsManager.Instance.LanguageChanged += UpdateLanguage;

            // Assigned through the wrappers, so each also raises PropertyChanged, although
            // handlers attached after construction will not see these first values.
            ProfileName = "Ivan";
            ProfileTelephoneNumber = "+7(777)777-77-77";
            ProfileMail = "user@mail.example";
            UserName = "Иван";
            UserSurname = "Иванов";
            UserCountry = "Россия";
            ProfileImage = "/Resources/Profile/ProfileExample.png";

        }

        /// <summary>
        /// Group headers end in a colon and row labels in a colon followed by a space.
        /// </summary>
        private void UpdateLanguage()
        {
            Title.Text = LocalizationResource.Personal_account;
            Button_ChangePassword.ButtonLabel = LocalizationResource.Change_password;
            Button_RedactProfile.ButtonLabel = LocalizationResource.Edit_profile;

            Data_Profile.Header = LocalizationResource.Profile_data + ":";
            AccountName.Content = LocalizationResource.Name_account + ": ";
            Telephone.Content = LocalizationResource.Telephone + ": ";
            Email.Content = LocalizationResource.Email_address + ": ";

            Data_Account.Header = LocalizationResource.User_data + ":";
            Name.Content = LocalizationResource.Name + ": ";
            LastName.Content = LocalizationResource.Last_name + ": ";
            Country.Content = LocalizationResource.Country + ": ";
        }
    }
}
