/*
 * Holds the main window's eight wizards, the current wizard, whether the wizard panel is hidden,
 * and the localized captions for the home-screen buttons. The Wizards getter builds the list on
 * first read, so the constructor's read creates it and selects the first wizard. Switching wizards
 * clears the old wizard's IsCurrentWizard flag and sets it on the new one. RefreshLanguages
 * re-raises every caption and rebuilds the wizards so their own texts are fetched again in the new
 * language.
 */
using System;
using System.Text;
using MideRa.Command;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace MideRa.ViewModel
{
	class MideRaViewModel : INotifyPropertyChanged
	{
		ObservableCollection<MideRa> _wizards;
		public ObservableCollection<MideRa> Wizards
		{
			get
			{
				// The first read builds the list, and CreateWizards also sets CurrentWizard.
				if (_wizards == null)
					CreateWizards();
				return _wizards;
			}
			// Setting the list replaces it without changing CurrentWizard.
			set
			{
				_wizards = value;
				OnPropertyChanged("Wizards");
			}
		}

		MideRa _currentWizard;
		bool isHideWizardPanel;

		public MideRaViewModel()
		{
			isHideWizardPanel = false;
			// Reading Wizards builds the list and already selects the first wizard through the
			// setter, so this line stores that same wizard again.
			_currentWizard = this.Wizards[0];
		}

		public void CreateWizards()
		{
			// Each wizard receives this view model. The order of these lines is the list order, so
			// data burning comes first and is the default.
			_wizards = new ObservableCollection<MideRa>();
			_wizards.Add(new DataDiscWizard(this));
			_wizards.Add(new ImageDiscWizard(this));
			_wizards.Add(new AudioDiscWizard(this));
			_wizards.Add(new DiscImagingWizard(this));
			_wizards.Add(new DiscCopyWizard(this));
			_wizards.Add(new EraseDiscWizard(this));
			_wizards.Add(new ProtectedDiscWizard(this));
			_wizards.Add(new BootableDiscWizard(this));

			// Goes through the setter, so the previous wizard loses its current flag and the view
			// is notified.
			CurrentWizard = this.Wizards[0];
		}

		public void RefreshLanguages()
		{
			// Caption properties read the localization on every get, so a change notice is enough
			// to refresh them.
			OnPropertyChanged("WizardHomeStr");
			OnPropertyChanged("OptionsButtonName");
			OnPropertyChanged("HelpButtonName");
			OnPropertyChanged("BurnDataButtonName");
			OnPropertyChanged("BurnDataDescrButtonName");
			OnPropertyChanged("BurnBootButtonName");
			OnPropertyChanged("BurnBootDescrButtonName");
			OnPropertyChanged("BurnImageButtonName");
			OnPropertyChanged("BurnImageDescrButtonName");
			OnPropertyChanged("BurnProtectedButtonName");
			OnPropertyChanged("BurnProtectedDescrButtonName");
			OnPropertyChanged("BurnAudioButtonName");
			OnPropertyChanged("BurnAudioDescrButtonName");
			OnPropertyChanged("CopyButtonName");
			OnPropertyChanged("CopyDescrButtonName");
			OnPropertyChanged("GrabButtonName");
			OnPropertyChanged("GrabDescrButtonName");
			OnPropertyChanged("EraseButtonName");
			OnPropertyChanged("EraseDescrButtonName");
			OnPropertyChanged("LinkButtonName");
			// The dropped wizard's page is hidden first, so it leaves the device events.
			if (_currentWizard != null)
				_currentWizard.CurrentPage = null;
			CreateWizards();
			// CreateWizards replaces the list without the setter, so the view is told here.
			OnPropertyChanged("Wizards");
		}

		#region PUBLIC PROPERTIES
		public MideRa CurrentWizard
		{
			get
			{
				return _currentWizard;
			}
			set
			{
				// Selecting the wizard that is already current does nothing and raises no notice.
				if (value == _currentWizard)
					return;
				if (_currentWizard != null)
					_currentWizard.IsCurrentWizard = false;
				_currentWizard = value;
				if (_currentWizard != null)
					_currentWizard.IsCurrentWizard = true;
				OnPropertyChanged("CurrentWizard");
			}
		}

		public bool IsHideWizardPanel
		{
			get
			{
				return isHideWizardPanel;
			}
			set
			{
				if (value == isHideWizardPanel)
					return;
				isHideWizardPanel = value;
				OnPropertyChanged("IsHideWizardPanel");
			}
		}



		#endregion PUBLIC PROPERTIES

		#region NAMES
		public string OptionsButtonName
		{
			get
			{
				return DTEngine.Localization.GetString(5011);
			}
		}

		public string WizardHomeStr
		{
			get
			{
				return DTEngine.Localization.GetString(8429);
			}
		}

		public string HelpButtonName
		{
			get
			{
				return DTEngine.Localization.GetString(5009);
			}
		}

		public string BurnDataButtonName
		{
			get
			{
				// Button titles are upper-cased, while descriptions keep the localized casing.
				return DTEngine.Localization.GetString(8414).ToUpper();
			}
		}

		public string BurnDataDescrButtonName
		{
			get
			{
				return DTEngine.Localization.GetString(8419);
			}
		}

		public string BurnBootButtonName
		{
			get
			{
				return DTEngine.Localization.GetString(8416).ToUpper();
			}
		}

		public string BurnBootDescrButtonName
		{
			get
			{
				return DTEngine.Localization.GetString(8421);
			}
		}

		public string BurnProtectedButtonName
		{
			get
			{
				return DTEngine.Localization.GetString(8415).ToUpper();
			}
		}

		public string BurnProtectedDescrButtonName
		{
			get
			{
				return DTEngine.Localization.GetString(8420);
			}
		}

		public string GrabButtonName
		{
			get
			{
				return DTEngine.Localization.GetString(8418).ToUpper();
			}
		}

		public string GrabDescrButtonName
		{
			get
			{
				return DTEngine.Localization.GetString(8424);
			}
		}

		public string BurnImageButtonName
		{
			get
			{
				return DTEngine.Localization.GetString(5341).ToUpper();
			}
		}

		public string BurnImageDescrButtonName
		{
			get
			{
				return DTEngine.Localization.GetString(8423);
			}
		}

		public string BurnAudioButtonName
		{
			get
			{
				return DTEngine.Localization.GetString(8417).ToUpper();
			}
		}

		public string BurnAudioDescrButtonName
		{
			get
			{
				return DTEngine.Localization.GetString(8422);
			}
		}

		public string CopyButtonName
		{
			get
			{
				// This title's string id comes from an enum value cast to int rather than from a
				// literal number.
				return DTEngine.Localization.GetString((int)EngineLib.ErrorLocalization.txts.WIZARD_COPY_DISC_TITLE).ToUpper();
			}
		}

		public string CopyDescrButtonName
		{
			get
			{
				return DTEngine.Localization.GetString(8425);
			}
		}

		public string EraseButtonName
		{
			get
			{
				return DTEngine.Localization.GetString(8101).ToUpper();
			}
		}

		public string EraseDescrButtonName
		{
			get
			{
				return DTEngine.Localization.GetString(8426);
			}
		}

		public string LinkButtonName
		{
			get
			{
				return DTEngine.Localization.GetString(8428);
			}
		}

		#endregion NAMES

		#region INotifyPropertyChanged Members

		public event PropertyChangedEventHandler PropertyChanged;
        

		/// <summary>
		/// Public, so code outside this class can raise notices. The handler is copied first, so an
		/// unsubscribe between the check and the call cannot leave it null.
		/// </summary>
		public void OnPropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler handler = this.PropertyChanged;
			if (handler != null)
				handler(this, new PropertyChangedEventArgs(propertyName));
		}
		#endregion INotifyPropertyChanged Members

	}
}
