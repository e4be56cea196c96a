/*
 * Tests that the NHibernate mappings save channels of different types and load each back by name
 * as its own class. An in-memory SQLite database is reached through Mono's SQLite provider, loaded
 * by reflection. The schema is created on the session's own connection, and the session cache is
 * cleared before loading, so the loaded objects come from the database.
 */
using FluentNHibernate.Cfg;
using FluentNHibernate.Cfg.Db;
using NHibernate.Driver;
using NHibernate.Tool.hbm2ddl;
using Tormera.Communications.Sabre;
using Xunit;

namespace Tormera.Communications.Tests
{
    public class PersistenceTests
    {
        /// <summary>
        /// Mono's own SQLite provider, which FluentNHibernate has no configuration for.
        /// </summary>
        public class MonoSqliteDriver : ReflectionBasedDriver
        {
            /// <summary>
            /// The base class loads the provider assembly and creates its connection and command
            /// types by name at run time.
            /// </summary>
            public MonoSqliteDriver()
                : base("Mono.Data.Sqlite, Version=4.0.0.0, Culture=neutral, PublicKeyToken=0738eb9f132ed756", "Mono.Data.Sqlite.SqliteConnection", "Mono.Data.Sqlite.SqliteCommand")
            {
            }

            /// <summary>
            /// Parameters carry the "@" prefix both in SQL text and in their names, and only one
            /// data reader may be open at a time.
            /// </summary>
            public override bool UseNamedPrefixInSql => true;
            public override bool UseNamedPrefixInParameter => true;
            public override string NamedPrefix => "@";
            public override bool SupportsMultipleOpenReaders => false;
        }

        [Fact]
        public void ChannelsAreSavedAndLoadedBackByNameAsTheirOwnTypes()
        {
            // Mappings are taken from the assembly that holds IChannelMap.
            var configuration = Fluently.Configure()
                .Database(SQLiteConfiguration.Standard.InMemory().Driver<MonoSqliteDriver>())
                .Mappings(m => m.FluentMappings.AddFromAssemblyOf<IChannelMap>())
                .BuildConfiguration();
            var tcp = new TcpChannel { Name = "PLC", SettingsAsString = "<Host>10.0.0.5</Host><Port>502</Port>" };
            var dialUp = new DialUpNetworkConnection { Name = "Dial-up IP" };
            var usb = new SabreUsbChannel(null) { Name = "USB" };

            using (var factory = configuration.BuildSessionFactory())
            using (var session = factory.OpenSession())
            {
                // The tables are created on the session's own connection, because an in-memory
                // SQLite database exists only for the connection that opened it.
                new SchemaExport(configuration).Execute(false, true, false, session.Connection, null);
                session.Save(tcp);
                session.Save(dialUp);
                session.Save(usb);
                session.Flush();
                // Clearing the session means the Get calls below read rows from the database
                // instead of returning the saved instances.
                session.Clear();

                // The channel's name is its key, and Get through the IChannel interface returns
                // the stored concrete class.
                var loadedTcp = Assert.IsType<TcpChannel>(session.Get<IChannel>("PLC"));
                Assert.Equal(tcp.SettingsAsString, loadedTcp.SettingsAsString);
                Assert.Equal("10.0.0.5 port 502", loadedTcp.Settings.Description);
                Assert.Equal(dialUp.SettingsAsString, Assert.IsType<DialUpNetworkConnection>(session.Get<IChannel>("Dial-up IP")).SettingsAsString);
                Assert.IsType<SabreUsbChannel>(session.Get<IChannel>("USB"));
            }
        }
    }
}
