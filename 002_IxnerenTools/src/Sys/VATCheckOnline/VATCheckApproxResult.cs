using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Ixneren.Tools.Sys.VATCheckOnline
{
    /// <summary>
    /// Ulazni VAT vrv politanje
    /// </summary>
    [ProgId("Kelp.ToolsF.VATCheckApproxResult")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class VATCheckApproxResult
    {

        /// <summary>
        /// Kod zemlje
        /// </summary>
        public string CountryCode { get; set; }
        /// <summary>
        /// Vat
        /// </summary>
        public string VATNumber { get; set; }

        /// <summary>
        /// VAT sa kodom zemlje
        /// </summary>
        public string VATNumberWithCountryCode
        {
            get
            {
                // The parts are joined with nothing between them, in the same way as in
                // VATCheckResult.
                return $"{CountryCode}{VATNumber}";
            }
        }
        /// <summary>
        /// Ime firme
        /// </summary>
        public string TraderName { get; set; }
        /// <summary>
        /// Tip organizacije 
        /// </summary>
        public string TraderCompanyType { get; set; }
        /// <summary>
        /// Ulica firme
        /// </summary>
        public string TraderStreet { get; set; }
        /// <summary>
        /// Postanski broj firme
        /// </summary>
        public string TraderPostcode { get; set; }
        /// <summary>
        /// Grad firme
        /// </summary>
        public string TraderCity { get; set; }
        /// <summary>
        /// Kod zemlje koji je inicirao poimanje
        /// </summary>
        public string RequesterCountryCode { get; set; }
        /// <summary>
        /// Vat koji je inicirao poimanje
        /// </summary>
        public string RequesterVATNumber { get; set; }

        /// <summary>
        /// Nalazi se u podacima 
        /// </summary>
        public bool IsValid { get; set; }
        /// <summary>
        /// Adresa firme
        /// </summary>
        public string TraderAddress { get; set; }
        /// <summary>
        /// Verifikacija imena
        /// </summary>
        public matchCode TraderNameMatch { get; set; }
        /// <summary>
        /// Each Specified flag says whether the service returned the match code beside it. When the
        /// flag is false, that code is only the enum default and carries no answer.
        /// </summary>
        public bool TraderNameMatchSpecified { get; set; }
        /// <summary>
        /// Verifikacija kompanijaskog tipa
        /// </summary>
        public matchCode TraderCompanyTypeMatch { get; set; }
        public bool TraderCompanyTypeMatchSpecified { get; set; }
        /// <summary>
        /// Verifikacija ulice firme
        /// </summary>
        public matchCode TraderStreetMatch { get; set; }

        public bool TraderStreetMatchSpecified { get; set; }

        /// <summary>
        /// Verifikacija postanskog broj firme
        /// </summary>
        public matchCode TraderPostcodeMatch { get; set; }
        public bool TraderPostcodeMatchSpecified { get; set; }
        /// <summary>
        /// Verifikacja grada firme
        /// </summary>
        public matchCode TraderCityMatch { get; set; }

        public bool TraderCityMatchSpecified { get; set; }
        /// <summary>
        /// ID 
        /// </summary>
        public string RequestIdentifier { get; set; }

        /// <summary>
        /// Izuzeci 
        /// </summary>
        public bool IsException { get; set; }
        /// <summary>
        /// Sta se desilo 
        /// </summary>
        [ComVisible(false)]
        public Exception Exception { get; set; }

        /// <summary>
        /// Drzi poruku izuzeka 
        /// </summary>
        public string ExceptionMessage
        {
            get
            {
                // Needs Exception to be set. VATCheck sets it on every failure result.
                return Exception.Message;
            }
        }

        public override string ToString()
        {
            // Every field is listed, one per line, in alphabetical order. The list is used only
            // when the check did not fail.
            List<string> results = new List<string>();
            results.Add($"CountryCode={CountryCode}");
            results.Add($"RequesterCountryCode={RequesterCountryCode}");
            results.Add($"RequesterVATNumber={RequesterVATNumber}");
            results.Add($"RequestIdentifier={RequestIdentifier}");
            results.Add($"TraderAddress={TraderAddress}");
            results.Add($"TraderCity={TraderCity}");
            results.Add($"TraderCityMatch={TraderCityMatch}");
            results.Add($"TraderCityMatchSpecified={TraderCityMatchSpecified}");
            results.Add($"TraderCompanyType={TraderCompanyType}");
            results.Add($"TraderCompanyTypeMatch={TraderCompanyTypeMatch}");
            results.Add($"TraderCompanyTypeMatchSpecified={TraderCompanyTypeMatchSpecified}");
            results.Add($"TraderName={TraderName}");
            results.Add($"TraderNameMatch={TraderNameMatch}");
            results.Add($"TraderNameMatchSpecified={TraderNameMatchSpecified}");
            results.Add($"TraderPostcode={TraderPostcode}");
            results.Add($"TraderPostcodeMatch={TraderPostcodeMatch}");
            results.Add($"TraderPostcodeMatchSpecified={TraderPostcodeMatchSpecified}");
            results.Add($"TraderStreet={TraderStreet}");
            results.Add($"TraderStreetMatch={TraderStreetMatch}");
            results.Add($"TraderStreetMatchSpecified={TraderStreetMatchSpecified}");
            results.Add($"VATNumber={VATNumber}");
            results.Add($"VATNumberWithCountryCode={VATNumberWithCountryCode}");

            // The lines are joined with CRLF.
            string resultsString =  String.Join("\r\n",results.ToArray());

            // A failure prints only the number and the message. Valid and invalid results both
            // append the full field list.
            return IsException
                ? String.Format("{0} - {1}", VATNumberWithCountryCode, ExceptionMessage)
                : (IsValid ? String.Format("{0} is valid \r\n{1}", VATNumberWithCountryCode, resultsString) : String.Format("{0} is invalid \r\n{1}", VATNumberWithCountryCode, resultsString));
        }
    }
}
