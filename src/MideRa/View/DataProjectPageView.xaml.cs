/*
 * Turns mouse, keyboard and drag input on a tree of FSItem nodes into calls on the DataProjectPage
 * view model held in DataContext, which owns the selected-items list and the current and previous
 * nodes. A left press on empty space starts a rubber-band rectangle. A left press on an item
 * selects it and starts a timer that runs for the system double-click time; a slow second click on
 * the same item arms a rename, which the timer's tick then performs. Moving with the button held
 * starts a drag of the selection; the drop handlers set the target that the drag code then moves
 * the items into. Files dropped from outside go to AddFiles. Keys and menu clicks call the view
 * model's commands, sorts and boot marking, and toggle the advanced panel storyboards.
 */
using System;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Media;
using MideRa.Utils;
using MideRa.ViewModel;
using DataObject = System.Windows.DataObject;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;
using DragDropEffects = System.Windows.DragDropEffects;
using ContextMenu = System.Windows.Controls.ContextMenu;
using ScrollBar = System.Windows.Controls.Primitives.ScrollBar;
using TextBox = System.Windows.Controls.TextBox;
using System.Linq;
using System.Threading;
using System.Collections.Specialized;
using System.Collections.Generic;

namespace MideRa.View
{
    /// <summary>
    /// Interaction logic for DataProjectPageView.xaml
    /// </summary>
    public partial class DataProjectPageView
    {
        /// <summary>
        /// Evaluates to null when DataContext is not a DataProjectPage; the members below use it
        /// without a null check.
        /// </summary>
        private DataProjectPage _treeDataContext { get { return DataContext as DataProjectPage; } }

        /// <summary>
        /// The current and previous nodes live in the view model, so these properties read and
        /// write its state directly and share it with the selection methods there.
        /// </summary>
        private FSItem CurrentSelectedItem { get { return _treeDataContext.CurrentNode; } set { _treeDataContext.CurrentNode = value; } }
        private FSItem PreviousSelectedItem { get { return _treeDataContext.PreviousNode; } set { _treeDataContext.PreviousNode = value; } }

        /// <summary>
        /// A DispatcherTimer raises Tick on the dispatcher thread that created it, so
        /// EvaluateClicks runs on the same thread as the mouse handlers.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer MouseDoubleClickTimer;
        /// <summary>
        /// Counts presses on items within one double-click interval: 1 after a first press, and
        /// back to 0 on the second press, on a tick or on a scroll.
        /// </summary>
        private int _clickCounter;
        /// <summary>
        /// Set by a slow second release on the same item. It is cleared by a double click, by drag
        /// movement or by the start of a rubber band, and EvaluateClicks reads it when the timer
        /// elapses.
        /// </summary>
        private bool _bEditModePending;

        public DataProjectPageView()
        {
            InitializeComponent();
            // The storyboards are kept in static App members, and the advanced-panel toggles below
            // start them from there.
            App.AdvancedPanelHide = (System.Windows.Media.Animation.Storyboard)this.FindResource("PanelHide");
            App.AdvancedPanelShow = (System.Windows.Media.Animation.Storyboard)this.FindResource("PanelShow");
            MouseDoubleClickTimer = new System.Windows.Threading.DispatcherTimer();
            // SystemInformation.DoubleClickTime is the user's double-click setting in
            // milliseconds; with the Windows default of 500, the timer elapses 500 ms after a
            // first click.
            MouseDoubleClickTimer.Interval = TimeSpan.FromMilliseconds(SystemInformation.DoubleClickTime);
            // Tick fires on the UI thread, the thread that counts the clicks.
            MouseDoubleClickTimer.Tick += EvaluateClicks;

            // Runs on every DataContext change; any context that is not a DataProjectPage is
            // ignored here.
            this.DataContextChanged += (s, o) =>
            {
                if (DataContext is DataProjectPage)
                {
                    (DataContext as DataProjectPage).TreeViewFocus = () => treeView.Focus();

                    // The boot image is chosen only in the bootable wizard.
                    Visibility bootVisibility = (DataContext as DataProjectPage).bIsBootable ? Visibility.Visible : Visibility.Collapsed;
                    // The context menu lives in Resources, so its boot item is found by searching
                    // by name from the menu itself.
                    ContextMenu commandsPopup = this.Resources["commandsPopup"] as ContextMenu;
                    ((System.Windows.Controls.MenuItem)LogicalTreeHelper.FindLogicalNode(commandsPopup, "BootImageItem")).Visibility = bootVisibility;
                    BootImagePanel.Visibility = bootVisibility;
                }
    
            };

            // Closes the context menu when a device changes. Invoke is used because the event may
            // be raised off the UI thread. Subscribed only while the view is loaded, so the static
            // event keeps no old view.
            Loaded += (s, o) => App.deviceChangedEvent += HideContextMenu;
            Unloaded += (s, o) => App.deviceChangedEvent -= HideContextMenu;
        }

        /// <summary>
        /// Both arguments are unused; the signature only has to match deviceChangedEvent.
        /// Dispatcher.Invoke is synchronous, so the raising thread waits until the menu is closed.
        /// </summary>
        private void HideContextMenu( string s ,bool b)
        {
            ContextMenu currentContextMenu = this.Resources["commandsPopup"] as ContextMenu;
            if(currentContextMenu != null)
            {
                System.Windows.Application.Current.Dispatcher.Invoke(new System.Windows.Forms.MethodInvoker(() => {
                    currentContextMenu.IsOpen = false;
                }));
            }
        }

        /// <summary>
        /// Clamps the Name column: at least 20 wide, and no wider than the tree's width minus the
        /// Size column. For example, with ActualWidth 400 and Size 100, dragging Name to 350 sets
        /// it to 300.
        /// </summary>
        private void GridViewColumnHeaderName_SizeChanged( object sender, SizeChangedEventArgs e )
        {
            if ( e.WidthChanged )
            {
                if ( e.NewSize.Width < 20 && treeView.Columns != null )
                {
                    treeView.Columns[ 0 ].Width = 20;
                }
                if ( e.NewSize.Width > (treeView.ActualWidth - treeView.Columns[ 1 ].Width ) && treeView.Columns != null )
                {
                    treeView.Columns[ 0 ].Width = treeView.ActualWidth - treeView.Columns[ 1 ].Width;
                }
            }
        }

        /// <summary>
        /// The mirror of the Name handler for the Size column: at least 20, and at most the tree's
        /// width minus the Name column.
        /// </summary>
        private void GridViewColumnHeaderSize_SizeChanged( object sender, SizeChangedEventArgs e )
        {
            if ( e.WidthChanged )
            {
                if ( e.NewSize.Width < 20 && treeView.Columns != null )
                {
                    treeView.Columns[ 1 ].Width = 20;
                }
                if ( e.NewSize.Width > (treeView.ActualWidth - treeView.Columns[ 0 ].Width) && treeView.Columns != null )
                {
                    treeView.Columns[ 1 ].Width = treeView.ActualWidth - treeView.Columns[ 0 ].Width;
                }
            }
        }

        private void BurnDataDiscCanvas_Loaded( object sender, RoutedEventArgs e )
        {
        }
        #region Editing

        /// <summary>
        /// The tree-wide edit flag lives in the view model; DataProjectPage_KeyDown returns early
        /// while it is set, so the tree keys do not act while a name is being typed.
        /// </summary>
        private bool IsTreeInEditMode { get { return _treeDataContext.IsTreeInEditMode;}set { _treeDataContext.IsTreeInEditMode = value; } }

        /// <summary>
        /// Does nothing when there is no current node. IsEditing always becomes true, and the
        /// argument only sets the tree-wide flag.
        /// </summary>
        private void SetCurrentItemInEditMode( bool EditMode )
        {
            if( CurrentSelectedItem != null)
            {
                CurrentSelectedItem.IsEditing = true;
                
                IsTreeInEditMode = EditMode;
            }
        }

        /// <summary>
        /// The same as SetCurrentItemInEditMode but for a given item and with no null check;
        /// EvaluateClicks passes PreviousSelectedItem.
        /// </summary>
        private void SetItemInEditMode(FSItem fsItem, bool EditMode)
        {
            fsItem.IsEditing = true;
            IsTreeInEditMode = EditMode;
        }

        /// <summary>
        /// The edit box takes the keyboard when it is shown. When it is hidden again, its text
        /// becomes the item's name, unless the edit was left with Escape.
        /// </summary>
        private void NameEditBox_IsVisibleChanged( object sender, DependencyPropertyChangedEventArgs e )
        {
            TextBox editBox = (TextBox)sender;

            if (editBox.IsVisible)
            {
                // Focus and select-all are queued at Input priority, so they run after this
                // visibility-change handler has returned.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    editBox.Focus();
                    editBox.SelectAll();
                }), System.Windows.Threading.DispatcherPriority.Input);
            }
            else if (Keyboard.IsKeyDown(Key.Escape))
            {
                // Keyboard.IsKeyDown reads the live key state, so Escape counts only while it is
                // still held as the box hides. UpdateTarget reloads the bound name and drops the
                // typed text.
                editBox.GetBindingExpression(TextBox.TextProperty).UpdateTarget();
            }
            else
            {
                // UpdateSource writes the typed text to the bound name.
                editBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            }
        }

        /// <summary>
        /// Focus in the edit box would select its TreeViewItem, and TreeViewItem_Selected ends the
        /// edit on a new selection; so the focus stops here.
        /// </summary>
        private void NameEditBox_GotFocus( object sender, RoutedEventArgs e )
        {
            e.Handled = true;
        }

        #endregion

        private void TreeViewItem_RequestBringIntoView( object sender, RequestBringIntoViewEventArgs e )
        {
        }

        #region Selection
        /// <summary>
        /// Hit-tests a point given in treeView coordinates and maps the visual hit to its FSItem.
        /// Returns null over empty space or over anything outside an item. Clicks, right clicks and
        /// rubber-band sampling all use it.
        /// </summary>
        private FSItem GetFSItemByMousePoint(System.Windows.Point pointToSearch)
        {
            HitTestResult hitResult = VisualTreeHelperExt.HitTestTreeViewItem(treeView, pointToSearch);
            DependencyObject visualHit = null;
            if (hitResult != null) visualHit = VisualTreeHelperExt.HitTestTreeViewItem(treeView, pointToSearch).VisualHit;
            FSItem item = GetFSItemFromTreeViewElement(visualHit);
            return item;
        }

        /// <summary>
        /// Walks visual parents up to the first TreeViewItem. The walk stops there even if its
        /// Header is not an FSItem, and the result is then null.
        /// </summary>
        private FSItem GetFSItemFromTreeViewElement(DependencyObject dependencyObject)
        {
            FSItem result = null;
            while (dependencyObject != null)
            {
                if (dependencyObject is TreeViewItem)
                {
                    result = ((TreeViewItem)dependencyObject).Header as FSItem;
                    break;
                }
                dependencyObject = VisualTreeHelper.GetParent(dependencyObject);
            }
            return result;
        }

        /// <summary>
        /// treeView.Tag holds the element whose selection TreeViewItem_Selected last handled. For
        /// the root, the scroll viewer first goes to the top, so the view opens at the start and
        /// not merely wherever the root row fits.
        /// </summary>
        private void OnTreeViewSelectionChanged()
        {
            TreeViewItem tvItem = VisualUpwardSearch<TreeViewItem>(treeView.Tag as DependencyObject) as TreeViewItem;
            if (tvItem != null)
            {
                if (( tvItem.Header as FSItem ).IsRoot == true)
                {
                    ScrollViewer scrollViewer = VisualUpwardSearch<ScrollViewer>(tvItem) as ScrollViewer;
                    if (scrollViewer != null) scrollViewer.ScrollToHome();
                }
                tvItem.BringIntoView();
            }
        }

        /// <summary>
        /// e.OriginalSource is the TreeViewItem that was selected, and it is cast without a check.
        /// Any exception in this handler is swallowed, so a failed cast leaves the selection state
        /// as it was.
        /// </summary>
        private void TreeViewItem_Selected( object sender, RoutedEventArgs e )
        {
            try
            {

                treeView.Tag = e.OriginalSource;
                FSItem item = (FSItem)((TreeViewItem)e.OriginalSource).Header;

                #region items selecting logic for keyboard Ctrl+A(Select All), Up arrow, Down arrow, PageUp, PageDown, Home, End both with Shift and without Shift key pressed:
                // Key.Next and Key.Prior are PageDown and PageUp. For these keys, and for Home and
                // End, the tree's own navigation picks the item, and these calls copy that choice
                // into the view model's selection, depending on whether Shift and Ctrl are held.
                if (System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.Next) ||
                    System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.End) ||
                    System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.Prior) ||
                    System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.Home))
                {
                    if (KeysState.IsShiftHold)
                    {
                        if (KeysState.IsCtrlHold)
                        {
                            _treeDataContext.SelectItemShiftMode(item, true);
                        }
                        else
                        {
                            _treeDataContext.SelectItemShiftMode(item, false);
                        }

                    }
                    else if (KeysState.IsCtrlHold)
                    {
                        _treeDataContext.SelectItem(item, false);
                    }
                    else
                    {
                        _treeDataContext.SelectItem(item, true);
                    }
                }
                #endregion

                // Only keyboard navigation scrolls the new selection into view; a mouse selection
                // leaves the scroll position alone.
                if (System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.Down) ||
                    System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.Up) ||
                    System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.Next) ||
                    System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.End) ||
                    System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.Prior) ||
                    System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.Home))
                {
                    OnTreeViewSelectionChanged();
                }

                // The edit box hides first, so the typed name is written before IsEditing checks it.
                if (PreviousSelectedItem != null)
                {
                    IsTreeInEditMode = false;
                    PreviousSelectedItem.IsEditing = false;
                }

                // Marks the routed Selected event as handled, so it goes no further along its
                // route.
                e.Handled = true;

                 // The command buttons' enablement depends on the selection, so it is refreshed
                 // after every change.
                 _treeDataContext.OnCanExecuteButtonsChanged();
            }
            catch (Exception) { }
        }
        #endregion

        #region Context popup handling
        /// <summary>
        /// A right release on an item outside the selection selects that item. On an item inside a
        /// multi-selection, only the current node moves, so the menu commands see the whole
        /// selection and the clicked item. Over empty space, only the enablement refresh runs.
        /// </summary>
        private void treeView_MouseRightButtonUp( object sender, MouseButtonEventArgs e )
        {
            FSItem item = GetFSItemByMousePoint(e.GetPosition(treeView));
            if (item != null)
            {
                //tree view item doesn't have any selection.
                if (!_treeDataContext._selectedItems.Contains(item))
                {
                    _treeDataContext.SelectItem(item, true);
                }
                else
                {
                    PreviousSelectedItem = CurrentSelectedItem;
                    CurrentSelectedItem = item;
                }
            }
            _treeDataContext.OnCanExecuteButtonsChanged();
        }

        private void TreeViewItem_PreviewMouseRightButtonUp( object sender, MouseEventArgs e )
        {
        }
        #endregion

        /// <summary>
        /// True after a plain press on an item and after a rubber band ends; false while a rubber
        /// band is active. TreeViewItem_MouseMove starts no drag while it is false.
        /// </summary>
        private bool _allowTreeViewItemsDrag;
        /// <summary>
        /// The item under the last left release, or null if that release was over empty space; a
        /// release on the same item while the timer runs arms a rename.
        /// </summary>
        private FSItem _previousMouseUpSelectedItem;
        /// <summary>
        /// The press position in MainGrid coordinates; it is the fixed corner of the rubber band.
        /// </summary>
        private Point _prevMouseDownPoint;


        #region Handling clicks on tree view
        /// <summary>
        /// A preview (tunnelling) handler, so it runs before the tree and its items react to the
        /// press.
        /// </summary>
        private void TreeView_PreviewMouseLeftButtonDown( object sender, MouseButtonEventArgs e )
        {
            HitTestResult hitResult = VisualTreeHelperExt.HitTest(treeView, e.GetPosition(treeView));
            if (hitResult == null)
            {
                return;
            }
            DependencyObject visualHit = hitResult.VisualHit;

            DependencyObject dependencyObject = visualHit;
            while (dependencyObject != null)
            {
                // Presses on an expander, a scrollbar, the column header row or the rename box are
                // left to those controls and never change the selection.
                if ((dependencyObject is TreeListViewExpander) ||
                    (dependencyObject is ScrollBar) || (dependencyObject is GridViewHeaderRowPresenter) ||
                    (dependencyObject is TextBox))
                    return;
                dependencyObject = VisualTreeHelper.GetParent(dependencyObject);
            }

            System.Windows.Point posStart = e.GetPosition(MainGrid);

            FSItem item = GetFSItemByMousePoint(e.GetPosition(treeView));
            // A press on empty space clears the selection unless Shift or Ctrl is held. It then
            // starts a rubber band and captures the mouse to MainGrid, so moves and the release
            // still arrive when the pointer leaves the grid.
            if (item == null)
            {
                if (KeysState.IsShiftHold == false && KeysState.IsCtrlHold == false) _treeDataContext.DeSelectAll(true);

                _prevMouseDownPoint = e.GetPosition(MainGrid);
                 isDraggingSelectionRect = true;
               _allowTreeViewItemsDrag = false;
               Mouse.Capture(MainGrid);
            }
            else
            {
                // A second press before the timer elapses is a double click: it cancels the timer
                // and any armed rename, and the selection is not touched again.
                _clickCounter++;
                if (_clickCounter == 2)
                {
                    MouseDoubleClickTimer.Stop();
                    _bEditModePending = false;
                    _clickCounter = 0;
                }
                else
                {
                    // These modifier branches return before the timer starts, so Ctrl and Shift
                    // clicks never arm a rename or enable an item drag.
                    if (KeysState.IsCtrlHold && KeysState.IsShiftHold)
                    {
                        _treeDataContext.SelectItemShiftMode(item, true);
                        return;
                    }
                    else if (KeysState.IsShiftHold)
                    {
                        _treeDataContext.SelectItemShiftMode(item, false);
                        return;
                    }
                    else if (KeysState.IsCtrlHold)
                    {
                        _treeDataContext.SelectOrDeselectItem(item);
                        return;
                    }
                    else if (PreviousSelectedItem != null && _treeDataContext._selectedItems.Contains(item))
                    {
                        _treeDataContext.SelectItem(item, false);
                    }
                    else
                    {
                        _treeDataContext.SelectItem(item, true);
                    }
                    // First click: the timer starts and drag is enabled from this press position.
                    PreviousSelectedItem = item;
                    MouseDoubleClickTimer.Start();
                    _clickCounter = 1;
                    _prevMouseDownPoint = e.GetPosition(MainGrid);
                    _allowTreeViewItemsDrag = true;
                }
            }
        }

        private void TreeView_PreviewMouseLeftButtonUp( object sender, MouseButtonEventArgs e )
        {
            // A release while a rubber band is active only ends it; the rename and
            // release-selection logic below is skipped.
            if (isDraggingSelectionRect)
            {
                ApplyDragSelectionRect();
            }
            else
            {
                FSItem item = GetFSItemByMousePoint(e.GetPosition(treeView));
                if (item != null)
                {
                    // Releasing on the same item as the previous release, while the timer runs,
                    // means a slow second click. This arms the rename, and EvaluateClicks performs
                    // it when the timer elapses; a double click has stopped the timer.
                    if (item == _previousMouseUpSelectedItem && MouseDoubleClickTimer.IsEnabled)
                    {
                        _bEditModePending = true;
                        return;
                    }

                    // A plain release on the current item calls SelectItem with true; with Shift
                    // or Ctrl held, the press has already set the selection.
                    if (item == CurrentSelectedItem)
                    {
                        if (!KeysState.IsShiftHold && !KeysState.IsCtrlHold)
                        {
                            _treeDataContext.SelectItem(item, true);
                        }
                    }
                    _previousMouseUpSelectedItem = item;
                }
                else
                {
                    _previousMouseUpSelectedItem = null;
                }
            }
        }

        /// <summary>
        /// Runs on the UI thread once a double-click interval has passed after the first click.
        /// It resets the counter, and only if a mouse-up armed a rename does it put
        /// PreviousSelectedItem into edit mode on the main dispatcher.
        /// </summary>
        private void EvaluateClicks( object source, EventArgs e )
        {
            // Stopped on every tick, so the timer fires once per first click.
            MouseDoubleClickTimer.Stop();
            _clickCounter = 0;
            if (_bEditModePending == true)
            {
                ThreadHelper.ExecuteInMainDispatcher(() =>
                {
                    SetItemInEditMode(PreviousSelectedItem, true);
                    _bEditModePending = false;
                }, true);
            }
        }

        #endregion

        #region Scrolling from keyboard
        /// <summary>
        /// Clears the click count and stops the timer, so a press before a scroll and a press after
        /// it are never taken as a double click. EvaluateClicks then does not run, so an armed
        /// rename is not performed.
        /// </summary>
        private void treeView_ScrollChanged( object sender, ScrollChangedEventArgs e )
        {
            EngineHelper.TraceWrite("Firing treeView_ScrollChanged");
            var scrollViewer = e.OriginalSource as ScrollViewer;
            // The offset is truncated to a whole number, for example 37.6 becomes 37.
            scrollViewer.ScrollToVerticalOffset((int)e.VerticalOffset);
            _clickCounter = 0;
            MouseDoubleClickTimer.Stop();
        }
        #endregion

        #region Keyboard handling

        /// <summary>
        /// Return and Escape clear the edit flag before the check below, so they end a rename and
        /// then fall through to key handling that ignores them. Any other key is left to the edit
        /// box while renaming.
        /// </summary>
        private void DataProjectPage_KeyDown( object sender, KeyEventArgs e )
        {
            if (e.Key == Key.Return || e.Key == Key.Escape)
            {
                IsTreeInEditMode = false;
            }
            if (IsTreeInEditMode) { return; }


            // Reads the tree's own DataContext and casts it without a check.
            var page = (DataProjectPage)treeView.DataContext;

            if (e.Key == Key.F2)
            {
                SetCurrentItemInEditMode(true);
                e.Handled = true;
            }

            // Removal runs only if the command allows it, and the keyboard focus then goes back to
            // the tree.
            if (e.Key == Key.Delete)
            {
                if (page.RemoveItemCommand.CanExecute(null))
                {
                    page.RemoveItemCommand.Execute(null);
                    treeView.Focus();
                    e.Handled = true;
                }
            }

            if (e.Key == Key.Insert)
            {
                if (page.CreateFolderCommand.CanExecute(null))
                {
                    page.CreateFolderCommand.Execute(null);
                    e.Handled = true;
                }
            }

            // Checks the physical Ctrl keys directly instead of KeysState.
            if (e.Key == Key.A)
            {
                if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                {
                    page.SelectAll();
                    e.Handled = true;
                }
            }

            // Up and Down walk the view model's flattened item list, not the tree's containers.
            if (e.Key == Key.Up)
            {
                treeView_SelectionMoveUpKeyboard();
            }

            if (e.Key == Key.Down)
            {
                treeView_SelectionMoveDownKeyboard();
            }

            // Left and Right collapse and expand the current node through its IsExpanded property.
            if (e.Key == Key.Left && CurrentSelectedItem != null)
            {
                CurrentSelectedItem.IsExpanded = false;
                e.Handled = true;
            }

            if (e.Key == Key.Right && CurrentSelectedItem != null)
            {
                CurrentSelectedItem.IsExpanded = true;
                e.Handled = true;
            }
        }

        /// <summary>
        /// PageUp is marked handled when the selected item is the root, so nothing further along
        /// the route acts on it.
        /// </summary>
        private void TreeViewItem_KeyDown( object sender, KeyEventArgs e )
        {
            if (e.Key == Key.Prior)
            {
                if (treeView.SelectedItem is FSItem)
                {
                    FSItem fsItem = treeView.SelectedItem as FSItem;
                    if (fsItem.IsRoot) e.Handled = true;
                }
            }
        }

        #region Move selection from keyboard
        /// <summary>
        /// Moves one step back in the flattened list from GetAllItems(true). With items [R, A, B]
        /// and B current, Up selects A; at index 0, or if the current item is not in the list,
        /// nothing changes. With no current item, the first item is selected.
        /// </summary>
        private void treeView_SelectionMoveUpKeyboard()
        {
            List<FSItem> allItems = _treeDataContext.fsTree.GetAllItems(true).ToList();
            if (CurrentSelectedItem != null && allItems.Count > 1)
            {
                int curIndex = allItems.IndexOf(CurrentSelectedItem);
                if (curIndex > 0)
                {
                    if (KeysState.IsShiftHold)
                    {
                        // Shift: the previous node's highlight is cleared, the neighbour is marked
                        // and becomes current, and SelectItemShiftMode extends from there.
                        PreviousSelectedItem.bSelected = false;
                        CurrentSelectedItem = allItems[curIndex - 1];
                        CurrentSelectedItem.bSelected = true;
                        _treeDataContext.SelectItemShiftMode(CurrentSelectedItem, false);
                    }
                    else
                    {
                        // Without Shift the whole selection is cleared first, so only the
                        // neighbour stays selected.
                        _treeDataContext.DeSelectAll(false);
                        CurrentSelectedItem = allItems[curIndex - 1];
                        _treeDataContext.SelectItem(CurrentSelectedItem, false);
                    }
                }
            }
            else if (CurrentSelectedItem == null)
            {
                _treeDataContext.SelectItem(allItems.First(), true);
            }
        }

        private void treeView_SelectionMoveDownKeyboard()
        {
            List<FSItem> allItems = _treeDataContext.fsTree.GetAllItems(true).ToList();
            if (CurrentSelectedItem != null && allItems.Count > 1)
            {
                int curIndex = allItems.IndexOf(CurrentSelectedItem);
                // If the current item is not in the list, IndexOf returns -1, so Down moves to
                // index 0 while Up does nothing.
                if (curIndex + 1 < allItems.Count)
                {
                    if (KeysState.IsShiftHold)
                    {
                        PreviousSelectedItem.bSelected = false;
                        CurrentSelectedItem = allItems[curIndex + 1];
                        CurrentSelectedItem.bSelected = true;
                        _treeDataContext.SelectItemShiftMode(CurrentSelectedItem, false);
                    }
                    else
                    {
                        _treeDataContext.DeSelectAll(false);
                        CurrentSelectedItem = allItems[curIndex + 1];
                        _treeDataContext.SelectItem(CurrentSelectedItem, false);
                    }
                }
            }
            else if (CurrentSelectedItem == null)
            {
                _treeDataContext.SelectItem(allItems.First(), true);
            }
        }
        #endregion

        #endregion

        #region Drag-n-Drop

        /// <summary>
        /// Returns false if the target is one of the source items or lies anywhere below one of
        /// them. For example, dragging folder F, which contains G, onto G: the first level does not
        /// hold G, but the recursion into F's children does, so the result is false.
        /// </summary>
        private bool IsDropEnabled( List<FSItem> source, FSItem target )
        {
            if (source.Contains(target))
            {
                return false;
            }

            for (int i = 0; i < source.Count; i++)
            {
                List<FSItem> srcChildren = source[i].Children.ToList();
                if (!IsDropEnabled(srcChildren, target))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Climbs visual parents from the element to the nearest TreeViewItem. Returns null when
        /// there is none, or when a parent is not a UIElement.
        /// </summary>
        private TreeViewItem GetNearestContainer( UIElement element )
        {
            TreeViewItem container = element as TreeViewItem;

            while (container == null && element != null)
            {
                element = VisualTreeHelper.GetParent(element) as UIElement;
                container = element as TreeViewItem;
            }

            return container;
        }


        /// <summary>
        /// Runs repeatedly while a drag is over the tree. It auto-scrolls near the edges,
        /// highlights the item under the pointer as the current node, and sets the allowed effect.
        /// </summary>
        private void treeView_DragOver( object sender, System.Windows.DragEventArgs e )
        {
            var mousePosition = e.GetPosition(treeView);
            #region scrolling tree with mouse position
            // autoscrolling
            var scrollViewer =
                VisualUpwardSearch<ScrollViewer>(e.OriginalSource as DependencyObject) as ScrollViewer;
            if (scrollViewer != null)
            {
                // Within 45 units of the top it scrolls up by 21; within 15 of the bottom it
                // scrolls down by 21. This repeats on every DragOver, so holding the pointer there
                // keeps scrolling.
                if (mousePosition.Y < 45)
                {
                    scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset - 21);
                }
                if (mousePosition.Y > (treeView.ActualHeight - 15))
                {
                    scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset + 21);
                }
            #endregion

                var hit = VisualTreeHelperExt.HitTest(treeView, e.GetPosition(treeView));
                DependencyObject depObj = hit.VisualHit;

                // Copy is the effect unless an item under the pointer overrides it below.
                e.Effects = System.Windows.DragDropEffects.Copy;
                e.Handled = true;
                while ( depObj != null)
                {
                    if ( depObj is TreeViewItem )
                    {
                        var item = depObj as TreeViewItem;
                        FSItem model = (FSItem)item.Header;
                        // The highlight follows the pointer: the previous node is cleared, the
                        // hovered node is marked, and current and previous shift by one.
                        if ( PreviousSelectedItem != null ) PreviousSelectedItem.bSelected = false;
                        model.bSelected = true;
                        PreviousSelectedItem = CurrentSelectedItem;
                        CurrentSelectedItem = model;
                        // Copy over the root, over a folder, or over any item when the data
                        // carries a file drop list; otherwise None. For example, internal items
                        // dragged over a plain file get None.
                        if ( model.IsRoot || model.isFolder || ((DataObject) e.Data).ContainsFileDropList() )
                        {
                            e.Effects = DragDropEffects.Copy;
                        }
                        else
                        {
                            e.Effects = DragDropEffects.None;
                        }

                        e.Handled = true;
                        return;
                    }
                    // Reaching the tree itself means the pointer is over empty tree space, so the
                    // hover highlight is removed.
                    if ( depObj == treeView )
                    {
                        if ( CurrentSelectedItem != null )
                        {
                            CurrentSelectedItem.bSelected = false;
                            CurrentSelectedItem = null;
                        }
                        e.Handled = true;
                        return;
                    }

                    depObj = VisualTreeHelper.GetParent(depObj);
                }
                // Reached only when the walk meets neither an item nor the tree; the pending drag
                // state is then dropped.
                draggedItems = null;
                targetItem = null;
            }
        }
        /// <summary>
        /// The current node when a drag starts; it is restored if the drag is cancelled and
        /// re-highlighted in treeView_DragLeave.
        /// </summary>
        private FSItem prevDragSelected;
        /// <summary>
        /// A copy of the selection for the drag in progress; null when no internal drag is running.
        /// </summary>
        private List<FSItem> draggedItems;
        /// <summary>
        /// Set by the drop handlers while DoDragDrop runs, and read by TreeViewItem_MouseMove after
        /// it returns.
        /// </summary>
        private FSItem targetItem;
        private Point prevPosition = new Point();
        private bool dragPrepare = false;
        /// <summary>
        /// DragDrop.DoDragDrop blocks until the drag ends. DragOver and the drop handlers run
        /// inside it, so targetItem is already set when it returns, and the move is made here.
        /// </summary>
        private void TreeViewItem_MouseMove(object sender, MouseEventArgs e)
        {
            if (_treeDataContext._selectedItems.FirstOrDefault() == null) return;
            if (!_allowTreeViewItemsDrag) return;
            try
            {
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    _bEditModePending = false;
                    Point pointEnd = e.GetPosition(treeView);
                    if (!dragPrepare)
                    {
                        dragPrepare = true;
                        prevPosition = pointEnd;
                        prevDragSelected = CurrentSelectedItem;
                    }
                    // The pointer must be more than 10 units from the tree's origin on some axis,
                    // and more than 10 from where the movement began. For example, from (50,40) to
                    // (50,52) is 12 in Y, so a drag starts.
                    if ((Math.Abs(pointEnd.X) > 10 || Math.Abs(pointEnd.Y) > 10) && (Math.Abs(pointEnd.X - prevPosition.X) > 10 || Math.Abs(pointEnd.Y - prevPosition.Y) > 10))
                    {
                        draggedItems = _treeDataContext._selectedItems.ToList();

                        if (draggedItems != null)
                        {
                            DragDropEffects dragDropEffect = DragDrop.DoDragDrop(treeView, draggedItems, DragDropEffects.Copy);
                            //Drag&Drop canceled (e.g. item dropped out of drop area).
                            if (dragDropEffect == DragDropEffects.None)
                            {
                                targetItem = null;
                                draggedItems = null;

                                // On a cancelled drag the previous item, if any, loses its
                                // highlight and the item current before the drag is restored.
                                if (PreviousSelectedItem != null)
                                    PreviousSelectedItem.bSelected = false;
                                CurrentSelectedItem = prevDragSelected;
                            }

                            //Drag&Drop succeed.
                            if (dragDropEffect == DragDropEffects.Copy && targetItem != null)
                            {
                                // If any dragged item already sits directly under the target,
                                // nothing is moved.
                                foreach (FSItem item in draggedItems)
                                {
                                    if (item.Parent == targetItem)
                                    {
                                        targetItem = null;
                                        draggedItems = null;
                                        return;
                                    }
                                }
                                // The move runs only if the target is not inside the dragged
                                // items; the target is then expanded and highlighted.
                                if (IsDropEnabled(draggedItems, targetItem))
                                {
                                    _treeDataContext.MoveItem(draggedItems, targetItem);
                                    targetItem.IsExpanded = true;
                                    targetItem.bSelected = true;
                                    PreviousSelectedItem = targetItem;
                                    targetItem = null;
                                    draggedItems = null;
                                    treeView.Focus();
                                }
                            }
                        }


                    }
                }
                else
                {
                    // Any movement without the left button resets the drag preparation, so the
                    // next press starts a new threshold measurement.
                    dragPrepare = false;
                    targetItem = null;
                    if (draggedItems != null)
                    {
                        draggedItems.Clear();
                        draggedItems = null;
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions from a drag are reported in a message box and not rethrown.
                System.Windows.MessageBox.Show(ex.Message + " when drag and drop", "Obtanix Pro", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        private void treeView_DragLeave( object sender, System.Windows.DragEventArgs e )
        {
            // On leaving the tree with no mouse button or modifier key held, the node that was
            // current at drag start is highlighted again.
            if ( e.KeyStates == DragDropKeyStates.None && prevDragSelected != null)
            {
                prevDragSelected.bSelected = true;
            }
        }

        /// <summary>
        /// Handles drops on the tree. Files from outside are queued with BeginInvoke, so AddFiles
        /// runs after this handler returns, with AllowDrop off while it runs.
        /// </summary>
        private void treeView_Drop( object sender, System.Windows.DragEventArgs e )
        {
            // drop from external source
            if ( e.Data is DataObject )
            {
                if ( ( (DataObject)e.Data ).ContainsFileDropList() )
                {
                    StringCollection Paths = ( (DataObject)e.Data ).GetFileDropList();

                    this.Dispatcher.BeginInvoke( new ThreadStart( () =>
                    {
                        _treeDataContext.AllowDrop = false;
                        _treeDataContext.AddFiles( Paths );
                        _treeDataContext.AllowDrop = true;
                    } ) );
                }
            }
            // drop from current src
            if ( draggedItems != null )
            {

                // An internal drop with no item target falls back to the tree's first top-level
                // item, so dropping on empty space moves into it.
                if ( targetItem == null )
                {
                    targetItem = treeView.Items[ 0 ] as FSItem;
                }
            }
            treeView.Focus();
        }

        /// <summary>
        /// Drop happens on item.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event args.</param>
        private void treeViewItem_Drop(object sender, System.Windows.DragEventArgs e)
        {
            // Starts with effect None. An internal drag over an item sets targetItem and returns
            // Copy to DoDragDrop; anything else goes to treeView_Drop and clears the drag list.
            // Exceptions are swallowed.
            try
            {
                e.Effects = DragDropEffects.None;
                e.Handled = true;

                TreeViewItem item = GetNearestContainer(e.OriginalSource as UIElement);
                if (item != null && draggedItems != null)
                {
                    targetItem = (FSItem)item.Header;
                    e.Effects = DragDropEffects.Copy;
                }
                else
                {
                    treeView_Drop(sender, e);
                    // Files from outside the program come with no dragged list.
                    if (draggedItems != null)
                        draggedItems.Clear();
                    draggedItems = null;
                }
            }

            catch(Exception) { }
        }
        #endregion

        #region Selection rectangle
        /// <summary>
        /// True from a press on empty space until the rubber band is applied.
        /// </summary>
        private bool isDraggingSelectionRect;
        /// <summary>
        /// Set once the pointer has moved DragSelectionStartDistanceThreshold from the press; the
        /// rectangle is shown only after that.
        /// </summary>
        private bool isDragInited;
        private void MainGrid_MouseMove( object sender, MouseEventArgs e )
        {
            if (isDraggingSelectionRect)
            {
                Point curMouseDownPoint = e.GetPosition(this);
                // The synchronous Invoke replaces the position with one relative to MainGrid, the
                // same space as _prevMouseDownPoint.
                this.Dispatcher.Invoke(new System.Windows.Forms.MethodInvoker(delegate
                {
                    curMouseDownPoint = Mouse.GetPosition(MainGrid);
                }));
                // For example, a press at (100,100) and a pointer at (103,104) are 5 apart, which
                // meets the threshold and shows the rectangle.
                if (!isDragInited && CalculateDistanceBetweenPoints(_prevMouseDownPoint, curMouseDownPoint) >= DragSelectionStartDistanceThreshold)
                {
                    InitDragSelectionRect(_prevMouseDownPoint, curMouseDownPoint);
                    isDragInited = true;
                }
                else if (isDragInited && e.LeftButton == MouseButtonState.Pressed)
                {
                    UpdateDragSelectionRect(_prevMouseDownPoint, curMouseDownPoint);

                    ProcessDragSelection();
                }
                e.Handled = true;
            }
            e.Handled = false;
        }

        /// <summary>
        /// Ends the rubber band; ApplyDragSelectionRect also releases the mouse capture set on
        /// MainGrid.
        /// </summary>
        private void MainGrid_MouseUp( object sender, MouseEventArgs e )
        {
            ReleaseMouseCapture();
            ApplyDragSelectionRect();
        }

        /// <summary>
        /// Maps the rectangle's canvas position through screen coordinates into tree coordinates
        /// and compares it with previousArea. Growth selects the items on the new edge; shrinking
        /// deselects items outside the rectangle, except while Shift is held.
        /// </summary>
        private void ProcessDragSelection()
        {
            double xCanvasPos = Canvas.GetLeft(dragSelectionBorder);
            double yCanvasPos = Canvas.GetTop(dragSelectionBorder);

            Point translatedCanvasPos = new Point(xCanvasPos, yCanvasPos);
            translatedCanvasPos = MainGrid.PointToScreen(translatedCanvasPos);
            translatedCanvasPos = treeView.PointFromScreen(translatedCanvasPos);
            xCanvasPos = translatedCanvasPos.X;
            yCanvasPos = translatedCanvasPos.Y;

            double width = dragSelectionBorder.Width;
            double height = dragSelectionBorder.Height;

            var rect = new Rect(xCanvasPos, yCanvasPos, width, height);

            if (rect.X < previousArea.X && rect.Width > previousArea.Width)
            {
                DragSelectItems(rect, true);
            }
            // Width grew with the same left edge: the strip at the new right edge is sampled. For
            // example, a width change from 100 to 130 at X 50 samples the vertical line at X 180.
            if (rect.Width > previousArea.Width && rect.X == previousArea.X)
            {
                DragSelectItems(new Rect(rect.X + width, rect.Y, width, height), true);
            }
            if (rect.Y < previousArea.Y && rect.Height > previousArea.Height)
            {
                DragSelectItems(rect, false);
            }
            if (rect.Height > previousArea.Height && rect.Y == previousArea.Y)
            {
                DragSelectItems(new Rect(rect.X, rect.Y + height, width, height), false);
            }

            // With Shift held the rectangle only adds items; shrinking it keeps them selected.
            if (KeysState.IsShiftHold)
            {
                previousArea = rect;
                return;
            }
            #region deselect scoope:
            // Each shrinking case passes the whole current rectangle, and DragDeSelectItems
            // deselects every selected item it does not hit.
            if (rect.Width < previousArea.Width && rect.X == previousArea.X)
            {
                DragDeSelectItems(rect, true);
            }
            if (rect.X > previousArea.X && rect.Width < previousArea.Width)
            {
                DragDeSelectItems(rect, true);
            }
            if (rect.Height < previousArea.Height && rect.Y == previousArea.Y)
            {
                DragDeSelectItems(rect, false);
            }
            if (rect.Y > previousArea.Y && rect.Height < previousArea.Height)
            {
                DragDeSelectItems(rect, false);
            }
            #endregion
            previousArea = rect;
        }

        /// <summary>
        /// Samples every unit along one line: down the column at dragArea.X when verticalDirection
        /// is true, otherwise along the row at dragArea.Y. New hits are added to
        /// previouslyDragSelectedItems, and then every item in that list is passed to SelectItem
        /// with false.
        /// </summary>
        private void DragSelectItems(Rect dragArea, bool verticalDirection)
        {
            double startX = dragArea.X;
            double startY = dragArea.Y;

            if (verticalDirection == true)
            {
                for (double i = startY; i < startY + dragArea.Height; i += 1)
                {
                    FSItem item = GetFSItemByMousePoint(new Point(startX, i));
                    if (item != null)
                    {
                        if (!previouslyDragSelectedItems.Contains(item))
                        {
                            previouslyDragSelectedItems.Add(item);
                        }
                    }
                }
            }
            else
            {
                for (double i = startX; i < startX + dragArea.Width; i += 1)
                {
                    FSItem item = GetFSItemByMousePoint(new Point(i, startY));
                    if (item != null)
                    {
                        if (!previouslyDragSelectedItems.Contains(item))
                        {
                            previouslyDragSelectedItems.Add(item);
                        }
                    }
                }
            }

            foreach (FSItem item in previouslyDragSelectedItems)
            {
                _treeDataContext.SelectItem(item, false);
            }
        }

        /// <summary>
        /// Samples a grid every 9 units across and 14 down; a 30 by 30 area gives 4 columns by 3
        /// rows, so 12 points. Every selected item not hit is deselected.
        /// </summary>
        private void DragDeSelectItems(Rect dragArea, bool verticalDirection)
        {
            double startX = dragArea.X;
            double startY = dragArea.Y;

            List<FSItem> intersectedFSItems = new List<FSItem>();
            List<FSItem> clonedPreviousItems = new List<FSItem>();
            clonedPreviousItems.AddRange(_treeDataContext._selectedItems);

            for (double i = startX; i < startX + dragArea.Width; i += 9)
            {
                for (double j = startY; j < startY + dragArea.Height; j += 14)
                {
                    FSItem item = GetFSItemByMousePoint(new Point(i, j));
                    if (item != null)
                    {
                        if (!intersectedFSItems.Contains(item))
                        {
                            intersectedFSItems.Add(item);
                        }   
                    }
                }
            }

            foreach (FSItem intersectedItem in intersectedFSItems)
            {
                clonedPreviousItems.Remove(intersectedItem);
            }

            foreach (FSItem deSelectedItem in clonedPreviousItems)
            {
                _treeDataContext.DeSelectItem(deSelectedItem);
            }

            // The list now refers to the view model's own selection list, not a copy.
            previouslyDragSelectedItems = _treeDataContext._selectedItems;
        }


        /// <summary>
        /// Cancels any armed rename and records the starting rectangle. The Rect constructor orders
        /// the two corners. The list is seeded with the current selection, and the canvas is shown.
        /// </summary>
        private void InitDragSelectionRect( Point pt1, Point pt2 )
        {
            _bEditModePending = false;
            previousArea = new Rect(pt1, pt2);
            UpdateDragSelectionRect(pt1, pt2);
            previouslyDragSelectedItems = _treeDataContext._selectedItems;
            this.Dispatcher.Invoke(new System.Windows.Forms.MethodInvoker(delegate
            {
                dragSelectionCanvas.Visibility = Visibility.Visible;
            }));
        }

        /// <summary>
        /// Negative coordinates are set to 0 and the rectangle runs from the smaller corner. For
        /// example, (200,50) and (120,90) give x 120, y 50, width 80, height 40. Width is cut at
        /// MainGrid's width, and height at MainGrid's height minus the Advanced panel's height.
        /// </summary>
        private void UpdateDragSelectionRect( Point pt1, Point pt2 )
        {
            if ( pt1.X < 0 ) pt1.X = 0;
            if ( pt2.X < 0 ) pt2.X = 0;
            if ( pt1.Y < 0 ) pt1.Y = 0;
            if ( pt2.Y < 0 ) pt2.Y = 0;

            double x, y, width, height;

            // Define x & y start positions & total width/height of the rectangle
            if ( pt2.X < pt1.X )
                x = pt2.X;
            else
                x = pt1.X;

            width = Math.Abs( pt1.X - pt2.X );

            if ( x + width > MainGrid.ActualWidth )
            {
                width = MainGrid.ActualWidth - x;
            }

            if ( pt2.Y < pt1.Y )
                y = pt2.Y;
            else
                y = pt1.Y;

            if ( y < 0 )
            {
                y = 0;
            }

            height = Math.Abs( pt1.Y - pt2.Y );

            if ( y + height > ( MainGrid.ActualHeight - Advanced.ActualHeight ) )
            {
                height = ( MainGrid.ActualHeight - Advanced.ActualHeight ) - y;
            }

            this.Dispatcher.Invoke( new System.Windows.Forms.MethodInvoker( delegate
            {
                Canvas.SetLeft( dragSelectionBorder, x );
                Canvas.SetTop( dragSelectionBorder, y );
                dragSelectionBorder.Width = width;
                dragSelectionBorder.Height = height;
            } ) );
        }

        private Rect previousArea;
        private List<FSItem> previouslyDragSelectedItems = new List<FSItem>();
        /// <summary>
        /// Resets the rubber-band flags, re-enables item drags and releases the capture. The
        /// selection stays as the rectangle left it, the canvas is hidden and the tree takes focus.
        /// </summary>
        private void ApplyDragSelectionRect()
        {
            isDraggingSelectionRect = false;
            isDragInited = false;
            _allowTreeViewItemsDrag = true;
            Mouse.Capture(null);
            previouslyDragSelectedItems = _treeDataContext._selectedItems;

            this.Dispatcher.Invoke(new System.Windows.Forms.MethodInvoker(delegate
            {
                dragSelectionCanvas.Visibility = Visibility.Hidden;
                treeView.Focus();
            }));
        }

        #endregion

        #region Button & Menu item clicks
        private void BootImageItem_Click( object sender, RoutedEventArgs e )
        {
            // With no FSItem selected, null is passed to MarkItemAsBoot. The current node is the
            // item clicked last, also by the right button that opened this menu.
            FSItem curItem = CurrentSelectedItem;
            ((DataProjectPage)DataContext).MarkItemAsBoot(curItem);
        }

        private void Name_Click( object sender, RoutedEventArgs e )
        {
            ((DataProjectPage)DataContext).SortTreeByName();
        }

        private void Size_Click( object sender, RoutedEventArgs e )
        {
            ((DataProjectPage)DataContext).SortTreeBySize();
        }

        /// <summary>
        /// Records which storyboard ran last; it starts false, so the first toggle shows the panel.
        /// </summary>
        private bool bAdvancedShown;


        private void Advanced_Click( object sender, RoutedEventArgs e )
        {
            if (bAdvancedShown == false)
            {
                App.AdvancedPanelShow.Begin();
            }
            else
            {
                App.AdvancedPanelHide.Begin();
            }
            bAdvancedShown = !bAdvancedShown;
        }

        private void SlidePanel_MouseLeftButtonUp( object sender, MouseButtonEventArgs e )
        {
            // Only a release within the top 18 units of the slide panel toggles it.
            if (e.GetPosition(SlidePanel).Y > 18)
                return;

            if (bAdvancedShown == false)
            {
                App.AdvancedPanelShow.Begin();
            }
            else
            {
                App.AdvancedPanelHide.Begin();
            }
            bAdvancedShown = !bAdvancedShown;
        }

        #endregion

        /// <summary>
        /// Matches the exact runtime type, so a subclass of T does not match. Returns the source
        /// itself if it matches, or null once the root is passed.
        /// </summary>
        private static DependencyObject VisualUpwardSearch<T>( DependencyObject source )
        {
            while ( source != null && source.GetType() != typeof( T ) )
            {
                source = VisualTreeHelper.GetParent( source );
            }
            return source;
        }

        private double CalculateDistanceBetweenPoints( Point p1, Point p2 )
        {
            // The Euclidean distance; for example, (0,0) and (3,4) are 5 apart.
            return Math.Abs((p1 - p2).Length);
        }

        /// <summary>
        /// The distance the pointer must move from the press before the rubber band is shown.
        /// </summary>
        private const int DragSelectionStartDistanceThreshold = 5;
    }
}
