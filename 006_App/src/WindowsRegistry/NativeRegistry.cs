using System;
using System.Text;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace WindowsRegistry
{
    internal abstract class NativeRegistry
    {
        public static IntPtr HkeyUsersDefault;
        public static IntPtr HkeyLocalMachine;
        public static IntPtr HkeyUsers;

        static NativeRegistry()
        {
            HkeyUsersDefault = new IntPtr(-2147483645);
            HkeyLocalMachine = new IntPtr(-2147483646);
            HkeyUsers = new IntPtr(-2147483645);
        }

        [DllImport("advapi32.dll", EntryPoint = "RegCreateKeyEx", CharSet = CharSet.Unicode)]
        public static extern int RegCreateKeyEx(IntPtr hKey, string subKey, uint reserved, string className, uint options, int samDesired, IntPtr securityAttributes, out IntPtr result, out IntPtr disposition);

        [DllImport("advapi32.dll", EntryPoint = "RegOpenKeyEx", CharSet = CharSet.Unicode)]
        public static extern int RegOpenKeyEx(IntPtr hKey, string subKey, uint options, int samDesired, out IntPtr result);

        [DllImport("advapi32.dll", EntryPoint = "RegSaveKey", CharSet = CharSet.Unicode)]
        public static extern int RegSaveKey(IntPtr hKey, string file, IntPtr securityAttributes);

        [DllImport("advapi32.dll", EntryPoint = "RegOpenCurrentUser", CharSet = CharSet.Unicode)]
        public static extern int RegOpenCurrentUser(int samDesired, out IntPtr result);

        [DllImport("advapi32.dll", EntryPoint = "RegCloseKey")]
        public static extern int RegCloseKey(IntPtr hKey);

        [DllImport("advapi32.dll", EntryPoint = "RegSetValueEx", CharSet = CharSet.Unicode)]
        public static extern int RegSetValueEx(IntPtr hKey, string valueName, int reserved, RegistryValueKind type, byte[] data, int dataLength);

        [DllImport("advapi32.dll", EntryPoint = "RegQueryValueEx", CharSet = CharSet.Unicode)]
        public static extern int RegQueryValueEx(IntPtr hKey, string valueName, IntPtr reserved, out RegistryValueKind type, byte[] data, ref int dataLength);

        [DllImport("advapi32.dll", EntryPoint = "RegLoadKey", CharSet = CharSet.Unicode)]
        public static extern int RegLoadKey(IntPtr hKey, string subKey, string file);

        [DllImport("advapi32.dll", EntryPoint = "RegUnLoadKey", CharSet = CharSet.Unicode)]
        public static extern int RegUnLoadKey(IntPtr hKey, string subKey);

        public static object ReadRegistryValue(IntPtr hKey, object valueName, object defaultValue)
        {
            int size = 0;
            byte[] data = null;
            RegistryValueKind kind;
            int result = RegQueryValueEx(hKey, (string)valueName, IntPtr.Zero, out kind, null, ref size);
            if (result != 0)
                return defaultValue;
            do
            {
                data = new byte[size];
                result = RegQueryValueEx(hKey, (string)valueName, IntPtr.Zero, out kind, data, ref size);
            }
            while (result == 234);
            if (result != 0)
                return defaultValue;

            switch (kind)
            {
                case RegistryValueKind.String:
                    return Encoding.Unicode.GetString(data, 0, data.Length - 2);
                case RegistryValueKind.ExpandString:
                    return Environment.ExpandEnvironmentVariables(Encoding.Unicode.GetString(data, 0, data.Length - 2));
                case RegistryValueKind.Binary:
                    return data;
                case RegistryValueKind.DWord:
                    return BitConverter.ToInt32(data, 0);
                case RegistryValueKind.MultiString:
                    return Encoding.Unicode.GetString(data, 0, data.Length).Split(new char[1]);
                case RegistryValueKind.QWord:
                    return BitConverter.ToInt64(data, 0);
                default:
                    return defaultValue;
            }
        }
    }
}
