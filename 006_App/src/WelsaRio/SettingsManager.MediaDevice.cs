/*
 * Flag values for audio device states; All combines the four state bits 1, 2, 4 and 8, and leaves
 * Internal outside it.
 */
using System;

namespace WelsaRio
{

    [Flags]
    enum AudioDeviceState : UInt32
    {
        Unknown = 0x00000000,
        Active = 0x00000001,
        Disabled = 0x00000002,
        NotPresent = 0x00000004,
        Unplugged = 0x00000008,
        All = 0x0000000F,
        Internal = 0x10000000
    }
}
