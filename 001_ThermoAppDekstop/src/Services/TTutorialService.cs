/*
 * Drives the step-by-step tutorial overlay on the main window. StartTutorial dims the main menu,
 * footer, instrument menu and camera frame, adds a UForm_TutorialWindow to MainGrid, and sets the
 * stage to StartStage. SetNextStage and SetBackStage then move the stage by one, load the stage's
 * title and text from LocalizationResource, and highlight the matching control through
 * MakeElementSelected. EndTutorial clears every flag, removes the overlay and records in settings
 * that the tutorial is complete. StartTutorial must run before the stage methods, since they write
 * to TutorialWindow.
 */
using System.Collections.Generic;
using System.Text;
using System.Windows.Controls;
using ThermoAppDekstop.Panels.Tutorial;
using ThermoAppDekstop.Resources;

namespace ThermoAppDekstop.Services
{
    public class TTutorialService
    {
        /// <summary>
        /// The current step. Stepping adds or subtracts one on the enum's integer value, so the
        /// tutorial follows the declaration order of ETutorialStage.
        /// </summary>
        public ETutorialStage TutorialStage;

        /// <summary>
        /// The window whose menu, footer and home page controls every method here reaches into.
        /// </summary>
        private MainWindow MainWindowPage;
        /// <summary>
        /// Created in StartTutorial; it is null before that.
        /// </summary>
        private UForm_TutorialWindow TutorialWindow;

        

        /// <summary>
        /// Only stores the window; nothing is dimmed or added until StartTutorial.
        /// </summary>
        public TTutorialService(MainWindow MainWindowPage) => this.MainWindowPage = MainWindowPage;

        /// <summary>
        /// Parametrs is only unselected here; this service never sets its DarkenMode.
        /// </summary>
        public void MakeAllElementsDark()
        {
            MainWindowPage.MainMenu.DarkenMode = true;
            MainWindowPage.MainMenu.SelectedForTutorial = false;

            MainWindowPage.Footer.DarkenMode = true;
            MainWindowPage.Footer.SelectedForTutorial = false;

            MainWindowPage.HomePage.InstrumentMenu.DarkenMode = true;
            MainWindowPage.HomePage.InstrumentMenu.SelectedForTutorial = false;

            MainWindowPage.HomePage.CameraFrame.DarkenMode = true;
            MainWindowPage.HomePage.CameraFrame.SelectedForTutorial = false;

            MainWindowPage.HomePage.Parametrs.SelectedForTutorial = false;
        }

        /// <summary>
        /// Same controls as MakeAllElementsDark, with dimming turned off; EndTutorial uses it to
        /// restore the window.
        /// </summary>
        public void MakeAllElementsDarklessAndUnselected()
        {
            MainWindowPage.MainMenu.DarkenMode = false;
            MainWindowPage.MainMenu.SelectedForTutorial = false;

            MainWindowPage.Footer.DarkenMode = false;
            MainWindowPage.Footer.SelectedForTutorial = false;

            MainWindowPage.HomePage.InstrumentMenu.DarkenMode = false;
            MainWindowPage.HomePage.InstrumentMenu.SelectedForTutorial = false;

            MainWindowPage.HomePage.CameraFrame.DarkenMode = false;
            MainWindowPage.HomePage.CameraFrame.SelectedForTutorial = false;

            MainWindowPage.HomePage.Parametrs.SelectedForTutorial = false;
        }

        public void StartTutorial()
        {
            MakeAllElementsDark();

            TutorialWindow = new UForm_TutorialWindow(this);

            MainWindowPage.MainGrid.Children.Add(TutorialWindow);

            // The stage is set after the overlay is added. No text is loaded and nothing is
            // highlighted for StartStage here.
            TutorialStage = ETutorialStage.StartStage;
        }

        public void EndTutorial() 
        {
            MakeAllElementsDarklessAndUnselected();

            // TutorialStage is left as it was; a later StartTutorial resets it to StartStage and
            // creates a new window.
            MainWindowPage.MainGrid.Children.Remove(TutorialWindow);

            // Completion is written to settings only here, not when the stages run out.
            SettingsManager.Instance.settings.IsTutorialComplete = true;
        }


        public void SetNextStage()
        {
            // Example: from StartStage this moves to Stage_MainMenu and reads the keys
            // "Stage_MainMenu_Name" and "Stage_MainMenu_GeneralInfo". ResourceManager.GetString
            // returns null for a key it lacks, which leaves the text empty.
            TutorialStage += 1;

            TutorialWindow.TextBlock_Name.Text = LocalizationResource.ResourceManager.GetString(TutorialStage.ToString() + "_Name");
            TutorialWindow.TextBlock_GeneralInfo.Text = LocalizationResource.ResourceManager.GetString(TutorialStage.ToString() + "_GeneralInfo");

            MakeElementSelected();
        }

        public void SetBackStage()
        {
            // Mirror of SetNextStage, one step back. From Stage_MainMenu it returns to StartStage,
            // which has no highlight case below.
            TutorialStage -= 1;


            TutorialWindow.TextBlock_Name.Text = LocalizationResource.ResourceManager.GetString(TutorialStage.ToString() + "_Name");
            TutorialWindow.TextBlock_GeneralInfo.Text = LocalizationResource.ResourceManager.GetString(TutorialStage.ToString() + "_GeneralInfo");

            MakeElementSelected();
        }

        public void MakeElementSelected()
        { 
            // Everything is dimmed first, so the previous stage's highlight is cleared before one
            // control is lifted.
            MakeAllElementsDark();

            // StartStage and None match no case, so everything stays dim and nothing is selected.
            switch (TutorialStage)
            {
                case ETutorialStage.Stage_MainMenu:
                    MainWindowPage.MainMenu.DarkenMode = false;
                    MainWindowPage.MainMenu.SelectedForTutorial = true;
                    break;

                case ETutorialStage.Stage_MainMenuButton_Home:
                    // Button stages change only the button's flags; the menu around it keeps the
                    // DarkenMode set by MakeAllElementsDark.
                    MainWindowPage.MainMenu.Button_Home.DarkenMode = false;
                    MainWindowPage.MainMenu.Button_Home.SelectedForTutorial = true;
                    break;

                case ETutorialStage.Stage_MainMenuButton_Settings:
                    MainWindowPage.MainMenu.Button_Settings.DarkenMode = false;
                    MainWindowPage.MainMenu.Button_Settings.SelectedForTutorial = true;
                    break;

                case ETutorialStage.Stage_MainMenuButton_Palettes:
                    MainWindowPage.MainMenu.Button_Palettes.DarkenMode = false;
                    MainWindowPage.MainMenu.Button_Palettes.SelectedForTutorial = true;
                    break;

                case ETutorialStage.Stage_MainMenuButton_Device:
                    MainWindowPage.MainMenu.Button_Device.DarkenMode = false;
                    MainWindowPage.MainMenu.Button_Device.SelectedForTutorial = true;
                    break;

                case ETutorialStage.Stage_MainMenuButton_Shop:
                    MainWindowPage.MainMenu.Button_Shop.DarkenMode = false;
                    MainWindowPage.MainMenu.Button_Shop.SelectedForTutorial = true;
                    break;

                case ETutorialStage.Stage_MainMenuButton_Info: 
                    MainWindowPage.MainMenu.Button_Info.DarkenMode = false;
                    MainWindowPage.MainMenu.Button_Info.SelectedForTutorial = true;
                    break;

                case ETutorialStage.Stage_MainMenuButton_Support:
                    MainWindowPage.MainMenu.Button_Support.DarkenMode = false;
                    MainWindowPage.MainMenu.Button_Support.SelectedForTutorial = true;
                    break;

                case ETutorialStage.Stage_InstrumentMenu: 
                    // Instrument stages reach their controls through MainWindowPage.HomePage
                    // rather than the main menu.
                    MainWindowPage.HomePage.InstrumentMenu.DarkenMode = false;
                    MainWindowPage.HomePage.InstrumentMenu.SelectedForTutorial = true;
                    break;

                case ETutorialStage.Stage_InstrumentButton_MainMenu:
                    MainWindowPage.HomePage.InstrumentMenu.Button_MainMenu.DarkenMode = false;
                    MainWindowPage.HomePage.InstrumentMenu.Button_MainMenu.SelectedForTutorial = true;
                    break;

                case ETutorialStage.Stage_InstrumentButton_Rectangle:
                    MainWindowPage.HomePage.InstrumentMenu.Button_Rectangle.DarkenMode = false;
                    MainWindowPage.HomePage.InstrumentMenu.Button_Rectangle.SelectedForTutorial = true;
                    break;

                case ETutorialStage.Stage_InstrumentButton_Line:
                    MainWindowPage.HomePage.InstrumentMenu.Button_Line.DarkenMode = false;
                    MainWindowPage.HomePage.InstrumentMenu.Button_Line.SelectedForTutorial = true;
                    break;

                case ETutorialStage.Stage_InstrumentButton_Circle:
                    MainWindowPage.HomePage.InstrumentMenu.Button_Circle.DarkenMode = false;
                    MainWindowPage.HomePage.InstrumentMenu.Button_Circle.SelectedForTutorial = true;
                    break;

                case ETutorialStage.Stage_InstrumentButton_Point:
                    MainWindowPage.HomePage.InstrumentMenu.Button_Point.DarkenMode = false;
                    MainWindowPage.HomePage.InstrumentMenu.Button_Point.SelectedForTutorial = true;
                    break;

                case ETutorialStage.Stage_InstrumentButton_Bin:
                    MainWindowPage.HomePage.InstrumentMenu.Button_Bin.DarkenMode = false;
                    MainWindowPage.HomePage.InstrumentMenu.Button_Bin.SelectedForTutorial = true;
                    break;

                case ETutorialStage.Stage_InstrumentButton_PaletteScale:
                    MainWindowPage.HomePage.InstrumentMenu.Button_PaletteScale.DarkenMode = false;
                    MainWindowPage.HomePage.InstrumentMenu.Button_PaletteScale.SelectedForTutorial = true;
                    break;

                case ETutorialStage.Stage_InstrumentButton_Palettes:
                    MainWindowPage.HomePage.InstrumentMenu.Button_Palettes.DarkenMode = false;
                    MainWindowPage.HomePage.InstrumentMenu.Button_Palettes.SelectedForTutorial = true;
                    break;

                case ETutorialStage.Stage_InstrumentButton_TempUnderCursor:
                    MainWindowPage.HomePage.InstrumentMenu.Button_TempUnderCursor.DarkenMode = false;
                    MainWindowPage.HomePage.InstrumentMenu.Button_TempUnderCursor.SelectedForTutorial = true;
                    break;

                case ETutorialStage.Stage_InstrumentButton_Brightness:
                    MainWindowPage.HomePage.InstrumentMenu.Button_Brightness.DarkenMode = false;
                    MainWindowPage.HomePage.InstrumentMenu.Button_Brightness.SelectedForTutorial = true;
                    break;

                case ETutorialStage.Stage_InstrumentButton_PhotoMode:
                    MainWindowPage.HomePage.InstrumentMenu.Button_Photo.DarkenMode = false;
                    MainWindowPage.HomePage.InstrumentMenu.Button_Photo.SelectedForTutorial = true;
                    break;

                case ETutorialStage.Stage_InstrumentButton_VideoMode:
                    MainWindowPage.HomePage.InstrumentMenu.Button_Video.DarkenMode = false;
                    MainWindowPage.HomePage.InstrumentMenu.Button_Video.SelectedForTutorial = true;
                    break;

                case ETutorialStage.Stage_CameraFrame:
                    MainWindowPage.HomePage.CameraFrame.DarkenMode = false;
                    MainWindowPage.HomePage.CameraFrame.SelectedForTutorial = true;
                    break;

                case ETutorialStage.Stage_Parametrs:
                    // Parametrs is only marked selected; unlike the other stages, no DarkenMode is
                    // cleared.
                    MainWindowPage.HomePage.Parametrs.SelectedForTutorial = true;
                    break;

            }
        }


        /// <summary>
        /// Declaration order is the tutorial sequence, and each name forms localization keys with
        /// "_Name" and "_GeneralInfo". Reordering therefore changes the steps, and renaming needs
        /// matching resources.
        /// </summary>
        public enum ETutorialStage
        { 
            /// <summary>
            /// Value 0, the default before StartTutorial sets a stage.
            /// </summary>
            None,

            StartStage, // Предстартовый

            Stage_MainMenu,

            Stage_MainMenuButton_Home,

            Stage_MainMenuButton_Settings,

            Stage_MainMenuButton_Palettes,

            Stage_MainMenuButton_Device,

            Stage_MainMenuButton_Shop,

            Stage_MainMenuButton_Info,

            Stage_MainMenuButton_Support,

            Stage_InstrumentMenu,

            Stage_InstrumentButton_MainMenu,

            Stage_InstrumentButton_Rectangle,

            Stage_InstrumentButton_Line,

            Stage_InstrumentButton_Circle,

            Stage_InstrumentButton_Point,

            Stage_InstrumentButton_Bin,

            Stage_InstrumentButton_PaletteScale,

            Stage_InstrumentButton_Palettes,

            Stage_InstrumentButton_TempUnderCursor,

            Stage_InstrumentButton_Brightness,

            Stage_InstrumentButton_PhotoMode,

            Stage_InstrumentButton_VideoMode,

            Stage_CameraFrame,

            /// <summary>
            /// The last step; nothing in this class ends the tutorial on reaching it, since
            /// EndTutorial is a separate call.
            /// </summary>
            Stage_Parametrs
        
        }
    }
}
