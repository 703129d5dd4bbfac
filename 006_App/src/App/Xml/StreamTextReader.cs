/*
 * Reads characters from a stream and silently drops those that fail a validity rule set, so the
 * caller only ever sees the characters that are kept. The single-character Read does all the
 * filtering. The buffer, block, line and whole-text reads are all built on it, so every read path
 * drops the same characters. Surrogates are judged in pairs: the lowSurrogateNext field carries
 * state from one Read call to the next, so that a low surrogate is kept only right after a kept
 * high surrogate. Peek skips invalid characters by consuming them from the underlying reader.
 */
using System;
using System.IO;
using System.Text;

namespace App.Xml {
    /// <summary>跳过 XML 中不允许出现的字符的 <see cref="StreamReader"/>。</summary>
    public class StreamTextReader : StreamReader {
        public StreamTextReader(Stream stream) : base(stream) {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool IsValidXmlChar(Object version, int c) {
            var text = (String) version;
            // The string cast above runs first, so a non-string version fails there before this
            // check.
            if(version == null) throw new ArgumentOutOfRangeException(ResourceStrings.StringTable.Get(26670), String.Format(ResourceStrings.StringTable.Get(26694)));

            // The first rule set is a block list. It rejects c up to 8, 11, 12, 14–31, 127–132 and
            // 134–159, and accepts anything else up to 1114111. For example, 130 is rejected and
            // 133 is kept. A negative value such as -1 is rejected by the first test.
            if(text == ResourceStrings.StringTable.Get(26650)) {
                if(c <= 8 || c == 11 || c == 12) return false;
                if(c >= 14 && c <= 31) return false;
                if(c >= 127 && c <= 132) return false;
                if(c >= 134 && c <= 159) return false;
                return c <= 1114111;
            }

            // The second rule set is an allow list: 9, 10, 13, 32–55295, 57344–65533 and
            // 65536–1114111. The surrogate range 55296–57343 is excluded, and so are 65534 and
            // 65535.
            if(text == ResourceStrings.StringTable.Get(26660)) {
                if(c == 9 || c == 10 || c == 13) return true;
                if(c >= 32 && c <= 55295) return true;
                if(c >= 57344 && c <= 65533) return true;
                return c >= 65536 && c <= 1114111;
            }

            // Any version string matching neither rule set throws.
            throw new ArgumentOutOfRangeException(ResourceStrings.StringTable.Get(26670), String.Format(ResourceStrings.StringTable.Get(26694)));
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool IsValidXmlCodePoint(int c) {
            // Read, Peek and every method built on them filter with this second rule set, letting
            // surrogate pairs through.
            return IsValidXmlChar(ResourceStrings.StringTable.Get(26660), c);
        }

        /// <summary>
        /// This is set after each Read to whether the returned character was a high surrogate. It
        /// becomes false at end of stream, because (char)-1 is not a surrogate.
        /// </summary>
        private bool lowSurrogateNext;

        private bool IsPairedSurrogate(int c) {
            // A high surrogate is kept only when the underlying reader's next character is a low
            // surrogate, so a lone high surrogate is dropped.
            if(Char.IsHighSurrogate((char) c)) return Char.IsLowSurrogate((char) base.Peek());
            return lowSurrogateNext && Char.IsLowSurrogate((char) c);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int Read() {
            int result;
            // Characters are discarded until one passes either test, or until -1 marks the end of
            // the stream.
            do result = base.Read();
            while(result != -1 && !IsValidXmlCodePoint(result) && !IsPairedSurrogate(result));

            lowSurrogateNext = Char.IsHighSurrogate((char) result);
            return result;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int Peek() {
            int next;

            while(true) {
                next = base.Peek();
                // Unlike Read, this accepts any high surrogate without checking what follows it.
                if(IsValidXmlCodePoint(next) || Char.IsHighSurrogate((char) next) || lowSurrogateNext && Char.IsLowSurrogate((char) next)) return next;
                // Consuming the rejected character moves the loop on to the next one. At end of
                // stream, -1 is returned.
                if((next = base.Read()) == -1) return next;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int Read(char[] buffer, int index, int count) {
            int read, c;

            if(buffer == null) throw new ArgumentNullException(ResourceStrings.StringTable.Get(26764));
            if(index < 0) throw new ArgumentOutOfRangeException(ResourceStrings.StringTable.Get(26794));
            if(count < 0) throw new ArgumentOutOfRangeException(ResourceStrings.StringTable.Get(26780));
            if(buffer.Length - index < count) throw new ArgumentException();

            read = 0;
            // Characters come one at a time through the filtered Read, so fewer than count are
            // returned only at end of stream. A count of 0 returns 0.
            while(read < count && (c = Read()) != -1) {
                buffer[index + read++] = (char) c;
            }

            return read;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override Int32 ReadBlock(Char[] buffer, Int32 index, Int32 count) {
            Int32 read, total = 0;

            do {
                // A call returns less than asked only at end of stream, so the loop normally runs
                // once and stops when a call returns 0.
                total += read = Read(buffer, index + total, count - total);
            }
            while(read > 0 && total < count);

            return total;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override String ReadLine() {
            var line = new StringBuilder();
            Int32 c;

            while((c = Read()) != -1) {
                // A CR, an LF, or a CR followed by an LF ends the line, and the terminator is left
                // out of the result.
                if(c == 10 || c == 13) {
                    if(c == 13 && Peek() == ((Char) 10)) Read();
                    return line.ToString();
                }

                line.Append((Char) c);
            }

            // Null is returned only at end of stream with nothing pending, so text ending in a
            // newline yields no extra empty line.
            return line.Length > 0 ? line.ToString() : null;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override String ReadToEnd() {
            Char[] buffer = new Char[4096];
            StringBuilder result = new StringBuilder(4096);
            Int32 read;

            // The text is read in 4096-character chunks until a call returns 0, which happens only
            // at end of stream.
            while((read = Read(buffer, 0, buffer.Length)) != 0) {
                result.Append(buffer, 0, read);
            }

            return result.ToString();
        }
    }
}
