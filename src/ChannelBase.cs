/*
 * Provides the shared open and close lifecycle for channels. Subclasses supply Settings,
 * RefreshSettings, InternalOpen and InternalClose, and Open and Close wrap those calls with status
 * text, state changes and before and after events. Status messages go out through OnStatusUpdate
 * and state changes through ConnectionStateChanged. The current state is held in myState, which
 * both Open and Close update through SetState.
 */
using System;
using Tormera.Common;
using log4net;

namespace Tormera.Communications
{
	/// <summary>
	/// Base class for communication channels.
	/// </summary>
	public abstract class ChannelBase : IChannel, IConnectable, IStatusProvider
    {
        #region Implementation of Abstractions
	    public abstract IChannelSettings Settings { get; set; }
        public abstract bool RefreshSettings();
        protected abstract bool InternalOpen(string connectionData);
        protected abstract bool InternalClose();
        #endregion

        #region Implementation of IConnectable
        public event EventHandler BeforeOpen;
        public event EventHandler AfterOpen;
        public event EventHandler BeforeClose;
        public event EventHandler AfterClose;
        public event EventHandler<EventArgs<ChannelState>> ConnectionStateChanged;
        #endregion

        #region Implementation of IStatusProvider
        #endregion

        #region Implementation of IChannel
        #pragma warning disable 1591
	    public string Name { get; set; }
        #pragma warning restore 1591
        /// <summary>
        /// Raises ConnectionStateChanged only when the state actually changes, so setting the same
        /// state twice fires a single event.
        /// </summary>
        protected void SetState(ChannelState newState)
	    {
	        if (myState == newState) return;
	        myState = newState;

	        if (ConnectionStateChanged != null)
	        {
	            ConnectionStateChanged(this, new EventArgs<ChannelState>(newState));
	        }
	    }
        public ChannelState ConnectionState
        {
            get { return myState; }
            set { SetState(value); }
        }
        public string StatusText { get; private set; }
        public string LastStatusText { get; private set; }
        /// <summary>
        /// Moves the current text into LastStatusText before replacing it, so one step of history
        /// is kept.
        /// </summary>
        protected void UpdateStatusText(string newStatusText)
        {
            LastStatusText = StatusText;
            StatusText = newStatusText;
        }
        public DateTime LastUpdate { get; set; }
        /// <summary>
        /// Steps run in this order: status message, Opening, BeforeOpen, InternalOpen, then Open or
        /// Faulted set in the finally, then AfterOpen. If any exception is thrown, result stays
        /// false, so the finally sets Faulted and AfterOpen is not raised.
        /// </summary>
        public bool Open(string connectionData)
        {
            var result = false;
            RaiseStatusUpdate("Opening connection.");
            SetState(ChannelState.Opening);
            if (BeforeOpen != null) BeforeOpen(this, EventArgs.Empty);
            _logger.Debug("Triggering internal open.");
                
            try
            {
                result = InternalOpen(connectionData);
            }
            catch (CommunicationsException ex)
            {
                UpdateStatusText(ex.Message);
                throw;
            }
            catch (Exception e)
            {
                _logger.Error("Exception thrown by internal open.", e);
                UpdateStatusText(e.Message);
                throw new CommunicationsException("Unhandled exception while opening connection.", e);
            }
            finally
            {
                if (result)
                {
                    RaiseStatusUpdate("Connected");
                    SetState(ChannelState.Open);
                }
                else
                {
                    RaiseStatusUpdate("Connection fault");
                    SetState(ChannelState.Faulted);
                }
            }

            if (AfterOpen != null) AfterOpen(this, EventArgs.Empty);
            return result;
        }
        public bool Open()
        {
            return Open(string.Empty);
        }
        public bool Close()
        {
            var result = false;
            RaiseStatusUpdate("Closing connection.");
            // A faulted channel does not pass through Closing. A successful InternalClose still
            // moves it to Closed.
            if (ConnectionState != ChannelState.Faulted) 
                SetState(ChannelState.Closing);
            if (BeforeClose != null) BeforeClose(this, EventArgs.Empty);
            _logger.Debug("Triggering internal close.");
            try
            {
                result = InternalClose();
            }
            catch (Exception e)
            {
                _logger.Error("Exception thrown by internal close.", e);
                throw;
            }
            finally
            {
                if (result)
                {
                    RaiseStatusUpdate("Connection closed.");
                    SetState(ChannelState.Closed);
                }
                else
                {
                    RaiseStatusUpdate("Fault when closing connection.");
                    SetState(ChannelState.Faulted);
                }
            }
            if (AfterClose != null) AfterClose(this, EventArgs.Empty);
	        return result;
        }
        public virtual string SettingsAsString
        {
            get { return Settings.ToString(); }
            // Parses the text into the existing Settings object, then calls RefreshSettings to
            // apply it; the bool that RefreshSettings returns is ignored here.
            set
            {
                Settings.Parse(value);
                RefreshSettings();
            }
        }
        #endregion

        #region IStatusProvider Members
#pragma warning disable 1591
	    public event EventHandler<StatusEventArgs> OnStatusUpdate;
#pragma warning restore 1591
        protected void RaiseStatusUpdate(string status)
        {
            RaiseStatusUpdate(this, new StatusEventArgs(status));
        }
        protected void RaiseStatusUpdate(object sender, StatusEventArgs update)
        {
            OnStatusUpdate.Raise(sender, update, true);
        }
        #endregion

        #region private data members
        protected ChannelState myState;
		private readonly ILog _logger = LogManager.GetLogger(typeof(ChannelBase));
		#endregion
	}
}
