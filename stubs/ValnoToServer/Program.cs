// Stand-in for the media server ValnoToServer.exe (not in the tree): it runs until it is stopped, and its
// file version is the server's version that the updater and the tray read.
using System.Threading;

namespace ValnoToServer
{
    static class Program
    {
        static void Main()
        {
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
