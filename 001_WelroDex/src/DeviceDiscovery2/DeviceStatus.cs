namespace DeviceDiscovery2
{
    /// <summary>Which of the services a Fire TV announces it runs.</summary>
    internal enum DeviceStatus
    {
        Unknown,
        Service1,
        Service2,
        Service3,
        Service4,
        Service5,
        Service6,
        Service7,
        Service8
    }
}
