/*
 * Declares a contract whose single member gives callers an IMixerVolumeController to work with.
 */
namespace Bravenia.Utility.Volume
{
  public interface IVolumeFacade
  {
    IMixerVolumeController CreateMixerVolumeController();
  }
}
