/*
 * Base for forward-only, read-only streams built on ReadByte, which subclasses must override
 * because the bulk Read below is made of ReadByte calls. Seeking, length, position and writing
 * throw NotSupportedException, and Flush does nothing. Close only clears CanRead.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;

namespace ReadOnlyStreams {
    public abstract class ReadOnlyStream : Stream {
        /// <summary>
        /// Set by Close and read only by CanRead.
        /// </summary>
        private bool closed;

        public sealed override bool CanRead {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                return !closed;
            }
        }
        public sealed override bool CanSeek {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                return false;
            }
        }
        public sealed override bool CanWrite {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                return false;
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Close() {
            // Nothing is released here, and Read does not check this flag.
            closed = true;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public sealed override void Flush() {
        }
        public sealed override long Length {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                throw new NotSupportedException();
            }
        }
        public sealed override long Position {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                throw new NotSupportedException();
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set {
                throw new NotSupportedException();
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int Read(byte[] buffer, int offset, int count) {
            // Advances past each byte stored, so position minus offset is the count returned.
            int position = offset;
            try {
                int end = offset + count;
                while (position < end) {
                    // Returns -1 at end of data, which ends the loop early with a short count.
                    int value = ReadByte();
                    if (value == -1) {
                        break;
                    }
                    buffer[position++] = (byte)value;
                }
            } catch (IOException) {
                // An IOException after at least one byte returns the bytes already read. For
                // example, with count 4, a throw on the third ReadByte returns 2. The exception is
                // rethrown only when nothing was read.
                if (position == offset) {
                    throw;
                }
            }
            return position - offset;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public sealed override long Seek(long offset, SeekOrigin origin) {
            throw new NotSupportedException();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public sealed override void SetLength(long value) {
            throw new NotSupportedException();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public sealed override void Write(byte[] buffer, int offset, int count) {
            throw new NotSupportedException();
        }
    }
}
