// Stand-in for nsoftware IP*Works' Netdial (commercial, not served) and the operating system's
// dial-up networking that it drives, which is not rebuilt here. Its phonebook is the file names
// in a folder: NETDIAL_PHONEBOOK names it, else the PPP peers folder /etc/ppp/peers. Connect
// "connects" to a listed PhonebookEntry, or to a PhoneNumber of dial characters, reporting its
// steps and a nonzero Handle; anything else leaves Handle 0.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using Tormera.Common;

namespace nsoftware.IPWorks
{
    public class NetdialStatusEventArgs : EventArgs
    {
        public string OperationDescription { get; internal set; }
        public string StatusDescription { get; internal set; }
    }

    public class NetdialPhonebookEntryEventArgs : EventArgs
    {
        public string Entry { get; internal set; }
    }

    public class Netdial : Component
    {
        private const string DialCharacters = "0123456789*#+,-() PpTtWw!@";
        private static int _lastHandle;

        public Netdial()
        {
        }

        public Netdial(IContainer container)
        {
            container.Add(this);
        }

        public string About { get; set; }
        public string EntryDeviceType { get; set; }
        public ISynchronizeInvoke InvokeThrough { get; set; }
        public string PhonebookEntry { get; set; }
        public string PhoneNumber { get; set; }
        public string User { get; set; }
        public string Password { get; set; }
        public int Handle { get; private set; }

        public event EventHandler<NetdialStatusEventArgs> OnStatus;
        public event EventHandler<NetdialPhonebookEntryEventArgs> OnPhonebookEntry;

        public static string PhonebookFolder
        {
            get { return Environment.GetEnvironmentVariable("NETDIAL_PHONEBOOK") ?? "/etc/ppp/peers"; }
        }

        public void ListPhonebook()
        {
            foreach (var entry in Entries())
            {
                OnPhonebookEntry.Raise(this, new NetdialPhonebookEntryEventArgs { Entry = entry });
            }
        }

        public void Connect()
        {
            var target = string.IsNullOrEmpty(PhonebookEntry)
                ? (!string.IsNullOrEmpty(PhoneNumber) && PhoneNumber.All(c => DialCharacters.IndexOf(c) >= 0) ? PhoneNumber : null)
                : (Entries().Contains(PhonebookEntry) ? PhonebookEntry : null);
            if (target == null)
            {
                Status("Connect", "Cannot dial '" + (PhonebookEntry ?? PhoneNumber) + "'");
                return;
            }
            Status("OpenPort", EntryDeviceType);
            Status("Dialing", target);
            Status("Authenticate", User);
            Status("Connected", target);
            Handle = Interlocked.Increment(ref _lastHandle);
        }

        public void Disconnect()
        {
            if (Handle != 0) Status("Disconnect", "Disconnected");
            Handle = 0;
        }

        private static IEnumerable<string> Entries()
        {
            return Directory.Exists(PhonebookFolder)
                ? Directory.GetFiles(PhonebookFolder).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal).ToList()
                : new List<string>();
        }

        private void Status(string operation, string status)
        {
            OnStatus.Raise(this, new NetdialStatusEventArgs { OperationDescription = operation, StatusDescription = status });
        }
    }
}
