/*
 * A user control whose code only loads its XAML layout; any behaviour comes from the markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace ThermoAppDekstop.Panels.Settings
{
    /// <summary>
    /// Логика взаимодействия для UForm_SettingsButtonBack.xaml
    /// </summary>
    public partial class UForm_SettingsButtonBack : UserControl
    {
        public UForm_SettingsButtonBack()
        {
            InitializeComponent();
        }
    }
}
