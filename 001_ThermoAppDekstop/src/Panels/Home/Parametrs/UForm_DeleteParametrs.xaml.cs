/*
 * Lets the user pick one instrument placed on a frame from a list box and delete it, or delete
 * every instrument at once. ElementsOnFrame must be assigned from outside before the list box or
 * buttons are used, and deletions remove each instrument from both that list and its Canvas so the
 * two stay in step. The list box selection is copied onto the instruments' IsSelected flags, and
 * the single-delete handler uses that flag to find its target. Visibility is switched either by
 * IsParametrsVisible, which also registers the form with the enclosing UForm_Parametrs, or by
 * ShowHide, which does not.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ThermoAppDekstop.Panels.Home.InstrumentsOnFrame;
using ThermoAppDekstop.Panels.UsualElements;
using ThermoAppDekstop.Resources;
using ThermoAppDekstop.Services;

namespace ThermoAppDekstop.Panels.Home.Parametrs
{
    public partial class UForm_DeleteParametrs : UserControl, IParametrsForm
    {
        /// <summary>
        /// Backing field shared by the IsParametrsVisible setter and ShowHide, so both report the
        /// same state.
        /// </summary>
        bool isParametrsVisible;

        public bool IsParametrsVisible
        {
            get { return isParametrsVisible; }
            // Assumes this control sits directly in a Grid whose parent is a UForm_Parametrs; if
            // not, a cast yields null and the assignment throws. Hidden keeps the form's layout
            // space reserved.
            set
            {
                isParametrsVisible = value;

                if (isParametrsVisible)
                {
                    Visibility = Visibility.Visible;
                    ((Parent as Grid).Parent as UForm_Parametrs).SelectedParametrForm = this;
                }
                else
                {
                    Visibility = Visibility.Hidden;
                    ((Parent as Grid).Parent as UForm_Parametrs).SelectedParametrForm = null;
                }

                IsEnabled = value;
            }
        }

        /// <summary>
        /// Not created here; it stays null until a caller assigns the shared list of instruments on
        /// the frame.
        /// </summary>
        public List<IInstrumentOnFrame> ElementsOnFrame;

        public UForm_DeleteParametrs()
        {
            InitializeComponent();

            UpdateLanguage();
            SettingsManager.Instance.LanguageChanged += UpdateLanguage;

            Button_DeleteElement.ButtonInUC.Click += Button_DeleteElement_Click;
            Button_DeleteAllElements.ButtonInUC.Click += Button_DeleteAllElements_Click;
        }

        private void UpdateLanguage()
        {
            DeleteMode.Text = LocalizationResource.Delete_mode + ":";
            Label_SelectedItem.Content = LocalizationResource.Select_item_delete + ":";
            Button_DeleteElement.ButtonLabel = LocalizationResource.Delete_element;
            Button_DeleteAllElements.ButtonLabel = LocalizationResource.Delete_All_Elements;
        }

        public void SetParametrs(IInstrumentOnFrame InstrumentOnFrame) { }

        private void ListBox_ElementsOnFrame_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListBox listBox = sender as ListBox;

            // Clears every flag first so at most one instrument is marked selected after the
            // change.
            foreach (IInstrumentOnFrame IOF in ElementsOnFrame)
            {
                IOF.IsSelected = false;
            }

            // The items are instrument names compared as object references, so this matches only
            // when the list box item is the same string instance that InstrumentName returns; with
            // duplicate instances Find takes the first.
            if (listBox.SelectedItem != null) { ElementsOnFrame.Find(x => (object)x.InstrumentName == listBox.SelectedItem).IsSelected = true; }
        }

        private void Button_DeleteElement_Click(object sender, RoutedEventArgs e)
        {
            if (ElementsOnFrame.Count == 0) { return; }

            var SelectedInstrumentOnFrame = ElementsOnFrame.Find(x => x.IsSelected == true);

            if (SelectedInstrumentOnFrame is null) { return; }

            // Assumes every instrument is a UserControl placed directly on a Canvas.
            UserControl tmp = (UserControl)SelectedInstrumentOnFrame;
            ElementsOnFrame.Remove(SelectedInstrumentOnFrame);
            ((tmp.Parent as Canvas).Children).Remove(tmp);

            // Rebinds to a fresh projection of the shrunken list so the list box drops the deleted
            // name.
            ListBox_ElementsOnFrame.ItemsSource = ElementsOnFrame.Select(x => x.InstrumentName);

            if (ListBox_ElementsOnFrame.Items.Count != 0)
            {
                // Selecting index 0 raises SelectionChanged, which marks that instrument selected,
                // so the next click deletes it.
                ListBox_ElementsOnFrame.SelectedIndex = 0;
            }
        }

        private void Button_DeleteAllElements_Click(object sender, RoutedEventArgs e)
        {
            if (ElementsOnFrame.Count == 0) { return; }

            // The canvas is taken from the first instrument, so all instruments are assumed to
            // share that canvas.
            UserControl tmp = (UserControl)ElementsOnFrame[0];
            Canvas canvas = tmp.Parent as Canvas;

            ElementsOnFrame.Clear();

            // Walks backwards so RemoveAt does not shift the indexes still to be visited; it
            // removes any IInstrumentOnFrame child, not just those that were in the list.
            for (int i = (canvas.Children).Count - 1; i >= 0; i--)
            {
                if ((canvas.Children)[i] is IInstrumentOnFrame) { (canvas.Children).RemoveAt(i); }
            }            

            // The list is now empty, so the list box is emptied and the selection branch below is
            // skipped.
            ListBox_ElementsOnFrame.ItemsSource = ElementsOnFrame.Select(x => x.InstrumentName);

            if (ListBox_ElementsOnFrame.Items.Count != 0)
            {
                ListBox_ElementsOnFrame.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// A null argument toggles the current state; unlike the property setter,
        /// SelectedParametrForm is left untouched.
        /// </summary>
        public void ShowHide(bool? Show = null)
        {
            if (Show == null)
            {
                Show = !isParametrsVisible;
            }

            if (Show == true)
            {
                isParametrsVisible = true;
                Visibility = Visibility.Visible;
                IsEnabled = true;
            }
            else
            {
                isParametrsVisible = false;
                Visibility = Visibility.Hidden;
                IsEnabled = false;
            }
        }
    }
}
