// Stand-ins for OpenSource.UPnP's state variable, argument and invoke error.
using System;

namespace OpenSource.UPnP
{
    public class UPnPStateVariable
    {
        public delegate void ModifiedHandler(UPnPStateVariable sender, object newValue);

        public event ModifiedHandler OnModified;

        public readonly string Name;
        /// <summary>The UPnP data type: ui1, i4, boolean, string, ...</summary>
        public readonly string ValueType;
        public readonly string[] AllowedStringValues;
        public readonly UPnPService OwningService;
        public object Value;
        /// <summary>The allowed range, when the SCPD gives one.</summary>
        public object Minimum, Maximum;

        internal UPnPStateVariable(UPnPService owner, string name, string valueType, string[] allowedValues)
        {
            OwningService = owner;
            Name = name;
            ValueType = valueType;
            AllowedStringValues = allowedValues;
        }

        public Type GetNetType()
        {
            switch (ValueType)
            {
                case "ui1": return typeof(byte);
                case "ui2": return typeof(ushort);
                case "ui4": return typeof(uint);
                case "i1": return typeof(sbyte);
                case "i2": return typeof(short);
                case "i4": case "int": return typeof(int);
                case "r4": return typeof(float);
                case "r8": case "number": case "float": return typeof(double);
                case "boolean": return typeof(bool);
                case "uri": return typeof(Uri);
                default: return typeof(string);
            }
        }

        internal void Modified(string text)
        {
            Value = UPnPService.Typed(this, text);
            OnModified?.Invoke(this, Value);
        }
    }

    public class UPnPAction
    {
        public readonly string Name;
        public readonly UPnPArgument[] ArgumentList;

        internal UPnPAction(string name, UPnPArgument[] arguments)
        {
            Name = name;
            ArgumentList = arguments;
        }
    }

    public class UPnPArgument
    {
        public readonly string Name;
        public object DataValue;

        public UPnPArgument(string name, object value)
        {
            Name = name;
            DataValue = value;
        }
    }

    /// <summary>The UPnP error a device answered with: its code and description.</summary>
    public class UPnPCustomException : Exception
    {
        public readonly int ErrorCode;
        public readonly string ErrorDescription;

        public UPnPCustomException(int errorCode, string errorDescription) : base(errorDescription)
        {
            ErrorCode = errorCode;
            ErrorDescription = errorDescription;
        }
    }

    public class UPnPInvokeException : Exception
    {
        /// <summary>The device's UPnP error; null when the action failed without one (e.g. no answer).</summary>
        public readonly UPnPCustomException UPNP;
        public readonly string MethodName;

        public UPnPInvokeException(string methodName, UPnPCustomException upnp, Exception inner = null)
            : base(methodName + ": " + (upnp != null ? upnp.ErrorCode + " " + upnp.ErrorDescription : inner?.Message), inner)
        {
            MethodName = methodName;
            UPNP = upnp;
        }
    }
}
