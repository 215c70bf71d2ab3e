using System.Windows.Controls.Primitives;
using System.Windows.Controls;
using System.Windows;

namespace MideRa
{
    /// <summary>
    /// Expander button class based on ToggleButton.
    /// </summary>
    public class TreeListViewExpander : ToggleButton
    {
        /// <summary>
        /// Public constructor. 
        /// </summary>
        public TreeListViewExpander()
        {
        }
    }
}
