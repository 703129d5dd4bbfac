/*
 * Validates license keys for one component on top of ActivationManagerBase, taking its component
 * name, storage path and registry value name from the string table. A key is first checked for
 * shape: exactly 39 characters in eight groups of four letters or digits joined by hyphens.
 * RequestActivation reads a license from the uppercased key using a decrypted public key, compares
 * the license's key text with a key computed from the first argument, and then checks the key
 * against the current blacklisted record and a fixed list of rejected keys. One shared instance is
 * built in the static constructor after Bootstrapper.Initialize has run.
 */
using Activation;
using SecureStorage;
using System;
using System.IO;
using System.Text;
using ResourceStrings;
using Startup2;

namespace Licensing {
    [global::System.Reflection.Obfuscation(Exclude = false, Feature = "stringencryption")]
    internal class LicenseValidator : ActivationManagerBase {
        /// <summary>
        /// Assigned once in the static constructor; GetInstance hands back this same object on
        /// every call.
        /// </summary>
        private static readonly LicenseValidator instance;
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static LicenseValidator GetInstance() => instance;
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override string GetComponentName() => StringTable.Get(4568);
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override string GetStoragePath() => StringTable.Get(4584);
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override string GetRegistryValueName() => StringTable.Get(4602);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override string GetBinaryStoragePath() => string.Empty;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal override bool IsKeyWellFormed(string e) {
            // The length check runs first, so past this point e is non-null and has 39 characters,
            // and indexing e[g] cannot go out of range.
            if (!IsDeviceAllowed(e)) { return false; }

            // Positions 4, 9, 14, 19, 24, 29 and 34 must be hyphens and all others letters or
            // digits: 8 groups of 4 plus 7 hyphens gives 39. char.IsLetterOrDigit also accepts
            // non-ASCII letters and digits.
            for (int g = 0; g < 39; g++) {
                if (g % 5 == 4) {
                    if (e[g] != '-') { return false; }
                }
                else if (!char.IsLetterOrDigit(e[g])) {
                    return false;
                }
            }

            return true;
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal override bool IsDeviceAllowed(string e) => e?.Length is 39;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal override ActivationRecord RequestActivation(string e, string g) {
            // If either argument is null or empty, the result has state None and no extra
            // character.
            if (string.IsNullOrEmpty(e) || string.IsNullOrEmpty(g)) { return new ActivationRecord(e, g, null, ActivationState.None); }

            try {
                // The uppercased key is what is read, stored in the returned record and passed to
                // MatchesStoredKey.
                g = g.ToUpperInvariant();
                LicenseManager LicenseReader = new LicenseManager();
                // ASCII encoding turns any non-ASCII character into '?'.
                using (MemoryStream PublicKeyStream = new MemoryStream(Encoding.ASCII.GetBytes(g))) {
                    string publicKey = StringTable.Get(4614);
                    using (License lic = LicenseReader.GetLicense(CipherUtil.DecryptWithDefaultKey(publicKey), PublicKeyStream)) {
                        if (lic != null) {
                            string licenseKey = lic.GetKeyText();
                            // The last character of the key text decides the split. If it is a
                            // digit, such as "...7", the key text is kept whole and the extra
                            // character is 'B'. Otherwise, such as "...X", the X is stripped from
                            // licenseKey and returned as the extra character. Empty key text would
                            // throw here, and the catch below returns None.
                            char additionalCharacter = lic.GetKeyText()[lic.GetKeyText().Length - 1];
                            if (char.IsDigit(additionalCharacter)) {
                                additionalCharacter = 'B';
                            }
                            else {
                                licenseKey = licenseKey.Substring(0, licenseKey.Length - 1);
                            }

                            ActivationState foo;
                            // A mismatch is reported as Invalid before the blacklist is consulted,
                            // so a key that is both mismatched and blacklisted reports Invalid.
                            if (!licenseKey.Equals(License.ComputeKey(e))) {
                                foo = ActivationState.Invalid;
                            }
                            else if (MatchesStoredKey(g)) {
                                foo = ActivationState.Blacklisted;
                            }
                            else {
                                foo = ActivationState.Valid;
                            }

                            return new ActivationRecord(e, g, additionalCharacter.ToString(), foo);
                        }
                    }
                }
            }
            catch { }

            // Reached when no license is read or when any exception is swallowed above. Either way
            // the state is None and there is no extra character.
            return new ActivationRecord(e, g, null, ActivationState.None);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal override bool MatchesStoredKey(string e) {
            // A null or empty key never counts as stored.
            if (string.IsNullOrEmpty(e)) { return false; }

            string licenseKey = e.ToUpperInvariant();
            ActivationRecord data = CurrentRecord;

            // Uppercasing both sides makes the comparison case-insensitive. The current record
            // matches only while its state is Blacklisted.
            if (data.GetState() == ActivationState.Blacklisted && data.GetKey().ToUpperInvariant() == licenseKey) {
                return true;
            }

            // Ten fixed string-table entries are compared exactly against the uppercased key.
            if (licenseKey.Equals(StringTable.Get(6586))
                || licenseKey.Equals(StringTable.Get(6668))
                || licenseKey.Equals(StringTable.Get(6750))
                || licenseKey.Equals(StringTable.Get(6832))
                || licenseKey.Equals(StringTable.Get(6914))
                || licenseKey.Equals(StringTable.Get(6996))
                || licenseKey.Equals(StringTable.Get(7078))
                || licenseKey.Equals(StringTable.Get(7160))
                || licenseKey.Equals(StringTable.Get(7242))
                || licenseKey.Equals(StringTable.Get(7324))) {
                return true;
            }

            // If none of the checks above match, the decision falls to the base class with the
            // original, non-uppercased key.
            return base.MatchesStoredKey(e);
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static LicenseValidator() {
            // Bootstrapper.Initialize must run before the instance is constructed.
            Bootstrapper.Initialize();

            instance = new LicenseValidator();
        }
    }

}
