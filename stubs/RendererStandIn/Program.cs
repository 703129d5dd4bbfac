// Runs the stand-in media renderer (stubs/UPnP/StandInRenderer.cs) on 127.0.0.1 until it is stopped: it prints
// the VALNOTO_SSDP setting that points discovery at it, then the URI and state it plays whenever they change.
using System;
using System.Threading;
using StandIns;

static class Program
{
    static void Main()
    {
        using (var renderer = new StandInRenderer())
        {
            Console.WriteLine("VALNOTO_SSDP=" + renderer.SearchEndPoint);
            string shown = null;
            while (true)
            {
                string now = renderer.State + " " + renderer.Uri;
                if (now != shown)
                    Console.WriteLine(shown = now);
                Thread.Sleep(500);
            }
        }
    }
}
