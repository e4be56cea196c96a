using FluentNHibernate.Mapping;
using Tormera.Common;
using Tormera.Communications;

namespace Tormera.Communications
{
    /// <summary>
    /// Defines how the <see cref="DialUpNetworkConnection"/> class maps to the database.
    /// </summary>
    public class DialUpNetworkConnectionMap : SubclassMap<DialUpNetworkConnection>
    {
        /// <summary>
        /// Initializes a new instance of the DialUpNetworkConnectionMap class.
        /// </summary>
        public DialUpNetworkConnectionMap()
        {
            // Stored as a subclass of the IChannel hierarchy and loaded lazily through IChannel
            // proxies, so callers should test the proxy's type with care.
            Extends(typeof(IChannel));
            Proxy(typeof(IChannel));
            // Rows whose discriminator column holds "DialUp" are loaded as
            // DialUpNetworkConnection; renaming it orphans existing rows.
            DiscriminatorValue("DialUp");
        }
    }
}
