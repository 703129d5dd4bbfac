using System;
using System.Text;
using System.Runtime.InteropServices;

namespace WindowsInstaller
{
    internal abstract partial class InstallerNative
    {
        [DllImport("msi.dll", EntryPoint = "MsiEnumRelatedProducts", CharSet = CharSet.Unicode)]
        public static extern uint MsiEnumRelatedProducts(string upgradeCode, uint reserved, uint productIndex, [Out] StringBuilder productBuffer);

        [DllImport("msi.dll", EntryPoint = "MsiOpenProduct", CharSet = CharSet.Unicode)]
        public static extern uint MsiOpenProduct(string product, out uint hProduct);

        [DllImport("msi.dll", EntryPoint = "MsiCloseHandle", CharSet = CharSet.Unicode)]
        public static extern uint MsiCloseHandle(uint handle);

        [DllImport("msi.dll", EntryPoint = "MsiGetProductProperty", CharSet = CharSet.Unicode)]
        public static extern uint MsiGetProductProperty(uint hProduct, string property, [Out] StringBuilder valueBuffer, ref int valueLength);

        [DllImport("msi.dll", EntryPoint = "MsiSetInternalUI", CharSet = CharSet.Unicode)]
        public static extern InstallUILevel MsiSetInternalUI(InstallUILevel uiLevel, ref IntPtr windowHandle);

        [DllImport("msi.dll", EntryPoint = "MsiSetInternalUI", CharSet = CharSet.Unicode)]
        public static extern InstallUILevel MsiSetInternalUI(InstallUILevel uiLevel, IntPtr windowHandle);
    }
}
