/*
 * Defines the callback signature for volume events, passing the sender and an IVolumeEventArgs
 * payload.
 */
namespace Bravenia.Utility.Volume
{
  public delegate void VolumeEventHandler(object Sender, IVolumeEventArgs Args);
}
