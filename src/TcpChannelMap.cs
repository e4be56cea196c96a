/*
 * Registers TcpChannel with FluentNHibernate as a subclass with discriminator "TcpChannel",
 * proxied as IChannel.
 */
using FluentNHibernate.Mapping;

namespace Tormera.Communications
{
  public class TcpChannelMap : SubclassMap<TcpChannel>
  {

    public TcpChannelMap()
    {
      Extends(typeof(IChannel));
      Proxy(typeof(IChannel));
      DiscriminatorValue("TcpChannel");
    }
  }
}
