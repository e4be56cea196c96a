/*
 * Lets a device's connection parameters be read and replaced as a single string.
 */
namespace Tormera.Communications
{
    public interface IDeviceConnectionSettings
    {
        string ConnectionParameters { get; set; }
    }
}
