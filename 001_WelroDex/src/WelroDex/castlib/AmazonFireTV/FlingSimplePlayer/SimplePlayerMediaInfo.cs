/*
 * Holds a media item for playback as three optional strings, source, metadata and extra, and moves
 * it to and from a Thrift protocol stream as struct fields 1, 2 and 3, all of string type. Write
 * sends only the non-null fields, and Read fills whichever fields arrive while skipping unexpected
 * ones, so a round trip keeps null fields null. Every field has the same set of accessors, in
 * which null means unset. Equality and ordering both treat two unset fields as matching and
 * compare values only when both are set.
 */
using System;
using System.Text;
using System.Linq;
using Thrift;
using Thrift.Collections;
using Thrift.Protocol;
using Thrift.Transport;

namespace WelroDex.castlib.AmazonFireTV.FlingSimplePlayer
{
    [Serializable]
    public class SimplePlayerMediaInfo : TBase
    {
        /// <summary>
        /// Descriptors that Write passes to the protocol, each pairing a table name with type
        /// String and a field ID; Read matches only on IDs 1 to 3 and never looks at these names.
        /// </summary>
        private static TField SourceField = new TField(Localization.StringTable.Get(51800), TType.String, (short)1);
        private static TField MetadataField = new TField(Localization.StringTable.Get(52902), TType.String, (short)2);
        private static TField ExtraField = new TField(Localization.StringTable.Get(52922), TType.String, (short)3);

        /// <summary>
        /// Public and unchecked: any string counts as set, including an empty one, and only null
        /// means unset.
        /// </summary>
        public string source;
        public string metadata;
        public string extra;

        public SimplePlayerMediaInfo() {
        }

        public SimplePlayerMediaInfo(string source, string metadata, string extra) : this() {
            this.source = source;
            this.metadata = metadata;
            this.extra = extra;
        }

        /// <summary>
        /// Copies the three references. Strings are immutable, so changing the copy through its
        /// setters never touches other. A null other throws NullReferenceException.
        /// </summary>
        public SimplePlayerMediaInfo(SimplePlayerMediaInfo other) {
            if (other.source != null) {
                source = other.source;
            }
            if (other.metadata != null) {
                metadata = other.metadata;
            }
            if (other.extra != null) {
                extra = other.extra;
            }
        }

        /// <summary>
        /// The result is a separate object, so later setter calls on either one do not reach the
        /// other.
        /// </summary>
        public SimplePlayerMediaInfo deepCopy() {
            return new SimplePlayerMediaInfo(this);
        }

        /// <summary>
        /// Makes all three fields unset, after which Write emits a struct holding only the stop
        /// marker.
        /// </summary>
        public void clear() {
            source = null;
            metadata = null;
            extra = null;
        }

        public string getSource() {
            return source;
        }

        public void setSource(string source) {
            this.source = source;
        }

        public void unsetSource() {
            source = null;
        }

        public bool isSetSource() {
            return source != null;
        }

        /// <summary>
        /// Only false has an effect, clearing the field. True cannot mark a null field as set,
        /// because no flag is stored apart from the value.
        /// </summary>
        public void setSourceIsSet(bool value) {
            if (!value) {
                source = null;
            }
        }

        public string getMetadata() {
            return metadata;
        }

        public void setMetadata(string metadata) {
            this.metadata = metadata;
        }

        public void unsetMetadata() {
            metadata = null;
        }

        public bool isSetMetadata() {
            return metadata != null;
        }

        public void setMetadataIsSet(bool value) {
            if (!value) {
                metadata = null;
            }
        }

        public string getExtra() {
            return extra;
        }

        public void setExtra(string extra) {
            this.extra = extra;
        }

        public void unsetExtra() {
            extra = null;
        }

        public bool isSetExtra() {
            return extra != null;
        }

        public void setExtraIsSet(bool value) {
            if (!value) {
                extra = null;
            }
        }

        public override bool Equals(object that) {
            if (that == null) {
                return false;
            }
            if (that is SimplePlayerMediaInfo) {
                return this.IsEqualTo((SimplePlayerMediaInfo)that);
            }
            return false;
        }

        /// <summary>
        /// Checks source, metadata and extra in that order and returns false at the first mismatch.
        /// Two nulls match and a null never matches a value, so an empty string and null differ.
        /// Values are compared with string Equals, which is ordinal and case-sensitive.
        /// </summary>
        private bool IsEqualTo(SimplePlayerMediaInfo other) {
            if (other == null) {
                return false;
            }
            bool thisHasSource = source != null;
            bool otherHasSource = other.source != null;
            if (thisHasSource || otherHasSource) {
                if (!thisHasSource || !otherHasSource) {
                    return false;
                }
                if (!source.Equals(other.source)) {
                    return false;
                }
            }
            bool thisHasMetadata = metadata != null;
            bool otherHasMetadata = other.metadata != null;
            if (thisHasMetadata || otherHasMetadata) {
                if (!thisHasMetadata || !otherHasMetadata) {
                    return false;
                }
                if (!metadata.Equals(other.metadata)) {
                    return false;
                }
            }
            bool thisHasExtra = extra != null;
            bool otherHasExtra = other.extra != null;
            if (thisHasExtra || otherHasExtra) {
                if (!thisHasExtra || !otherHasExtra) {
                    return false;
                }
                if (!extra.Equals(other.extra)) {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The same constant for every instance, which stays consistent with Equals because any two
        /// equal objects get the same code.
        /// </summary>
        public override int GetHashCode() {
            return 0;
        }

        /// <summary>
        /// Spelled compareTo in lower case, unlike the exception's CompareTo, so callers must use
        /// this name. An object of another runtime type is ordered by type name only. Otherwise
        /// fields go in ID order: presence is compared first, and the value is compared through
        /// TBaseHelper.compareTo only when both are set; the first nonzero result is returned. For
        /// example, two items with equal sources where only one has metadata are decided at the
        /// metadata presence check, and extra is never examined. A null argument throws from
        /// GetType.
        /// </summary>
        public int compareTo(object otherObject) {
            if (!this.GetType().Equals(otherObject.GetType())) {
                return this.GetType().Name.CompareTo(otherObject.GetType().Name);
            }
            SimplePlayerMediaInfo other = (SimplePlayerMediaInfo)otherObject;
            int result = 0;
            result = WelroDex.castlib.AmazonFireTV.Transport.TBaseHelper.compareTo(source != null, other.source != null);
            if (result != 0) {
                return result;
            }
            if (source != null) {
                result = WelroDex.castlib.AmazonFireTV.Transport.TBaseHelper.compareTo(source, other.source);
                if (result != 0) {
                    return result;
                }
            }
            result = WelroDex.castlib.AmazonFireTV.Transport.TBaseHelper.compareTo(metadata != null, other.metadata != null);
            if (result != 0) {
                return result;
            }
            if (metadata != null) {
                result = WelroDex.castlib.AmazonFireTV.Transport.TBaseHelper.compareTo(metadata, other.metadata);
                if (result != 0) {
                    return result;
                }
            }
            result = WelroDex.castlib.AmazonFireTV.Transport.TBaseHelper.compareTo(extra != null, other.extra != null);
            if (result != 0) {
                return result;
            }
            if (extra != null) {
                result = WelroDex.castlib.AmazonFireTV.Transport.TBaseHelper.compareTo(extra, other.extra);
                if (result != 0) {
                    return result;
                }
            }
            return 0;
        }

        /// <summary>
        /// A field is read only when both its ID and its wire type match, and ReadFieldEnd follows
        /// every field, whether read or skipped. Values already in the object are kept for any
        /// field the stream does not carry.
        /// </summary>
        public void Read(TProtocol iprot) {
            TField field;
            iprot.ReadStructBegin();
            while (true) {
                field = iprot.ReadFieldBegin();
                if (field.Type == TType.Stop) {
                    break;
                }
                switch (field.ID) {
                case 1:
                    if (field.Type == TType.String) {
                        source = iprot.ReadString();
                    } else {
                        TProtocolUtil.Skip(iprot, field.Type);
                    }
                    break;
                case 2:
                    if (field.Type == TType.String) {
                        metadata = iprot.ReadString();
                    } else {
                        TProtocolUtil.Skip(iprot, field.Type);
                    }
                    break;
                case 3:
                    if (field.Type == TType.String) {
                        extra = iprot.ReadString();
                    } else {
                        TProtocolUtil.Skip(iprot, field.Type);
                    }
                    break;
                // IDs other than 1 to 3 are skipped whole, whatever their type, so the next field
                // begins at the right place in the stream.
                default:
                    TProtocolUtil.Skip(iprot, field.Type);
                    break;
                }
                iprot.ReadFieldEnd();
            }
            iprot.ReadStructEnd();
        }

        /// <summary>
        /// Fields go out in ID order 1, 2, 3, each only when non-null, inside a struct named by
        /// table entry 52752.
        /// </summary>
        public void Write(TProtocol oprot) {
            TStruct structDesc = new TStruct(Localization.StringTable.Get(52752));
            oprot.WriteStructBegin(structDesc);
            if (source != null) {
                oprot.WriteFieldBegin(SourceField);
                oprot.WriteString(source);
                oprot.WriteFieldEnd();
            }
            if (metadata != null) {
                oprot.WriteFieldBegin(MetadataField);
                oprot.WriteString(metadata);
                oprot.WriteFieldEnd();
            }
            if (extra != null) {
                oprot.WriteFieldBegin(ExtraField);
                oprot.WriteString(extra);
                oprot.WriteFieldEnd();
            }
            // The stop marker is written even when no field was, because Read leaves its loop only
            // on this marker.
            oprot.WriteFieldStop();
            oprot.WriteStructEnd();
        }

        /// <summary>
        /// Begins with the table prefix. Then, for each of source, metadata and extra, writes its
        /// table label followed by the value, or by table entry 13622 when the field is null. Entry
        /// 2234 goes between fields and entry 2164 closes the text. Values are appended as they
        /// are, without quoting or escaping.
        /// </summary>
        public override string ToString() {
            StringBuilder sb = new StringBuilder(Localization.StringTable.Get(52798));
            bool first = true;
            sb.Append(Localization.StringTable.Get(52846));
            if (this.source == null) {
                sb.Append(Localization.StringTable.Get(13622));
            }
            else {
                sb.Append(this.source);
            }
            first = false;
            if (!first) {
                sb.Append(Localization.StringTable.Get(2234));
            }
            sb.Append(Localization.StringTable.Get(52864));
            if (this.metadata == null) {
                sb.Append(Localization.StringTable.Get(13622));
            }
            else {
                sb.Append(this.metadata);
            }
            first = false;
            if (!first) {
                sb.Append(Localization.StringTable.Get(2234));
            }
            sb.Append(Localization.StringTable.Get(52886));
            if (this.extra == null) {
                sb.Append(Localization.StringTable.Get(13622));
            }
            else {
                sb.Append(this.extra);
            }
            first = false;
            sb.Append(Localization.StringTable.Get(2164));
            return sb.ToString();
        }
    }
}
