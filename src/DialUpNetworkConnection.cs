/*
 * Opens and closes a modem dial-up link through the IPWorks Netdial component, and hands HTTP
 * transfers to a HttpTransferStrategy it holds. InternalOpen parses the connection string, then
 * dials either a named phonebook entry or a phone number with a user and a decrypted password.
 * Each dial attaches HandleDialingStatus only while it runs, so dialing progress reaches the
 * status text. A dial counts as connected when the Netdial handle is nonzero. After a failed open,
 * and after every close, the thread sleeps for DelayAfterClose.
 */
using System;
using System.Threading;
using log4net;
using nsoftware.IPWorks;
using Tormera.Common;
using Tormera.Core;

namespace Tormera.Communications
{
    public class DialUpNetworkConnection : ChannelBase, IHttpTransfer
    {
        /// <summary>
        /// Stays null if the constructor catches an exception; InternalClose checks for null before
        /// disconnecting.
        /// </summary>
        private readonly Netdial _netdial;
        private readonly ILog _logger = LogManager.GetLogger(typeof(DialUpNetworkConnection));
        private DialUpNetworkSettings _settings = new DialUpNetworkSettings();
        private readonly HttpTransferStrategy _http = new HttpTransferStrategy(new IpWorksFacade());

        public DialUpNetworkConnection()
        {
            try
            {
                _netdial = new Netdial
                               {
                                   EntryDeviceType = "modem",
                                   InvokeThrough = null
                               };

                this.UpdateStatusText(DialUpNetworkConnectionText.Idle);
            }
            catch (Exception ex)
            {
                _logger.Error(DialUpNetworkConnectionText.LicenseExceptionCaught, ex);
            }
        }

        public override IChannelSettings Settings
        {
            get { return _settings; }
            // The as cast stores null for any settings object that is not a DialUpNetworkSettings.
            set { _settings = value as DialUpNetworkSettings; }
        }
      
        // for a network connection, always return true
        public override bool RefreshSettings()
        {
            return true;
        }

        protected override bool InternalOpen(string connectionData)
        {
            SettingGroup settings;

            try
            {
                // Uses ':' and ';' as the separators; an ArgumentException falls back to an empty
                // group, which then takes the phone-number path.
                settings = new SettingGroup(connectionData, ':', ';');
            }
            catch(ArgumentException)
            {
                _logger.DebugFormat("Connection settings appear invalid. Value = {0}", connectionData);
                settings = new SettingGroup();
            }

            bool success;
        
            // A Phonebook key wins over PhoneNumber, User and Password, which are then ignored.
            if(settings.ContainsKey("Phonebook"))
            {
                success = ConnectUsingNamedConnection(settings["Phonebook"]);
            } else
            {
                success = ConnectUsingPhoneNumber(settings);  
            }

            if(!success)
            {
                // Failed opens reuse the close delay before returning false.
                Thread.Sleep(_settings.DelayAfterClose);
            }

            return success;
        }

        private bool ConnectUsingPhoneNumber(SettingGroup settings)
        {
            var success = false;

            _logger.DebugFormat("Attempting to connect to [{0}]", settings["PhoneNumber"]);

            try
            {
                // Attached before Connect so status events raised while dialing update the text;
                // the finally block detaches it so repeated opens do not stack handlers.
                _netdial.OnStatus += HandleDialingStatus;
                
                _netdial.PhoneNumber = settings["PhoneNumber"];
                _netdial.User = settings["User"];
                // The password in the settings is encrypted; it is decrypted and turned into a
                // plain string for Netdial.
                _netdial.Password =
                    new DialUpEncryptionHelper().Decrypt(settings["Password"]).ConvertToUnsecureString();

                _netdial.Connect();

                // The handle is read through its string form; zero means Connect returned without
                // a connection and without throwing.
                if (int.Parse(_netdial.Handle.ToString()) != 0)
                {
                    this.UpdateStatusText("Connected");
                    success = true;
                }
                else
                {
                    this.UpdateStatusText(DialUpNetworkConnectionText.UnableToConnect);
                    // Two updates in a row, so Fault is the text left showing.
                    this.UpdateStatusText(DialUpNetworkConnectionText.Fault);
                    _logger.Error(DialUpNetworkConnectionText.ConnectNotSuccessfulButNoException);
                    
                }
            }
            catch(Exception ex)
            {
                this.UpdateStatusText(DialUpNetworkConnectionText.UnableToConnect);
                this.UpdateStatusText(DialUpNetworkConnectionText.Fault);
                _logger.Error(DialUpNetworkConnectionText.CaughtExceptionWhileAttemptingToDial, ex);
            }
            finally
            {
                if (_netdial != null) _netdial.OnStatus -= HandleDialingStatus;
        }
            return success;
        }

        /// <summary>
        /// Runs for each Netdial status event and both logs it and shows it as "operation -
        /// status".
        /// </summary>
        private void HandleDialingStatus(object sender, NetdialStatusEventArgs e)
        {
            _logger.DebugFormat("{0} - {1}", e.OperationDescription, e.StatusDescription);

            this.UpdateStatusText(string.Format("{0} - {1}", e.OperationDescription, e.StatusDescription));
        }

        private bool ConnectUsingNamedConnection(string connectionName)
        {
            var success = false;

            _logger.DebugFormat("Attempting to connect to [{0}]", connectionName);

            try
            {
                _netdial.OnStatus += HandleDialingStatus;

                _netdial.PhonebookEntry = connectionName;
                _netdial.Connect();

                // Same nonzero-handle test as the phone-number path.
                if (int.Parse(_netdial.Handle.ToString()) != 0)
                {
                    this.UpdateStatusText("Connected");
                    success = true;
                }
                else
                {
                    this.UpdateStatusText(DialUpNetworkConnectionText.UnableToConnect);
                    this.UpdateStatusText(DialUpNetworkConnectionText.Fault);
                    _logger.Error(DialUpNetworkConnectionText.ConnectNotSuccessfulButNoException);
        }
            }
            catch (Exception ex)
            {
                this.UpdateStatusText(DialUpNetworkConnectionText.UnableToConnect);
                this.UpdateStatusText(DialUpNetworkConnectionText.Fault);
                _logger.Error(DialUpNetworkConnectionText.CaughtExceptionWhileAttemptingToDial, ex);
            }
            finally
            {
                if (_netdial != null) _netdial.OnStatus -= HandleDialingStatus;
            }
            return success;
        }

        /// <summary>
        /// Always returns true, whether or not a Netdial instance exists.
        /// </summary>
        protected override bool InternalClose()
        {
            if(_netdial != null)
            {
                _netdial.Disconnect();
            }
            // The delay runs even when _netdial is null.
            Thread.Sleep(_settings.DelayAfterClose);

            return true;
        }

        #region IHttpTransfer Members
        /// <summary>
        /// Delegated to _http, as are the other transfer members below.
        /// </summary>
        public IHttpResponse RetrieveUrlByHttp(string url, SimpleProgressProvider progressProvider = null, string progressMessage = null)
        {
            return _http.RetrieveUrlByHttp(url, progressProvider, progressMessage);
        }

        /// <summary>
        /// Write-only; the value goes to the HTTP strategy and is separate from the dial-up User in
        /// the connection string.
        /// </summary>
        public string User
        {
            set { _http.User = value; }
        }

        public string Password
        {
            set { _http.Password = value; }
        }

        public IHttpResponse UploadFile(string url, string remoteName, string localFileName)
        {
            return _http.UploadFile(url, remoteName, localFileName);
        }

        public IHttpResponse PostToUrlByHttp(string url, string postData)
        {
            return _http.PostToUrlByHttp(url, postData);
        }
        #endregion IHttpTransfer Members
    }
}
