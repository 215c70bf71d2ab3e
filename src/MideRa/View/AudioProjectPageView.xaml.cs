/*
 * Code-behind for a page that lists audio tracks in a DataGrid and passes user actions to the
 * AudioProjectPage view model held in the DataContext. Left-button releases are counted on the UI
 * thread, and a timer set to the system double-click time tells single clicks from double clicks.
 * A repeated single click on one row opens a cell for editing, and a double click plays the track.
 * Dropped files are checked against the engine's media manager, the row under the pointer is
 * highlighted, and the files are inserted after that row. Pause-column edits are filtered as they
 * are typed and validated as mm:ss or hh:mm:ss before they reach the view model.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Runtime.InteropServices;
using System.Windows.Media.Animation;
using System.Collections.Specialized;
using System.Timers;
using MideRa.ViewModel;
using System.Windows.Threading;
using EngineLib;
using DTEngine;

namespace MideRa.View
{
    /// <summary>
    /// Interaction logic for AudioProjectPageView.xaml
    /// </summary>
    public partial class AudioProjectPageView : UserControl
    {
        /// <summary>
        /// Returns the system double-click interval in milliseconds. It sets how long ClickTimer
        /// waits for a second click.
        /// </summary>
        [DllImport("user32.dll")]
        static extern uint GetDoubleClickTime();

        /// <summary>
        /// Both come from the "PanelHide" and "PanelShow" resources in the constructor, and
        /// bAdvancedShown picks which one runs next.
        /// </summary>
        private Storyboard MenuHide;
        private Storyboard MenuShow;

        private DispatcherTimer ClickTimer;
        /// <summary>
        /// Counts consecutive left-button releases at one exact point. It is reset to 0 after the
        /// timer evaluates the clicks or after a double click is handled.
        /// </summary>
        private int ClickCounter = 0;
        /// <summary>
        /// Position of the last left-button release, relative to AudioListView.
        /// AudioListView_FindItemSelect also hit-tests at this point, so it must be set before that
        /// method runs.
        /// </summary>
        private Point PrevMousePoint;
        /// <summary>
        /// True while the advanced panel is shown. It is shared by the panel-header click and the
        /// Advanced button, so the two stay in step.
        /// </summary>
        private bool bAdvancedShown;
        private System.Windows.Forms.MethodInvoker delegateSingleClickInvoker;
        /// <summary>
        /// Number of later single clicks off the rows that still act on the selection. It is set to
        /// 2 when editing starts and drops by one per such click.
        /// </summary>
        private int nCount = 0;
        /// <summary>
        /// Row index of the previous single or double click, or -1 when that click hit no row.
        /// </summary>
        private int nPrevItemSelect = -1;
        /// <summary>
        /// Set in BeginningEdit and cleared in CellEditEnding on commit or cancel. Delete is
        /// ignored while it is set.
        /// </summary>
        private bool bIsInEditMode;

        public AudioProjectPageView()
        {
            InitializeComponent();

            // FindResource throws if a key is absent, so both storyboards must be defined in the
            // control's resources.
            MenuHide = (Storyboard)FindResource("PanelHide");
            MenuShow = (Storyboard)FindResource("PanelShow");

            // Ticks on the UI thread, where the clicks are counted.
            ClickTimer = new DispatcherTimer();
            // A second release at the same point before the tick counts as a double click. Without
            // one, the tick reports a single click.
            ClickTimer.Interval = TimeSpan.FromMilliseconds(GetDoubleClickTime());
            ClickTimer.Tick += EvaluateClicks;
            // Subscribed only while the view is loaded, so the static event keeps no old view.
            Loaded += (s, e) => App.deviceChangedEvent += HideContextMenu;
            Unloaded += (s, e) => App.deviceChangedEvent -= HideContextMenu;
        }

        /// <summary>
        /// Handler for App.deviceChangedEvent; it ignores both arguments. Dispatcher.Invoke runs
        /// the closing on the view's own thread, whatever thread raises the event. Any exception is
        /// swallowed, and the menu is then left as it was.
        /// </summary>
        void HideContextMenu(string s, bool b)
        {
            try
            {
                this.Dispatcher.Invoke(new System.Windows.Forms.MethodInvoker(delegate()
                {
                    ContextMenu commandsPopup = this.Resources["commandsPopup"] as ContextMenu;
                    if (commandsPopup != null)
                    {
                        commandsPopup.IsOpen = false;
                    }
                }));
            }
            catch (Exception)
            {
            }
        }

        private void SlidePanel_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Only releases within 18 units of the panel's top edge toggle it. For example, Y = 10
            // toggles the panel, while Y = 30 returns without doing anything.
            if (e.GetPosition(SlidePanel).Y > 18)
                return;

            if (!bAdvancedShown)
            {
                MenuShow.Begin();
                bAdvancedShown = true;
            }
            else
            {
                MenuHide.Begin();
                bAdvancedShown = false;
            }
        }

        private void AudioListView_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Menu items are addressed by position. Items 1 and 2 follow CanMoveUp and
            // CanMoveDown, item 3 needs a selection, item 4 needs at least one row, and item 0 is
            // never changed. Every item must be a MenuItem whose Icon is an Image, or the casts
            // below throw.
            ContextMenu contextPopup = (ContextMenu)this.FindResource("commandsPopup");
 
            if (AudioListView.SelectedItems.Count == 0)
            {
                ((MenuItem)contextPopup.Items[1]).IsEnabled = false;
                ((MenuItem)contextPopup.Items[2]).IsEnabled = false;
                ((MenuItem)contextPopup.Items[3]).IsEnabled = false;
            }
            else
            {
                if (((AudioProjectPage)this.DataContext).CanMoveUp)
                    ((MenuItem)contextPopup.Items[1]).IsEnabled = true;
                else
                    ((MenuItem)contextPopup.Items[1]).IsEnabled = false;

                if (((AudioProjectPage)this.DataContext).CanMoveDown)
                    ((MenuItem)contextPopup.Items[2]).IsEnabled = true;
                else
                    ((MenuItem)contextPopup.Items[2]).IsEnabled = false;

                ((MenuItem)contextPopup.Items[3]).IsEnabled = true;
            }

            if (AudioListView.Items.Count != 0)
            {
                ((MenuItem)contextPopup.Items[4]).IsEnabled = true;
            }
            else
            {
                ((MenuItem)contextPopup.Items[4]).IsEnabled = false;
            }
            
            // Dims the icon of each disabled item to half opacity and restores full opacity on
            // enabled items. This runs on every opening because the enabled state changes between
            // openings.
            for (int i = 0; i < contextPopup.Items.Count; ++i)
            {
                if (!((System.Windows.Controls.MenuItem)contextPopup.Items[i]).IsEnabled)
                {
                    System.Windows.Controls.Image image = (System.Windows.Controls.Image)((System.Windows.Controls.MenuItem)contextPopup.Items[i]).Icon;
                    image.Opacity = 0.5;
                    ((System.Windows.Controls.MenuItem)contextPopup.Items[i]).Icon = image;
                }
                else
                {
                    System.Windows.Controls.Image image = (System.Windows.Controls.Image)((System.Windows.Controls.MenuItem)contextPopup.Items[i]).Icon;
                    image.Opacity = 1;
                    ((System.Windows.Controls.MenuItem)contextPopup.Items[i]).Icon = image;
                }
            }

            contextPopup.IsOpen = true;
        }

        private void AudioListView_Drop(object sender, DragEventArgs e)
        {
            // Only file drops are handled here; other data is ignored.
            if (e.Data is DataObject && ((DataObject)(e.Data)).ContainsFileDropList())
            {
                // Find the DataGridRow that we dropped on.
                DependencyObject dep = (DependencyObject)VisualTreeHelper.HitTest(AudioListView, e.GetPosition(AudioListView)).VisualHit;
                // After the walk, index is the row's index when a row was hit. It is -2 when the
                // walk reached the grid itself without finding a row, and -1 when it ended without
                // reaching the grid.
                int index = -1;
                while (dep != null)
                {
                    if (dep is DataGridRow)
                    {
                        index = ((DataGridRow)dep).GetIndex();
                        break;
                    }
                    if (dep == AudioListView)
                    {
                        index = -2;
                        break;
                    }
                    dep = VisualTreeHelper.GetParent(dep);
                }

                // AddFiles receives the position after the target row. Dropping on row 3 passes 4;
                // a drop on empty grid space passes -1, and a walk that never reaches the grid
                // passes 0. What AddFiles does with -1 is up to that method.
                StringCollection Files = ((DataObject)(e.Data)).GetFileDropList();

                ((ViewModel.AudioProjectPage)(AudioListView.DataContext)).AddFiles(index + 1, Files);
            }
        }

        private void AudioListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Mirrors the grid's selection into the view model's SelectedItems. Added items are
            // inserted only if absent, so there are no duplicates, and removed items are dropped
            // if present. SelectionChanged is called after both lists are applied.
            if (((ViewModel.AudioProjectPage)(AudioListView.DataContext)) != null)
            {
                for (int i = 0; i < e.AddedItems.Count; ++i)
                {
                    if (!((ViewModel.AudioProjectPage)(AudioListView.DataContext)).SelectedItems.Contains((ViewModel.AudioData)e.AddedItems[i]))
                    {
                        ((ViewModel.AudioProjectPage)(AudioListView.DataContext)).SelectedItems.Add((ViewModel.AudioData)e.AddedItems[i]);
                    }
                }

                for (int i = 0; i < e.RemovedItems.Count; ++i)
                {
                    if (((ViewModel.AudioProjectPage)(AudioListView.DataContext)).SelectedItems.Contains((ViewModel.AudioData)e.RemovedItems[i]))
                    {
                        int index = ((ViewModel.AudioProjectPage)(AudioListView.DataContext)).SelectedItems.IndexOf((ViewModel.AudioData)e.RemovedItems[i]);
                        ((ViewModel.AudioProjectPage)(AudioListView.DataContext)).SelectedItems.RemoveAt(index);
                    }
                }

                ((ViewModel.AudioProjectPage)(AudioListView.DataContext)).SelectionChanged();
            }
        }

        /// <summary>
        /// Runs on the UI thread, like the clicks it counts. The timer repeats by default, so it
        /// is stopped first. ClickCounter is 1 only if no second click arrived within the
        /// double-click time.
        /// </summary>
        private void EvaluateClicks(Object source, EventArgs e)
        {
            ClickTimer.Stop();

            if (ClickCounter == 1)
            {
                try
                {
                    // Called from the timer tick on the UI thread, so Invoke runs the handler at
                    // once. Exceptions are shown in a message box, with the inner message for
                    // TargetInvocationException.
                    AudioListView.Dispatcher.Invoke(new System.Windows.Forms.MethodInvoker(delegate()
                    {
                        AudioListView_MouseSingleClick();
                    }));
                }
                catch (System.Reflection.TargetInvocationException ex)
                {
                    MessageBox.Show(ex.Message + " (" + ex.InnerException.Message + ") when single-click", "Obtanix Pro", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message + " when single-click", "Obtanix Pro", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }

            // Reset for every count, including 2 or more, so the next release starts a new
            // sequence.
            ClickCounter = 0;
        }

        private void AudioListView_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Every release first leaves edit mode and makes the grid read-only. Editing comes
            // back only through a repeated single click or F2.
            AudioListView.IsReadOnly = true;
            AudioListView.CancelEdit();

            // A release is ignored while the left button is still reported pressed.
            if (e.LeftButton == MouseButtonState.Pressed)
                return;

            ClickTimer.Stop();
            Point curPos = e.GetPosition(AudioListView);
            // Points are compared exactly, so any movement between clicks restarts the count. For
            // example, (10,20) then (10,20) gives 2, while (10,20) then (11,20) gives 1.
            if (PrevMousePoint != curPos)
                ClickCounter = 1;
            else
                ++ClickCounter;

            PrevMousePoint = curPos;

            if (ClickCounter == 2)
            {
                try
                {
                    // The double click is handled at once, without waiting for the timer. The
                    // counter is cleared only if the handler returns normally.
                    AudioListView_MouseDoubleClick(sender, e);
                    ClickCounter = 0;
                    ClickTimer.Stop();
                }
                catch (System.Reflection.TargetInvocationException ex)
                {
                    MessageBox.Show(ex.Message + " (" + ex.InnerException.Message + ") when double-click", "Obtanix Pro", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message + " when double-click", "Obtanix Pro", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }
            else if (curPos.X < AudioListView.ActualWidth && curPos.X > 0 && curPos.Y < AudioListView.ActualHeight && curPos.Y > 0)
            {
                // The timer starts only for releases strictly inside the grid's bounds. Releases
                // on or beyond the edge are never evaluated as single clicks.
                ClickTimer.Start();
            }
        }

        /// <summary>
        /// Hit-tests at PrevMousePoint and walks up the visual tree to the enclosing DataGridRow.
        /// Returns that row's index, or -1 when none is found; in that case it also clears the
        /// whole selection as a side effect.
        /// </summary>
        private int AudioListView_FindItemSelect()
        {
            // Find the DataGridRow that we clicked on.
            DependencyObject dep = (DependencyObject)VisualTreeHelper.HitTest(AudioListView, PrevMousePoint).VisualHit;
            int index = -1;
            while (dep != null)
            {
                if (dep is DataGridRow)
                {
                    index = ((DataGridRow)dep).GetIndex();
                    break;
                }
                dep = VisualTreeHelper.GetParent(dep);
            }
            if (index < 0)
            {
                AudioListView.UnselectAll();
            }

            return index;
        }

        private void AudioListView_MouseSingleClick()
        {
            int index = AudioListView_FindItemSelect();
            try
            {
                // A second single click on the same row as the previous single click opens the
                // current cell for editing; clicks off the rows never do. nCount = 2 then allows
                // two later clicks off the rows to be handled below.
                if (nPrevItemSelect == index && index != -1)
                {
                    AudioListView.IsReadOnly = false;
                    AudioListView.BeginEdit();

                    nCount = 2;
                }
                else
                {
                    // A click on another row, or off the rows, ends editing. Trace: click row 3
                    // twice, and editing starts with nCount 2. A click on blank space (selection
                    // already cleared by FindItemSelect) reselects row 3, and nCount becomes 1. A
                    // second blank click clears the selection, and nCount becomes 0.
                    AudioListView.IsReadOnly = true;
                    AudioListView.CancelEdit();
                    if (nCount > 0 && index == -1)
                    {
                        if (nCount == 2)
                        {
                            AudioListView.SelectedIndex = nPrevItemSelect;
                        }
                        else
                        {
                            AudioListView.SelectedIndex = -1;
                        }
                        --nCount;
                    }
                }
            }
            catch (System.Reflection.TargetInvocationException ex)
            {
                MessageBox.Show(ex.Message + " (" + ex.InnerException.Message + ")", "Obtanix Pro", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Obtanix Pro", MessageBoxButton.OK, MessageBoxImage.Hand);
            }

            // Recorded even when an exception was shown, so the next click compares against this
            // one.
            nPrevItemSelect = index;
        }
        
        private void AudioListView_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
        } 

        /// <summary>
        /// Accepts "mm:ss" or "hh:mm:ss", where every field is exactly two ASCII digits and h &lt;
        /// 24, m &lt; 60, s &lt; 60. Examples: "05:30" and "01:02:03" pass; "5:30", "0530", "12:60"
        /// and "24:00:00" fail.
        /// </summary>
        private bool IsInDurationFormat(string text)
        {
            if (text.Length > 8)
                return false;

            if (!text.Contains(':'))
                return false;

            string[] column_text = text.Split(new[] { ':' });
            if (column_text.Length > 3)
                return false;

            for (int i = 0; i < column_text.Length; ++i)
            {
                // The per-character check limits fields to '0'..'9', so the Int32.Parse calls
                // below cannot fail.
                if (column_text[i].Length != 2 || column_text[i].Any(c => c < '0' || c > '9'))
                    return false;
            }

            int h = 0, m = 0, s = 0;
            if (column_text.Length == 3)
            {
                h = Int32.Parse(column_text[0]);
                m = Int32.Parse(column_text[1]);
                s = Int32.Parse(column_text[2]);
            }
            else
            {
                m = Int32.Parse(column_text[0]);
                s = Int32.Parse(column_text[1]);
            }

            if (h >= 24 || m >= 60 || s >= 60)
                return false;

            return true;
        }

        /// <summary>
        /// Display index 4 is the pause column; edits in other columns skip validation. An empty
        /// pause is stored as "00:00". An invalid pause restores the track's current Pause value
        /// and sets e.Cancel, which keeps the cell in edit mode with bIsInEditMode still set. A
        /// valid edit goes to RenameItem with the column index and the track's position in
        /// ListViewAudio, and then the space is recalculated.
        /// </summary>
        private void AudioListView_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            if (e.EditAction == DataGridEditAction.Cancel)
            {
                bIsInEditMode = false;
                return;
            }

            // Assumes the editing element is a TextBox hosted directly in a DataGridCell, as in a
            // text column.
            DataGridCell cell = e.EditingElement.Parent as DataGridCell;
            int index = cell.Column.DisplayIndex;

            AudioData audio_data = (AudioData)e.Row.Item;
            string text = ((TextBox)cell.Content).Text;

            if ((text == "") && (index == 4))
            {
                text = "00:00";
                ((TextBox)cell.Content).Text = text;
            }

            if (index == 4 && !IsInDurationFormat(text))
            {
                MessageBox.Show(App.m_MainWnd, "Wrong pause format!", "Obtanix Pro", MessageBoxButton.OK);
                ((TextBox)cell.Content).Text = audio_data.Pause;
                e.Cancel = true;
                return;
            }

            // The track's position is looked up in ListViewAudio rather than taken from the row,
            // because the two can differ.
            int List_index = ((AudioProjectPage)AudioListView.DataContext).ListViewAudio.IndexOf(audio_data);

            ((AudioProjectPage)AudioListView.DataContext).RenameItem(index, List_index, text);
            ((AudioProjectPage)AudioListView.DataContext).RecalculateSpace();
            bIsInEditMode = false;
        }

        /// <summary>
        /// Toggles the column's direction: none or descending becomes ascending, and ascending
        /// becomes descending. The view model then does the sorting.
        /// </summary>
        private void AudioListView_Sorting(object sender, DataGridSortingEventArgs e)
        {
            // Prevent the built-in sort from sorting
            e.Handled = true;

            DataGridColumn column = e.Column;
            column.SortDirection = column.SortDirection != ListSortDirection.Ascending ? ListSortDirection.Ascending : ListSortDirection.Descending;
            ((AudioProjectPage)AudioListView.DataContext).SortItems(column);
        }

        private void AudioListView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Plays the grid's current item. AudioData.Index is taken as 1-based here and in
            // right-button handling, hence the - 1. The row under PrevMousePoint is then stored as
            // nPrevItemSelect, so a later single click on that row opens it for editing.
            e.Handled = true;

            DataGrid dataGrid = (DataGrid)(e.Source);

            if (dataGrid.CurrentItem != null)
            {
                ((ViewModel.AudioProjectPage)(AudioListView.DataContext)).PlayItem(((ViewModel.AudioData)(dataGrid.CurrentItem)).Index - 1);
            }
            int index = AudioListView_FindItemSelect();
            AudioListView.IsReadOnly = true;
            AudioListView.CancelEdit();

            nPrevItemSelect = index;
        }

        private void MenuItemAddFiles_Click(object sender, RoutedEventArgs e)
        {
            ((AudioProjectPage)AudioListView.DataContext).AddFilesCommand.Execute(null);
        }

        private void MenuItemRemove_Click(object sender, RoutedEventArgs e)
        {
            ((AudioProjectPage)AudioListView.DataContext).RemoveFilesCommand.Execute(null);
        }

        private void MenuItemMoveUp_Click(object sender, RoutedEventArgs e)
        {
            ((AudioProjectPage)AudioListView.DataContext).MoveUpCommand.Execute(null);
        }

        private void MenuItemMoveDown_Click(object sender, RoutedEventArgs e)
        {
            ((AudioProjectPage)AudioListView.DataContext).MoveDownCommand.Execute(null);
        }

        private void ClearAll_Click(object sender, RoutedEventArgs e)
        {
            ((AudioProjectPage)AudioListView.DataContext).ClearAll();
        }   

        private void AudioListView_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            DataGrid grid = (DataGrid)sender;
            // In the pause column, only digits and ':' can be typed, and only the first character
            // of each input is checked. Char.IsDigit also accepts non-ASCII digits, which
            // IsInDurationFormat rejects at commit.
            if (grid.CurrentCell.Column != null && grid.CurrentCell.Column.DisplayIndex == 4)
            {
                if (!Char.IsDigit(e.Text.ElementAt(0)) && !e.Text.Equals(":"))
                    e.Handled = true;
            }
        }

        private void AudioListView_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            
            // Delete removes the selected tracks unless a cell is being edited, so the key can
            // still delete text inside an edit.
            if (e.Key == Key.Delete)
            {
                if (!this.bIsInEditMode)
                    ((ViewModel.AudioProjectPage)(this.DataContext)).RemoveFilesCommand.Execute(null);
            }

            if (e.Key == System.Windows.Input.Key.A)
            {
                // Ctrl+A with either Ctrl key focuses the grid and selects all rows.
                if (System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.LeftCtrl) ||
                    System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.RightCtrl))
                {
                    AudioListView.Focus();
                    AudioListView.SelectAll();
                }
            }

            if (e.Key == Key.F2)
            {
                var cellInfo = AudioListView.CurrentCell;
                // Without a current cell there is nothing to edit.
                if (cellInfo.Column == null)
                    return;
                // Columns 0 and 3 ("#" and Duration) are read-only, so the current cell moves to
                // the second selected cell before editing begins; with none, nothing is edited.
                if (cellInfo.Column.DisplayIndex == 0 || AudioListView.CurrentCell.Column.DisplayIndex == 3)
                {
                    if (AudioListView.SelectedCells.Count < 2)
                        return;
                    AudioListView.CurrentCell = AudioListView.SelectedCells[1];
                }
                AudioListView.IsReadOnly = false;
                AudioListView.BeginEdit();
            }
        }

        private void AudioListView_DragOver(object sender, DragEventArgs e)
        {
            if (e.Data is DataObject && ((DataObject)(e.Data)).ContainsFileDropList())
            {
                // A new audio list is created on every DragOver call, only to ask whether each
                // dropped file is supported. One supported file among several is enough to allow
                // the drop.
                IAudioList audio_list;
                List<bool> support_list = new List<bool>();
                IMediaManager mediaManager = App.daemonEngine.GetMediaManager();
                mediaManager.CreateAudioList(out audio_list);
                StringCollection files = ((DataObject)(e.Data)).GetFileDropList();
                foreach (string file in files)
                {
                    bool isSupported = false;
                    audio_list.IsFileSupported(file, ref isSupported);
                    support_list.Add(isSupported);
                }

                bool any_supported = support_list.Any((b) => { return b; });

                if (!any_supported)
                {
                    e.Effects = DragDropEffects.None;
                    e.Handled = true;
                    return;
                }
            }
            {
                // Find the DataGridRow that we are currently dragging on
                DependencyObject dep = (DependencyObject)VisualTreeHelper.HitTest(AudioListView, e.GetPosition(AudioListView)).VisualHit;
                // Reached for accepted file drops and for any non-file data. The Copy effect is
                // shown, and the row under the pointer becomes the only selected row, marking
                // where AddFiles will insert the files.
                e.Effects = DragDropEffects.Copy;
                e.Handled = true;
                while (dep != null)
                {
                    if (dep is DataGridRow)
                    {
                        AudioListView.UnselectAll();
                        ((DataGridRow)dep).IsSelected = true;
                        return;
                    }
                    if (dep == AudioListView)
                    {
                        return;
                    }
                    dep = VisualTreeHelper.GetParent(dep);
                }
            }
        }

        private void AudioListView_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Find the DataGridRow that we clicked on.
            DependencyObject dep = (DependencyObject)VisualTreeHelper.HitTest(AudioListView, e.GetPosition(AudioListView)).VisualHit;
            // If no selection exists, or the only selected row is another row, the clicked row is
            // selected alone. With several rows selected, that selection is kept. A click outside
            // the rows clears the selection.
            int index = -1;
            while (dep != null)
            {
                if (dep is DataGridRow)
                {
                    index = ((DataGridRow)dep).GetIndex();
                    break;
                }
                dep = VisualTreeHelper.GetParent(dep);
            }
            // Find the row data.
            if (index >= 0 && index < ((ViewModel.AudioProjectPage)AudioListView.DataContext).ListViewAudio.Count)
            {
                if (AudioListView.SelectedItems.Count == 0
                    || (AudioListView.SelectedItems.Count == 1
                        && index != ((ViewModel.AudioData)AudioListView.SelectedItem).Index - 1))
                {
                    AudioListView.UnselectAll();
                    AudioListView.SelectedItem = ((ViewModel.AudioProjectPage)AudioListView.DataContext).ListViewAudio.ElementAt(index);
                }
            }
            else
            {
                AudioListView.UnselectAll();
            }
        }

        private void AudioListView_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            // Cleared in CellEditEnding when the edit is committed or cancelled. While set, Delete
            // does not remove tracks.
            bIsInEditMode = true;
        }

        private void BurnAudioDisc_Loaded(object sender, RoutedEventArgs e)
        {
            // Gives the slide panel the view model's AdvancedPage as its DataContext, so
            // AudioListView.DataContext must already be set when the page loads.
            SlidePanel.DataContext = ((AudioProjectPage)AudioListView.DataContext).AdvancedPage;
        }

        private void Advanced_Click(object sender, RoutedEventArgs e)
        {
            // Same toggle as the panel-header click, so both paths share bAdvancedShown.
            if (!bAdvancedShown)
            {
                MenuShow.Begin();
                bAdvancedShown = true;
            }
            else
            {
                MenuHide.Begin();
                bAdvancedShown = false;
            }
        }

        /// <summary>
        /// Play starts the selected track, or the first when none is selected; the paused track
        /// resumes.
        /// </summary>
        private void Play_Click(object sender, RoutedEventArgs e)
        {
            int index = AudioListView.SelectedIndex >= 0 ? AudioListView.SelectedIndex : 0;
            ((AudioProjectPage)AudioListView.DataContext).PlayItem(index);
        }

        private void Pause_Click(object sender, RoutedEventArgs e)
        {
            ((AudioProjectPage)AudioListView.DataContext).PausePlay();
        }

        private void Stop_Click(object sender, RoutedEventArgs e)
        {
            ((AudioProjectPage)AudioListView.DataContext).StopPlay();
        }

        private void Prev_Click(object sender, RoutedEventArgs e)
        {
            ((AudioProjectPage)AudioListView.DataContext).PlayPrevious();
        }

        private void Next_Click(object sender, RoutedEventArgs e)
        {
            ((AudioProjectPage)AudioListView.DataContext).PlayNext();
        }

        private void AudioListView_LayoutUpdated(object sender, EventArgs e)
        {
            // Runs on every layout pass and allows column resizing only while the grid has rows.
            if (AudioListView.Items.Count == 0)
                AudioListView.CanUserResizeColumns = false;
            else
                AudioListView.CanUserResizeColumns = true;
        }
    }
}
