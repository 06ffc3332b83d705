/*
 * Kind of change reported in a volume event; ctNone is zero.
 */
namespace Bravenia.Utility.Volume
{
    public enum ChangedType
    {
        ctMuting = 2,
        ctVolume = 1,
        ctNone = 0
    }
}
