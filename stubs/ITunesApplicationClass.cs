// Stand-in for iTunes' COM application class, which exists only where iTunes is installed on
// Windows: creating it fails as creating an unregistered COM class does.
using System.Runtime.InteropServices;

namespace ITunesLibrary
{
    public class ITunesApplicationClass
    {
        public ITunesApplicationClass()
        {
            throw new COMException("Class not registered", unchecked((int)0x80040154));
        }
    }
}
