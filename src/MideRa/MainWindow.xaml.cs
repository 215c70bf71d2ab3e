using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using MideRa.View;
using MideRa.ViewModel;

namespace MideRa
{
    /// <summary>
    /// The program's window: the wizard panel (home screen), the current wizard's page and the
    /// Back/Next buttons. Its DataContext is the MideRaViewModel.
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();

            // Pages and dialogs take the main window as owner.
            App.m_MainWnd = this;
            MideRaViewModel model = new MideRaViewModel();
            DataContext = model;

            // Starts on the wizard the arguments name (BurnData when none); an image path from the
            // arguments goes to the image wizard's first page.
            foreach (ViewModel.MideRa wizard in model.Wizards)
            {
                if (wizard.WizardType == ProjectType.BurnImage && App.ImageName != "")
                    ((DeviceAndImagePage)wizard.Pages[0]).ImagePath = App.ImageName;

                if (wizard.WizardType == App.showProject)
                    SelectWizard(wizard);
            }
        }

        /// <summary>
        /// Makes the wizard current and shows its first page, unless the current page refuses
        /// to close. Choosing the wizard already shown does nothing.
        /// </summary>
        private void SelectWizard(ViewModel.MideRa wizard)
        {
            MideRaViewModel model = (MideRaViewModel)DataContext;
            ViewModel.MideRa currentWizard = model.CurrentWizard;

            if (currentWizard != null && currentWizard.CurrentPage != null)
            {
                if (currentWizard == wizard)
                    return;
                if (!currentWizard.CurrentPage.CanClose(0))
                    return;

                // The leaving page is hidden as when its wizard moves on, and is shown anew on
                // return.
                currentWizard.CurrentPage = null;
            }

            model.CurrentWizard = wizard;
            wizard.CurrentPage = wizard.FirstPage;
        }

        private void WizardButton_Click(object sender, RoutedEventArgs e)
        {
            SelectWizard((ViewModel.MideRa)((FrameworkElement)sender).DataContext);
        }

        /// <summary>
        /// Click runs before the button's command, so the wizard sees NextPressed already set when
        /// it shows the next page (the operation starts only when reached by Next).
        /// </summary>
        private void NextButton_Click(object sender, RoutedEventArgs e)
        {
            App.NextPressed = true;
        }

        private void BackButton_Click(object sender, RoutedEventArgs e)
        {
            App.NextPressed = false;
        }

        private void OptionsButton_Click(object sender, RoutedEventArgs e)
        {
            OptionsModal optionsModal = new OptionsModal();
            optionsModal.Owner = this;
            optionsModal.ShowDialog();

            // A language change rebuilds the wizards; the new current wizard has no page shown
            // yet.
            MideRaViewModel model = (MideRaViewModel)DataContext;
            if (model.CurrentWizard != null && model.CurrentWizard.CurrentPage == null)
                SelectWizard(model.CurrentWizard);
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            MideRaViewModel model = (MideRaViewModel)DataContext;
            if (model.CurrentWizard != null && model.CurrentWizard.CurrentPage != null)
            {
                if (!model.CurrentWizard.CurrentPage.CanClose(1))
                    e.Cancel = true;
            }
        }
    }

    /// <summary>
    /// Gives a wizard's caption on the wizard panel from its WizardType, or its description when
    /// a ConverterParameter is given, read from the main window's MideRaViewModel.
    /// </summary>
    public class WizardNameConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            MideRaViewModel model = (MideRaViewModel)App.m_MainWnd.DataContext;
            bool description = parameter != null;

            switch ((ProjectType)value)
            {
                case ProjectType.BurnData:
                    return description ? model.BurnDataDescrButtonName : model.BurnDataButtonName;
                case ProjectType.BurnImage:
                    return description ? model.BurnImageDescrButtonName : model.BurnImageButtonName;
                case ProjectType.BurnAudio:
                    return description ? model.BurnAudioDescrButtonName : model.BurnAudioButtonName;
                case ProjectType.GrabDisc:
                    return description ? model.GrabDescrButtonName : model.GrabButtonName;
                case ProjectType.CopyDisc:
                    return description ? model.CopyDescrButtonName : model.CopyButtonName;
                case ProjectType.EraseDisc:
                    return description ? model.EraseDescrButtonName : model.EraseButtonName;
                case ProjectType.BurnProtected:
                    return description ? model.BurnProtectedDescrButtonName : model.BurnProtectedButtonName;
                case ProjectType.BurnBootable:
                    return description ? model.BurnBootDescrButtonName : model.BurnBootButtonName;
            }
            return "";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only one-way bindings use this converter.
            throw new NotImplementedException();
        }
    }
}
