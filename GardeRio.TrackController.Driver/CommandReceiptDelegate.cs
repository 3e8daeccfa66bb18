/*
 * Handler signature shared by the received and sent command events.
 */
namespace GardeRio.TrackController.Driver
{
    public delegate void CommandReceiptDelegate (CommandMessage cmd);
}
