/*
 * Sets up the main window, whose menu switches a single frame between pages kept in the shared
 * SettingsManager.Instance.PageList. The constructor registers the home page and four more pages
 * in that list, shows the home page, wires the menu and USB events, and starts the tutorial if it
 * hasn't been completed. Each Open…Page handler reuses the page of its type from the list,
 * creating and adding one only when none is there, then moves the menu highlight. USB connect and
 * disconnect events are posted to the UI dispatcher, where they refresh the device page and the
 * palettes camera image.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using ThermoAppDekstop.Pages;
using ThermoAppDekstop.Pages.Profile;
using ThermoAppDekstop.Pages.Settings;
using ThermoAppDekstop.Services;
using ThermoAppDekstop.Pages.Settings.SettingsPages;
using ThermoAppDekstop.Pages.Device;
using ThermoAppDekstop.Panels.MainMenu;
using System.Windows.Media.Animation;

namespace ThermoAppDekstop
{
    /// <summary>
    /// Логика взаимодействия для MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// The same object is also the first entry added to PageList, so OpenHomePage finds and
        /// reuses it rather than building a second home page.
        /// </summary>
        public UPage_Home HomePage;

        /// <summary>
        /// Assigned only when the tutorial flag is false, so it stays null on later runs.
        /// </summary>
        TTutorialService TutorialServise;

        public MainWindow()
        {
            InitializeComponent();
            // Clears all menu highlights and then marks Home, matching the page the frame is about
            // to show.
            MainMenu.MakeAllButtonsUnselected();
            MainMenu.Button_Home.MakeButtonSelected();
            HomePage = new UPage_Home();
            SettingsManager.Instance.PageList.Add(HomePage);

            // Pages must be in PageList before MakeClicks hooks the USB events, because those
            // handlers look up the device and palettes pages there by type.
            CreatePages();
            MainFrame.Navigate(HomePage);
            MakeClicks();
           
            // The tutorial service gets this window and starts only while the saved settings say
            // the tutorial is unfinished.
            if (!SettingsManager.Instance.settings.IsTutorialComplete)
            {
                TutorialServise = new TTutorialService(this);
                TutorialServise.StartTutorial();
            }

            // App.OnStart runs only after every page, handler and the tutorial are set up;
            // Window_Closed pairs it with App.OnSleep.
            App.OnStart();

        }


        /// <summary>
        /// Adds one instance each of the settings, palettes, device and info pages. Home is added
        /// in the constructor, and the authorization and gallery pages are created on first open by
        /// their handlers.
        /// </summary>
        public void CreatePages()
        {
            SettingsManager.Instance.PageList.Add(new UPage_Settings());

            SettingsManager.Instance.PageList.Add(new UPage_Palettes());
            SettingsManager.Instance.PageList.Add(new UPage_Device());
            SettingsManager.Instance.PageList.Add(new ThermoAppDekstop.Pages.Info.UPage_Info());
        }
        
        //Функции всех кликов
        private void MakeClicks()
        {
            // Each menu entry is a user control; the handler goes on its inner ButtonInUC. Calling
            // MakeClicks twice would subscribe every handler twice.
            MainMenu.Button_Home.ButtonInUC.Click += OpenHomePage;
            MainMenu.Button_Settings.ButtonInUC.Click += OpenSettingsPage;
            MainMenu.Button_Palettes.ButtonInUC.Click += OpenPalettesPage;
            MainMenu.Button_Device.ButtonInUC.Click += OpenDevicePage;
            MainMenu.Button_Shop.ButtonInUC.Click += OpenShopPage;
            MainMenu.Button_Info.ButtonInUC.Click += OpenInfoPage;
            MainMenu.Button_Support.ButtonInUC.Click += OpenSupportPage;
            
            App.uSBCaptureService.OnConnect += USBConnected;
            App.uSBCaptureService.OnDisconnect += USBDisconnected;
        }

        public void USBConnected()
        {
            if(Application.Current!= null)
            {
                 // BeginInvoke queues the work at background priority and returns at once, so the
                 // page update runs on the UI thread whichever thread raised the event. It is
                 // skipped when there is no current Application object.
                 Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                {
                    (SettingsManager.Instance.PageList.Find(x => x is UPage_Device) as UPage_Device).UpdatePage();
                }));
            }
        }

        public void USBDisconnected()
        {
            if (Application.Current != null)
            {
                // Besides refreshing the device page, this replaces the palettes page camera image
                // with Resources\Test\Transparent.png from the application base directory.
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                {
                    (SettingsManager.Instance.PageList.Find(x => x is UPage_Device) as UPage_Device).UpdatePage();
                    (SettingsManager.Instance.PageList.Find(x => x is UPage_Palettes) as UPage_Palettes).ImageForCamera.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + "\\Resources\\Test\\Transparent.png"));
                }));
            }
        }

        /// <summary>
        /// The authorization page has no menu button, so every highlight is cleared and none is
        /// set.
        /// </summary>
        public void OpenAuthorizationPage(object sender, EventArgs e)
        {
            var page = (UPage_Authorization)SettingsManager.Instance.PageList.Find(x => x is UPage_Authorization);
            if (page == null)
            {
                page = new UPage_Authorization();
                SettingsManager.Instance.PageList.Add(page);
            }
            MainMenu.MakeAllButtonsUnselected();
            MainFrame.Navigate(page);
        }

        public void OpenHomePage(object sender, EventArgs e)
        {
            UPage_Home page = (UPage_Home)SettingsManager.Instance.PageList.Find(x => x is UPage_Home);
            if (page == null)
            {
                page = new UPage_Home();
                SettingsManager.Instance.PageList.Add(page);
            }
            MainMenu.MakeAllButtonsUnselected();
            MainFrame.Navigate(page);
            MainMenu.Button_Home.MakeButtonSelected();
        }

        /// <summary>
        /// Like the authorization page, the gallery has no menu entry and leaves the menu with
        /// nothing highlighted.
        /// </summary>
        public void OpenGaleryPage(object sender, EventArgs e)
        {
            var page = (UPage_Galery)SettingsManager.Instance.PageList.Find(x => x is UPage_Galery);
            if (page == null)
            {
                page = new UPage_Galery();
                SettingsManager.Instance.PageList.Add(page);
            }
            MainMenu.MakeAllButtonsUnselected();
            MainFrame.Navigate(page);
        }

        public void OpenSettingsPage(object sender, EventArgs e)
        {
            var page = (UPage_Settings)SettingsManager.Instance.PageList.Find(x => x is UPage_Settings);
            if (page == null)
            {
                page = new UPage_Settings();
                SettingsManager.Instance.PageList.Add(page);
            }
            MainMenu.MakeAllButtonsUnselected();
            MainFrame.Navigate(page);
            MainMenu.Button_Settings.MakeButtonSelected();
        }

        public void OpenPalettesPage(object sender, EventArgs e)
        {
            var page = (UPage_Palettes)SettingsManager.Instance.PageList.Find(x => x is UPage_Palettes);
            if (page == null)
            {
                page = new UPage_Palettes();
                SettingsManager.Instance.PageList.Add(page);
            }
            MainMenu.MakeAllButtonsUnselected();
            MainFrame.Navigate(page);
            MainMenu.Button_Palettes.MakeButtonSelected();
        }
        public void OpenDevicePage(object sender, EventArgs e)
        {
            var page = (UPage_Device)SettingsManager.Instance.PageList.Find(x => x is UPage_Device);
            if (page == null)
            {
                page = new UPage_Device();
                SettingsManager.Instance.PageList.Add(page);
            }
            MainMenu.MakeAllButtonsUnselected();
            MainFrame.Navigate(page);
            MainMenu.Button_Device.MakeButtonSelected();
        }
        public void OpenInfoPage(object sender, EventArgs e)
        {
            var page = (ThermoAppDekstop.Pages.Info.UPage_Info)SettingsManager.Instance.PageList.Find(x => x is ThermoAppDekstop.Pages.Info.UPage_Info);
            if (page == null)
            {
                page = new ThermoAppDekstop.Pages.Info.UPage_Info();
                SettingsManager.Instance.PageList.Add(page);
            }
            MainMenu.MakeAllButtonsUnselected();
            MainFrame.Navigate(page);
            MainMenu.Button_Info.MakeButtonSelected();
        }

        public void OpenShopPage(object sender, EventArgs e)
        {
            // UseShellExecute must be true for the shell to open a web address in the default
            // browser; without it, Process.Start treats the address as an executable name.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://vendor.example/") { UseShellExecute = true });
        }

        /// <summary>
        /// Calls App.OnSleep when the window has closed.
        /// </summary>
        public void Window_Closed(object sender, EventArgs e)
        {
            App.OnSleep();
        }

        public void OpenSupportPage(object sender, EventArgs e)
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://vendor.example/servisnyj-centr") { UseShellExecute = true });
        }

        /// <summary>
        /// Passing null toggles the menu, true shows it and false hides it. The toggle reads
        /// MainMenuGridColumn's width but animates MainMenu's width. For example, with the column
        /// at 180, Show becomes false and the menu shrinks from its current width to 0 over half a
        /// second.
        /// </summary>
        public void ShowHideMainMenu(bool? Show = null)
        {
            if(Show == null)
            {
                if (MainMenuGridColumn.ActualWidth != 0)
                {
                    Show = false;
                }
                else
                {
                    Show = true;
                }
            }

            if (Show == false)
            {
                DoubleAnimation animation = new DoubleAnimation
                {
                    From = MainMenu.ActualWidth,
                    To = 0,
                    Duration = TimeSpan.FromSeconds(0.5)
                };
                // Starting From at the current ActualWidth lets a reversal during a running
                // animation continue from where the menu is now, not jump. The finished animation
                // keeps holding the width.
                MainMenu.BeginAnimation(WidthProperty, animation);
            }
            else
            {
                DoubleAnimation animation = new DoubleAnimation
                {
                    From = MainMenu.ActualWidth,
                    To = 180,
                    Duration = TimeSpan.FromSeconds(0.5)
                };
                // 180 is the fixed open width; the menu returns to it whatever width it had before
                // it was hidden.
                MainMenu.BeginAnimation(WidthProperty, animation);
            }
        }
    }
}
