/*
 * WPF user control whose only code loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace Tormera.Communications.View
{
    public partial class DialUpIpChannelSettingView : UserControl
    {
        public DialUpIpChannelSettingView()
        {
            // Builds the elements declared in the paired XAML markup.
            InitializeComponent();
        }
    }
}
