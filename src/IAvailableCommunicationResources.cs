using System;
using System.Collections.Generic;

namespace Tormera.Communications
{
    /// <summary>
    /// Interface to retrieve the available communication resources
    /// </summary>
    public interface IAvailableCommunicationResources
    {
        /// <summary>
        /// Keyed by a string name, with a PortInfo for each available port.
        /// </summary>
        Dictionary<String, PortInfo> AllPorts { get; }
    }
}
