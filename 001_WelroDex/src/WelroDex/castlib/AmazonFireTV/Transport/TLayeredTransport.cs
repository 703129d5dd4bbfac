/*
 * Wraps another TTransport and passes opening, reading, writing, flushing, peeking and disposal
 * through to it, so subclasses can add behaviour on top of the inner transport given to the
 * protected constructor. Read and readAll turn any exception from the inner transport into a
 * TTransportException with the same message. isOpen, Close and flush treat a null inner transport
 * as closed or as nothing to do.
 */
using System;
using Thrift.Transport;

namespace WelroDex.castlib.AmazonFireTV.Transport
{
    public class TLayeredTransport : TTransport
    {
        protected TTransport transport;

        protected TLayeredTransport(TTransport transport)
        {
            this.transport = transport;
        }

        public override bool IsOpen
        {
            get { return isOpen(); }
        }

        public bool isOpen()
        {
            if (transport == null)
                return false;
            return transport.IsOpen;
        }

        public override void Open()
        {
            transport.Open();
        }

        public override void Close()
        {
            if (transport == null)
                return;
            // Close flushes first so buffered data reaches the inner transport; a failing flush is
            // ignored so the inner transport is still closed.
            try
            {
                transport.Flush();
            }
            catch { }
            transport.Close();
        }

        public override int Read(byte[] buf, int off, int len)
        {
            int got = -1;
            try
            {
                got = transport.Read(buf, off, len);
            }
            catch (Exception e)
            {
                throw new TTransportException(e.Message);
            }
            return got;
        }

        public override void Write(byte[] buf, int off, int len)
        {
            transport.Write(buf, off, len);
        }

        public int readAll(byte[] buf, int off, int len)
        {
            try
            {
                return transport.ReadAll(buf, off, len);
            }
            catch (Exception e)
            {
                throw new TTransportException(e.Message);
            }
        }

        public void flush()
        {
            if (transport == null)
                return;
            transport.Flush();
        }

        /// <summary>
        /// The override delegates to flush so both spellings share the null check.
        /// </summary>
        public override void Flush()
        {
            flush();
        }

        protected override void Dispose(bool disposing)
        {
            transport.Dispose();
        }

        public bool peek()
        {
            return transport.Peek();
        }
    }
}
