using System.Linq;

namespace Tormera.Communications.Registry
{
    /// <summary>
    /// Initializes the network channel connection collection if the collection is empty.
    /// </summary>
    public class NetworkChannelInitializer : IFirstTimeChannelInitializer
    {
        /// <summary>
        /// Ensures that the list of network connections passed
        /// contains at least 1 member of each network type. 
        /// <para />
        /// If a type is already present in the collection - no action will be taken for it.
        /// </summary>
        /// <param name="data">The collection of connections to be potentially
        /// updated by this initializer.</param>
        public void InitializeChannels(ICommChannelData data)
        {
            // Each type is checked on its own, so a list missing only one type gains just that
            // entry, under its fixed name as key.
            if (data.Where(a => a.Value is PermanentNetworkConnection).Count() == 0)
            {
                    data.Add("Permanent IP",
                             new PermanentNetworkConnection()
                             {
                                 Name = "Permanent IP"
                             });
            }

            // The is test also counts derived types, so an instance of a subclass already
            // satisfies this check.
            if (data.Where(a => a.Value is TcpChannel).Count() == 0)
            {
                    data.Add("IP Stream",
                             new TcpChannel()
                                 {
                                     Name = "IP Stream"
                                 });
            }

            // Existing entries are never replaced or renamed, even if their names differ from
            // these defaults.
            if (data.Where(a => a.Value is DialUpNetworkConnection).Count() == 0)
            {
                    data.Add("Dial-up IP",
                             new DialUpNetworkConnection
                                 {
                                     Name = "Dial-up IP"
                                 });
            }
        }
    }
}
