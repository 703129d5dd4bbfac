namespace oTwxJNxsjOnLVvEfBJV
{
    /// <summary>
    /// A client's request as a renderer profile matches it against its special behaviours: the
    /// request's behaviour text, the device and agent it names (or any), and whether it streams.
    /// </summary>
    internal class YKHbArxVOeQUJpyYSU2
    {
        private readonly string behaviors;

        private readonly string deviceName;

        private readonly string agentName;

        private readonly bool streaming;

        internal YKHbArxVOeQUJpyYSU2(string behaviors, string deviceName, string agentName, bool streaming)
        {
            this.behaviors = behaviors;
            this.deviceName = deviceName;
            this.agentName = agentName;
            this.streaming = streaming;
        }

        internal string G0C85MLe0Q()
        {
            return behaviors;
        }

        internal string CPs8mHZGQI()
        {
            return deviceName;
        }

        internal string imu8HD9LE9()
        {
            return agentName;
        }

        internal bool X0i8eZNpCK()
        {
            return streaming;
        }

        internal hTBUdfx7OART4N4221m.tvhsKKxvgGua4Tf3TlB aNq8NDeELT()
        {
            return hTBUdfx7OART4N4221m.tvhsKKxvgGua4Tf3TlB.Any;
        }

        internal ErLkMHxoDTLy3gcZ9Wi.pFZOvbx0yFIHJ5DmrvO QMJ8dHbjgQ()
        {
            return ErLkMHxoDTLy3gcZ9Wi.pFZOvbx0yFIHJ5DmrvO.Any;
        }
    }
}

namespace hTBUdfx7OART4N4221m
{
    internal enum tvhsKKxvgGua4Tf3TlB
    {
        Any
    }
}

namespace ErLkMHxoDTLy3gcZ9Wi
{
    internal enum pFZOvbx0yFIHJ5DmrvO
    {
        Any
    }
}
