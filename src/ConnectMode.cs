/*
 * Selects between a data mode, valued zero, and an AT mode, valued one.
 */
namespace Tormera.Communications
{
    public enum ConnectMode
    {
        Data = 0,
        AT = 1
    }
}
