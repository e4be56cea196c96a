using System.Windows.Controls;

namespace Tormera.Communications.View
{
  /// <summary>
  /// Interaction logic for SabreUsbChannelView.xaml
  /// </summary>
  public partial class SabreUsbChannelView : UserControl
  {
    public SabreUsbChannelView()
    {
      // The XAML defines only an empty grid.
      InitializeComponent();
    }
  }
}
