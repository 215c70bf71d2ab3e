using System.Windows;
using System.Windows.Controls;

namespace MideRa
{
    /// <summary>
    /// A TreeView whose rows are split into the GridView columns of Columns. The view that uses it
    /// gives it a template with a GridViewHeaderRowPresenter over the items, and its TreeViewItems
    /// a template that shows each row through a GridViewRowPresenter bound to Columns.
    /// </summary>
    public class TreeListView : TreeView
    {
        public static readonly DependencyProperty ColumnsProperty =
            DependencyProperty.Register("Columns", typeof(GridViewColumnCollection), typeof(TreeListView));

        /// <summary>
        /// Public constructor.
        /// </summary>
        public TreeListView()
        {
            Columns = new GridViewColumnCollection();
        }

        public GridViewColumnCollection Columns
        {
            get { return (GridViewColumnCollection)GetValue(ColumnsProperty); }
            set { SetValue(ColumnsProperty, value); }
        }
    }
}
