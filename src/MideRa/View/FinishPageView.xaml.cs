/*
 * Code-behind for the finish page view that only loads the layout defined in XAML.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace MideRa.View
{
    /// <summary>
    /// Interaction logic for FinishPageView.xaml
    /// </summary>
    public partial class FinishPageView : UserControl
    {
        public FinishPageView()
        {
            this.InitializeComponent();
        }
    }
}
