using FluentNHibernate.Mapping;

namespace Tormera.Communications
{
    /// <summary>
    /// The IChannel mapping that the channel maps extend: one table, a row a channel keyed by
    /// Name, the subclass in the ChannelType column.
    /// </summary>
    public class IChannelMap : ClassMap<IChannel>
    {
        public IChannelMap()
        {
            Id(x => x.Name).GeneratedBy.Assigned();
            Map(x => x.SettingsAsString);
            Map(x => x.LastUpdate);
            DiscriminateSubClassesOnColumn("ChannelType");
        }
    }
}
