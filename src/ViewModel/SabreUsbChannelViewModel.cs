/*
 * Reports whether a USB device is present through SabreNotifier; each PresentChanged event raises
 * property changes for SettingsValid and Status so that bound views read them again.
 * CombinedParameterString is only stored and returned, never parsed.
 */
using System;
using Tormera.Communications.Sabre;
using Tormera.Communications.Properties;

namespace Tormera.Communications.ViewModel
{
  public class SabreUsbChannelViewModel : ChannelSettingViewModelBase
  {
    private readonly SabreNotifier _notifier;

    public SabreUsbChannelViewModel( SabreNotifier notifier )
    {
      _notifier = notifier;
      _notifier.PresentChanged += ( s, e ) =>
        {
          OnPropertyChanged("SettingsValid");
          OnPropertyChanged("Status");
        };
    }

    public override string CombinedParameterString { get; set;  }

    public String Status
    {
      get
      {
        return _notifier.Present ? Resources.UsbConnectedDeviceAvailable : Resources.NoUsbConnectedDeviceAvailable;
      }
    }

    public override bool SettingsValid
    {
      get
      {
        return _notifier.Present;
      }
    }
  }
}
