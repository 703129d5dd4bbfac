/*
 * Holds playback volume, mute state and a settable Type as plain values behind getter and setter
 * pairs, with no checks, so any double, including a negative one or NaN, is stored as given.
 */
using System;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace Playback
{
    using System;
    using WelroDex;

    internal class MediaStatus2
    {
        private double volume;
        private bool isMuted;

        public SegmentKind.Advertisement Type { get; set; }

        public double GetVolume()
        {
            return volume;
        }

        public void SetVolume(double value)
        {
            volume = value;
        }

        public bool GetIsMuted()
        {
            return isMuted;
        }

        public void SetIsMuted(bool value)
        {
            isMuted = value;
        }
    }
}
