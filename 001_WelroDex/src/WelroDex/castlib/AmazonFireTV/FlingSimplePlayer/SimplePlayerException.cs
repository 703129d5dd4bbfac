/*
 * Carries a player error, made of a code from SimplePlayerError and optional text, as an exception
 * that can also travel as a Thrift struct. Write emits field 1 as an I32 code and field 2 as a
 * string, each only when non-null. Read rebuilds the fields from a protocol stream and turns the
 * integer back into a shared SimplePlayerError instance. Null is the only unset marker: the isSet,
 * unset and setIsSet methods, equality, ordering and Write all test fields for null, so a field
 * set to null behaves exactly like one never assigned.
 */
using System;
using System.Text;
using System.Linq;
using Thrift;
using Thrift.Collections;
using System.Runtime.Serialization;
using Thrift.Protocol;
using Thrift.Transport;

namespace WelroDex.castlib.AmazonFireTV.FlingSimplePlayer
{
    [Serializable]
    public class SimplePlayerException : Exception, TBase, WelroDex.castlib.AmazonFireTV.Transport.TComparable
    {
        /// <summary>
        /// Descriptors that pair a table name with a wire type and ID; Write passes them to the
        /// protocol, and Read matches on the same IDs 1 and 2 with types I32 and String.
        /// </summary>
        private static TField ErrorField = new TField(Localization.StringTable.Get(52720), TType.I32, (short)1);
        private static TField MessageField = new TField(Localization.StringTable.Get(52734), TType.String, (short)2);

        /// <summary>
        /// Public, so callers can assign these directly without the setters; a null here counts as
        /// unset.
        /// </summary>
        public SimplePlayerError error;
        public string message;

        public SimplePlayerException() {
        }

        /// <summary>
        /// The base Exception gets no message here, so Exception.Message does not return this text;
        /// read getMessage or the message field instead.
        /// </summary>
        public SimplePlayerException(SimplePlayerError error, string message) : this() {
            this.error = error;
            this.message = message;
        }

        /// <summary>
        /// Copies both references. The error is one of the shared instances and .NET strings are
        /// immutable, so the copy shares no mutable state with other. A null other throws
        /// NullReferenceException at the first field access.
        /// </summary>
        public SimplePlayerException(SimplePlayerException other) {
            if (other.error != null) {
                error = other.error;
            }
            if (other.message != null) {
                message = other.message;
            }
        }

        /// <summary>
        /// Adds nothing beyond the base exception data, so this override does not put error or
        /// message into the SerializationInfo.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context) {
            base.GetObjectData(info, context);
        }

        public SimplePlayerException deepCopy() {
            return new SimplePlayerException(this);
        }

        public void clear() {
            error = null;
            message = null;
        }

        public SimplePlayerError getError() {
            return error;
        }

        public void setError(SimplePlayerError error) {
            this.error = error;
        }

        public void unsetError() {
            error = null;
        }

        public bool isSetError() {
            return error != null;
        }

        /// <summary>
        /// Passing true changes nothing, because a field counts as set only while it holds a value;
        /// only false clears it.
        /// </summary>
        public void setErrorIsSet(bool value) {
            if (!value) {
                error = null;
            }
        }

        public string getMessage() {
            return message;
        }

        public void setMessage(string message) {
            this.message = message;
        }

        public void unsetMessage() {
            message = null;
        }

        public bool isSetMessage() {
            return message != null;
        }

        public void setMessageIsSet(bool value) {
            if (!value) {
                message = null;
            }
        }

        public override bool Equals(object that) {
            if (that == null) {
                return false;
            }
            if (that is SimplePlayerException) {
                return this.IsEqualTo((SimplePlayerException)that);
            }
            return false;
        }

        /// <summary>
        /// Two nulls match, a null never matches a value, and two set fields are compared with
        /// Equals. For example, ILLEGAL_STATE with a null message equals another ILLEGAL_STATE with
        /// a null message, but not ILLEGAL_STATE with message "x".
        /// </summary>
        private bool IsEqualTo(SimplePlayerException other) {
            if (other == null) {
                return false;
            }
            bool thisHasError = error != null;
            bool otherHasError = other.error != null;
            if (thisHasError || otherHasError) {
                if (!thisHasError || !otherHasError) {
                    return false;
                }
                if (!error.Equals(other.error)) {
                    return false;
                }
            }
            bool thisHasMessage = message != null;
            bool otherHasMessage = other.message != null;
            if (thisHasMessage || otherHasMessage) {
                if (!thisHasMessage || !otherHasMessage) {
                    return false;
                }
                if (!message.Equals(other.message)) {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns the same value for every instance, so it stays consistent with Equals whatever
        /// the field values are.
        /// </summary>
        public override int GetHashCode() {
            return 0;
        }

        /// <summary>
        /// An object of another runtime type is ordered by type name alone. For the same type, each
        /// field is taken in ID order: presence is compared first, and only when both are set is
        /// the value compared; the first nonzero result is returned. A null argument throws from
        /// GetType.
        /// </summary>
        public int CompareTo(object otherObject) {
            if (!this.GetType().Equals(otherObject.GetType())) {
                return this.GetType().Name.CompareTo(otherObject.GetType().Name);
            }
            SimplePlayerException other = (SimplePlayerException)otherObject;
            int result = 0;
            result = WelroDex.castlib.AmazonFireTV.Transport.TBaseHelper.compareTo(error != null, other.error != null);
            if (result != 0) {
                return result;
            }
            if (error != null) {
                result = WelroDex.castlib.AmazonFireTV.Transport.TBaseHelper.compareTo((object)error, (object)other.error);
                if (result != 0) {
                    return result;
                }
            }
            result = WelroDex.castlib.AmazonFireTV.Transport.TBaseHelper.compareTo(message != null, other.message != null);
            if (result != 0) {
                return result;
            }
            if (message != null) {
                result = WelroDex.castlib.AmazonFireTV.Transport.TBaseHelper.compareTo(message, other.message);
                if (result != 0) {
                    return result;
                }
            }
            return 0;
        }

        /// <summary>
        /// Reads fields in whatever order the stream gives them until the Stop marker. A known ID
        /// with the wrong wire type, and any unknown ID, is skipped with TProtocolUtil.Skip so the
        /// next field starts at the right place. Fields the stream leaves out keep their current
        /// values, so call clear first when reusing an instance.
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
                    if (field.Type == TType.I32) {
                        // An unknown code makes findByValue return null, which leaves error unset;
                        // for example, a wire value of 7 leaves isSetError false, and a later
                        // Write omits field 1.
                        error = SimplePlayerError.findByValue(iprot.ReadI32());
                    } else {
                        TProtocolUtil.Skip(iprot, field.Type);
                    }
                    break;
                case 2:
                    if (field.Type == TType.String) {
                        message = iprot.ReadString();
                    } else {
                        TProtocolUtil.Skip(iprot, field.Type);
                    }
                    break;
                default:
                    TProtocolUtil.Skip(iprot, field.Type);
                    break;
                }
                iprot.ReadFieldEnd();
            }
            iprot.ReadStructEnd();
        }

        /// <summary>
        /// Unset fields are left out entirely instead of being written as empty. WriteFieldStop
        /// must follow the last field, because Read's loop ends only on that marker.
        /// </summary>
        public void Write(TProtocol oprot) {
            TStruct structDesc = new TStruct(Localization.StringTable.Get(52590));
            oprot.WriteStructBegin(structDesc);
            if (error != null) {
                oprot.WriteFieldBegin(ErrorField);
                oprot.WriteI32(error.GetValue());
                oprot.WriteFieldEnd();
            }
            if (message != null) {
                oprot.WriteFieldBegin(MessageField);
                oprot.WriteString(message);
                oprot.WriteFieldEnd();
            }
            oprot.WriteFieldStop();
            oprot.WriteStructEnd();
        }

        /// <summary>
        /// Starts with the table prefix, then writes each field's table label followed by its
        /// value, or by table entry 13622 when the field is null. Entry 2234 separates the two
        /// fields and entry 2164 closes the text. For error, the value text comes from that
        /// instance's ToString.
        /// </summary>
        public override string ToString() {
            StringBuilder sb = new StringBuilder(Localization.StringTable.Get(52636));
            bool first = true;
            sb.Append(Localization.StringTable.Get(52684));
            if (this.error == null) {
                sb.Append(Localization.StringTable.Get(13622));
            }
            else {
                sb.Append(this.error);
            }
            first = false;
            if (!first) {
                sb.Append(Localization.StringTable.Get(2234));
            }
            sb.Append(Localization.StringTable.Get(52700));
            if (this.message == null) {
                sb.Append(Localization.StringTable.Get(13622));
            }
            else {
                sb.Append(this.message);
            }
            first = false;
            sb.Append(Localization.StringTable.Get(2164));
            return sb.ToString();
        }
    }
}
