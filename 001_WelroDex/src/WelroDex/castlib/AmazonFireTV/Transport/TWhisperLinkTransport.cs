/*
 * Layers Thrift over an underlying transport by wrapping the exchange in an HTTP/1.0-style request
 * that carries WhisperLink and connection-info headers. open() writes the request headers through
 * a header protocol on the underlying transport and marks the connection. It then reads and parses
 * the status line and response headers once, failing unless the code is 200. After that, read and
 * readAll pass straight to the underlying transport, while write gathers small writes in a
 * 1470-byte buffer that flush pushes out. getClientProtocol builds and caches the Thrift protocol
 * used on top of this transport.
 */
using System;
using System.Text;
using System.Collections.Generic;
using Thrift.Protocol;
using Thrift.Transport;
using Thrift;

namespace WelroDex.castlib.AmazonFireTV.Transport
{
    /// <summary>
    /// Amazon's WhisperLink Thrift transport layer.
    /// </summary>
    public class TWhisperLinkTransport : TLayeredTransport
    {
        #region Variables
        //Random
        private static Random random = new Random();

        //
        //Service attributes
        protected string serviceID;
        protected string serviceName;
        protected short serviceVersion;

        //
        //Device attributes
        protected string uuid;
        protected string friendlyName;
        protected string deviceType;

        //
        //Connection attributes
        protected string channel; //comm_head_channel_token
        /// <summary>
        /// Names the Thrift protocol. Null or 'TBinaryProtocol' select the binary protocol; any
        /// other value is also sent as the x-compatibility-protocol-variant header.
        /// </summary>
        protected string clientProtocolString;
        /// <summary>
        /// Cache filled by getClientProtocol on its first call and reused afterwards.
        /// </summary>
        protected TProtocol clientProtocol;

        //
        //control attributes

        protected AtomicBoolean isConnected;
        /// <summary>
        /// Rebuilt from scratch by each writeHeaders call; null until the first request.
        /// </summary>
        protected StringBuilder headers;
        /// <summary>
        /// True until initHTTPResponse takes its one turn at parsing the response.
        /// </summary>
        protected bool firstRead;
        /// <summary>
        /// Cleared by checkAndWrite on the first write or flush.
        /// </summary>
        protected bool firstWrite;

        //
        //Response Header attributes
        protected int responseCode;
        /// <summary>
        /// Filled by parseHTTPResponse during open or by setResponseHeader. Keys are
        /// case-sensitive, and Add throws on a repeated key.
        /// </summary>
        protected Dictionary<string, string> responseHeaders;

        //
        //Amazon-form
        protected string localPublicKey;
        protected string remotePublicKey;
        /// <summary>
        /// Sent as x-amzn-conn-info-conn-id; the constructor sets it to a random decimal number
        /// from 0 to 8191.
        /// </summary>
        protected string connectionIdentifier;
        protected int connectionInfoVersion;
        protected string servicesHash;
        protected string connectionMetadata;
        protected string accountHint;
        protected string amazonDeviceType;

        //
        //Write Buffer
        protected byte[] writeBuffer;
        /// <summary>
        /// Number of bytes held in writeBuffer, kept at or below 1470 by write.
        /// </summary>
        protected int writeBufferPosition;

        //
        //Thread Lock
        private Object isWriting = new Object();
        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="underlying">lower-level stream to read &amp; write to where Thrift protocol is implemented as another layer</param>
        /// <param name="channel">WhisperLink channel</param>
        public TWhisperLinkTransport(TTransport underlying, string channel) : base(underlying)
        {
            // Most fields start null or at a sentinel, with -1 for serviceVersion and
            // responseCode. Channel, the write buffer and a random connection id are the real
            // starting values.
            isConnected = new AtomicBoolean();

            serviceID = null;
            serviceName = null;
            serviceVersion = -1;
            clientProtocolString = null;
            clientProtocol = null;

            uuid = null;
            friendlyName = null;
            deviceType = null;

            // Sets the inherited transport field that open, the reads and writes, and the header
            // protocols all use.
            this.transport = underlying;
            this.channel = channel;

            firstRead = true;
            firstWrite = true;
            responseHeaders = null;
            headers = null;
            isConnected.Set(false);
            responseCode = -1;
            writeBuffer = new byte[1470];
            writeBufferPosition = 0;
            // Next(8192) gives 0 to 8191. The Random is static, so all instances draw from one
            // sequence.
            connectionIdentifier = random.Next(8192).ToString();
            servicesHash = null;
            connectionInfoVersion = 0;
            connectionMetadata = null;
            accountHint = null;
            amazonDeviceType = null;
        }

        private void addHeader(StringBuilder s, String k, String v)
        {
            // Only the first CR is checked. If the character after it is LF, the header is left
            // out entirely. A null value is still written, as the key, a colon and a space with
            // nothing after it, because StringBuilder.Append ignores null.
            if (v != null)
            {
                int rlf = v.IndexOf('\r');
                if ((rlf != -1) && (rlf < (v.Length - 1)) && (v[rlf + 1] == '\n'))
                {
                    return;
                }
            }
            s.Append(k);
            s.Append(": ");
            s.Append(v);
            s.Append("\r\n");
        }

        private void writeHeaders()
        {
            headers = new StringBuilder();
            // The request line has no path: 'POST', two spaces, then 'HTTP/1.0'.
            headers.Append("POST ");
            headers.Append(" HTTP/1.0");
            headers.Append("\r\n");

            addHeader(headers, "X-Compatibility-Tranceport", "HTTP");
            addHeader(headers, "X-Compatibility", "true");
            addHeader(headers, "x-amz-ailisservicesdk", "1.0.6.2");
            addHeader(headers, "x-amz-ailisservicesdknamespace", "com.amazon");
            addHeader(headers, "x-amz-ailisservicesdklanguage", "cpp");
            addHeader(headers, "x-amz-ailisservicesdkplatform", "1.0.6.2");

            // The variant header is added only for a non-binary protocol name, matching the choice
            // made in createClientProtocol.
            if (clientProtocolString != null && (!"TBinaryProtocol".Equals(clientProtocolString)))
            {
                addHeader(headers, "x-compatibility-protocol-variant", clientProtocolString);
            }

            if (channel != null)
            {
                addHeader(headers, "X-Whisperlink-Channel", channel);
            }

            // Both keys are sent together or not at all; a blank value in either one suppresses
            // both.
            if (!string.IsNullOrWhiteSpace(localPublicKey) && !string.IsNullOrWhiteSpace(remotePublicKey))
            {
                addHeader(headers, "x-amzn-conn-info-local-key", localPublicKey);
                addHeader(headers, "x-amzn-conn-info-peer-key", remotePublicKey);
            }
            // These six headers are always written. Connection metadata, services hash, account
            // hint and device type start null, so they go out with empty values unless set.
            addHeader(headers, "x-amzn-conn-info-conn-id", connectionIdentifier);
            addHeader(headers, "x-amzn-conn-info-version", connectionInfoVersion.ToString());
            addHeader(headers, "x-amzn-conn-meta-base64", connectionMetadata);
            addHeader(headers, "x-ailis-service-hash",servicesHash);
            addHeader(headers, "x-amzn-account-hint", accountHint);
            addHeader(headers, "x-ailis-amzn-manufacturer", amazonDeviceType);

            // The blank line ends the header block.
            headers.Append("\r\n");
        }

        /// <summary>
        /// Returns the protocl to created if not already created
        /// </summary>
        /// <returns></returns>
        public TProtocol getClientProtocol()
        {
            // Created on the first call with this object as its transport, then reused. It can be
            // null when clientProtocolString names a protocol convertStringToProtocol does not
            // know.
            if (clientProtocol == null)
            {
                clientProtocol = createClientProtocol(this);
            }
            return clientProtocol;
        }

        private TProtocol createClientProtocol(TTransport transport)
        {
            // Null and 'TBinaryProtocol' both give a binary protocol. Other names go to
            // convertStringToProtocol, which returns null for unknown names.
            if (clientProtocolString == null || "TBinaryProtocol".Equals(clientProtocolString))
            {
                return new TBinaryProtocol(transport);
            }
            return convertStringToProtocol(clientProtocolString, transport);
        }

        private void parseHeader(Dictionary<string, string> map, int start, string header)
        {
            int lineBegin = 0;
            char lastChar = '\0';

            string key = null;
            // State machine over the text from start. State 0 skips spaces before a key, 1 reads
            // the key up to ':', 2 skips spaces before the value, 3 reads the value up to CR, and
            // 4 waits for the LF after that CR. Example: 'Host: a\r\n' stores Host mapped to 'a'.
            int parseState = 0;

            for (int i = start; i < header.Length; i++)
            {
                char ch = header[i];
                switch (parseState)
                {
                    case 0:
                        // The blank line that ends a header block starts a key that never meets
                        // ':', so nothing is stored for it.
                        if (ch != ' ')
                        {
                            lineBegin = i;
                            parseState = 1;
                        }
                        break;
                    case 1:
                        if (ch == ':')
                        {
                            key = header.Substring(lineBegin, i - lineBegin);
                            parseState = 2;
                            lineBegin = -1;
                        }
                        break;
                    case 2:
                        if (ch == '\r')
                        {
                            // A CR right after the spaces stores an empty value. Dictionary.Add
                            // throws ArgumentException if a key repeats in the response.
                            map.Add(key, "");
                            parseState = 4;
                        }
                        else if (ch != ' ')
                        {
                            lineBegin = i;
                            parseState = 3;
                        }
                        break;
                    case 3:
                        if (ch == '\r')
                        {
                            // The value keeps any trailing spaces before the CR; only leading
                            // spaces were skipped in state 2.
                            string value = header.Substring(lineBegin, i - lineBegin);
                            map.Add(key, value);
                            parseState = 4;
                        }
                        break;
                    case 4:
                        // Checking lastChar for CR means a bare LF does not end the line.
                        if ((ch == '\n') && (lastChar == '\r'))
                        {
                            parseState = 0;
                            lineBegin = -1;
                        }
                        break;
                }
                lastChar = ch;
            }
        }

        /// <summary>
        /// General no-network helper for HTTP request
        /// </summary>
        /// <param name="trans"></param>
        /// <returns></returns>
        public static TProtocol getWhisperLinkHeaderInputProtocol(TTransport trans)
        {
            // Refuses a TWhisperLinkTransport, so the header protocol only sits on a raw
            // transport; callers here pass the underlying transport.
            if (trans is TWhisperLinkTransport)
            {
                //exception
                throw new TException("Inappropriate protocol to send non-HTTP Request...");
            }
            return new TWhisperLinkHTTPRequestHeaderProtocol(trans);
        }

        /// <summary>
        /// General no-network helper for HTTP response
        /// </summary>
        /// <param name="trans"></param>
        /// <returns></returns>
        public static TProtocol getWhisperLinkHeaderOutputProtocol(TTransport trans)
        {
            if (trans is TWhisperLinkTransport)
            {
                //exception
                throw new TException("Inappropriate protocol to receive non-HTTP Response...");
            }
            return new TWhisperLinkHTTPResponseHeaderProtocol(trans);
        }

        private String inputReadString()
        {
            TProtocol prot = getWhisperLinkHeaderInputProtocol(this.transport);
            return prot.ReadString();
        }

        private string outputReadString()
        {
            TProtocol prot = getWhisperLinkHeaderOutputProtocol(this.transport);
            return prot.ReadString();
        }

        public static TProtocol convertStringToProtocol(String prot, TTransport trans)
        {
            // Blank or unrecognised names return null rather than throwing.
            if (string.IsNullOrWhiteSpace(prot))
            {
                return null;
            }
            if ("TBinaryProtocol".Equals(prot))
            {
                return new TBinaryProtocol(trans);
            }
            if ("TCompactProtocol".Equals(prot))
            {
                return new TCompactProtocol(trans);
            }
            if ("TJSONProtocol".Equals(prot))
            {
                return new TJSONProtocol(trans);
            }
            return null;
        }

        /// <summary>
        /// Thrift HTTP request including WhisperLink headers
        /// </summary>
        /// <exception cref="TTransportException">when HTTP request fails</exception>
        /// <exception cref="TException"></exception>
        protected void clientOpenRequest()
        {
            //Writes Headers
            writeHeaders();
            // Headers go through the request-header protocol straight onto the underlying
            // transport, bypassing writeBuffer. They are flushed at once so the request is sent
            // before any response is read.
            TProtocol prot = getWhisperLinkHeaderInputProtocol(this.transport);

            //Write headers to write buffer
            prot.WriteString(this.headers.ToString());
            transport.Flush();
        }

        private int parseHTTPResponse(Dictionary<string, string> responseHeaders)
        {
            string responseStatus;
            try
            {
                // Reads the status line and the headers as one string through the response-header
                // protocol.
                responseStatus = outputReadString();
            }
            catch (TTransportException e)
            {
                // Transport failures are rethrown as TTransportException and anything else as
                // TException, keeping only the message.
                throw new TTransportException(e.Message);
            }
            catch (Exception e)
            {
                throw new TException(e.Message);
            }
            if (responseStatus.StartsWith("HTTP/"))
            {
                // Example: for 'HTTP/1.0 200 OK\r\n...' the search from index 5 finds the space at
                // 8. The loop stops at the space at 12, and the four characters from index 9
                // ('200' plus the space) parse to 200.
                int responseBegin = responseStatus.IndexOf(' ', "HTTP/".Length);
                // No space after the version, a code that does not parse, or a parsed -1 all map
                // to 400.
                if (responseBegin == -1)
                {
                    return 400;
                }
                int responseEnd = -1;
                int retVal = 400;
                for (int i = responseBegin + 1; i < responseStatus.Length; i++)
                {
                    char ch = responseStatus[i];
                    if ((ch == ' ') || (ch == '\r') || (ch == '\n'))
                    {
                        responseEnd = i;
                        try
                        {
                            retVal = int.Parse(responseStatus.Substring(responseBegin + 1, responseEnd - responseBegin));
                        }
                        catch (Exception)
                        {
                            return 400;
                        }
                        if (retVal == -1)
                        {
                            return 400;
                        }
                        break;
                    }
                }
                // The headers start after the first CR LF that follows the status code.
                int headerBegin = responseStatus.IndexOf("\r\n", responseBegin);
                // Without any CR LF, a code that was found is returned as is. If the scan never
                // hit a terminator, the response is rejected.
                if (headerBegin == -1)
                {
                    if (responseEnd != -1)
                    {
                        return retVal;
                    }
                    throw new Exception("Invalid HTTP Response");
                }
                parseHeader(responseHeaders, headerBegin + 2, responseStatus);
                return retVal;

            }
            // Anything not starting with 'HTTP/' becomes 400, which initHTTPResponse then rejects
            // as a non-200 code.
            return 400;
        }

        public void setResponseCode(int response)
        {
            responseCode = response;
        }

        /// <summary>
        /// Set response header
        /// </summary>
        /// <param name="key">key in response</param>
        /// <param name="value">value in response</param>
        public void setResponseHeader(string key, string value)
        {
            // The map is created on demand. Add throws if the key is already present, including
            // keys parsed from the response.
            if (responseHeaders == null)
            {
                responseHeaders = new Dictionary<string, string>(1);
            }
            responseHeaders.Add(key, value);
        }

        /// <summary>
        /// get response header
        /// </summary>
        /// <param name="header">key to look up</param>
        /// <returns>value of the key</returns>
        public String getResponse(string header)
        {
            // Returns null only while no map exists. Once a map exists, an unknown key makes the
            // indexer throw KeyNotFoundException.
            if (responseHeaders != null)
            {
                return responseHeaders[header];
            }
            return null;
        }

        /// <summary>
        /// Writes len bytes from buf into a buffer
        /// </summary>
        /// <param name="buf">bytes to write</param>
        /// <param name="off">bytes to skip</param>
        /// <param name="len">write length</param>
        public void write(byte[] buf, int off, int len)
        {
            // checkAndWrite returns true unconditionally, so this branch is always taken.
            if (checkAndWrite())
            {
                lock (isWriting)
                {
                    // Chunks larger than the buffer first flush what is buffered, keeping byte
                    // order, then go straight to the underlying transport. Smaller chunks are
                    // appended, flushing first if they would overflow. Example: with 1000 bytes
                    // buffered, a 500-byte write sends the 1000 bytes, then stores the 500 at
                    // position 0.
                    if (len > 1470)
                    {
                        writeFlush();
                        transport.Write(buf, off, len);

                    }
                    else
                    {
                        if (writeBufferPosition + len > 1470)
                        {
                            writeFlush();
                        }
                        Array.Copy(buf, off, writeBuffer, writeBufferPosition, len);
                        writeBufferPosition += len;
                    }
                }
            }
        }

        private void writeFlush()
        {
            // Taking this lock again from inside write works because Monitor locks are reentrant
            // on the same thread.
            lock (isWriting)
            {
                if (writeBufferPosition > 0)
                {
                    transport.Write(writeBuffer, 0, writeBufferPosition);
                    // A fresh array replaces the old one after each write to the transport,
                    // instead of reusing it.
                    writeBuffer = new byte[1470];
                    writeBufferPosition = 0;
                }
            }
        }

        /// <summary>
        /// Writes out any cached bytes
        /// </summary>
        public void flush()
        {
            if (checkAndWrite())
            {
                writeFlush();

                // Buffered bytes are handed to the underlying transport before its own Flush, so
                // nothing stays in writeBuffer.
                transport.Flush();
            }
        }

        public void close()
        {
            // Does nothing unless the transport is both connected and open underneath. Errors from
            // flush are swallowed so the underlying transport is still closed.
            if (!isOpen())
            {
                return;
            }
            try
            {
                flush();
            }
            catch
            {
            }
            finally
            {
                if (transport != null)
                {
                    transport.Close();
                }
            }
        }

        public void open(bool alreadyOpen)
        {
            // Passing true for alreadyOpen skips opening the underlying transport even if it
            // reports closed.
            if ((!transport.IsOpen) && (!alreadyOpen))
            {
                transport.Open();
            }
            // A later call after a successful open returns here without resending the headers.
            if (isConnected.Get())
            {
                return;
            }
            try
            {
                clientOpenRequest();
            }
            catch (TException e)
            {
                // A TException from writing the headers is converted to a TTransportException with
                // the same message.
                throw new TTransportException(e.Message);
            }
            // The flag must be set before initHTTPResponse, because its isOpen check would
            // otherwise throw.
            isConnected.Set(true);
            initHTTPResponse();
        }

        public void open()
        {
            open(false);
        }

        public bool isOpen()
        {
            return (isConnected.Get() && transport.IsOpen);
        }
  
        #region HTTP
        private void initHTTPResponse()
        {
            // Requires both the connected flag and an open underlying transport.
            if (!isOpen())
            {
                throw new TTransportException();
            }
            if (firstRead)
            {
                // firstRead is cleared before parsing, so a failed parse or a non-200 code is not
                // retried. Later calls pass straight through.
                firstRead = false;
                responseHeaders = new Dictionary<string, string>();
                //use parse header to parse it
                responseCode = parseHTTPResponse(responseHeaders);
                if (responseCode != 200)
                {
                    throw new Exception("Response Code:" + responseCode.ToString());
                }
            }
        }

        public bool checkAndWrite()
        {
            // Only records that a write happened; the result is always true.
            if (firstWrite)
            {
                firstWrite = false;
            }
            return true;
        }

        public int getResponseCode()
        {
            // Throws TTransportException before open. After open, the code has already been parsed
            // and is just returned.
            initHTTPResponse();
            return responseCode;
        }

        public int read(byte[] buf, int off, int len)
        {
            // Only the first call can trigger parsing. Afterwards bytes come straight from the
            // underlying transport with no header handling.
            initHTTPResponse();
            return transport.Read(buf, off, len);
        }

        /// <summary>
        /// Simple wrapper around read()
        /// </summary>
        public int readAll(byte[] buf, int off, int len)
        {
            initHTTPResponse();

            // ReadAll on the underlying Thrift transport keeps reading until len bytes arrive, or
            // it throws.
            return transport.ReadAll(buf, off, len);
        }
        #endregion HTTP
    }
}
