/*
 * Creates component instances from ComponentDescriptor objects passed as object. It also exposes
 * three static delegates: one checks branding, and two read and write a per-object integer flag in
 * SettingsStore. Creation goes through Activator.CreateInstance on the descriptor's Type. A
 * failure is logged with the descriptor's name and yields null. The static constructor runs
 * Bootstrapper.Initialize and then binds each public delegate to its private method.
 */
using System;
using Diagnostics3;
using HtkJSeBvm6As3dyZ716;
using ResourceStrings;
using Startup2;

namespace Registration {
    internal delegate bool BoolProvider();
    internal delegate bool ObjectPredicate(object e);
    internal delegate void ObjectSetter(object e, bool g);

    internal class InstanceFactory {
        /// <summary>
        /// These public fields can be reassigned by callers; the static constructor gives them
        /// their initial values.
        /// </summary>
        public static BoolProvider EnabledCheck;
        private static BoolProvider enabledCheckCache;

        public static ObjectPredicate ValidationCheck;
        private static ObjectPredicate validationCheckCache;

        public static ObjectSetter Updater;
        private static ObjectSetter updaterCache;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static object CreateInstance(object e) {
            // Any exception thrown while constructing the type is logged together with the
            // descriptor's Name, and the method returns null.
            try { return Activator.CreateInstance(((ComponentDescriptor)e).Type); }
            catch (Exception ex) { LogWriter.Write(StringTable.Get(7406) + ((ComponentDescriptor)e).Name + StringTable.Get(7474) + ex); }
            return null;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static object CreateIfValid(object e) {
            // An unavailable descriptor returns null without attempting construction.
            return (((ComponentDescriptor)e).IsAvailable()) ? CreateInstance(e) : null;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static object CreateWhenEnabled(object e) {
            // Both conditions are required. Because && short-circuits, Enabled is read only when
            // IsAvailable is true.
            return (((ComponentDescriptor)e).IsAvailable() && ((ComponentDescriptor)e).Enabled) ? CreateInstance(e) : null;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static InstanceFactory() {
            Bootstrapper.Initialize();
            // ??= creates each delegate only while its cache field is null, so each public field
            // and its cache share one delegate instance.
            EnabledCheck = enabledCheckCache ??= new BoolProvider(IsBrandedProduct);
            ValidationCheck = validationCheckCache ??= new ObjectPredicate(ReadFlag);
            Updater = updaterCache ??= new ObjectSetter(WriteFlag);
            return;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static bool IsBrandedProduct() {
            return SettingsStore.BrandedProduct == BrandType.Branded;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static bool ReadFlag(object e) {
            try {
                // -1 marks a missing value. On the first read, 1 is written back and true is
                // returned, so an unset flag starts as true. Any stored value other than 1, such
                // as 0, reads as false.
                int v = SettingsStore.GetValue<int>(StringTable.Get(7482), e, -1);
                if (v == -1) {
                    SettingsStore.SetValue<int>(StringTable.Get(7482), e, 1);
                    v = 1;
                }

                return v == 1;
            }
            catch (Exception o) {
                // On an exception the failure is logged with the object and the method returns
                // false.
                LogWriter.Write(StringTable.Get(7532) + e + StringTable.Get(7606) + o);
            }

            return false;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static void WriteFlag(object e, bool g) {
            try {
                // true is stored as 1 and false as 0, matching the v == 1 test in ReadFlag.
                SettingsStore.SetValue<int>(StringTable.Get(7482), e, g ? 1 : 0);
            }
            catch (Exception o) {
                LogWriter.Write(StringTable.Get(7636) + (g ? StringTable.Get(7692) : StringTable.Get(7670)) + StringTable.Get(7712) + e + StringTable.Get(7474) + o);
            }
        }
    }
}
