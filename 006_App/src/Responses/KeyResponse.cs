/*
 * Carries the outcome of a ContentKeyRequest: success and cancellation flags, a message and title,
 * an exception and a retry count, together with the request itself. Every value has a plain getter
 * and setter with no checks. Until set, the flags are false, the text values, error and request
 * are null, and the retry count is zero.
 */
using System;
using System.Runtime.CompilerServices;
using KeyExchange;

namespace Responses
{
    /// <summary>
    /// Result of a content key request.
    /// </summary>
    internal class KeyResponse
    {
        private bool succeeded;

        private bool cancelled;

        private string message;

        private string title;

        /// <summary>
        /// Holds the exception for a failed attempt; setting it does not change succeeded, so
        /// callers must keep both values consistent themselves.
        /// </summary>
        private Exception error;

        /// <summary>
        /// Keeps whatever count the caller sets; nothing here increments or limits it, so a
        /// negative value is stored as given.
        /// </summary>
        private int retryCount;

        /// <summary>
        /// The content key request.
        /// </summary>
        private ContentKeyRequest request;

        /// <summary>
        /// The content key request.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public ContentKeyRequest GetRequest()
        {
            return request;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public bool GetSucceeded()
        {
            return succeeded;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public void SetSucceeded(bool value)
        {
            succeeded = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public bool GetCancelled()
        {
            return cancelled;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public void SetCancelled(bool value)
        {
            cancelled = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public string GetMessage()
        {
            return message;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public void SetMessage(string value)
        {
            message = value;
        }

        /// <summary>
        /// Title is a regular C# property, while the other values use separate Get and Set methods.
        /// </summary>
        public string Title
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return title; }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set { title = value; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public Exception GetError()
        {
            return error;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public void SetError(Exception value)
        {
            error = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public int GetRetryCount()
        {
            return retryCount;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public void SetRetryCount(int value)
        {
            retryCount = value;
        }
    }
}
