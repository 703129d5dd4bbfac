namespace Sandbox
{
    internal static partial class SandboxManager
    {
        /// <summary>The zone whose permissions a sandbox gets; Inherited gives it this domain's own.</summary>
        internal enum SecurityZone
        {
            Inherited,
            MyComputer,
            Intranet,
            Trusted,
            Internet,
            NoZone
        }
    }
}
