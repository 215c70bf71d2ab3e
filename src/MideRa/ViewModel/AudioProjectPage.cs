using MideRa.Command;
using EngineLib;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using MideRa.Utils;

using MessageBox = System.Windows.MessageBox;

namespace MideRa.ViewModel
{
    /// <summary>
    /// Wizard page for an audio CD project. It keeps the engine's track list (IAudioList) and the
    /// rows shown (ListViewAudio) in the same order, plays a track, and compares the audio size
    /// (tracks and pauses) with the disc in the AdvancedPage's drive.
    /// </summary>
    class AudioProjectPage : MideRaPage
    {
        #region Private constants

        /// <summary>
        /// CD audio: 44100 Hz, 2 channels, 2 bytes a sample.
        /// </summary>
        private const long BYTES_PER_SECOND = 176400;
        /// <summary>
        /// Pauses are given to the engine in CD frames (sectors), 75 a second.
        /// </summary>
        private const int FRAMES_PER_SECOND = 75;
        private const long AUDIO_SECTOR_SIZE = 2352;
        private const long DATA_SECTOR_SIZE = 2048;
        /// <summary>
        /// CueFile's sector indexes have the 2-second (150-sector) lead-in taken off; a track's
        /// position in its file gets it back.
        /// </summary>
        private const long CUE_LBA_OFFSET = 150;

        #endregion
        #region Private members

        private IAudioList audioList;
        private SortableObservableCollection<AudioData> _listViewAudio = new SortableObservableCollection<AudioData>();
        private List<AudioData> _selectedItems = new List<AudioData>();

        private MediaPlayer player;
        private int playingIndex = -1;
        private bool isPaused;
        private TimeSpan playStart;

        #endregion
        #region Class Constructor

        public AudioProjectPage(MideRa wizard) : base(wizard)
        {
            // One engine list for the page's lifetime; it is what BurnAudioList burns.
            App.daemonEngine.GetMediaManager().CreateAudioList(out audioList);
        }

        #endregion
        #region Properties

        public SortableObservableCollection<AudioData> ListViewAudio
        {
            get { return _listViewAudio; }
        }

        /// <summary>
        /// Kept in step with the grid's selection by the view.
        /// </summary>
        public List<AudioData> SelectedItems
        {
            get { return _selectedItems; }
        }

        public IAudioList AudioList
        {
            get { return audioList; }
        }

        /// <summary>
        /// Bytes of audio to burn: the tracks and their pauses.
        /// </summary>
        public long TotalSize
        {
            get { return _currentProjectSpace; }
        }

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

        private RelayCommand _addFilesCommand;
        public ICommand AddFilesCommand
        {
            get
            {
                if (_addFilesCommand == null)
                    _addFilesCommand = new RelayCommand(() => AddFiles());

                return _addFilesCommand;
            }
        }

        void AddFiles()
        {
            StringCollection filenames = EngineHelper.ShowOpenDialog(GetAudioMask(), App.langManager.GetString(8367));
            if (filenames != null)
                AddFiles(-1, filenames);
        }

        private RelayCommand _removeFilesCommand;
        public ICommand RemoveFilesCommand
        {
            get
            {
                if (_removeFilesCommand == null)
                    _removeFilesCommand = new RelayCommand(() => RemoveFiles(),
                                                           () => _selectedItems.Count > 0);

                return _removeFilesCommand;
            }
        }

        void RemoveFiles()
        {
            // From the highest index down, so the lower indexes stay valid.
            List<int> indexes = SelectedIndexes().OrderByDescending(i => i).ToList();
            foreach (int index in indexes)
            {
                audioList.DeleteItem(index);
                _listViewAudio.RemoveAt(index);
            }
            _selectedItems.Clear();

            Renumber();
            RecalculateSpace();
            OnCanExecuteButtonsChanged();
        }

        private RelayCommand _moveUpCommand;
        public ICommand MoveUpCommand
        {
            get
            {
                if (_moveUpCommand == null)
                    _moveUpCommand = new RelayCommand(() => MoveUp(), () => CanMoveUp);

                return _moveUpCommand;
            }
        }

        void MoveUp()
        {
            if (!CanMoveUp)
                return;

            foreach (int index in SelectedIndexes().OrderBy(i => i).ToList())
                SwapWithNext(index - 1);

            Renumber();
            OnCanExecuteButtonsChanged();
        }

        public bool CanMoveUp
        {
            get { return SelectedIndexes().Any() && SelectedIndexes().Min() > 0; }
        }

        private RelayCommand _moveDownCommand;
        public ICommand MoveDownCommand
        {
            get
            {
                if (_moveDownCommand == null)
                    _moveDownCommand = new RelayCommand(() => MoveDown(), () => CanMoveDown);

                return _moveDownCommand;
            }
        }

        void MoveDown()
        {
            if (!CanMoveDown)
                return;

            foreach (int index in SelectedIndexes().OrderByDescending(i => i).ToList())
                SwapWithNext(index);

            Renumber();
            OnCanExecuteButtonsChanged();
        }

        public bool CanMoveDown
        {
            get { return SelectedIndexes().Any() && SelectedIndexes().Max() < _listViewAudio.Count - 1; }
        }

        public void ClearAll()
        {
            if (MessageBox.Show(App.m_MainWnd, Localization.GetString(8079), "Obtanix Pro", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                Clear();
        }

        /// <summary>
        /// Empties the project without asking; the wizard calls it when the project is dropped.
        /// </summary>
        public void Clear()
        {
            StopPlay();
            audioList.DeleteAll();
            _selectedItems.Clear();
            _listViewAudio.Clear();

            RecalculateSpace();
            OnCanExecuteButtonsChanged();
        }

        public void SelectionChanged()
        {
            OnCanExecuteButtonsChanged();
        }

        public void OnCanExecuteButtonsChanged()
        {
            ((RelayCommand)RemoveFilesCommand).OnCanExecuteChanged();
            ((RelayCommand)MoveUpCommand).OnCanExecuteChanged();
            ((RelayCommand)MoveDownCommand).OnCanExecuteChanged();
        }

        #endregion
        #region Tracks

        /// <summary>
        /// Adds the supported files, and every track of a .cue sheet, at position; a negative
        /// position or one past the last row appends.
        /// </summary>
        public void AddFiles(int position, StringCollection files)
        {
            if (position < 0 || position > _listViewAudio.Count)
                position = _listViewAudio.Count;

            foreach (string file in files)
            {
                if (Path.GetExtension(file).ToLower() == ".cue")
                {
                    CueFile cueFile = new CueFile();
                    if (!cueFile.ParseCueFile(file))
                        continue;

                    long count = cueFile.GetTracksCount();
                    for (long i = 0; i < count; i++)
                    {
                        CueTrack track = cueFile.GetTrackInfo(i);
                        string audioFile = cueFile.GetAudioFileName(i);
                        if (audioFile == "" || !IsFileSupported(audioFile))
                            continue;

                        long fileSize;
                        audioList.GetFileSize(audioFile, out fileSize);

                        // A track runs to the next track of the same file, the last one to the
                        // end of its file.
                        long startPos = (track.nIndex1 + CUE_LBA_OFFSET) * AUDIO_SECTOR_SIZE;
                        long endPos = fileSize;
                        if (i + 1 < count && cueFile.GetTrackInfo(i + 1).sFile == track.sFile)
                            endPos = (cueFile.GetTrackInfo(i + 1).nIndex1 + CUE_LBA_OFFSET) * AUDIO_SECTOR_SIZE;

                        InsertTrack(position++, track.sTitle ?? "", track.sPerformer ?? "", audioFile, startPos, endPos - startPos);
                    }
                }
                else if (IsFileSupported(file))
                {
                    string title;
                    string author;
                    audioList.GetFileInfo(file, out title, out author);
                    if (string.IsNullOrEmpty(title))
                        title = Path.GetFileNameWithoutExtension(file);

                    long size;
                    audioList.GetFileSize(file, out size);

                    InsertTrack(position++, title, author ?? "", file, 0, size);
                }
            }

            Renumber();
            RecalculateSpace();
            OnCanExecuteButtonsChanged();
        }

        /// <summary>
        /// column is the grid's DisplayIndex: 1 Title, 2 Artist, 4 Pause ("mm:ss" or "hh:mm:ss").
        /// </summary>
        public void RenameItem(int column, int index, string text)
        {
            if (index < 0 || index >= _listViewAudio.Count)
                return;

            AudioData item = _listViewAudio[index];
            switch (column)
            {
                case 1:
                    audioList.SetTitle(index, text);
                    item.Title = text;
                    break;
                case 2:
                    audioList.SetAuthor(index, text);
                    item.Artist = text;
                    break;
                case 4:
                    long seconds = ParseTime(text);
                    audioList.SetPause(index, (int)(seconds * FRAMES_PER_SECOND));
                    item.Pause = text;
                    break;
            }
        }

        /// <summary>
        /// Sorts the rows by the column in its SortDirection and swaps the engine's tracks into the
        /// same order.
        /// </summary>
        public void SortItems(DataGridColumn column)
        {
            Comparison<AudioData> compare;
            switch (column.SortMemberPath)
            {
                case "Index":
                    compare = (a, b) => a.Index.CompareTo(b.Index);
                    break;
                case "Title":
                    compare = (a, b) => string.Compare(a.Title, b.Title, StringComparison.CurrentCultureIgnoreCase);
                    break;
                case "Artist":
                    compare = (a, b) => string.Compare(a.Artist, b.Artist, StringComparison.CurrentCultureIgnoreCase);
                    break;
                case "Duration":
                    compare = (a, b) => a.Size.CompareTo(b.Size);
                    break;
                case "Pause":
                    compare = (a, b) => ParseTime(a.Pause).CompareTo(ParseTime(b.Pause));
                    break;
                default:
                    return;
            }
            int direction = column.SortDirection == ListSortDirection.Descending ? -1 : 1;

            List<AudioData> engineOrder = _listViewAudio.ToList();
            _listViewAudio.Sort((a, b) => direction * compare(a, b));

            for (int i = 0; i < _listViewAudio.Count; i++)
            {
                int j = engineOrder.IndexOf(_listViewAudio[i]);
                if (j != i)
                {
                    audioList.SwapElements(i, j);
                    engineOrder[j] = engineOrder[i];
                    engineOrder[i] = _listViewAudio[i];
                }
            }

            Renumber();
            OnCanExecuteButtonsChanged();
        }

        private bool IsFileSupported(string file)
        {
            bool isSupported = false;
            audioList.IsFileSupported(file, ref isSupported);
            return isSupported;
        }

        /// <summary>
        /// Puts the track into the engine list and the rows at the same position; the pause shown
        /// is the engine's own for the new track.
        /// </summary>
        private void InsertTrack(int position, string title, string artist, string file, long startPos, long size)
        {
            if (position < _listViewAudio.Count)
                audioList.InsertFile(position, title, file, startPos, size);
            else
                audioList.AddFile(title, file, startPos, size);

            if (artist != "")
                audioList.SetAuthor(position, artist);

            string trackName, author, fileName;
            int pause;
            long itemSize, itemStartPos;
            audioList.GetItem(position, out trackName, out author, out fileName, out pause, out itemSize, out itemStartPos);

            _listViewAudio.Insert(position, new AudioData(file, startPos, size, title, artist,
                FormatTime(size / BYTES_PER_SECOND), FormatTime(pause / FRAMES_PER_SECOND)));
        }

        /// <summary>
        /// Exchanges the track at index with the one after it, in the engine and in the rows.
        /// </summary>
        private void SwapWithNext(int index)
        {
            audioList.SwapElements(index, index + 1);
            _listViewAudio.Move(index + 1, index);
        }

        private IEnumerable<int> SelectedIndexes()
        {
            return _selectedItems.Select(item => _listViewAudio.IndexOf(item)).Where(i => i >= 0);
        }

        private void Renumber()
        {
            for (int i = 0; i < _listViewAudio.Count; i++)
                _listViewAudio[i].Index = i + 1;
        }

        /// <summary>
        /// An open-dialog filter of the audio files the engine reads, all of them and .cue sheets
        /// first, then one entry a type, ending in "||".
        /// </summary>
        private static string GetAudioMask()
        {
            ISupportedAudioFiles audioFiles = App.daemonEngine.GetSupportedAudio();
            List<string> masks = new List<string>();
            string types = "";
            for (int i = 0; i < audioFiles.GetCount(); i++)
            {
                ISupportedAudio audio = audioFiles.GetItem(i);
                masks.Add(audio.GetMask());
                types += "|" + audio.GetDescription() + " (" + audio.GetMask() + ")|" + audio.GetMask();
            }
            masks.Add("*.cue");
            string all = string.Join(";", masks);
            return "(" + all + ")|" + all + types + "||";
        }

        /// <summary>
        /// Seconds as "mm:ss"; minutes are not wrapped into hours.
        /// </summary>
        private static string FormatTime(long seconds)
        {
            return string.Format("{0:00}:{1:00}", seconds / 60, seconds % 60);
        }

        /// <summary>
        /// "mm:ss" or "hh:mm:ss" as seconds; 0 for anything else.
        /// </summary>
        private static long ParseTime(string text)
        {
            long seconds = 0;
            foreach (string part in (text ?? "").Split(':'))
            {
                int value;
                if (!int.TryParse(part, out value))
                    return 0;
                seconds = seconds * 60 + value;
            }
            return seconds;
        }

        #endregion
        #region Playback

        /// <summary>
        /// Plays the track at index from its start; a cue sheet's track is sought to its position
        /// in the file. The paused track resumes instead.
        /// </summary>
        public void PlayItem(int index)
        {
            if (index < 0 || index >= _listViewAudio.Count)
                return;

            if (player == null)
            {
                player = new MediaPlayer();
                // The position can be set only once the file is open.
                player.MediaOpened += (s, e) => { player.Position = playStart; };
            }

            if (index == playingIndex && isPaused)
            {
                player.Play();
                isPaused = false;
                return;
            }

            AudioData track = _listViewAudio[index];
            playStart = TimeSpan.FromSeconds((double)track.StartPos / BYTES_PER_SECOND);
            player.Open(new Uri(track.FileName));
            player.Play();

            playingIndex = index;
            isPaused = false;
        }

        public void PausePlay()
        {
            if (player != null && playingIndex >= 0)
            {
                player.Pause();
                isPaused = true;
            }
        }

        public void StopPlay()
        {
            if (player != null)
            {
                player.Stop();
                player.Close();
            }
            playingIndex = -1;
            isPaused = false;
        }

        public void PlayPrevious()
        {
            PlayItem(playingIndex - 1);
        }

        public void PlayNext()
        {
            PlayItem(playingIndex + 1);
        }

        #endregion
        #region Page

        public override void OnShowPage()
        {
            base.OnShowPage();

            if (AdvancedPage != null && AdvancedPage.CurrentPhysicalDevice != null)
                PageName = EngineHelper.GetPhysicalDeviceName(AdvancedPage.CurrentPhysicalDevice.Value);

            // The drive may have changed since the page was last shown.
            RecalculateSpace();
        }

        public override void OnHidePage()
        {
            base.OnHidePage();

            StopPlay();
        }

        public override bool MoveNextPageCommandExecute()
        {
            if (_listViewAudio.Count == 0)
            {
                MessageBox.Show(App.m_MainWnd, Localization.GetString(8236), "Obtanix Pro", MessageBoxButton.OK, MessageBoxImage.Hand);
                return false;
            }

            // Refused as DataProjectPage refuses it: the tracks exceed the disc.
            if (CurrentExceededSpace != 0)
            {
                MessageBox.Show(App.m_MainWnd, Localization.GetString(4438), "Obtanix Pro", MessageBoxButton.OK, MessageBoxImage.Hand);
                return false;
            }

            return true;
        }

        #endregion
        #region Disk infostructure

        private long _currentProjectSpace = 0;
        private long _currentExceededSpace = 0;
        // The audio space of the disc in the current drive
        private long _currentMaxDiscSpace = 0;

        /// <summary>
        /// Sums the tracks and their pauses and raises every space indicator.
        /// </summary>
        public void RecalculateSpace()
        {
            long size = 0;
            foreach (AudioData item in _listViewAudio)
                size += item.Size + ParseTime(item.Pause) * BYTES_PER_SECOND;
            _currentProjectSpace = size;

            OnPropertyChanged("CurrentMaxDiscSpace");
            OnPropertyChanged("CurrentUsedSpace");
            OnPropertyChanged("CurrentUsedSpaceStr");
            OnPropertyChanged("CurrentExceededSpace");
            OnPropertyChanged("CurrentExceededSpaceStr");
        }

        protected override Visibility GetVisibilityDiscState()
        {
            return Visibility.Visible;
        }

        protected override string GetCurrentUsedSpaceStr()
        {
            if (_currentProjectSpace == 0)
                return "";

            return Localization.GetString(8321) + "  " + EngineHelper.GetFileSizeString(_currentProjectSpace);
        }

        protected override string GetCurrentExceededSpaceStr()
        {
            if (_currentExceededSpace == 0)
                return "";

            return Localization.GetString(8320) + "  " + EngineHelper.GetFileSizeString(_currentExceededSpace);
        }

        protected override string GetCurrentMaxDiscSpace()
        {
            IPhysicalDevice device = null;
            if (AdvancedPage != null && AdvancedPage.CurrentPhysicalDevice != null)
                device = AdvancedPage.CurrentPhysicalDevice.Value;

            if (device != null && device.GetDeviceInfo((int)TypeDiscType.diTopLevelDisc) != null)
            {
                IDeviceInfo info = device.GetDeviceInfo((int)TypeDiscType.diTopLevelDisc);
                // Counted as DataProjectPage counts it, in bytes of 2048-byte data sectors; an
                // audio sector holds 2352 bytes.
                long discSpace = info.GetDiskFreespace() + info.GetMediaInfo().GetSize();
                _currentMaxDiscSpace = discSpace / DATA_SECTOR_SIZE * AUDIO_SECTOR_SIZE;
            }
            else
                _currentMaxDiscSpace = 0;

            return EngineHelper.GetFileSizeString(_currentMaxDiscSpace);
        }

        protected override int GetCurrentExceededSpace()
        {
            // Also refreshes _currentExceededSpace for GetCurrentExceededSpaceStr.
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

        protected override int GetCurrentUsedSpace()
        {
            if (_currentMaxDiscSpace == 0)
                return 0;

            // Percentage of the disc taken by the tracks; above 100 when they exceed it.
            return (int)(_currentProjectSpace * 100 / _currentMaxDiscSpace);
        }

        #endregion
    }
}
