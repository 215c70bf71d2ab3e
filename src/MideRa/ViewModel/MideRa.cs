/*
 * Base view model for a wizard: an ordered page list built lazily by a subclass's CreatePages, a
 * current page, and Previous/Next commands that move through that list. Page moves here go through
 * the CurrentPage setter, which hides the old page, shows the new one through the overridable
 * OnShowPage, re-checks both commands and raises change notifications. Next on the last page wraps
 * to the first. The owning MideRaViewModel's IsHideWizardPanel is set when Next lands past the
 * first page and is cleared when the first page is reached.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

using MideRa.Command;

namespace MideRa.ViewModel
{
	internal class MideRa : INotifyPropertyChanged
	{
		#region fields
		protected string wizardName;
		protected ProjectType wizardType;
		//
		protected List<MideRaPage> _pages;
		private MideRaPage _currentPage;
		private bool _isCurrentWizard;
		private RelayCommand _moveNextCommand;
		private RelayCommand _movePreviousCommand;
		private MideRaViewModel _wizardModel;
		#endregion

		public MideRa(MideRaViewModel wizardModel)
		{
			_wizardModel = wizardModel;
			_isCurrentWizard = false;
		}

		public MideRaPage CurrentPage
		{
			get
			{
				return _currentPage;
			}
			set
			{
				// Assigning the same page again is ignored, so that page is not hidden and shown a
				// second time.
				if (ReferenceEquals(value, _currentPage))
					return;

				if (_currentPage != null)
				{
					_currentPage.OnHidePage();
					_currentPage.IsCurrentPage = false;
				}

				_currentPage = value;

				// Null only hides the old page, when its wizard is left.
				if (_currentPage != null)
				{
					_currentPage.IsCurrentPage = true;
					OnShowPage(_currentPage);
				}

				// The commands are created only when first read, hence the null checks; the
				// re-check lets bound buttons enable or disable for the new page.
				if (_moveNextCommand != null) _moveNextCommand.OnCanExecuteChanged();
				if (_movePreviousCommand != null) _movePreviousCommand.OnCanExecuteChanged();
				OnPropertyChanged("CurrentPage");
				OnPropertyChanged("MovePreviousVisibility");
			}
		}

		private int CurrentPageIndex
		{
			get
			{
				// -1 means there is no page; IndexOf also gives -1 for a page that is not in the
				// list.
				if (CurrentPage == null)
					return -1;
				return Pages.IndexOf(CurrentPage);
			}
		}

		public override string ToString()
		{
			return wizardName;
		}

		#region Property WizardType
		public ProjectType WizardType
		{
			get
			{
				return wizardType;
			}
		}

		#region Property WizardName
		public string WizardName
		{
			get { return wizardName; }
			set
			{
				if (wizardName == value)
					return;
				wizardName = value;
				OnPropertyChanged("WizardName");
			}
		}
		#endregion

		#endregion

		#region Property IsCurrentWizard
		public bool IsCurrentWizard
		{
			get { return _isCurrentWizard; }
			set
			{
				if (value == _isCurrentWizard)
					return;
				_isCurrentWizard = value;
				OnPropertyChanged("IsCurrentWizard");
			}
		}
		#endregion

		#region Pages

		public virtual void CreatePages()
		{ }
		public virtual void RefreshPages()
		{ }

		public List<MideRaPage> Pages
		{
			get
			{
				if (_pages == null)
					CreatePages();
				return _pages;
			}
		}

		public MideRaPage FirstPage
		{
			get
			{
				if (_pages == null)
					CreatePages();

				// RefreshPages runs on every read, even when the pages already exist, so a
				// subclass can update them each time the first page is requested.
				RefreshPages();
				return _pages[0];
			}
		}

		public virtual void ClearProject()
		{
		}

		public virtual void OnShowPage(MideRaPage page)
		{
			page.OnShowPage();
		}

		#endregion

		#region MovePrevious
		public ICommand MovePreviousCommand
		{
			get
			{
				if (_movePreviousCommand == null)
					_movePreviousCommand = new RelayCommand(
						// Action
						() => { MoveToPreviousPage(); },
						//Deligate CanExecute
						() => CanMoveToPreviousPage);
				return _movePreviousCommand;
			}
		}

		public Visibility MovePreviousVisibility
		{
			get
			{
				// Hidden rather than Collapsed keeps the button's layout space while it is not
				// shown.
				return CanMoveToPreviousPage ? Visibility.Visible : Visibility.Hidden;
			}
		}

		private bool CanMoveToPreviousPage
		{
			get
			{
				return 0 <= CurrentPageIndex && CurrentPage.CanMoveToPreviousPage();
			}
		}

		private void MoveToPreviousPage()
		{
			// From page 2 the wizard goes to page 1 only if the page's MovePrevPageCommandExecute
			// returns true; false keeps the current page.
			if (CanMoveToPreviousPage && CurrentPageIndex > 0)
			{
				if (CurrentPage.MovePrevPageCommandExecute())
				{
					CurrentPage = Pages[CurrentPageIndex - 1];
				}
			}
			// This is checked after the move, so reaching the first page, or already being on it,
			// shows the wizard panel again.
			if (CurrentPageIndex == 0)
			{
				_wizardModel.IsHideWizardPanel = false;
			}

			OnPropertyChanged("MovePreviousVisibility");
		}

		/// <summary>
		/// Lets a caller whose page state changed outside navigation make bound buttons re-query
		/// whether they can execute.
		/// </summary>
		public void RefreshCommands()
		{
			if (_moveNextCommand != null) _moveNextCommand.OnCanExecuteChanged();
			if (_movePreviousCommand != null) _movePreviousCommand.OnCanExecuteChanged();
		}

		#endregion // MovePrevious

		#region MoveNext
		public ICommand MoveNextCommand
		{
			get
			{
				if (_moveNextCommand == null)
					_moveNextCommand = new RelayCommand(
						// Action
						() => { MoveToNextPage(); },
						// CanExecute
						() => CanMoveToNextPage);
				return _moveNextCommand;
			}
		}

		private bool CanMoveToNextPage
		{
			get
			{
				return CurrentPage != null && CurrentPage.CanMoveToNextPage();
			}
		}


		private void MoveToNextPage()
		{
			if (CanMoveToNextPage)
			{
				if (CurrentPage.MoveNextPageCommandExecute())
				{
					// With three pages, Next on page 0 goes to page 1 and hides the wizard panel;
					// Next on page 2 wraps to page 0 and shows it again.
					if (CurrentPageIndex < Pages.Count - 1)
					{
						CurrentPage = Pages[CurrentPageIndex + 1];
						// CurrentPageIndex here already refers to the new page.
						if (CurrentPageIndex > 0)
						{
							_wizardModel.IsHideWizardPanel = true;
						}
					}
					else
					{
						CurrentPage = Pages[0];
						_wizardModel.IsHideWizardPanel = false;
					}
				}
			}

			OnPropertyChanged("MovePreviousVisibility");
		}

		#endregion // MoveNext

		#region INotifyPropertyChanged Members
		public event PropertyChangedEventHandler PropertyChanged;

		protected virtual void OnPropertyChanged(string propertyName)
		{
			// Copying the handler first means a subscriber removed between the check and the call
			// cannot cause a null invocation.
			var handler = PropertyChanged;
			if (handler != null)
				handler(this, new PropertyChangedEventArgs(propertyName));

		}
		#endregion

	}
}
