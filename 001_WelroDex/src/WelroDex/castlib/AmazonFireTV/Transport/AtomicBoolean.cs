/*
 * Stores a boolean as an int (1 for true, 0 for false) so that Set can replace it with
 * Interlocked.Exchange; Get treats any nonzero value as true.
 */
using System.Threading;

namespace WelroDex.castlib.AmazonFireTV.Transport
{
    public class AtomicBoolean
    {
        private int _value;

        public AtomicBoolean() : this(false) { }
        public AtomicBoolean(bool value)
        {
            _value = value ? 1 : 0;
        }

        public bool Get()
        {
            return _value != 0;
        }
        public void Set(bool value)
        {
            Interlocked.Exchange(ref _value, value ? 1 : 0);
        }
    }
}
