/*
 * Two transport kinds, Modem (0) and Card (1).
 */
namespace Encore.DataContainers
{
    public enum TransportTypes
    {
        Modem,
        Card
    }
}
