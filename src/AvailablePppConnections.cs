namespace Tormera.Communications
{
	using System.Collections.Generic;
	using nsoftware.IPWorks;
    /// <summary>
    ///   This type can be used as an input to a DI container.
    /// </summary>
    internal class AvailablePppConnections : IAvailablePppConnections
    {
        #region Public Methods

        /// <summary>
        ///   Gets the <see cref="Netdial">phonebook entries</see>.
        /// </summary>
        /// <returns> A collection of phonebook entries </returns>
        public IEnumerable<string> GetConnections()
        {
            // Returns the live list, not a copy.
            return _connections;
        }

        #endregion

        #region Constructors

        /// <summary>
        /// The list is filled once, here. The handler is attached only around ListPhonebook, so
        /// events raised later add nothing.
        /// </summary>
        public AvailablePppConnections()
        {
            var netdialer = new Netdial();
            netdialer.OnPhonebookEntry += NetdialOnPhonebookEntry;

            netdialer.ListPhonebook();

            netdialer.OnPhonebookEntry -= NetdialOnPhonebookEntry;
        }

        #endregion Constructors

        #region Private Members
        private void NetdialOnPhonebookEntry(object sender, NetdialPhonebookEntryEventArgs e)
        {
            _connections.Add(e.Entry);
        }

        private readonly List<string> _connections = new List<string>();
        #endregion
    }
}
