using Tormera.Common;

namespace Tormera.Communications.ViewModel
{
  /// <summary>
  /// Each derived screen round-trips its state through CombinedParameterString and reports through
  /// SettingsValid whether a connection can be attempted.
  /// </summary>
  public abstract class ChannelSettingViewModelBase : NotifyPropertyChangedBase
  {
    /// <summary>
    /// Derived implementations translate their current state into a parameter string.
    /// </summary>
    public abstract string CombinedParameterString { set; get; }

    /// <summary>
    /// Return true if the current settings can be used to make a connection.
    /// </summary>
    public abstract bool SettingsValid { get; }
  }
}
