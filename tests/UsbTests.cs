/*
 * Drives the USB device notifiers, the Sabre USB channel and its view model by plugging and
 * unplugging devices through AttachedDevices. Each device is given as an interface path, a device
 * class and a friendly name; as the COM7 to 7 pairs below show, the notifiers report the port
 * number that appears in that name. Because the class is IDisposable, xUnit unplugs all three
 * paths after each test, so every test starts with nothing attached.
 */
using System;
using System.Collections.Generic;
using DeviceManagement;
using Tormera.Communications.EventRecorder;
using Tormera.Communications.Properties;
using Tormera.Communications.Sabre;
using Tormera.Communications.ViewModel;
using Xunit;

namespace Tormera.Communications.Tests
{
    public class UsbTests : IDisposable
    {
        private static readonly Guid PortsClass = new Guid("4D36E978-E325-11CE-BFC1-08002BE10318");
        /// <summary>
        /// SabreNotifier follows both the Sabre and LegacySabre paths, while Recorder is seen only
        /// by EventRecorderNotifier.
        /// </summary>
        private const string Sabre = @"\\?\USB#VID_0483&PID_A0FD#S1#{a5dcbf10-6530-11d2-901f-00c04fb951ed}";
        private const string LegacySabre = @"\\?\USB#VID_0483&PID_5740#S2#{a5dcbf10-6530-11d2-901f-00c04fb951ed}";
        private const string Recorder = @"\\?\USB#VID_0483&PID_A0FE#S3#{a5dcbf10-6530-11d2-901f-00c04fb951ed}";

        public void Dispose()
        {
            // Every path is unplugged, including ones the test never plugged.
            foreach (var path in new[] { Sabre, LegacySabre, Recorder }) AttachedDevices.Unplug(path);
        }

        [Fact]
        public void SabreNotifierFollowsBothProductsAndHandsOutTheirComPort()
        {
            // The device is attached before the notifier exists, so the notifier has to find it
            // when it is constructed.
            AttachedDevices.Plug(Sabre, PortsClass, "STM Virtual COM Port (COM7)");
            using (var notifier = new SabreNotifier())
            {
                Assert.True(notifier.Present);
                Assert.Equal(7, notifier.SerialPort);
                Assert.Equal(7, ((RS232ChannelSettings)Assert.IsType<RS232Channel>(notifier.GetChannel()).Settings).Port);
                var changes = 0;
                notifier.PresentChanged += (s, e) => changes++;

                // The legacy device is plugged before the current one is removed, so a device
                // stays present the whole time: no PresentChanged fires, yet SerialPort moves to
                // 8.
                AttachedDevices.Plug(LegacySabre, PortsClass, "STM Virtual COM Port (COM8)");
                AttachedDevices.Unplug(Sabre);
                Assert.Equal(0, changes);
                Assert.Equal(8, notifier.SerialPort);

                // Removing the last device fires PresentChanged once, and GetChannel falls back to
                // a NullChannel.
                AttachedDevices.Unplug(LegacySabre);
                Assert.Equal(1, changes);
                Assert.False(notifier.Present);
                Assert.IsType<NullChannel>(notifier.GetChannel());
            }
        }

        [Fact]
        public void EventRecorderNotifierSeesOnlyItsOwnProduct()
        {
            using (var notifier = new EventRecorderNotifier())
            {
                // Here the notifier exists first, so it must react to later plug events, and a
                // Sabre device does not count as present.
                AttachedDevices.Plug(Sabre, PortsClass, "STM Virtual COM Port (COM7)");
                Assert.False(notifier.Present);

                AttachedDevices.Plug(Recorder, PortsClass, "Event Recorder (COM9)");
                Assert.True(notifier.Present);
                Assert.Equal(9, notifier.SerialPort);
            }
        }

        [Fact]
        public void SabreChannelFailsWithoutADeviceAndThroughTheSerialChannelWithOne()
        {
            var channel = new SabreUsbChannel(new SabreNotifier());
            // Without a device, Open returns false instead of throwing.
            Assert.False(channel.Open());
            Assert.Equal(ChannelState.Faulted, channel.ConnectionState);

            // COM7 does not exist on this machine.
            AttachedDevices.Plug(Sabre, PortsClass, "STM Virtual COM Port (COM7)");
            // With a device attached, Open goes through a serial channel, so the absent port
            // surfaces as the serial exception.
            Assert.Throws<PortNotPresentOrInUseException>(() => channel.Open());
            Assert.Null(channel.Input);
        }

        [Fact]
        public void SabreViewModelFollowsTheDevice()
        {
            var model = new SabreUsbChannelViewModel(new SabreNotifier());
            var changed = new List<string>();
            model.PropertyChanged += (s, e) => changed.Add(e.PropertyName);
            Assert.Equal(Resources.NoUsbConnectedDeviceAvailable, model.Status);
            Assert.False(model.SettingsValid);

            AttachedDevices.Plug(Sabre, PortsClass, "STM Virtual COM Port (COM7)");
            Assert.Equal(Resources.UsbConnectedDeviceAvailable, model.Status);
            Assert.True(model.SettingsValid);
            // Plugging the device raises SettingsValid first, then Status.
            Assert.Equal(new[] { "SettingsValid", "Status" }, changed);

            AttachedDevices.Unplug(Sabre);
            Assert.False(model.SettingsValid);
            // Unplugging raises two more notifications, making four in all.
            Assert.Equal(4, changed.Count);
        }
    }
}
