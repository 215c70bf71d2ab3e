/*
 * Wraps one node of the engine's file tree as a bindable WPF tree item, holding its display name,
 * size text, flags and child items, and raising PropertyChanged so bound views refresh. The icon
 * is resolved lazily from the Windows shell, with resource images as the fallback. Renaming goes
 * through IsEditing: entering edit mode saves the current name, and leaving it validates the new
 * name against the engine node's siblings, then re-sorts the parent's children. Sorting by name or
 * by size puts parent-type nodes ahead of other types and recurses into every child that has
 * children. The chosen sort key and direction are static, so all items share them.
 */
using System;
using System.Linq;
using System.Text;
using System.ComponentModel;
using System.Windows;
using System.Runtime.InteropServices;
using System.Windows.Media.Imaging;
using System.IO;
using System.Drawing;
using System.Windows.Interop;
using MideRa.Utils;
using DTEngine;
using System.Windows.Media;

namespace MideRa.ViewModel
{
    public class FSItem : INotifyPropertyChanged
    {
        /// <summary>
        /// Disk path tried first for the shell icon; if no file exists there, the icon is looked up
        /// by FileName instead.
        /// </summary>
        public string SourceFileName {get; set;}

        /// <summary>
        /// Flags for SHGetFileInfo: ICON with SMALLICON asks for a small icon handle, and
        /// USEFILEATTRIBUTES makes the shell judge by the name and the given attribute without
        /// opening the file.
        /// </summary>
        public const uint SHGFI_ICON = 0x000000100;     // get icon
        public const uint SHGFI_LARGEICON = 0x000000000;     // get large icon
        public const uint SHGFI_SMALLICON = 0x000000001;     // get small icon
        public const uint SHGFI_USEFILEATTRIBUTES = 0x000000010;     // use passed dwFileAttribute
        public const uint FILE_ATTRIBUTE_NORMAL = 0x00000080;
       
        /// <summary>
        /// Fills psfi; the icon handle returned in psfi.hIcon belongs to the caller and is released
        /// with DestroyIcon in the Icon getter.
        /// </summary>
        [DllImport("shell32.dll")]
        public static extern IntPtr SHGetFileInfo(string pszPath,
                                                    uint dwFileAttributes,
                                                    ref SHFILEINFO psfi,
                                                    uint cbSizeFileInfo,
                                                    uint uFlags);

        [DllImport("User32.dll")]
        public static extern int DestroyIcon(IntPtr hIcon);

        /// <summary>
        /// Root and folder items get shared resource images, while file items query the shell and
        /// cache the result in icon.
        /// </summary>
        public System.Windows.Media.ImageSource Icon
        {
            get
            {
                if (IsRoot)
                    return m_RootIconSource;

                if (isFolder)
                    return m_FolderIconSource;

                // The shell is queried only while icon is null, so a failed lookup is retried on
                // each later read.
                if (icon == null)
                {
                    SHFILEINFO shinfo = new SHFILEINFO();
                    bool bFileExists = System.IO.File.Exists(SourceFileName);

                    if (bFileExists)
                        SHGetFileInfo(SourceFileName, 0, ref shinfo,
                            (uint)Marshal.SizeOf(shinfo), SHGFI_ICON | SHGFI_SMALLICON);

                    // Runs when the file is absent or its own lookup gave no handle; the shell
                    // then picks an icon from the name alone, so "a.txt" gets the text-file icon
                    // even if nothing exists on disk.
                    if (!bFileExists || shinfo.hIcon == IntPtr.Zero)
                        SHGetFileInfo(FileName, FILE_ATTRIBUTE_NORMAL, ref shinfo,
                            (uint)Marshal.SizeOf(shinfo), SHGFI_ICON | SHGFI_SMALLICON | SHGFI_USEFILEATTRIBUTES); 

                    IntPtr hIcon = shinfo.hIcon;  // icon handle

                    // No handle from either lookup leaves icon null for the fallback below.
                    if (hIcon != IntPtr.Zero)
                    {
                        // Converts the shell icon into a WPF BitmapSource sized 16x16, the size
                        // the small-icon flag requests.
                        using (System.Drawing.Icon myIcon = System.Drawing.Icon.FromHandle(shinfo.hIcon))
                        {
                           icon = System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(myIcon.Handle, System.Windows.Int32Rect.Empty,
                                                                                              System.Windows.Media.Imaging.BitmapSizeOptions.FromWidthAndHeight(16, 16));
                        }
                    }

                    // Releases the shell's icon handle once the bitmap has been built from it.
                    DestroyIcon(shinfo.hIcon);   // destroy icon
                }

                // Falls back to the generic "File" resource when neither shell lookup produced an
                // icon.
                if (icon == null)
                    return m_FileIconSource;

                return icon;
            }
        }
    
        #region FSItems
        private SortableObservableCollection<FSItem> _children = new SortableObservableCollection<FSItem>();
        public SortableObservableCollection<FSItem> Children
        {
            get
            {
                return _children;
            }
            // Replacing the collection notifies only when the reference changes; changes inside
            // the collection are reported by the collection itself.
            set
            {
                if (_children == value) 
                    return; 
                
                _children = value ; 
                OnPropertyChanged("Children"); 
            }
        }
        #endregion

        #region FileName
        public string FileName
        {
            get { return fileName; }
            set 
            {
                if (fileName == value)
                    return;

                // A non-root name that the engine rejects shows a message and keeps the old name.
                // Setting IsEditing to false here runs the edit-exit checks in that setter.
                if (!IsRoot && !EngineHelper.IsFileFolderNameValid(value.Trim()))
                {
                    MessageBox.Show(DTEngine.Localization.GetString(524), "Obtanix Pro");
                    this.IsEditing = false;
                    return;
                }

                // A blank value leaves fileName unchanged, but the name is still pushed to the
                // node and a change is raised, so the bound text shows the stored name again.
                if (value != null && value.Trim() != "")
                    {
                        fileName = value.Trim();

                        // Root labels are cut to 16 characters and then trimmed; for a
                        // 20-character label, the first 16 are kept and any trailing spaces are
                        // dropped.
                        if (IsRoot && this.fileName.Length > 16)
                            this.fileName = fileName.Substring(0, 16).Trim();
                    }

                // Keeps the engine node's Name in step with the displayed name.
                if (fsItem != null)
                    fsItem.Name = this.fileName;

                OnPropertyChanged("FileName");
            }
        }
        #endregion

        /// <summary>
        /// Numeric size that SortBySize compares; Size holds only the display text.
        /// </summary>
        public long SizeInBytes;

        #region Size

        public string Size
        {
            get { return sizeField; }
            set 
            {
                if (sizeField == value) 
                    return; 
                
                sizeField = value;
                OnPropertyChanged("Size");
            }
        }
        #endregion

        #region IsExpanded
        public bool IsExpanded
        {
            get
            {
                return isExpanded;
            }
            set
            {
                // The root never changes state, and because the constructor starts every item
                // expanded, the root stays expanded.
                if (isExpanded == value || IsRoot)
                    return;

                isExpanded = value;
                
                // Disable edit mode for items.
                this.isEditing = false;
                OnPropertyChanged("IsEditing");
                
                OnPropertyChanged("IsExpanded");
            }
        }

        #endregion

        #region IsMarked
        public bool IsMarked
        {
            get
            {
                return isMarked;
            }
            set
            {
                if (isMarked == value)
                    return;

                isMarked = value;
                OnPropertyChanged("IsMarked");
            }
        }
        #endregion

        #region IsImported
        public bool IsImported
        {
            get
            {
                return isImported;
            }
            set
            {
                if (isImported == value)
                    return;

                isImported = value;
                OnPropertyChanged("IsImported");
            }
        }
        #endregion
        #region IsMarkedAsBoot
        public bool IsMarkedAsBoot
        {
            get
            {
                return isMarkedAsBoot;
            }
            set
            {
                if (isMarkedAsBoot == value)
                    return;

                isMarkedAsBoot = value;
                OnPropertyChanged("IsMarkedAsBoot");
            }
        }
        #endregion

        #region bSelected
        public bool bSelected
        {
            get
            {
                return _bSelected;
            }
            set
            {
                if (_bSelected == value)
                    return;

                _bSelected = value;
                OnPropertyChanged("bSelected");
            }
        }
        #endregion

        #region IsRoot
        /// <summary>
        /// Root items get the root icon, skip name validation, have their labels truncated and
        /// cannot collapse.
        /// </summary>
        public bool IsRoot { get; set; }
        #endregion

        #region Parent
        /// <summary>
        /// The item whose children are re-sorted after a rename; null means no re-sort happens.
        /// </summary>
        public FSItem Parent { get; set; }
        #endregion

        #region IsEditing
        public bool IsEditing
        {
            get
            {
                return isEditing;
            }
            set
            {
                if (value == isEditing) 
                    return;

                // On entering edit mode, the current name is saved so an invalid or duplicate
                // rename can be undone.
                if (!this.isEditing)
                    this.FileNameBeforeEdit = this.FileName;

                this.isEditing = value;
                // Leaving edit mode is where the new name is checked and the siblings re-sorted.
                if (!isEditing)
                {
                    // Get the extension value and remove it from the name string.
                    string exten = System.IO.Path.GetExtension(this.fileName);
                    // For a name like ".txt", GetExtension returns ".txt" and nameTemp is empty,
                    // so the saved name is restored.
                    string nameTemp = this.fileName.Substring(0, this.fileName.Length - exten.Length);

                    if (this.fileName == "" || nameTemp.Trim() == "") 
                        // Reset edit and focus back to original name string.
                        this.FileName = this.FileNameBeforeEdit;
    
                    if (fsItem != null)
                    {
                        EngineLib.INode NewItem = null;
                        EngineLib.INodeList pNodeList;
                        // Looks the name up among the engine node's siblings. Finding a different
                        // node means the name is already taken, so an error is shown and the saved
                        // name is restored.
                        fsItem.GetParentNodeList(out pNodeList);
                        pNodeList.FindNode(FileName, out NewItem);
                        if (NewItem != null && NewItem != fsItem) // we cannot find ourselves
                        {
                            MessageBox.Show(DTEngine.Localization.GetString(525), "Obtanix Pro", MessageBoxButton.OK, MessageBoxImage.Error);
                            this.FileName = FileNameBeforeEdit;
                        }
                    }

                    // The associated operator that renames, reposition directories alphabetically, if the items '.name' data string has been changed during the edit.
                    if (Parent != null)
                    {
                        // We maintain size ordering for filesize, but alpha for renaming during editing while in alpha ordered sorted state.
                        if (bSortByName)
                        {
                            // In name mode, the siblings are re-sorted only if the name actually
                            // changed. In size mode, they are always re-sorted with the shared
                            // direction.
                            if (FileName != FileNameBeforeEdit)
                                Parent.SortByName(bDescending);
                        }
                        else
                            Parent.SortBySize(bDescending);
                    }
                }

                OnPropertyChanged("IsEditing");
            }
        }
    
        #endregion

        public FSItem()
        {
            // Items start expanded.
            isExpanded = true;
            isEditing = false;
        }

        #region IndentationLevel
        /// <summary>
        /// Pixels per indentation level; level 3 gives a 30-pixel expander margin.
        /// </summary>
        private const int INDENTATION_WIDTH_COEFFICIENT = 10;
       
        private int _indentationLevel;
        public int IndentationLevel
        {
            get
            {
                return _indentationLevel;
            }
            set
            {
                if (_indentationLevel == value)
                    return;

                _indentationLevel = value;
                OnPropertyChanged("IndentationLevel");
                // ExpanderLeftMargin is derived from the level, so bindings to it must be told to
                // refresh as well.
                OnPropertyChanged("ExpanderLeftMargin");
            }
        }
        #endregion
        
        #region ExpanderLeftMargin
        public double ExpanderLeftMargin
        {
            get
            {
                return _indentationLevel * INDENTATION_WIDTH_COEFFICIENT;
            }
        }
        #endregion

        /// <summary>
        /// Selects the shared folder icon in the Icon getter.
        /// </summary>
        public bool isFolder;
        /// <summary>
        /// Engine node behind this item. Renames write to its Name, and both sort comparers read
        /// its Type for every child.
        /// </summary>
        public EngineLib.INode fsItem;
        /// <summary>
        /// Each item looks these up through Application.Current when it is constructed; a missing
        /// resource yields null.
        /// </summary>
        readonly private System.Windows.Media.ImageSource m_RootIconSource = Application.Current.TryFindResource("Root") as System.Windows.Media.ImageSource;
        readonly private System.Windows.Media.ImageSource m_FolderIconSource = Application.Current.TryFindResource("Folder") as System.Windows.Media.ImageSource;
        readonly private System.Windows.Media.ImageSource m_FileIconSource = Application.Current.TryFindResource("File") as System.Windows.Media.ImageSource;

        /// <summary>
        /// Sets the shared mode to name ordering and the direction before sorting, so later renames
        /// re-sort the same way.
        /// </summary>
        public void SortByName(bool isDescending)
        {
            EngineHelper.TraceWrite("SortByName our collection");
            bSortByName = true;
            bDescending = isDescending;
            SortByNameRecursive();
            EngineHelper.TraceWrite("SortByName our collection Finished");
        }

        /// <summary>
        /// Static, so the last sort chosen on any item governs the re-sort after every rename.
        /// Defaults to ascending by name.
        /// </summary>
        private static bool bSortByName = true;
        private static bool bDescending = false;

        private void SortByNameRecursive()
        {
            if (bDescending)
            {
                // Descending swaps the arguments to string.Compare, for example "b" before "a".
                Children.Sort(delegate(FSItem Item1, FSItem Item2)
                {
                    // We need to do directories always first.
                    if (Item1.fsItem.Type == Item2.fsItem.Type)
                        return string.Compare(Item2.FileName, Item1.FileName);
                    else
                    {
                        // When the types differ, a parent-type item sorts ahead. For example,
                        // ascending children "b.txt", folder "z", "a.txt" become z, a.txt, b.txt.
                        if (Item1.fsItem.Type == DTEngine.ENUM_NODE_TYPE.NODE_TYPE_PARENT)
                            return -1;
                        else
                            return 1;
                    }
                });
            }
            else
            {
                Children.Sort(delegate(FSItem Item1, FSItem Item2)
                {
                    if (Item1.fsItem.Type == Item2.fsItem.Type)
                        return string.Compare(Item1.FileName, Item2.FileName);
                    else
                    {
                        if (Item1.fsItem.Type == DTEngine.ENUM_NODE_TYPE.NODE_TYPE_PARENT)
                            return -1;
                        else
                            return 1;
                    }
                });
            }

            // Recurses only into children that have their own children. Sorting does not change
            // the count, so it is read once.
            if (Children.Count > 0)
            {
                int count = Children.Count;
                for (int i = 0; i < count; i++)
                {
                    if (Children[i].Children.Count > 0)
                        Children[i].SortByNameRecursive();
                }
            }
        }

        /// <summary>
        /// Sets the shared mode to size ordering; a later rename then re-sorts by size in this
        /// direction.
        /// </summary>
        public void SortBySize(bool isDescending)
        {
            EngineHelper.TraceWrite("SortBySize our collection");
            bSortByName = false;
            bDescending = isDescending;
            SortBySizeRecursive(); 
            EngineHelper.TraceWrite("SortBySize our collection Finished");
        }

        private void SortBySizeRecursive()
        {
            if (bDescending)
            {
                // Descending compares Item2 to Item1, so sizes 10, 3000, 200 become 3000, 200, 10;
                // ascending gives 10, 200, 3000.
                Children.Sort(delegate(FSItem Item1, FSItem Item2)
                {
                    // We need to do directories always first.
                    if (Item1.fsItem.Type == Item2.fsItem.Type)
                        return Item2.SizeInBytes.CompareTo(Item1.SizeInBytes);
                    else
                    {
                        if (Item1.fsItem.Type == DTEngine.ENUM_NODE_TYPE.NODE_TYPE_PARENT)
                            return -1;
                        else
                            return 1;
                    }
                });
            }
            else
            {
                Children.Sort(delegate(FSItem Item1, FSItem Item2)
                {
                    if (Item1.fsItem.Type == Item2.fsItem.Type)
                        return Item1.SizeInBytes.CompareTo(Item2.SizeInBytes);
                    else
                    {
                        if (Item1.fsItem.Type == DTEngine.ENUM_NODE_TYPE.NODE_TYPE_PARENT)
                            return -1;
                        else
                            return 1;
                    }
                });
            }

            // Applies the same size ordering down through every level that has children.
            if (Children.Count > 0)
            {
                for (int i = 0; i < Children.Count; i++)
                {
                    if (Children[i].Children.Count > 0)
                        Children[i].SortBySizeRecursive();
                }
            }
        }

        #region INPC
        /// <summary>
        /// Name saved when edit mode starts, restored after an empty or duplicate rename.
        /// </summary>
        private string FileNameBeforeEdit;
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        /// <summary>
        /// Backing fields; each setter compares against them to skip redundant change
        /// notifications.
        /// </summary>
        string fileName;
        bool isExpanded;
        string sizeField;
        bool isMarked;
        bool isImported;
        bool isMarkedAsBoot;
        bool _bSelected;
        bool isEditing;
        /// <summary>
        /// Cached shell icon for file items; it stays null until a lookup succeeds.
        /// </summary>
        System.Windows.Media.ImageSource icon;
   }
}
