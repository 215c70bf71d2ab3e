/*
 * Backs a WPF user control whose constructor only builds its XAML-declared content.
 */
using System.Windows.Controls;
using MideRa.View;
using System.Windows;

namespace MideRa.View
{
    /// <summary>
    /// WelcomePageView.xaml 的交互逻辑
    /// </summary>
    public partial class WelcomePageView : UserControl
    {
        public WelcomePageView()
        {
            // Must run before code touches any element named in the XAML, because those fields
            // stay null until then.
            InitializeComponent();
        }
    }
}
