/*
 * Tells whether a port change was an insertion or a removal.
 */
namespace Tormera.Communications
{
    public enum PortChangeEventType
    {
        Insertion,
        Removal
    }
}
