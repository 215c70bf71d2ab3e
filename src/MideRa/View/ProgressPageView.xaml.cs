using System.Windows.Controls;

namespace MideRa.View
{
    /// <summary>
    /// Interaction logic for ProgressPageView.xaml; DataContext is a ProgressPage.
    /// </summary>
    public partial class ProgressPageView : UserControl
    {
        public ProgressPageView()
        {
            InitializeComponent();
        }
    }
}
