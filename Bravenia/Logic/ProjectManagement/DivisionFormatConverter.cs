using System;
using Bravenia.Model;
using Bravenia.Utility;

namespace Bravenia.Logic.ProjectManagement
{
    /// <summary>
    /// Converts a unit of the time axis.
    /// </summary>
    public class DivisionFormatConverter : IDisposable
    {
        /// <summary>
        /// Constructor that creates a DivisionFormatConverter instance.
        /// </summary>
        public DivisionFormatConverter()
        {
        }
        /// <summary>
        /// Closes the DivisionFormatConverter instance.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Changes the time format.
        /// </summary>
        public static uint ConvertMsecToFrame(long msec,float framerate)
        {
            {
                const double epsilon = 1e-8;

                // Frame rates within 1e-8 of zero return 0 rather than dividing by zero.
                if ( !(-epsilon < framerate && framerate < epsilon) )
                {
                    // Frames are msec divided by the frame duration in ms. For example, 1001 ms at
                    // 29.97 fps gives 1001 / 33.367 ≈ 30.0, which rounds to 30.
                    float convRate = (float)((float)msec / (1000.0 /(float) framerate ));

                    // Adding 0.5 before truncating rounds to nearest. A negative result converts
                    // to uint outside a checked context, which does not give a meaningful frame.
                    return (uint)(convRate + 0.5);
                }
            }

            return 0;
        }

        protected virtual void Dispose(bool disposing)
        {
        }

    };

}
