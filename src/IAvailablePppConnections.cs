using System;
using System.Collections.Generic;

namespace Tormera.Communications
{
    /// <summary>
    /// Interface to get the PPP connections currently available.
    /// </summary>
    public interface IAvailablePppConnections
    {
        /// <summary>
        /// Returns all the available PPP Connections.
        /// </summary>
        /// <returns>Returns all of the configured PPP connections.</returns>
        IEnumerable<String> GetConnections();
    }
}
