using System;

namespace SOLNOTEC.BaseClass
{
    /// <summary>
    /// Maps a user range, such as a level of 0–1, to the device units deviceMin..deviceMax that
    /// the driver sets.
    /// </summary>
    public class SOLNOTECScale
    {
        public int deviceMin;
        public int deviceMax;

        private readonly double min, max;

        public SOLNOTECScale(double min, double max)
        {
            this.min = min;
            this.max = max;
        }

        public int toDevice(double value)
        {
            return (int)Math.Round(deviceMin + (value - min) * (deviceMax - deviceMin) / (max - min));
        }

        public double fromDevice(int value)
        {
            return min + (value - deviceMin) * (max - min) / (deviceMax - deviceMin);
        }
    }
}
