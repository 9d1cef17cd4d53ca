/*
 * Carries the outcome of one VAT check as plain properties. VATNumberWithCountryCode joins the two
 * codes, ExceptionType classifies the stored exception lazily and caches the result, and ToString
 * formats one of three lines depending on IsException and IsValid.
 */
using System;
using System.Runtime.InteropServices;

namespace Ixneren.Tools.Sys.VATCheckOnline
{
    /// <summary>
    /// Rezultat provere VATa 
    /// </summary>
    [ProgId("Kelp.ToolsF.VATCheckResult")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class VATCheckResult
    {
        /// <summary>
        /// Vat je validan
        /// </summary>
        public bool IsValid { get; set; }

        /// <summary>
        /// Ime firme
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Adresa firme
        /// </summary>
        public string Address { get; set; }

        /// <summary>
        /// Kod zemlje
        /// </summary>
        public string CountryCode { get; set; }

        /// <summary>
        /// Kod firme
        /// </summary>
        public string VATNumber { get; set; }

        /// <summary>
        /// Kod firme sa kodom zemlje
        /// </summary>
        public string VATNumberWithCountryCode
        {
            get
            {
                // No separator is added, and a null part contributes an empty string.
                return  $"{CountryCode}{VATNumber}";
            }
        }

        /// <summary>
        /// Is exception?
        /// </summary>
        public bool IsException { get; set; }

        /// <summary>
        /// Exception type
        /// </summary>
        public CheckVATExceptionType ExceptionType
        {
            get
            {
                // Classified only on the first read unless set explicitly; later changes to
                // IsException or Exception do not change a cached value.
                if (exceptionType == null)
                {
                    if (IsException == false)
                    {
                        ExceptionType = CheckVATExceptionType.None;
                    }
                    else
                    {
                        // Only the exact types ArgumentNullException and FormatException count,
                        // not subclasses. A message containing INVALID_INPUT in any letter case
                        // also counts, so "Soap fault: invalid_input" gives FormatException. Any
                        // other failure gives None.
                        if (Exception == null)
                            ExceptionType = CheckVATExceptionType.None;
                        else if (Exception.GetType() == typeof(ArgumentNullException) || Exception.GetType() == typeof(FormatException))
                            ExceptionType = CheckVATExceptionType.FormatException;
                        else if (Exception.Message.ToUpper().IndexOf("INVALID_INPUT") > -1)
                            ExceptionType = CheckVATExceptionType.FormatException;
                        else
                            ExceptionType = CheckVATExceptionType.None;

                    }
                }

                // Every branch above assigns through the setter, so Value is set by this point.
                return exceptionType.Value;
            }
            set
            {
                exceptionType = value;
            }
        }

        /// <summary>
        /// Null means not yet classified.
        /// </summary>
        private CheckVATExceptionType? exceptionType = null;

        /// <summary>
        /// Exception if it is.
        /// </summary>
        [ComVisible(false)]
        public Exception Exception { get; set; }

        /// <summary>
        /// Exception message if it is.
        /// </summary>
        public string ExceptionMessage
        {
            get
            {
                return Exception.Message;
            }
        }

        public override string ToString()
        {
            // Produces, for example, "DE123 - VAT is short." on failure, "DE123 is valid, name,
            // address" when valid, or "DE123 is invalid".
            return IsException
                ? $"{VATNumberWithCountryCode} - {ExceptionMessage}"
                : (IsValid ? $"{VATNumberWithCountryCode} is valid, {Name}, {Address}" : $"{VATNumberWithCountryCode} is invalid");
        }
    }
}
