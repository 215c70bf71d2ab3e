using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using MideRa.Utils;
using MideRa.View;
using EngineLib;

namespace MideRa.ViewModel
{
    /// <summary>
    /// The view's mirror of the engine tree App.projectTree: one root FSItem, whose FileName is
    /// the disc label, holding an FSItem for every engine node. Each change is made on the engine
    /// tree and on the FSItems together.
    /// </summary>
    class FSTreeModel
    {
        #region Private members

        /// <summary>
        /// The item last marked as the boot image; its mark is cleared when another one is marked.
        /// </summary>
        private FSItem bootItem = null;

        /// <summary>
        /// The file system chosen on the device page when files are added.
        /// </summary>
        private DiskFileSystemType FileSystemType { get; set; }

        #endregion
        #region Public members

        /// <summary>
        /// The tree's items source: it holds only the root item.
        /// </summary>
        public ObservableCollection<FSItem> Root { get; private set; }

        /// <summary>
        /// Size of the planned (not imported) content of the engine tree.
        /// </summary>
        public long ProjectSize
        {
            get
            {
                INodeList rootNodeList;
                App.projectTree.GetRootNodeList(out rootNodeList);

                long size = 0;
                long importedSize = 0;
                uint filesCount = 0;
                uint foldersCount = 0;
                rootNodeList.GetFullSize(out size, out importedSize, out filesCount, out foldersCount);

                return size;
            }
        }

        #endregion
        #region Class Constructor

        public FSTreeModel()
        {
            FSItem root = new FSItem();
            root.IsRoot = true;
            root.FileName = NewLabel();

            Root = new ObservableCollection<FSItem>();
            Root.Add(root);
        }

        #endregion
        #region Public methods

        /// <summary>
        /// A fresh disc label made from the current date and time, such as "240131_1745".
        /// </summary>
        public string NewLabel()
        {
            return DateTime.Now.ToString("yyMMdd_HHmm");
        }

        public void SetFileSystem(DiskFileSystemType fileSystem)
        {
            FileSystemType = fileSystem;
        }

        /// <summary>
        /// Adds a folder with a name not yet used in the parent. A file as parent stands for the
        /// folder that holds it.
        /// </summary>
        public FSItem CreateFolder(FSItem parent, string name)
        {
            if (!parent.IsRoot && !parent.isFolder)
                parent = parent.Parent;

            INodeList nodeList = GetNodeList(parent);
            string folderName = EngineHelper.GetUniqueFolderName(nodeList, name);

            INode node;
            App.projectTree.AddNodeAsFolder(nodeList, out node);
            node.Name = folderName;

            FSItem item = CreateItem(parent, node, folderName, null, true);
            parent.Children.Add(item);

            return item;
        }

        /// <summary>
        /// Runs on the BackgroundWorker's thread. Adds the files and folders (with all they hold)
        /// to target as engine nodes and FSItems; the FSItems and the dialogs are made on the UI
        /// thread. A file name already in the target asks Replace or Leave, and the answer comes
        /// back in result (ReplaceAll and LeaveAll answer every later clash, Cancel stops); a
        /// folder name already in the target gets a unique name instead, as in a move. Progress
        /// is reported for the top level items (bTopLevel) only.
        /// </summary>
        public void AddFiles(FSItem target, StringCollection files, ref BackgroundWorker worker, ref AddResult result, bool bTopLevel, WaitDialog.ReportProgressDelegate reportProgress)
        {
            if (!target.IsRoot && !target.isFolder)
                target = target.Parent;

            INodeList nodeList = GetNodeList(target);

            for (int i = 0; i < files.Count; i++)
            {
                if (worker.CancellationPending || result == AddResult.Cancel)
                    return;

                string path = files[i];
                string name = Path.GetFileName(path.TrimEnd(Path.DirectorySeparatorChar));
                bool isFolder = Directory.Exists(path);

                INode nodeExist;
                nodeList.FindNode(name, out nodeExist);

                if (nodeExist != null)
                {
                    if (isFolder)
                    {
                        name = EngineHelper.GetUniqueFolderName(nodeList, name);
                    }
                    else
                    {
                        if (result != AddResult.ReplaceAll && result != AddResult.LeaveAll)
                        {
                            string message = String.Format(Localization.GetString(530).Replace("%s", "{0}"), name);
                            AddResult answer = AddResult.NotDefined;

                            Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                ReplaceLeaveModal modalMessage = new ReplaceLeaveModal();
                                modalMessage.Owner = App.m_MainWnd;
                                modalMessage.SetText(message);
                                modalMessage.ShowDialog();
                                answer = modalMessage.Result();
                            }));

                            result = answer;
                        }

                        if (result == AddResult.Cancel)
                            return;

                        // A dialog closed with no answer leaves the file, as in a move.
                        if (result == AddResult.Leave || result == AddResult.NotDefined || result == AddResult.LeaveAll)
                            continue;

                        // Replace: the existing item goes from the engine tree and the view.
                        FSItem parent = target;
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            FSItem existed = parent.Children.FirstOrDefault(child => child.fsItem == nodeExist);

                            if (existed != null)
                                Remove(existed);
                            else
                                App.projectTree.DeleteNode(nodeExist);
                        }));
                    }
                }

                INode node;
                long size = 0;
                if (isFolder)
                {
                    App.projectTree.AddNodeAsFolder(nodeList, out node);
                }
                else
                {
                    App.projectTree.AddNodeAsFile(nodeList, out node);
                    size = new FileInfo(path).Length;
                    node.Size = size;
                }
                node.Name = name;
                node.Source = path;

                FSItem item = null;
                FSItem itemParent = target;
                string itemName = name;
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    item = CreateItem(itemParent, node, itemName, path, isFolder);
                    if (!isFolder)
                        SetItemSize(item, size);
                    itemParent.Children.Add(item);
                }));

                if (isFolder)
                {
                    StringCollection entries = new StringCollection();
                    entries.AddRange(Directory.GetFileSystemEntries(path));
                    AddFiles(item, entries, ref worker, ref result, false, reportProgress);
                }

                if (bTopLevel && reportProgress != null)
                {
                    if (!reportProgress((i + 1) * 100 / files.Count))
                        return;
                }
            }
        }

        /// <summary>
        /// Removes the item and everything under it from the engine tree and the view; on the UI
        /// thread. The root stays, and an item already gone with a removed folder is skipped.
        /// </summary>
        public void Remove(FSItem item)
        {
            if (item.IsRoot)
                return;

            for (FSItem current = item; current.Parent != null; current = current.Parent)
            {
                if (!current.Parent.Children.Contains(current))
                    return;
            }

            App.projectTree.DeleteNode(item.fsItem);

            if (item == bootItem)
                bootItem = null;

            item.Parent.Children.Remove(item);
        }

        /// <summary>
        /// Removes every item under the root from the view only; the engine tree is left as it is.
        /// </summary>
        public void RemoveAll()
        {
            Root[0].Children.Clear();
        }

        /// <summary>
        /// Forgets what the view keeps about an engine tree that has been emptied (DeleteAll): the
        /// boot image item.
        /// </summary>
        public void ClearTree()
        {
            bootItem = null;
        }

        /// <summary>
        /// The view side of a move the engine tree has already made.
        /// </summary>
        public void MoveNode(FSItem source, FSItem target)
        {
            if (source.Parent != null)
                source.Parent.Children.Remove(source);

            source.Parent = target;
            target.Children.Add(source);

            SetIndentationLevel(source, target.IndentationLevel + 1);
        }

        /// <summary>
        /// Builds the FSItems of the engine's nodes under parent (the root when null).
        /// </summary>
        public void DisplayTree(FSItem parent, INodeList nodeList)
        {
            if (parent == null)
                parent = Root[0];

            if (nodeList == null)
                return;

            int count = 0;
            nodeList.Count(out count);

            List<FSItem> items = new List<FSItem>();
            for (int i = 0; i < count; i++)
            {
                INode node;
                nodeList.GetItem(i, out node);

                bool isFolder = node.Type == ImageType.itFolder;
                FSItem item = CreateItem(parent, node, node.Name, node.Source, isFolder);
                item.IsImported = node.Imported;

                if (isFolder)
                {
                    INodeList childNodeList;
                    node.GetNodeList(out childNodeList);
                    DisplayTree(item, childNodeList);
                }
                else
                {
                    long size = 0;
                    long importedSize = 0;
                    node.GetSize(out size, out importedSize);
                    SetItemSize(item, size + importedSize);
                }

                items.Add(item);
            }

            parent.Children.AddRange(items);
        }

        /// <summary>
        /// Every item, the root first, in the order the tree shows them. With onlyVisible the
        /// items inside collapsed folders are left out.
        /// </summary>
        public List<FSItem> GetAllItems(bool onlyVisible = false)
        {
            List<FSItem> items = new List<FSItem>();

            foreach (FSItem root in Root)
                AddItems(items, root, onlyVisible);

            return items;
        }

        /// <summary>
        /// The size of the largest file in the project; 0 for none.
        /// </summary>
        public long GetMaxFileSize()
        {
            long maxSize = 0;

            foreach (FSItem item in GetAllItems())
            {
                if (!item.IsRoot && !item.isFolder && item.SizeInBytes > maxSize)
                    maxSize = item.SizeInBytes;
            }

            return maxSize;
        }

        public void SortByName(bool isDescending)
        {
            Root[0].SortByName(isDescending);
        }

        public void SortBySize(bool isDescending)
        {
            Root[0].SortBySize(isDescending);
        }

        /// <summary>
        /// Makes the item's node the engine tree's boot image, in place of the one marked before.
        /// </summary>
        public void MarkItemAsBoot(FSItem item)
        {
            App.projectTree.SetBootImage(item.fsItem);

            if (bootItem != null)
                bootItem.IsMarkedAsBoot = false;

            item.IsMarkedAsBoot = true;
            bootItem = item;
        }

        #endregion
        #region Auxiliary methods

        /// <summary>
        /// The engine's node list of a folder; the root's is the tree's root node list.
        /// </summary>
        private INodeList GetNodeList(FSItem item)
        {
            INodeList nodeList;

            if (item.fsItem != null)
                item.fsItem.GetNodeList(out nodeList);
            else
                App.projectTree.GetRootNodeList(out nodeList);

            return nodeList;
        }

        /// <summary>
        /// Must run on the UI thread, since FSItem reads the application's resources.
        /// </summary>
        private FSItem CreateItem(FSItem parent, INode node, string name, string sourceFileName, bool isFolder)
        {
            FSItem item = new FSItem();
            item.isFolder = isFolder;
            item.SourceFileName = sourceFileName;
            item.FileName = name;
            item.fsItem = node;
            item.Parent = parent;
            item.IndentationLevel = parent.IndentationLevel + 1;

            return item;
        }

        private void SetItemSize(FSItem item, long size)
        {
            item.SizeInBytes = size;
            item.Size = EngineHelper.GetFileSizeString(size);
        }

        private void SetIndentationLevel(FSItem item, int level)
        {
            item.IndentationLevel = level;

            foreach (FSItem child in item.Children)
                SetIndentationLevel(child, level + 1);
        }

        private void AddItems(List<FSItem> items, FSItem item, bool onlyVisible)
        {
            items.Add(item);

            if (onlyVisible && !item.IsExpanded)
                return;

            foreach (FSItem child in item.Children)
                AddItems(items, child, onlyVisible);
        }

        #endregion
    }
}
