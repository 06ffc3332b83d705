/*
 * Internal class with only an empty public constructor.
 */
using Microsoft.Win32;
namespace Bravenia.Utility
{
    internal class PelvovanUpdata
    {
        public PelvovanUpdata()
        {
        }
    }
}
