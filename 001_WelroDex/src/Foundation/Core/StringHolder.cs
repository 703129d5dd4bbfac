namespace Foundation.Core
{
    /// <summary>A value that is a string, with one flag beside it.</summary>
    internal abstract class StringHolder
    {
        internal readonly string Value;
        internal readonly bool Flag;

        protected StringHolder(string value, bool flag)
        {
            Value = value;
            Flag = flag;
        }
    }
}
