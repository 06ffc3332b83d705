/*
 * Disc format codes with fixed values, zero meaning an unknown format.
 */
namespace Bravenia.Utility.StateManagerLogic
{
    public enum DISCENUM
{   
        DISC_FORMAT_DVDVR = 5,
        DISC_FORMAT_BDAV = 4,
        DISC_FORMAT_BDJ = 3,
        DISC_FORMAT_HDMV = 2,
        DISC_FORMAT_DVDVIDEO = 1,
        DISC_FORMAT_UNKNOWN = 0
    }
}
