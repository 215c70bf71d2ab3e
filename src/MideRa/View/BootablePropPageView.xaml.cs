using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace MideRa.View
{
	/// <summary>
	/// Interaction logic for BootablePropPageView.xaml
	/// </summary>
	public partial class BootablePropPageView : UserControl
	{
		public BootablePropPageView()
		{
			// Loads the XAML; emulationComboBox is null before this call.
			this.InitializeComponent();
		}

	}
}
