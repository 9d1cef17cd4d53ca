using System;

namespace Ixneren.Tools.Windows.Forms
{
    /// <summary>
    /// Thrown by CheckReguestToCloseAndThrowException when the user asked to stop the work.
    /// </summary>
    public class ProgressCloseException : Exception
    {
        public ProgressCloseException(string message) : base(message) { }
    }
}
