/*
 * Defines the exception type exposed to COM clients, with a fixed GUID and ProgId and an AutoDual
 * class interface. Only the parameterless constructor is public; the message and inner-exception
 * constructors are internal, so only this assembly can create it with content. The three Inner
 * properties report the inner exception's message, stack trace or source when one exists, and
 * otherwise the exception's own, replacing a null value with fixed placeholder text so COM callers
 * always get a string.
 */
namespace Meltetix
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// AutoDual exposes the class members directly to COM, and the fixed Guid keeps the registered
    /// identity the same across builds.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("D3114D98-FF46-39BF-9FA7-A6B238FF897D")]
    [ProgId("Meltetix.MeltetixException")]
    public class MeltetixException : Exception
    {
        /// <summary>
        /// COM creation through the ProgId needs a public parameterless constructor.
        /// </summary>
        public MeltetixException()
        {
        }
        internal MeltetixException(string message) : base(message)
        {      
        }
        /// <summary>
        /// Copies the inner exception's message as its own message.
        /// </summary>
        internal MeltetixException(Exception innerException) : base(innerException.Message, innerException)
        {
        }
		internal MeltetixException(string message, Exception innerException) : base(message, innerException)
		{
			
		}

        /// <summary>
        /// With an inner exception, returns its Message, otherwise this exception's; for example,
        /// wrapping an exception whose message is "Timeout" yields "Timeout".
        /// </summary>
        public string InnerMessage
        {
            get
            {
                if (this.InnerException == null)
                {
                    if (this.Message == null)
                        return "Message null";
                    else
                        return this.Message;
                }
                else 
                {
                    if (this.InnerException.Message == null)
                        return "InnerMessage null";
                    else
                        return this.InnerException.Message;
                }
            }
        }
        public string InnerStackTrace
        {
            get
            {
                if (this.InnerException == null)
                {
                    if (this.StackTrace == null)
                        return "StackTrace null";
                    else
                        return this.StackTrace;
                }
                else
                {
                    if (this.InnerException.StackTrace == null)
                        return "InnerStackTrace null";
                    else
                        return this.InnerException.StackTrace;
                }
            }
        }
        public string InnerSource
        {
            get
            {
                if (this.InnerException == null)
                {
                    if (this.Source == null)
                        return "Source null";
                    else
                        return this.Source;
                }
                else
                {
                    if (this.InnerException.Source == null)
                        return "InnerSource null";
                    else
                        return this.InnerException.Source;
                }
            }
        }
    }
}
