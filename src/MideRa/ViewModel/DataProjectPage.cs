/*
 * Keeps a WPF-bound file tree (fsTree) in step with the engine project tree in App.projectTree,
 * and tracks how much disc space the project needs against what the chosen device offers. Commands
 * and the selection methods edit both trees together, and every size change goes through
 * ChangeProgress, which updates _currentProjectSpace and raises notifications for the space
 * indicators that the base page reads through the overrides near the end. SetAdvancedPage must be
 * given the device settings page before OnShowPage, AddFiles, ClearAll or
 * MoveNextPageCommandExecute run, since they all read AdvancedPage; it also imports the disc
 * contents when the project type, erase setting or device changes. Selection state lives in three
 * places that the methods keep aligned: each item's bSelected and IsMarked flags, the
 * _selectedItems list, and the CurrentNode/PreviousNode pair.
 */
using MideRa.Command;
using DTEngine;
using EngineLib;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using MideRa.View;
using MideRa.Utils;
using System.Threading;

using DataGrid = System.Windows.Controls.DataGrid;
using MessageBox = System.Windows.MessageBox;
using System.Windows.Threading;

namespace MideRa.ViewModel
{
    /// <summary>
    /// The class declares no OnPropertyChanged, NextIsEnabled, PageName, CurrDispatcher,
    /// IsCurrentPage or _wizard, so these come from MideRaPage, along with the space-indicator
    /// hooks overridden further down.
    /// </summary>
    class DataProjectPage : MideRaPage
    {   
        #region Private constants

        /// <summary>
        /// 2^32 bytes. MoveNextPageCommandExecute refuses a project whose largest file is bigger
        /// than this unless the file system is UDF.
        /// </summary>
        private const long SIZE_4GB = 4294967296L;
        /// <summary>
        /// 2^31 bytes. On a non-UDF file system a largest file above this, but not above SIZE_4GB,
        /// only asks the user to confirm.
        /// </summary>
        private const long SIZE_2GB = 2147483648L;

        #endregion
        #region Private members

        /// <summary>
        /// Each isDescending flag holds the direction the next sort of that column will use and
        /// flips after every sort, so repeated clicks alternate. The showDirection flags decide
        /// which column shows an arrow; only the column sorted last has one.
        /// </summary>
        private bool isDescendingName = false;
        private bool isDescendingSize = false;
        private bool showDirectionName = false;
        private bool showDirectionSize = false;
        /// <summary>
        /// Set once in the constructor from the wizard type. bIsProtected picks the import branch
        /// in SetAdvancedPage and the space rule in ClearAll; both flags pick the Next button text.
        /// </summary>
        public bool bIsProtected = false;
        public bool bIsBootable = false;

        #endregion
        #region Public members

        /// <summary>
        /// Root[0] is the label node. Its FileName holds the volume label that is copied to
        /// App.projectTree.Label when the user moves on.
        /// </summary>
        public FSTreeModel fsTree;

        #endregion
        #region Node methods

        private FSItem _currentNode;
        /// <summary>
        /// The setter flags the new node as selected and clears bSelected on PreviousNode, but
        /// never assigns PreviousNode itself, so callers such as SelectItem move CurrentNode into
        /// PreviousNode before setting it. Assigning null changes no flags.
        /// </summary>
        public FSItem CurrentNode
        {
            get { return _currentNode; }

            set
            {
                if (_currentNode != value)
                {
                    _currentNode = value;

                    if (_currentNode != null)
                    {
                        _currentNode.bSelected = true;

                        if (PreviousNode != null)
                            PreviousNode.bSelected = false;
                    }
                }
            }
        }

        private FSItem _previousNode;
        /// <summary>
        /// Acts as the anchor for shift-range selection and as the node DeSelectItem selects again.
        /// </summary>
        public FSItem PreviousNode
        {
            get { return _previousNode; }

            set
            {
                if (_previousNode != value)
                {
                    _previousNode = value;
                }
            }
        }

        /// <summary>
        /// Builds a new Params on every read from the engine root list, so it reports the engine
        /// tree's totals rather than _currentProjectSpace.
        /// </summary>
        public Params TotalBurned
        {
            get
            {
                Params par = new Params();

                INodeList rootList;
                App.projectTree.GetRootNodeList(out rootList);
                rootList.GetFullSize(out par.Size, out par.ImpSize, out par.FilesCount, out par.FoldersCount);

                return par;
            }
        }

        private bool _allowDrop = false;
        /// <summary>
        /// Raises the notification on every assignment, even when the value is unchanged.
        /// </summary>
        public bool AllowDrop 
        {
            get { return _allowDrop; }
            set
            {
                _allowDrop = value;
                OnPropertyChanged("AllowDrop");
            }
        }

        #endregion
        #region Pages members

        private DataDevicePage _advancedPage;
        public DataDevicePage AdvancedPage
        {
            get { return _advancedPage; }
            set
            {
                _advancedPage = value;
                OnPropertyChanged("AdvancedPage");
            }
        }

        #endregion
        #region Actions and Commands

        private bool _isTreeInEditMode;
        /// <summary>
        /// True while a name box is open. CreateFolder and RenameItem set it, and DeSelectAll
        /// clears it.
        /// </summary>
        public bool IsTreeInEditMode
        {
            get { return _isTreeInEditMode; }

            set
            {
                 _isTreeInEditMode = value;
                OnPropertyChanged("IsTreeInEditMode");
            }
        }

        /// <summary>
        /// The view sets this callback so that commands can hand keyboard focus back to the tree;
        /// every call is guarded against null.
        /// </summary>
        public Action TreeViewFocus = null;

        private RelayCommand _createFolderCommand;
        public ICommand CreateFolderCommand
        {
            get
            {
                if (_createFolderCommand == null)
                    _createFolderCommand = new RelayCommand(() => CreateFolder());

                return _createFolderCommand;
            }
        }

        /// <summary>
        /// The new folder goes under CurrentNode, or under Root[0] when nothing is current.
        /// SelectItem with single selection then clears every flag and selects only the new folder.
        /// The parent is expanded so the folder is visible, and the folder opens in edit mode for
        /// immediate naming.
        /// </summary>
        void CreateFolder()
        {
            FSItem item = fsTree.Root[0];

            if (CurrentNode != null)
            {
                CurrentNode.bSelected = false;
                CurrentNode.IsMarked = false;
                item = CurrentNode;
            }

            FSItem newItem = fsTree.CreateFolder(item, Localization.GetString(5172));
         
            SelectItem(newItem, true);

            item.IsExpanded = true;
            newItem.bSelected = true;
            newItem.IsExpanded = true;
            newItem.IsEditing = true;
            IsTreeInEditMode = true;

            // Focus
            if (TreeViewFocus != null)
                TreeViewFocus();
        }

        private RelayCommand _addFilesCommand;
        public ICommand AddFilesCommand
        {
            get
            {
                if (_addFilesCommand == null)
                    _addFilesCommand = new RelayCommand(() => AddFiles(),
                                                        () => CanAddFiles);

                return _addFilesCommand;
            }
        }

        /// <summary>
        /// A null result from the open dialog means nothing was picked. AllowDrop and NextIsEnabled
        /// are set either way, and the NextIsEnabled notification is raised here explicitly.
        /// </summary>
        void AddFiles()
        {
            StringCollection filenames = EngineHelper.ShowOpenDialog(App.langManager.GetString(4042) + "(*.*)|*.*||", App.langManager.GetString(8367));
            if (filenames != null)
                AddFiles(filenames);

            AllowDrop = true;
            NextIsEnabled = true;
            OnPropertyChanged("NextIsEnabled");

            // Focus
            if (TreeViewFocus != null)
                TreeViewFocus();
        }

        /// <summary>
        /// Always true, so the Add Files command is never disabled.
        /// </summary>
        private bool CanAddFiles
        {
            get { return true; }
        }

        private RelayCommand _removeCommand;
        public ICommand RemoveItemCommand
        {
            get
            {
                if (this._removeCommand == null)
                    this._removeCommand = new RelayCommand(() => this.RemoveItem(),
                                                           () => this.CanRemoveItem);

                return this._removeCommand;
            }
        }

        /// <summary>
        /// Removes every marked item after confirmation, then picks the item to select next in the
        /// flattened tree. When the last selected or marked item is also the last in the list, the
        /// code walks backward to the nearest unselected item. Otherwise it takes the item just
        /// after it. Example: with [Root, A, B, C] and B, C marked, C is last, so the walk passes C
        /// and B and stops on A. With A, B marked, B is not last, so C is chosen.
        /// </summary>
        void RemoveItem()
        {
            // With nothing selected the method returns before the prompt, and also skips the
            // command requery and the focus call at the end.
            if (this._selectedItems.Count() == 0)
                return;

            if (MessageBox.Show(App.m_MainWnd, Localization.GetString(526), "Obtanix Pro", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {
                // Taken before removal so that the size difference afterwards can be subtracted.
                // Example: 700 MB before and 500 MB after gives delta 200, and
                // ChangeProgress(false, 200) lowers _currentProjectSpace by 200 MB.
                long prevProjectSize = fsTree.ProjectSize;

                Func<FSItem, bool> lastSelectedPredicate = x => x.bSelected || x.IsMarked;
                var lastSelectedItem = fsTree.GetAllItems().Last(lastSelectedPredicate);

                int indexOfLastSelectedItem = fsTree.GetAllItems().ToList().IndexOf(lastSelectedItem);
                if (indexOfLastSelectedItem == fsTree.GetAllItems().ToList().Count - 1)
                {
                    while ((lastSelectedItem.IsMarked || lastSelectedItem.bSelected)  && indexOfLastSelectedItem > 0)
                    {
                        indexOfLastSelectedItem -= 1;
                        lastSelectedItem = fsTree.GetAllItems().ToList().ElementAt(indexOfLastSelectedItem);
                    }

                    lastSelectedItem = fsTree.GetAllItems().ToList().ElementAt(indexOfLastSelectedItem);
                }
                else
                {
                    lastSelectedItem = fsTree.GetAllItems().ToList().ElementAt(indexOfLastSelectedItem + 1);
                }
                // Only IsMarked items are removed. The list is built before any removal, so
                // removing an item does not change which items are visited.
                List<FSItem> items = fsTree.GetAllItems(false).Where(item => item.IsMarked).ToList();
                
                
                // Remove backward
                items.ForEach(item => fsTree.Remove(item));
                // The boot image name goes with its item, or with a folder that held it.
                if (!fsTree.GetAllItems().Any(item => item.IsMarkedAsBoot))
                    BootImageCheck = "";

                fsTree.GetAllItems().ToList().ElementAt(0).bSelected = false;

                // The chosen neighbour may have gone with a removed folder, in which case IndexOf
                // is negative. If it survived, it becomes the single selection and also the anchor
                // for shift-clicks.
                if (fsTree.GetAllItems().ToList().IndexOf(lastSelectedItem) >= 0)
                {
                    SelectItem(lastSelectedItem, true);
                    CurrentNode = lastSelectedItem;
                    PreviousNode = lastSelectedItem;
                }
                else
                {
                    if (_selectedItems.Count > 0)
                    {
                        CurrentNode = items.ElementAt(_selectedItems.Count - 1);
                    }
                    // When CurrentNode is no longer in the tree, selection is fully cleared so
                    // that no removed item stays current.
                    if (fsTree.GetAllItems().ToList().IndexOf(CurrentNode) < 0)
                    {
                        CurrentNode = null;
                        DeSelectAll();
                    }
                }


                long delta = prevProjectSize - fsTree.ProjectSize;
                ChangeProgress(false, delta);
            }

            // Runs whether the user confirmed or declined, so the button states match the
            // selection as it now is.
            OnCanExecuteButtonsChanged();

            // Focus
            if (TreeViewFocus != null)
                TreeViewFocus();
        }

        /// <summary>
        /// True when a current node other than Root[0] exists and something is selected, or when
        /// more than one item is selected whatever the current node is. A selection of the root
        /// alone cannot be removed.
        /// </summary>
        private bool CanRemoveItem
        {
            get { return ((CurrentNode != null &&
                          !ReferenceEquals(CurrentNode, fsTree.Root[0]) &&
                          this._selectedItems.Count > 0) ||
                          this._selectedItems.Count > 1)  ; }
        }

        private RelayCommand _renameCommand;
        public ICommand RenameItemCommand
        {
            get
            {
                if (this._renameCommand == null)
                    this._renameCommand = new RelayCommand(() => this.RenameItem(),
                                                           () => this.CanRename);

                return this._renameCommand;
            }
        }

        /// <summary>
        /// Only CurrentNode enters edit mode, even when several items are marked.
        /// </summary>
        void RenameItem()
        {
            if (CurrentNode != null)
            {
                CurrentNode.IsEditing = true;
                IsTreeInEditMode = true;
            }
        }

        /// <summary>
        /// Requires a current node and at least one entry in _selectedItems.
        /// </summary>
        private bool CanRename
        {
            get { return (CurrentNode != null && this._selectedItems.Count >= 1); }
        }
        
        private RelayCommand _clearAllCommand;
        public ICommand ClearAllCommand
        {
            get
            {
                if (this._clearAllCommand == null)
                    this._clearAllCommand = new RelayCommand(() => this.ClearAll(),
                                                             () => this.CanClearAll);
         
                return this._clearAllCommand;
            }
        }

        /// <summary>
        /// After confirmation, empties both trees and the boot image name, then sets
        /// _currentProjectSpace from the project type and the protected flag. An unprotected record
        /// project imports the disc again and starts from the disc's used space. A protected
        /// project starts from the used space only when NeedErase is 0. Every other case starts at
        /// zero.
        /// </summary>
        void ClearAll()
        {
            if (MessageBox.Show(App.m_MainWnd, Localization.GetString(8079), "Obtanix Pro", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {            
                DeSelectAll();
                if (App.projectTree != null)
                    App.projectTree.DeleteAll();

                if (fsTree != null)
                {
                    fsTree.RemoveAll();
                    fsTree.ClearTree();
                }
                BootImageCheck = "";

                // AdvancedPage must already be set by SetAdvancedPage, because its project type is
                // read without a null check.
                if (AdvancedPage.CurrentProjectType == (int)EngineLib.TypeProject.prjDataRecord)
                {
                    if (bIsProtected == false)
                    {
                        IMediaManager mgr = App.daemonEngine.GetMediaManager();

                        byte cancelState = 0;
                        IReplaceItemEvents actions = new CReplaceOptions();

                        mgr.ImportTreeFromDevice(App.projectTree, AdvancedPage.CurrentPhysicalDevice.Value, actions, ref cancelState);

                        // Shows the imported disc's label on the root node.
                        fsTree.Root[0].FileName = App.projectTree.Label;

                        _currentProjectSpace = AdvancedPage.CurrentDiscUsedSpace;
                        DisplayTree();
                    }
                    else
                    {
                        if (AdvancedPage.NeedErase == 0)
                        {
                            _currentProjectSpace = AdvancedPage.CurrentDiscUsedSpace;
                        }
                        else
                        {
                            _currentProjectSpace = 0;
                        }
                    }
                }
                else
                {
                     if (bIsProtected == false)
                    {
                        _currentProjectSpace = 0;
                    }
                    else
                    {
                        if (AdvancedPage.NeedErase == 0)
                        {
                            _currentProjectSpace = AdvancedPage.CurrentDiscUsedSpace;
                        }
                        else
                        {
                            _currentProjectSpace = 0;
                        }
                    }
                }

                // Adds zero with overwrite off, so _currentProjectSpace keeps the value assigned
                // directly above; the call only raises the indicator notifications.
                ChangeProgress(true, 0, false);
            }
        }

        /// <summary>
        /// Enabled when the project has content, or when the root label differs from the prevLabel
        /// recorded by SetAdvancedPage. ClearAllDisabled returns the opposite.
        /// </summary>
        bool CanClearAll
        {
            get
            {
                string fn = fsTree.Root[0].FileName;

                if (ProjectIsChanged() || fn != prevLabel)
                    return true;

                return false;
            }
        }

        #endregion

        #region Class Constructor

        /// <summary>
        /// Only fsTree is created here. AdvancedPage stays null until SetAdvancedPage is called.
        /// </summary>
        public DataProjectPage(MideRa wizard) : base(wizard)
        {
            AllowDrop = true;
            
            this.fsTree = new FSTreeModel();

            if (wizard.WizardType == ProjectType.BurnBootable)
                bIsBootable = true;

            if (wizard.WizardType == ProjectType.BurnProtected)
                bIsProtected = true;
        }
        #endregion

        #region Auxiliary fields and methods

        #region Fields

        /// <summary>
        /// These start at 2, and Clear resets them to 2, so the next SetAdvancedPage treats the
        /// project type or erase setting as changed unless the page reports that same value.
        /// </summary>
        int prevProjectType = 2;
        int prevNeedErase = 2;
        string prevDeviceID = "";
        string prevLabel;

        #endregion
        #region Private Members

        /// <summary>
        /// Copied from AdvancedPage at the end of SetAdvancedPage. It is used for the page name,
        /// the maximum disc space and device-change matching.
        /// </summary>
        private IPhysicalDevice currentPhysDevice = null;

        /// <summary>
        /// SelectAll and DeSelectAll assign a new list to this field, so a reference held by other
        /// code stops tracking the selection after either call.
        /// </summary>
        public List<FSItem> _selectedItems = new List<FSItem>();

        #endregion
        #region Public methods

        /// <summary>
        /// Zeroes Finalize, Verify and DeleteFiles on the advanced page each time this page is
        /// shown. The device-change handler is attached here and detached in OnHidePage, so each
        /// show must be paired with a hide or the handler runs more than once.
        /// </summary>
        public override void OnShowPage()
        {
            _advancedPage.Finalize = 0;
            _advancedPage.Verify = 0;
            _advancedPage.DeleteFiles = 0;
            
            base.OnShowPage();

            PageName = EngineHelper.GetPhysicalDeviceName(currentPhysDevice);
            
            App.deviceChangedEvent += this.OnDeviceChanged;

            if (AdvancedPage != null)
                AdvancedPage.AdvancedPanelFireVisibilityPropertiesChanged();
        }

        public override void OnHidePage()
        {
            base.OnHidePage();

            App.deviceChangedEvent -= this.OnDeviceChanged;
        }

        /// <summary>
        /// The checks run in order: the project is not empty, it fits on the disc, and the largest
        /// file fits the file system limit. Then comes an optional confirmation. Example: a 3 GB
        /// file on a non-UDF file system passes the 4 GB check but triggers the yes/no prompt.
        /// Under UDF neither size check applies.
        /// </summary>
        public override bool MoveNextPageCommandExecute()
        {
            if (ProjectIsChanged() == false)
            {
                MessageBox.Show(App.m_MainWnd, Localization.GetString(8236), "Obtanix Pro", MessageBoxButton.OK, MessageBoxImage.Hand);

                // Focus
                if (TreeViewFocus != null)
                    TreeViewFocus();

                return false;
            }

            if (CheckAvailableDiscSpace() == false)
            {
                MessageBox.Show(Localization.GetString(4438), "Obtanix Pro", MessageBoxButton.OK, MessageBoxImage.Hand);

                // Focus
                if (TreeViewFocus != null)
                    TreeViewFocus();

                return false;
            }

            long maxFileSize = fsTree.GetMaxFileSize();
            if ((AdvancedPage.CurrentFileSystem.Value != DiskFileSystemType.fsUDF) && (maxFileSize > SIZE_4GB))
            {
                MessageBox.Show(Localization.GetString(8157), "Obtanix Pro", MessageBoxButton.OK, MessageBoxImage.Hand);

                // Focus
                if (TreeViewFocus != null)
                    TreeViewFocus();

                return false;
            }

            // Zero means no confirmation is needed. Otherwise it holds the id of the prompt text
            // to show.
            int message = 0;
            if ((AdvancedPage.CurrentFileSystem.Value != DiskFileSystemType.fsUDF) && (maxFileSize > SIZE_2GB))
            {
                message = 8158;
            }
            if ((message != 0) && (MessageBox.Show(Localization.GetString(message), 
                                                    "Obtanix Pro", 
                                                    MessageBoxButton.YesNo, 
                                                    MessageBoxImage.Question) != MessageBoxResult.Yes))
            {
                // Focus
                if (TreeViewFocus != null)
                    TreeViewFocus();

                return false;
            }

            
            // The label reaches the engine tree only after every check has passed.
            App.projectTree.Label = fsTree.Root[0].FileName;

            return true;
        }
        /// <summary>
        /// Applies the advanced page's settings by comparing them with the values stored at the end
        /// of the previous call, so unchanged settings leave the user's tree and label alone.
        /// Example for an unprotected record project: root contents of 100 MB plus 300 MB already
        /// used on the disc give _currentProjectSpace 400 MB.
        /// </summary>
        public void SetAdvancedPage(DataDevicePage page)
        {
            AdvancedPage = page;

            // Get the currently selected disc device and project ID
            string currentDeviceID = "";

            // Without a device the ID stays empty, and the import branches below still read
            // CurrentPhysicalDevice.Value.
            if (AdvancedPage.CurrentPhysicalDevice != null)
                if (AdvancedPage.CurrentPhysicalDevice.Value != null)
                    currentDeviceID = AdvancedPage.CurrentPhysicalDevice.Value.GetDeviceId();

            // Place the contents of the current disc onto the root level of the file tree
            if (bIsProtected == false)
            {
                // A device change drops every imported node and zeroes the space before the branch
                // below builds the tree again.
                if ((prevProjectType != AdvancedPage.CurrentProjectType) || (prevDeviceID != currentDeviceID))
                {
                    if (prevDeviceID != currentDeviceID)
                    {
                        App.projectTree.DeleteAllImported();

                        _currentProjectSpace = 0; 
                    }
                }
                if ((prevProjectType != AdvancedPage.CurrentProjectType) || (prevDeviceID != currentDeviceID))
                {
                    if (AdvancedPage.CurrentProjectType == (int)EngineLib.TypeProject.prjDataRecord)
                    {
                        IMediaManager mgr = App.daemonEngine.GetMediaManager();

                        byte cancelState = 0;
                        IReplaceItemEvents actions = new CReplaceOptions();

                        // Loads the disc's existing contents into the engine tree so that the
                        // record project adds to what is already there.
                        mgr.ImportTreeFromDevice(App.projectTree, AdvancedPage.CurrentPhysicalDevice.Value, actions, ref cancelState);

                        fsTree.Root[0].FileName = App.projectTree.Label;

                        INodeList rootNodes;
                        App.projectTree.GetRootNodeList(out rootNodes);
                        long importedProjectSize = 0;
                        long importedImportedSize = 0;
                        uint importedFilesCount = 0;
                        uint importedFoldersCount = 0;
                        // The outputs are, in order, project size, imported size, file count and
                        // folder count; only the first is used.
                        rootNodes.GetFullSize(out importedProjectSize, out importedImportedSize, out importedFilesCount, out importedFoldersCount);

                        _currentProjectSpace = importedProjectSize + AdvancedPage.CurrentDiscUsedSpace;
                        DisplayTree();
                    }
                    else
                    {
                        // For other project types any imported disc contents are dropped, so the
                        // space counts only the user's own items, and the root gets a fresh label.
                        App.projectTree.DeleteAllImported();

                        INodeList rootNodes;
                        App.projectTree.GetRootNodeList(out rootNodes);
                        long importedProjectSize = 0;
                        long importedImportedSize = 0;
                        uint importedFilesCount = 0;
                        uint importedFoldersCount = 0;
                        rootNodes.GetFullSize(out importedProjectSize, out importedImportedSize, out importedFilesCount, out importedFoldersCount);

                        _currentProjectSpace = importedProjectSize;
                        fsTree.Root[0].FileName = fsTree.NewLabel();

                        DisplayTree();
                    }
                }
            }
            if (bIsProtected)
            {
                // Protected projects never import disc contents. NeedErase decides whether the
                // disc's used space is added to the project size.
                if ((prevNeedErase != AdvancedPage.NeedErase) || (prevDeviceID != currentDeviceID))
                {
                    if (prevDeviceID != currentDeviceID)
                    {
                        App.projectTree.DeleteAllImported();

                        _currentProjectSpace = 0;
                    }
                    if (AdvancedPage.NeedErase == 0)
                    {
                        App.projectTree.DeleteAllImported();

                        INodeList rootNodes;
                        App.projectTree.GetRootNodeList(out rootNodes);
                        long importedProjectSize = 0;
                        long importedImportedSize = 0;
                        uint importedFilesCount = 0;
                        uint importedFoldersCount = 0;
                        rootNodes.GetFullSize(out importedProjectSize, out importedImportedSize, out importedFilesCount, out importedFoldersCount);

                        _currentProjectSpace = AdvancedPage.CurrentDiscUsedSpace + importedProjectSize;
                        fsTree.Root[0].FileName = fsTree.NewLabel();
                        DisplayTree();
                    }
                    else
                    {
                        App.projectTree.DeleteAllImported();

                        INodeList rootNodes;
                        App.projectTree.GetRootNodeList(out rootNodes);
                        long importedProjectSize = 0;
                        long importedImportedSize = 0;
                        uint importedFilesCount = 0;
                        uint importedFoldersCount = 0;
                        rootNodes.GetFullSize(out importedProjectSize, out importedImportedSize, out importedFilesCount, out importedFoldersCount);

                        _currentProjectSpace = importedProjectSize;
                        fsTree.Root[0].FileName = fsTree.NewLabel();
                        DisplayTree();
                    }
                }
            }

            // Store the settings for next page refresh
            prevLabel = fsTree.Root[0].FileName;
            // These values are compared on the next call to decide whether to rebuild.
            prevNeedErase = AdvancedPage.NeedErase;
            prevProjectType = AdvancedPage.CurrentProjectType;
            prevDeviceID = currentDeviceID;

            // No device selected leaves no device, as in the device ID lookup above.
            currentPhysDevice = AdvancedPage.CurrentPhysicalDevice != null ? AdvancedPage.CurrentPhysicalDevice.Value : null;
        }

        /// <summary>
        /// Returns false for an empty root list and true when a nonzero project size is reported.
        /// Failing both, it looks for planned nodes of zero size, such as a new empty folder, which
        /// add nothing to the size but still count as a change.
        /// </summary>
        public bool ProjectIsChanged()
        {
            INodeList rootNodeList;
            App.projectTree.GetRootNodeList(out rootNodeList);
            
            int count = 0;
            rootNodeList.Count(out count);
            if (count == 0)
                return false;

            long impSize = 0;
            long projSize = 0;
            uint fCount = 0;
            uint dCount = 0;
            rootNodeList.GetFullSize(out projSize, out impSize, out fCount, out dCount);

            if (projSize != 0)
                return true;

            // in this case all items was imported
            if (HasPlannedItems(rootNodeList))
                return true;

            return false;
        }

        /// <summary>
        /// Walks the node tree looking for planned nodes, meaning nodes not burnt, imported or
        /// picked up. A planned node with zero provided size, such as a new empty folder, ends the
        /// search with true. A child list without one lets the search go on to later siblings.
        /// </summary>
        private bool HasPlannedItems(INodeList rootNodeList)
        {
            int count = 0;
            rootNodeList.Count(out count);

            for (int i = 0; i < count; i++)
            {
                INode node;
                rootNodeList.GetItem(i, out node);

                long nodeSize = 0;
                long providedSize = 0;
                if (!node.Burnt && !node.Imported && !node.PickedUp)
                {
                    nodeSize = 0;
                    providedSize = 0;
                    node.GetSize(out providedSize, out nodeSize);

                    if (providedSize == 0)
                        return true;
                }

                // Every node's child list is searched, imported folders included, so a new folder
                // inside an imported folder is still found.
                INodeList nodeList;
                node.GetNodeList(out nodeList);

                if (nodeList != null && HasPlannedItems(nodeList))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// The negation of CanClearAll, using the same label comparison.
        /// </summary>
        public bool ClearAllDisabled()
        {
            string fn = fsTree.Root[0].FileName;

            if (ProjectIsChanged() || fn != prevLabel)
                return false;

            return true;
        }
        /// <summary>
        /// The plain data project shows one label; protected and bootable wizards share another.
        /// </summary>
        protected override string GetNextButtonText()
        {
            if (bIsProtected == false && bIsBootable == false)
                return Localization.GetString((int)ErrorLocalization.txts.WIZARD_DEVICE_PROP_BUTTON);

            return Localization.GetString(64568);
        }
        /// <summary>
        /// Returns false only when the user answers No to the prompt. With silent set, a changed
        /// project is cleared without asking. An unchanged record project is also cleared, which
        /// drops its imported disc contents.
        /// </summary>
        public override bool CanClose(int exit, bool silent)
        {
            if (ProjectIsChanged())
            {
                string message;

                if (exit == 1)
                    message = Localization.GetString(4056);
                else
                    message = Localization.GetString(8329);

                if (silent == false)
                    if (MessageBox.Show(message, "Obtanix Pro", MessageBoxButton.YesNo) == MessageBoxResult.No)
                        return false;
               
                Clear();
                
                return true; 
            }
            else if (AdvancedPage != null && AdvancedPage.CurrentProjectType == (int)EngineLib.TypeProject.prjDataRecord)
            {
                Clear();
            }
            return true;
        }

        /// <summary>
        /// Does what ClearAll does without a prompt or re-import, and also zeroes the maximum and
        /// exceeded space. It resets the type and erase sentinels so that the next SetAdvancedPage
        /// rebuilds; prevDeviceID and prevLabel are kept.
        /// </summary>
        public void Clear()
        {
            DeSelectAll();
            if (App.projectTree != null)
                App.projectTree.DeleteAll();
            if (fsTree != null)
            {
                fsTree.RemoveAll();
                fsTree.ClearTree();
            }
            BootImageCheck = "";

            _currentExceededSpace = 0;
            _currentMaxDiscSpace = 0;
            _currentProjectSpace = 0;

            prevProjectType = 2;
            prevNeedErase = 2;

            ChangeProgress(true, 0, false);
        }

        /// <summary>
        /// The engine tree is sorted first, then the view tree is emptied and rebuilt from the
        /// engine root list, so the view's order follows the engine's sort.
        /// </summary>
        public void DisplayTree()
        {
            App.projectTree.SortTree();

            INodeList rootNodeList;
            App.projectTree.GetRootNodeList(out rootNodeList);

            fsTree.RemoveAll();
            fsTree.DisplayTree(null, rootNodeList);
        }

        /// <summary>
        /// Sorts using the current flag and flips it only after the notifications. A binding that
        /// reads the getter at once therefore shows the direction that was just applied.
        /// </summary>
        public void SortTreeBySize()
        {
            fsTree.SortBySize(isDescendingSize);

            showDirectionSize = true;
            showDirectionName = false;

            OnPropertyChanged("SortSizeDirectionImageSource");
            OnPropertyChanged("SortNameDirectionImageSource");

            isDescendingSize = !isDescendingSize;
        }

        public void SortTreeByName()
        {
            fsTree.SortByName(isDescendingName);

            showDirectionName = true;
            showDirectionSize = false;

            OnPropertyChanged("SortSizeDirectionImageSource");
            OnPropertyChanged("SortNameDirectionImageSource");

            isDescendingName = !isDescendingName;
        }

        /// <summary>
        /// Looked up once per instance. A missing resource gives null, which shows no arrow.
        /// </summary>
        private readonly ImageSource _sortDescendingIconSource = Application.Current.TryFindResource("Descending") as ImageSource;
        private readonly ImageSource _sortAscendingIconSource = Application.Current.TryFindResource("Ascending") as ImageSource;

        public ImageSource SortNameDirectionImageSource
        {
            get
            {
                if (!showDirectionName)
                    return null;

                if(!isDescendingName)
                    return _sortAscendingIconSource;
                else
                    return _sortDescendingIconSource;
            }
        }

        public ImageSource SortSizeDirectionImageSource
        {
            get
            {
                if(!showDirectionSize)
                    return null;

                if (!isDescendingSize)
                    return _sortAscendingIconSource;
                else
                    return _sortDescendingIconSource;
            }
        }

        public FSTreeModel FileSystem { get { return fsTree; } }

        /// <summary>
        /// Records the size before adding so that the progress and completion handlers can report
        /// only what was added. The file list is handed to the WaitDialog worker, which passes it
        /// to backgroundWorker_DoWork as e.Argument.
        /// </summary>
        public void AddFiles(System.Collections.Specialized.StringCollection fileNames)
        {
            m_PrevProjectSize = fsTree.ProjectSize;

            string sHeader = Localization.GetString(523);
            string sBody = Localization.GetString(5005);
            fsTree.SetFileSystem(AdvancedPage.CurrentFileSystem.Value);

            WaitDialog.ShowDialogStatic(App.m_MainWnd,
                new WaitDialog.ButtonCancelDelegate(this.buttonCancel_Click),
                new WaitDialog.DoWorkDelegate(backgroundWorker_DoWork),
                new WaitDialog.RunWorkerCompletedDelegate(backgroundWorker_RunWorkerCompleted),
                new WaitDialog.ProgressChangedDelegate(backgroundWorker_ProgressChanged),
                sHeader, sBody, fileNames);
        }

        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Adds the files under CurrentNode, or under Root[0] when nothing is current, and passes
        /// reportProgress on to fsTree.AddFiles. The sort, selection and expansion touch bound
        /// items, so they go through the dispatcher with a synchronous Invoke.
        /// </summary>
        private void backgroundWorker_DoWork(object sender, DoWorkEventArgs e, WaitDialog.ReportProgressDelegate reportProgress, ref BackgroundWorker rBackgroundWorker)
        {
            StringCollection filenames = (StringCollection)e.Argument;

            var item = fsTree.Root[0];

            if (CurrentNode != null)
                item = CurrentNode;

            AddResult resultAdd = AddResult.NotDefined;
            fsTree.AddFiles(item, filenames, ref rBackgroundWorker, ref resultAdd, true, reportProgress);

            CurrDispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(delegate
            {
                // sort tree        
                item.SortByName(false);

                SelectItem(item, true);
                item.IsExpanded = true;
            }));
        }

        /// <summary>
        /// Each handler adds the growth since the last report and then moves the baseline, so no
        /// bytes are counted twice. Example: baseline 100, now 150 adds 50 and sets the baseline to
        /// 150; completion at 180 adds 30.
        /// </summary>
        private void backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            ChangeProgress(true, fsTree.ProjectSize - m_PrevProjectSize);
            m_PrevProjectSize = fsTree.ProjectSize;
        }

        private void backgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            ChangeProgress(true, fsTree.ProjectSize - m_PrevProjectSize);
            m_PrevProjectSize = fsTree.ProjectSize;
        }

        /// <summary>
        /// The target's engine child list is used, or the engine root list when the target has no
        /// engine node. A name clash gives a folder a unique name. For a file the user is asked,
        /// unless ReplaceAll or LeaveAll was chosen earlier in this loop. Cancel stops the loop and
        /// keeps the moves already made; Leave, LeaveAll or a closed dialog skips that file; a
        /// replace deletes the existing node from both trees before the move.
        /// </summary>
        public void MoveItem(List<FSItem> sources, FSItem target)
        {
            INodeList rootNodeList;

            if (target.fsItem != null)
                target.fsItem.GetNodeList(out rootNodeList);
            else
                App.projectTree.GetRootNodeList(out rootNodeList);

            if (rootNodeList != null)
            {
                AddResult resultAdd = AddResult.NotDefined;

                foreach (FSItem source in sources)
                {
                    INode nodeExist;
                    rootNodeList.FindNode(source.fsItem.Name, out nodeExist);

                    if (nodeExist != null)
                    {
                        if (source.fsItem.Type == ImageType.itFolder)
                        {
                            source.FileName = EngineHelper.GetUniqueFolderName(rootNodeList, source.FileName);
                        }
                        else
                        {
                            if(resultAdd != AddResult.ReplaceAll && resultAdd != AddResult.LeaveAll)
                            {
                                var modalMessage = new ReplaceLeaveModal();
                                modalMessage.Owner = App.m_MainWnd;
                                // The localized text uses a "%s" placeholder, which is turned into
                                // {0} for String.Format.
                                var messageWithFileName = String.Format(Localization.GetString(530).Replace("%s", "{0}"), source.FileName);
                                modalMessage.SetText(messageWithFileName);
                                modalMessage.ShowDialog();
                                resultAdd = modalMessage.Result();
                            }

                            if (resultAdd == AddResult.Cancel)
                                break;
                            
                            if(resultAdd == AddResult.Leave 
                               || resultAdd == AddResult.NotDefined 
                               || resultAdd == AddResult.LeaveAll)
                               continue;

                            //Remove exist item
                            foreach (FSItem existed in target.Children)
                            {
                                if (existed.fsItem == nodeExist)
                                {
                                    target.Children.Remove(existed);
                                    break;
                                }
                            }
                                
                            App.projectTree.DeleteNode(nodeExist);
                        }
                    }

                    // Both trees are moved in the same step so that they stay in step.
                    App.projectTree.MoveNode(source.fsItem, rootNodeList);
                    fsTree.MoveNode(source, target);
                }

                DeSelectAll();
                target.bSelected = true;
                CurrentNode = target;
            }
        }
        #endregion
        #region Command delegates realization

        /// <summary>
        /// Only the remove, rename and clear commands are requeried; create folder and add files
        /// have no condition that changes with the selection.
        /// </summary>
        public void OnCanExecuteButtonsChanged()
        {
            ((RelayCommand)RemoveItemCommand).OnCanExecuteChanged();
            ((RelayCommand)RenameItemCommand).OnCanExecuteChanged();
            ((RelayCommand)ClearAllCommand).OnCanExecuteChanged();
        }

        /// <summary>
        /// CurrentNode becomes the first item of the flat list. CanRemoveItem still allows removal
        /// because more than one item is selected.
        /// </summary>
        public void SelectAll()
        {
            _selectedItems = fsTree.GetAllItems().ToList();
            _selectedItems.ForEach(item => item.IsMarked = true);
            CurrentNode = _selectedItems.FirstOrDefault();

            OnCanExecuteButtonsChanged();
        }
        /// <summary>
        /// Fills _selectedItems with every item only so that their flags can be cleared, then
        /// empties it. Passing false keeps CurrentNode, which shift selection relies on.
        /// </summary>
        public void DeSelectAll(bool resetCurrentNode = true)
        {
            _selectedItems = fsTree.GetAllItems().ToList();
            _selectedItems.ForEach(item => item.IsMarked = false);
            _selectedItems.ForEach(item => item.bSelected = false);
            // The edit box hides first, so the typed name is written before IsEditing checks it.
            IsTreeInEditMode = false;
            _selectedItems.ForEach(item => item.IsEditing = false);
            _selectedItems.Clear();

            if (resetCurrentNode)
                CurrentNode = null;

            OnCanExecuteButtonsChanged();
        }
        /// <summary>
        /// After the item is unflagged, PreviousNode is selected again; SelectItem ignores null.
        /// </summary>
        public void DeSelectItem(FSItem item)
        {
            if (item != null)
            {
                if (CurrentNode == item)
                    CurrentNode = null;

                item.IsMarked = false;
                item.bSelected = false;
                
                if (_selectedItems.Contains(item))
                    _selectedItems.Remove(item);
            }

            SelectItem(PreviousNode);
        }

        /// <summary>
        /// bSelected marks the focused item and IsMarked marks membership in the selection.
        /// Example: click A, then ctrl-click B. PreviousNode becomes A and loses bSelected but
        /// keeps IsMarked, CurrentNode becomes B, and both are in _selectedItems.
        /// </summary>
        public void SelectItem(FSItem item, bool isSingleSelection = false)
        {
            if (item == null)
                return;

            if (isSingleSelection)
                DeSelectAll();

            if (PreviousNode != null)
                PreviousNode.bSelected = false;

            if (CurrentNode != null)
                PreviousNode = CurrentNode;

            CurrentNode = item;


            // Maintansce selection

            item.bSelected = true;
            item.IsMarked = true;

            if (!_selectedItems.Contains(item))
                _selectedItems.Add(item);
        }
        /// <summary>
        /// Toggles membership. Removing an item does not change CurrentNode or PreviousNode.
        /// </summary>
        public void SelectOrDeselectItem(FSItem item)
        {
            if (item != null)
            {
                if (_selectedItems.Contains(item))
                {
                    item.IsMarked = false;
                    item.bSelected = false;

                    if (_selectedItems.Contains(item))
                        _selectedItems.Remove(item);
                }
                else
                    SelectItem(item, false);
            }
        }

        /// <summary>
        /// Marks the inclusive range between the anchor PreviousNode and item in flat-tree order.
        /// Whichever endpoint comes first starts the range, so the range works in both directions.
        /// Example: with [R, A, B, C, D], anchor B and a shift-click on D, B, C and D are marked.
        /// Shift-clicking the anchor itself falls back to a single selection.
        /// </summary>
        public void SelectItemShiftMode(FSItem item, bool ctrlShiftSelectionMode = false)
        {
            if (PreviousNode == item)
            {
                SelectItem(item, true);
                return;
            }

            if (!ctrlShiftSelectionMode)
                this.DeSelectAll(false);

            // With no anchor, the second flat item is used, or the only item when there is just
            // one.
            if (PreviousNode == null)
            {
                List<FSItem> flatTree = fsTree.GetAllItems().ToList();
                if (flatTree.Count > 1)
                    PreviousNode = flatTree[1];
                else
                    PreviousNode = flatTree[0];
            }

            bool isRegionStarted = false;

            // Only CurrentNode moves; PreviousNode stays as the anchor for the next shift-click.
            this.CurrentNode = item;
            this.CurrentNode.bSelected = true;
            foreach (FSItem i in fsTree.GetAllItems(true))
            {
                if (!isRegionStarted && (i == item || i == this.PreviousNode))
                {
                    isRegionStarted = true;
                    i.IsMarked = true;

                    if (_selectedItems.Contains(i))
                        continue;

                    _selectedItems.Add(i);
                    continue;
                }

                if (isRegionStarted)
                {
                    i.IsMarked = true;

                    if (!_selectedItems.Contains(i))
                        _selectedItems.Add(i);
                }

                // The first endpoint takes the branch above and continues, so this test only stops
                // the walk at the second endpoint.
                if (isRegionStarted && (i == item || i == PreviousNode))
                    break;
            }
        }

      
        #endregion

        #endregion
        #region Disk infostructure

        // The size of free for data space on current selected disc
        long _currentMaxDiscSpace = 0;    

        public bool CheckAvailableDiscSpace()
        {
            // A project exactly equal to the maximum fits, as GetCurrentExceededSpace reports
            // zero excess for the same value.
            return _currentProjectSpace <= _currentMaxDiscSpace;
        }
        /// <summary>
        /// The disc state panel is always shown on this page.
        /// </summary>
        protected override Visibility GetVisibilityDiscState()
        {
            return Visibility.Visible;
        }

        /// <summary>
        /// Empty for an empty project. One of two localized prefixes is chosen by whether the
        /// project space is larger than the space already used on the disc.
        /// </summary>
        protected override string GetCurrentUsedSpaceStr()
        {
            if (_currentProjectSpace == 0)
                return "";

            string Prefix = "";

            if (_currentProjectSpace > AdvancedPage.CurrentDiscUsedSpace) 
                Prefix = Localization.GetString(8321);
            else
                Prefix = Localization.GetString(8319);

            return Prefix + "  " + EngineHelper.GetFileSizeString(_currentProjectSpace);
        }
        /// <summary>
        /// Reads _currentExceededSpace, which only GetCurrentExceededSpace updates, so that method
        /// must run first for the text to be current.
        /// </summary>
        protected override string GetCurrentExceededSpaceStr()
        {
            if (_currentExceededSpace == 0)
                return "";

            return Localization.GetString(8320) + "  " + EngineHelper.GetFileSizeString(_currentExceededSpace);
        }

        protected override string GetCurrentMaxDiscSpace()
        {
            if (currentPhysDevice != null && currentPhysDevice.GetDeviceInfo((int)TypeDiscType.diTopLevelDisc) != null)
            {
                long FreeSpace = currentPhysDevice.GetDeviceInfo((int)TypeDiscType.diTopLevelDisc).GetDiskFreespace();
                //Try to utilize space of unfinalized disc
                long MediaSize = currentPhysDevice.GetDeviceInfo((int)TypeDiscType.diTopLevelDisc).GetMediaInfo().GetSize();

                // The maximum counts both the free space and the media size reported for the
                // top-level disc, so an unfinalized disc with existing sessions contributes its
                // space as well. With no device or no disc info the maximum is zero, and then
                // CheckAvailableDiscSpace is false for any project that takes space.
                _currentMaxDiscSpace = FreeSpace + MediaSize;
            }
            else
                _currentMaxDiscSpace = 0;

            return EngineHelper.GetFileSizeString(_currentMaxDiscSpace);
        }

        /// <summary>
        /// Also stores the excess in _currentExceededSpace. Example: a 5 GB project against a 4.7
        /// GB maximum stores 0.3 GB.
        /// </summary>
        protected override int GetCurrentExceededSpace()
        {
            if (_currentProjectSpace <= _currentMaxDiscSpace)
            {
                _currentExceededSpace = 0;
                return 0;
            }
            else
            {
                _currentExceededSpace = _currentProjectSpace - _currentMaxDiscSpace;
                return 12;
            }   
        }
        /// <summary>
        /// Multiplies before dividing, in long arithmetic, then truncates to int. Example: 350 MB
        /// of 700 MB gives 50; an oversized project goes above 100. A zero maximum returns 0
        /// instead of dividing by zero.
        /// </summary>
        protected override int GetCurrentUsedSpace()
        {
            if (_currentMaxDiscSpace == 0)
                return 0;

            int res = (int)(_currentProjectSpace * 100 / _currentMaxDiscSpace);

            return res;
        }

        /// <summary>
        /// Running total that ChangeProgress adjusts and that SetAdvancedPage, ClearAll and Clear
        /// assign directly.
        /// </summary>
        private long _currentProjectSpace = 0;
        long _currentExceededSpace = 0;

        /// <summary>
        /// Baseline for the size deltas during AddFiles.
        /// </summary>
        long m_PrevProjectSize = 0;      
           
        /// <summary>
        /// Adjusts the running project size either by a delta (add or subtract) or, when overwrite
        /// is true, by replacing it outright, then raises change notifications for every space
        /// indicator. Callers pass deltas computed from fsTree.ProjectSize before and after an
        /// operation.
        /// </summary>
        private void ChangeProgress(bool add, long size, bool overwrite = false)
        {
            if (overwrite)
            {
                _currentProjectSpace = size;
            }
            else
            {
                if (add)
                    _currentProjectSpace += size;
                else
                    _currentProjectSpace -= size;
            }

            OnPropertyChanged("CurrentUsedSpace");
            OnPropertyChanged("CurrentUsedSpaceStr");
            OnPropertyChanged("CurrentExceededSpace");
            OnPropertyChanged("CurrentExceededSpaceStr");
        }

        string bootImage = "";

        /// <summary>
        /// Notifies only when the value actually changes.
        /// </summary>
        public string BootImageCheck
        {
            get { return bootImage; }
            set
            {
                if (bootImage == value)
                    return;
                
                bootImage = value;
                OnPropertyChanged("BootImageCheck");
            }
        }

        /// <summary>
        /// Only non-root items without children can be boot images. The view's boot name is taken
        /// from the item's current FileName.
        /// </summary>
        public void MarkItemAsBoot(FSItem item)
        {
            if (item == null || item.IsRoot || item.Children.Count != 0)
                return;

            this.fsTree.MarkItemAsBoot(item);
            BootImageCheck = item.FileName;
        }

        #endregion

        /// <summary>
        /// Runs on the dispatcher thread and acts only while this page is shown. When the device
        /// with the current device's ID reports ejected or no state, imported nodes are dropped,
        /// the wizard pages are refreshed, and the wizard returns to its first page, calling
        /// OnShowPage directly.
        /// </summary>
        public void OnDeviceChanged(string deviceId, bool IsVirtual)
        {
            CurrDispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(delegate
            {
                if (IsCurrentPage == true)
                {
                    currentPhysDevice.GetSysName();

                    IPhysicalDeviceCollection deviceCollection = App.daemonEngine.GetDeviceManager().GetPhysicalDevices();
                    for (int i = 0; i < deviceCollection.GetCount(); ++i)
                        if (deviceCollection.GetItem(i).GetDeviceId() == currentPhysDevice.GetDeviceId())
                        {
                            TypeDeviceState state = deviceCollection.GetItem(i).GetState();

                            if (state == TypeDeviceState.vdsEjected || state == TypeDeviceState.vdsNone)
                            {
                                App.projectTree.DeleteAllImported();

                                _wizard.RefreshPages();

                                _wizard.CurrentPage = _wizard.Pages[0];
                                _wizard.CurrentPage.OnShowPage();
                            }
                        }
                }
            }));
        }
    }
}
