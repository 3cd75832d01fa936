/*
 * Page that shows the bundled help PDF, Resources\PDF\Info.pdf under the application directory. On
 * each load it shows the viewer, sets the localized texts and opens the file. The file goes to the
 * embedded web viewer if an Acrobat Reader registry key is found; otherwise it opens in the
 * shell's default handler and the viewer is hidden. If the file is missing, a loss message is
 * shown instead. Language changes only refresh the texts.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Controls;
using ThermoAppDekstop.Panels.UsualElements;
using ThermoAppDekstop.Resources;
using ThermoAppDekstop.Services;

namespace ThermoAppDekstop.Pages.Info
{
    /// <summary>
    /// Логика взаимодействия для UPage_Info.xaml
    /// </summary>
    public partial class UPage_Info : Page
    {
        // Путь к PDF-документу
        public string InfoDocumentPath = $"{AppDomain.CurrentDomain.BaseDirectory}Resources\\PDF\\Info.pdf";

        // Конструктор страницы Info
        public UPage_Info()
        {
            InitializeComponent();
            SettingsManager.Instance.LanguageChanged += UpdateLanguage;
        }
        private void UpdateLanguage()
        {
            // The message depends on whether the PDF exists at the time of the call.
            InfoTextBlock.Text = File.Exists(InfoDocumentPath) ? LocalizationResource.Info_Browser : LocalizationResource.Info_Loss;
            Title.Text = LocalizationResource.Reference;

        }
        // Метод загрузки PDF-документа и перехода по страницам
        private void LoadPDF(string filePath)
        {
            if (File.Exists(filePath))
            {
                if (CheckAdobeReaderInstalled())
                {
                    // GetFullPath produces the absolute path that the Uri constructor needs for a
                    // local file.
                    Uri pdfUri = new Uri(Path.GetFullPath(filePath));
                    pdfWebViewer.Navigate(pdfUri);
                }
                else
                {
                    pdfWebViewer.Visibility = System.Windows.Visibility.Hidden;
                    // UseShellExecute must be true to open a document, rather than an executable,
                    // with its associated application.
                    Process.Start(new ProcessStartInfo(filePath) { UseShellExecute = true });
                }
            }
            else
            {
                InfoTextBlock.Text = LocalizationResource.Info_Loss;
                pdfWebViewer.Visibility = System.Windows.Visibility.Hidden;
            }
        }
        public bool CheckAdobeReaderInstalled()
        {
            // Looks for HKLM\Software\Adobe and falls back to Software\Policies\Adobe. It returns
            // true only if the key found has an "Acrobat Reader" subkey.
            Microsoft.Win32.RegistryKey softwareKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Software");
            Microsoft.Win32.RegistryKey adobeKey = softwareKey.OpenSubKey("Adobe");
            if (adobeKey == null)
            {
                // Check for "Policies" key
                Microsoft.Win32.RegistryKey policiesKey = softwareKey.OpenSubKey("Policies");
                if (policiesKey == null)
                {
                    return false;
                }
                adobeKey = policiesKey.OpenSubKey("Adobe");

            }

            if (adobeKey != null)
            {
                Microsoft.Win32.RegistryKey readerKey = adobeKey.OpenSubKey("Acrobat Reader");
                if (readerKey != null)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                // Handle the case when neither "Adobe" nor "Policies" key is found
                return false;
            }
        }

        // Метод обработки события загрузки страницы
        private void Page_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // Visibility is reset on every load because LoadPDF may have hidden the viewer on an
            // earlier visit.
            pdfWebViewer.Visibility = System.Windows.Visibility.Visible;
            UpdateLanguage();
            LoadPDF(InfoDocumentPath);
        }
    }
}
