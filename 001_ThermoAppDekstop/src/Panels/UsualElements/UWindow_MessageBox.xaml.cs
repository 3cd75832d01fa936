/*
 * Modal message dialog. The static Show builds the window, blocks in ShowDialog until a button
 * closes it, then returns the answer stored in Result. The constructor wires clicks and sets
 * localized labels after InitializeComponent, because the named buttons exist only from then on.
 * Both the window's close button and the decline button yield No, while accept yields Yes.
 */
using System.ComponentModel;
using System.Windows;

namespace ThermoAppDekstop.Panels.UsualElements
{
    public partial class UWindow_MessageBox : Window, INotifyPropertyChanged
    {
        public static readonly DependencyProperty MessageTextProperty = DependencyProperty.Register("MessageText", typeof(string), typeof(UWindow_MessageBox), new PropertyMetadata(string.Empty));
        public string MessageText
        {
            get { return (string)GetValue(MessageTextProperty); }
            set
            {
                SetValue(MessageTextProperty, value);
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(MessageText)));
            }
        }
        public event PropertyChangedEventHandler? PropertyChanged;

        public UWindow_MessageBox(bool YesNo, string MessageText)
        {
            InitializeComponent();
            MakeClicks();
            UpdateLanguage();
            // With YesNo false only the accept button stays visible. Hidden keeps the decline
            // button's layout space.
            if (!YesNo)
            {
                Button_Decline.Visibility = Visibility.Hidden;
            }
            // The parameter shadows the property, so "this." is needed to set the dependency
            // property and raise PropertyChanged.
            this.MessageText = MessageText;
        }
        public void MakeClicks()
        {
            Button_ClotheWindow.ButtonInUC.Click += Button_Cancel_Click;
            Button_Decline.ButtonInUC.Click += Button_Cancel_Click;
            Button_Accept.ButtonInUC.Click += Button_Accept_Click;
        }

        public void UpdateLanguage()
        {
            Button_Decline.ButtonLabel = ThermoAppDekstop.Resources.LocalizationResource.Cancel;
            Button_Accept.ButtonLabel = ThermoAppDekstop.Resources.LocalizationResource.Yes;
        }

        /// <summary>
        /// Defaults to MessageBoxResult.None, which Show returns if the window closes without
        /// either click handler running.
        /// </summary>
        MessageBoxResult Result;
        private void Button_Cancel_Click(object sender, RoutedEventArgs e)
        {
            Result = MessageBoxResult.No;
            // Setting DialogResult closes the window opened by ShowDialog. Both handlers set it to
            // true, so only Result tells the answers apart.
            DialogResult = true;
        }

        private void Button_Accept_Click(object sender, RoutedEventArgs e)
        {
            Result = MessageBoxResult.Yes;
            DialogResult = true;
        }

        public static MessageBoxResult Show(bool YesNo, string Message)
        {
            UWindow_MessageBox Window = new UWindow_MessageBox(YesNo, Message);
            Window.ShowDialog();
            return Window.Result;
        }
    }
}
