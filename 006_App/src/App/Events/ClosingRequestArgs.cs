/*
 * Carries a cancel flag back from close-request handlers to the code that raised the event, which
 * keeps its form open while Cancel is true.
 */
using System;
using System.Runtime.CompilerServices;

namespace App.Events
{
    public class ClosingRequestArgs : EventArgs
    {
        private bool cancel;

        public bool Cancel
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.cancel;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.cancel = value;
            }
        }
    }
}
