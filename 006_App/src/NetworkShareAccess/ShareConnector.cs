/*
 * Opens and closes Windows network share connections through native calls. ConnectShare passes a
 * deviceless disk-share resource and credentials to WNetAddConnection2 and throws on any nonzero
 * result. TryConnectShare builds a USE_INFO_2 record in unmanaged memory for NetUseAdd. It reports
 * success through its out flag, returns quietly on a credential conflict and frees its native
 * buffers in a finally block. DisconnectShare forcibly removes a connection with NetUseDel. Each
 * method casts its object arguments to string, so a non-string argument throws
 * InvalidCastException.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

namespace NetworkShareAccess
{
    internal static class ShareConnector
    {
        [DllImport("mpr.dll", EntryPoint = "WNetAddConnection2")]
        private static extern uint WNetAddConnection2(ref ShareConnector.NetResource netResource, string password, string userName, int flags);

        [DllImport("netapi32", EntryPoint = "NetUseAdd", CharSet = CharSet.Auto, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        private static extern int NetUseAdd(string serverName, int level, IntPtr buffer, ref int parmError);

        [DllImport("netapi32", EntryPoint = "NetUseDel", CharSet = CharSet.Auto, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        private static extern int NetUseDel(string serverName, string useName, int forceCondition);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ConnectShare(object remoteName, object userName, object password)
        {
            ShareConnector.NetResource netResource = new ShareConnector.NetResource();
            // Scope 2, type 1 and display type 3 are the Win32 global-network, disk and share
            // values. A null LocalName asks for a connection with no drive letter.
            netResource.Scope = 2;
            netResource.ResourceType = 1;
            netResource.DisplayType = 3;
            netResource.LocalName = (string) null;
            netResource.RemoteName = (string) remoteName;
            netResource.Usage = 0;
            netResource.Comment = (string) null;
            netResource.Provider = (string) null;
            // Zero means success. Any other code becomes a Win32Exception that carries that system
            // error.
            uint result = ShareConnector.WNetAddConnection2(ref netResource, (string) password, (string) userName, 0);
            if (result == 0U)
                return;
            throw new Win32Exception((int) result);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void TryConnectShare(object remoteName, object userName, object password, object domainName, out bool connected)
        {
            int result = 0;
            int parmError = 0;
            connected = false;
            ShareConnector.ShareUseInfo structure = new ShareConnector.ShareUseInfo();
            IntPtr hglobal = IntPtr.Zero;
            structure.Password = IntPtr.Zero;
            try
            {
                // The buffer is sized to the marshaled record layout, so StructureToPtr below can
                // copy the record in without overrun.
                hglobal = Marshal.AllocHGlobal(Marshal.SizeOf((object) structure));
                structure.LocalName = (string) null;
                // uint.MaxValue is the wildcard assignment type, which lets the server match
                // whatever kind of resource RemoteName names.
                structure.AssignType = uint.MaxValue;
                structure.RemoteName = (string) remoteName;
                // The password is kept as a raw native pointer so that the finally block can
                // release it explicitly.
                structure.Password = Marshal.StringToHGlobalAuto((string) password);
                structure.UserName = (string) userName;
                structure.DomainName = (string) domainName;
                Marshal.StructureToPtr((object) structure, hglobal, false);
                // A null server name adds the connection on the local computer. Level 2 tells
                // NetUseAdd that the buffer holds this record layout.
                result = ShareConnector.NetUseAdd((string) null, 2, hglobal, ref parmError);
                // 1219: already connected to this server with other credentials
                if (result == 1219)
                    return;
                if (result != 0)
                    throw new Win32Exception(result);
                // This line is reached only when NetUseAdd returned zero. The conflict return
                // above leaves connected false.
                connected = true;
            }
            finally
            {
                // FreeHGlobal ignores IntPtr.Zero, so this call does nothing when the failure came
                // before the password was allocated.
                Marshal.FreeHGlobal(structure.Password);
                structure.LocalName = (string) null;
                structure.AssignType = uint.MaxValue;
                structure.RemoteName = (string) null;
                structure.Password = IntPtr.Zero;
                structure.UserName = (string) null;
                structure.DomainName = (string) null;
                Marshal.FreeHGlobal(hglobal);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void DisconnectShare(object useName)
        {
            // Force condition 2 closes any open files on the connection and then deletes the
            // connection.
            int result = ShareConnector.NetUseDel((string) null, (string) useName, 2);
            if (result == 0)
                return;
            throw new Win32Exception(result);
        }

        /// <summary>
        /// The field order follows the Win32 NETRESOURCE structure, which WNetAddConnection2 reads
        /// by position.
        /// </summary>
        internal struct NetResource
        {
            public int Scope;
            public int ResourceType;
            public int DisplayType;
            public int Usage;
            public string LocalName;
            public string RemoteName;
            public string Comment;
            public string Provider;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        private struct ShareUseInfo
        {
            internal string LocalName;
            internal string RemoteName;
            internal IntPtr Password;
            internal uint Status;
            internal uint AssignType;
            internal uint RefCount;
            internal uint UseCount;
            internal string UserName;
            internal string DomainName;
        }
    }
}
