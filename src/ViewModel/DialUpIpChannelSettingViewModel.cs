/*
 * Holds dial-up connection settings for a view in one of two modes, chosen by
 * UsePredefinedNetwork. One mode uses a phonebook entry picked from the connections the
 * constructor gets from IAvailablePppConnections; the other uses a phone number, user name and
 * password. CombinedParameterString turns the fields into a "key:value;key:value" string and reads
 * them back through SettingGroup. It encrypts the password with DialUpEncryptionHelper when
 * writing and decrypts it when reading. SettingsValid checks only the fields of the current mode.
 */
using System;
using System.Security;

using Tormera.Common;
using Tormera.Common.Gui.ViewModel;
using Tormera.Core;

using log4net;

namespace Tormera.Communications.ViewModel
{
  public class DialUpIpChannelSettingViewModel : ChannelSettingViewModelBase
  {
    private bool _usePredefinedNetwork;

    private string _phoneNumber;

    private string _userName;

    private SecureString _password = new SecureString();

    private readonly ILog _logger = typeof(DialUpIpChannelSettingViewModel).Log();

    public DialUpIpChannelSettingViewModel(IAvailablePppConnections availablePppConnections)
    {
      PhonebookEntries = new OptionSet<string>(availablePppConnections.GetConnections());
    }

    public bool UsePredefinedNetwork
    {
      get
      {
        return _usePredefinedNetwork;
      }
      set
      {
        SetField(ref _usePredefinedNetwork, value, "UsePredefinedNetwork");
      }
    }

    public override string CombinedParameterString
    {
      get
      {
        if (_usePredefinedNetwork)
        {
          // Phonebook mode writes only the selected entry name, so any phone number, user or
          // password held is left out of the string.
          return "Phonebook:" + PhonebookEntries.SelectedValue;
        }
        // The SecureString is turned into plain text only so it can be encrypted, so the string
        // carries the password only in encrypted form.
        return "PhoneNumber:" + PhoneNumber + ";User:" + UserName + ";Password:" + new DialUpEncryptionHelper().Encrypt(Password.ConvertToUnsecureString());
      }

      set
      {
        SettingGroup options;

        try
        {
          // Entries are split on ';' and each key is split from its value on ':'; a string that
          // SettingGroup rejects with ArgumentException is treated as an empty group.
          options = new SettingGroup(value, ':', ';');
        }
        catch (ArgumentException)
        {
          _logger.Debug("Connection settings appear invalid.");
          options = new SettingGroup();
        }

        // Manual mode is chosen when the string has a PhoneNumber key, or when there are no
        // phonebook entries to pick from, even if the string names one.
        if (options.ContainsKey("PhoneNumber") || PhonebookEntries.ItemsSource.Count == 0)
        {
          UsePredefinedNetwork = false;
          PhoneNumber = options["PhoneNumber"];
          UserName = options["User"];
          Password = new DialUpEncryptionHelper().Decrypt(options["Password"]);
        }
        else
        {
          // Sabre predefined.
          UsePredefinedNetwork = true;
          PhonebookEntries.SelectItemMatching(p => p == options["Phonebook"]);
        }
      }
    }

    public override bool SettingsValid
    {
      get
      {
        // Phonebook mode needs a selected entry; manual mode needs a phone number and a user name,
        // and the password may be empty.
        return _usePredefinedNetwork ? !String.IsNullOrEmpty(PhonebookEntries.SelectedValue) : !String.IsNullOrEmpty(PhoneNumber) && !String.IsNullOrEmpty(UserName);
      }
    }

    // Individual settings
    public string PhoneNumber
    {
      get
      {
        return _phoneNumber;
      }
      set
      {
        SetField(ref _phoneNumber, value, "PhoneNumber");
      }
    }

    public string UserName
    {
      get
      {
        return _userName;
      }
      set
      {
        SetField(ref _userName, value, "UserName");
      }
    }

    public SecureString Password
    {
      get
      {
        return _password;
      }
      set
      {
        SetField(ref _password, value,  "Password");
      }
    }

    public OptionSet<string> PhonebookEntries { get; }
  }
}
