using System.ComponentModel;

namespace MideRa.ViewModel
{
    /// <summary>
    /// One row of the audio track list, in the same position as its track in the engine's
    /// IAudioList. Index counts from 1; Duration and Pause are shown as "mm:ss".
    /// </summary>
    class AudioData : INotifyPropertyChanged
    {
        #region Private members

        private int _index;
        private string _title;
        private string _artist;
        private string _pause;

        #endregion
        #region Constructor

        public AudioData(string fileName, long startPos, long size, string title, string artist, string duration, string pause)
        {
            FileName = fileName;
            StartPos = startPos;
            Size = size;
            _title = title;
            _artist = artist;
            Duration = duration;
            _pause = pause;
        }

        #endregion
        #region Properties

        public int Index
        {
            get { return _index; }
            set
            {
                if (_index == value)
                    return;
                _index = value;
                OnPropertyChanged("Index");
            }
        }

        public string Title
        {
            get { return _title; }
            set
            {
                if (_title == value)
                    return;
                _title = value;
                OnPropertyChanged("Title");
            }
        }

        public string Artist
        {
            get { return _artist; }
            set
            {
                if (_artist == value)
                    return;
                _artist = value;
                OnPropertyChanged("Artist");
            }
        }

        public string Duration { get; private set; }

        public string Pause
        {
            get { return _pause; }
            set
            {
                if (_pause == value)
                    return;
                _pause = value;
                OnPropertyChanged("Pause");
            }
        }

        /// <summary>
        /// The audio file the track is read from; a cue sheet's tracks share one file.
        /// </summary>
        public string FileName { get; private set; }

        /// <summary>
        /// Start and size in bytes of CD audio (176400 bytes a second), as given to the engine.
        /// </summary>
        public long StartPos { get; private set; }

        public long Size { get; private set; }

        #endregion
        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
