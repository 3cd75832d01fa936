/*
 * A WPF user control for a step-by-step tutorial overlay. It shows either a start panel with begin
 * and skip buttons or a general grid with next and back buttons, and hands every navigation click
 * to the shared tutorial service. Before the stage moves forward or back, the handlers set up the
 * UI that stage expects: they open or close the main menu through the main window and show or hide
 * the parameter panel on the home page found in the settings manager's page list.
 */
using System.Windows;
using System.Windows.Controls;
using ThermoAppDekstop.Pages;
using ThermoAppDekstop.Resources;
using ThermoAppDekstop.Services;

namespace ThermoAppDekstop.Panels.Tutorial
{
    /// <summary>
    /// Логика взаимодействия для UForm_TutorialWindow.xaml
    /// </summary>
    public partial class UForm_TutorialWindow : UserControl
    {
        /// <summary>
        /// Set in the constructor; it holds the current stage and moves it with SetNextStage,
        /// SetBackStage and EndTutorial.
        /// </summary>
        private TTutorialService TutorialService;

        /// <summary>
        /// Switches between the two layouts and resizes the bottom row: 165 in start mode, 100 in
        /// general mode.
        /// </summary>
        public bool StartMode { get => startMode; set
            {
                startMode = value;
                if (value)
                {
                    Panel_StartMode.Visibility = Visibility.Visible;
                    Grid_GeneralMode.Visibility = Visibility.Hidden;
                    RowDefinition_Bottom.Height = new GridLength(165);
                }
                else
                {
                    Panel_StartMode.Visibility = Visibility.Hidden;
                    Grid_GeneralMode.Visibility = Visibility.Visible;
                    RowDefinition_Bottom.Height = new GridLength(100);
                }
            } }


        /// <summary>
        /// Backing field; assigning it directly skips the visibility and row-height changes made by
        /// the property setter.
        /// </summary>
        public bool startMode = true;
        public UForm_TutorialWindow(TTutorialService TutorialService)
        {
            InitializeComponent();

            // Must come after InitializeComponent, because the setter uses named XAML elements.
            StartMode = true;
            this.TutorialService = TutorialService;

            MakeEvents();
            UpdateLanguage();
        }

        public void MakeEvents()
        {
            // The close and skip buttons share one handler, so either one ends the tutorial at
            // once.
            Button_ClotheTutorial.ButtonInUC.Click += Button_ClotheTutorial_Click;
            Button_SkipTutorial.ButtonInUC.Click += Button_ClotheTutorial_Click;
            // Begin reuses the Next handler; at StartStage that handler leaves start mode and
            // opens the main menu.
            Button_BeginTutorial.ButtonInUC.Click += Button_NextStage_Click;

            Button_NextStage.ButtonInUC.Click += Button_NextStage_Click;
            Button_BackStage.ButtonInUC.Click += Button_BackStage_Click;
        }

        private void Button_ClotheTutorial_Click(object sender, RoutedEventArgs e)
        {
            TutorialService.EndTutorial();
        }

        /// <summary>
        /// Runs the side effects for the current stage, then advances. Stage_Parametrs acts as the
        /// final stage: it hides the parameter panel and ends the tutorial instead of advancing.
        /// </summary>
        private void Button_NextStage_Click(object sender, RoutedEventArgs e)
        {
            if (TutorialService.TutorialStage == TTutorialService.ETutorialStage.Stage_Parametrs)
            {
                var HomePage = (UPage_Home)SettingsManager.Instance.PageList.Find(x => x is UPage_Home);
                HomePage.Parametrs.RectangleParametrs.IsParametrsVisible = false;
                HomePage.Parametrs.ShowHideParametrs(false);
                TutorialService.EndTutorial();
            }
            else if (TutorialService.TutorialStage == TTutorialService.ETutorialStage.StartStage)
            {
                StartMode = false;
                var mainWindow = System.Windows.Application.Current.MainWindow as MainWindow;
                mainWindow.ShowHideMainMenu(true);
            }
            else if (TutorialService.TutorialStage == TTutorialService.ETutorialStage.Stage_MainMenuButton_Support)
            {
                var mainWindow = System.Windows.Application.Current.MainWindow as MainWindow; 
                mainWindow.ShowHideMainMenu(false);
            }

            else if (TutorialService.TutorialStage == TTutorialService.ETutorialStage.Stage_CameraFrame)
            {
                var HomePage = (UPage_Home)SettingsManager.Instance.PageList.Find(x => x is UPage_Home);
                HomePage.Parametrs.RectangleParametrs.IsParametrsVisible = true;
                HomePage.Parametrs.ShowHideParametrs(true);
            }

            // Stops here so the stage is not advanced after the tutorial has already ended.
            if (TutorialService.TutorialStage == TTutorialService.ETutorialStage.Stage_Parametrs)
            {
                return;
            }

            TutorialService.SetNextStage();
            // When the new stage is Stage_Parametrs, the next click finishes the tutorial, so the
            // button's label changes to match.
            if (TutorialService.TutorialStage == TTutorialService.ETutorialStage.Stage_Parametrs)
            {
                Button_NextStage.ButtonLabel = LocalizationResource.Finish;
            }


        }

        private void Button_BackStage_Click(object sender, RoutedEventArgs e)
        {
            // The back branches test the stage being returned to (current minus one), which relies
            // on the enum values being consecutive in tutorial order.
            if ((int)TutorialService.TutorialStage - 1 == (int)TTutorialService.ETutorialStage.StartStage)
            {
                StartMode = true;
            }

            else if ((int)TutorialService.TutorialStage - 1 == (int)TTutorialService.ETutorialStage.Stage_MainMenuButton_Support)
            {
                var mainWindow = System.Windows.Application.Current.MainWindow as MainWindow;
                mainWindow.ShowHideMainMenu(true);
            }
            else if ((int)TutorialService.TutorialStage - 1 == (int)TTutorialService.ETutorialStage.Stage_CameraFrame)
            {
                var HomePage = (UPage_Home)SettingsManager.Instance.PageList.Find(x => x is UPage_Home);
                HomePage.Parametrs.RectangleParametrs.IsParametrsVisible = false;
                HomePage.Parametrs.ShowHideParametrs(false);
                // Going back to the camera frame stage hides the parameter panel and restores the
                // Next label, undoing the Finish label set while advancing.
                Button_NextStage.ButtonLabel = LocalizationResource.Next;
            }
            else if ((int)TutorialService.TutorialStage - 1 == (int)TTutorialService.ETutorialStage.Stage_Parametrs)
            {
                var HomePage = (UPage_Home)SettingsManager.Instance.PageList.Find(x => x is UPage_Home);
                HomePage.Parametrs.RectangleParametrs.IsParametrsVisible = true;
                HomePage.Parametrs.ShowHideParametrs(true);
            }
            // The stage is stepped back only after the UI for the target stage has been prepared.
            TutorialService.SetBackStage();
        }

        /// <summary>
        /// Called once from the constructor, so these texts follow the language that is active when
        /// the control is created.
        /// </summary>
        private void UpdateLanguage()
        {
            TextBlock_Name.Text = LocalizationResource.StartStage_Name;
            TextBlock_GeneralInfo.Text = LocalizationResource.StartStage_GeneralInfo;

            Button_BeginTutorial.ButtonLabel = LocalizationResource.Go_through_the_tutorial;
            Button_SkipTutorial.ButtonLabel = LocalizationResource.Skip;
            Button_NextStage.ButtonLabel = LocalizationResource.Next;
            Button_BackStage.ButtonLabel = LocalizationResource.Back;
        }

    }
}
