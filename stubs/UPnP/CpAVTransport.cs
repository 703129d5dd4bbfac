// Stand-in for the device builder's AV transport control point, as the settings program's renderer
// profile keeps it (it calls nothing on it).
namespace OpenSource.DeviceBuilder
{
    public class CpAVTransport
    {
    }
}
