// Stand-in for the XNA Framework 3.1: the frame record that draw calls write to instead of drawing.
using System.Collections.Generic;
using System.Globalization;

namespace Microsoft.Xna.Framework.Graphics
{
    internal static class FrameLog
    {
        private static List<string> current = new List<string>();
        private static List<string> last = new List<string>();

        internal static IList<string> LastFrame
        {
            get { return last; }
        }

        internal static void Add(string line)
        {
            current.Add(line);
        }

        internal static void EndFrame()
        {
            last = current;
            current = new List<string>();
        }

        // One decimal at most, no trailing ".0", invariant culture, no "-0".
        internal static string Num(float value)
        {
            double rounded = System.Math.Round((double)value, 1, System.MidpointRounding.AwayFromZero);
            if (rounded == 0.0)
            {
                rounded = 0.0;
            }
            return rounded.ToString("0.#", CultureInfo.InvariantCulture);
        }
    }
}
