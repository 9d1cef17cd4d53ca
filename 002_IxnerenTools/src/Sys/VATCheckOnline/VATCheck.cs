/*
 * Validates VAT numbers through the checkVatService proxy and keeps the latest outcome for
 * callers. CheckVAT splits a combined string into a two-character country code and the rest, then
 * hands both to CheckVATInCountry. CheckVATInCountry normalizes them, sets the proxy timeout,
 * calls checkVat, and stores the answer in LastVATCheckResult before returning it. CheckVATApprox
 * passes trader and requester details to checkVatApprox and stores the answer in
 * LastVATCheckApproxResult. On any exception each method first stores a result marked IsException
 * that carries the exception, then rethrows, so the matching Last property describes the failure
 * as well.
 */
using System;
using System.Runtime.InteropServices;

namespace Ixneren.Tools.Sys.VATCheckOnline
{
    public class VATCheck
    {
        /// <summary>
        /// Each call replaces the matching Last property, so an instance holds only the outcome of
        /// the most recent call of each kind; this is shared state when one instance serves several
        /// callers.
        /// </summary>
        private VATCheckResult _lastVATCheckResult;
        private VATCheckApproxResult _lastVATCheckApproxResult;

        public VATCheckResult LastVATCheckResult { get => _lastVATCheckResult; set => _lastVATCheckResult = value; }
        public VATCheckApproxResult LastVATCheckApproxResult { get => _lastVATCheckApproxResult; set => _lastVATCheckApproxResult = value; }

        /// <summary>
        /// Proveri VAT na evropskom nivou
        /// </summary>
        /// <param name="vatNumberWithCountryCode">Kompletan VAT</param>
        [ComVisible(true)]
        public VATCheckResult CheckVAT(string vatNumberWithCountryCode, int maxWaitTimeMs)
        {
            try
            {
                if (string.IsNullOrEmpty(vatNumberWithCountryCode))
                    throw new ArgumentNullException("vatNumberWithCountryCode", "Invalid format. VAT number can not be empty.");

                // Strings of fewer than four characters, such as "DE1", are rejected before the
                // split.
                if (vatNumberWithCountryCode.Length < 4)
                    throw new FormatException("Invalid format. VAT is short.");

                // For "DE123456789" the country code is "DE" and the number is "123456789". The
                // split is by position before any trimming, so a leading space shifts both parts.
                return CheckVATInCountry(vatNumberWithCountryCode.Substring(0, 2), vatNumberWithCountryCode.Substring(2), maxWaitTimeMs);
            }
            catch (Exception ex)
            {
                // When CheckVATInCountry has already failed, this replaces the result it stored
                // with one that has no country code or number, only the exception.
                LastVATCheckResult = new VATCheckResult { IsException = true, Exception = ex };
                throw ex;
            }
        }

        /// <summary>
        /// Proveri VAT unutar zemlje
        /// </summary>
        /// <param name="countryCode">Kod zemlje</param>
        /// <param name="vatNumber">Vat broj</param>
        [ComVisible(true)]
        public VATCheckResult CheckVATInCountry(string countryCode, string vatNumber, int maxWaitTimeMs)
        {
            try
            {
                if (string.IsNullOrEmpty(countryCode))
                    throw new ArgumentNullException("countryCode", "Invalid format. Country code can not be empty.");

                if (string.IsNullOrEmpty(vatNumber))
                    throw new ArgumentNullException("vatNumber", "Invalid format. VAT number can not be empty.");

                // trim
                countryCode = countryCode.ToUpper();
                // Upper-casing comes before trimming, and only the country code is upper-cased;
                // the number keeps its case.
                countryCode = countryCode.Trim();
                vatNumber = vatNumber.Trim();

                string name;
                string address;
                bool valid;

                var service = new checkVatService();

                // A zero or negative wait falls back to 20000 ms.
                if (maxWaitTimeMs <= 0)
                    maxWaitTimeMs = 20000;

                service.Timeout = maxWaitTimeMs;

                // The country code and number are passed by ref, so the result below records the
                // values they hold after the call, which may differ from what was sent.
                service.checkVat(ref countryCode, ref vatNumber, out valid, out name, out address);

                LastVATCheckResult = new VATCheckResult
                {
                    Address = address,
                    CountryCode = countryCode,
                    Name = name,
                    IsValid = valid,
                    VATNumber = vatNumber,
                };

                return LastVATCheckResult;

            }
            catch (Exception ex)
            {
                // countryCode and vatNumber hold the normalized values if the failure came after
                // normalization, and the values as passed in otherwise.
                LastVATCheckResult = new VATCheckResult { CountryCode = countryCode, VATNumber = vatNumber, IsException = true, Exception = ex };
                throw ex;
            }
        }

        /// <summary>
        /// Proveri VAT na evropskom nivou sa približnim podacima
        /// </summary>
        /// <param name="countryCode"></param>
        /// <param name="vatNumber"></param>
        /// <param name="traderName"></param>
        /// <param name="traderCompanyType"></param>
        /// <param name="traderStreet"></param>
        /// <param name="traderPostcode"></param>
        /// <param name="traderCity"></param>
        /// <param name="requesterCountryCode"></param>
        /// <param name="requesterVatNumber"></param>
        /// <returns></returns>
        public VATCheckApproxResult CheckVATApprox(
            string countryCode,
            string vatNumber,
            string traderName,
            string traderCompanyType,
            string traderStreet,
            string traderPostcode,
            string traderCity,
            string requesterCountryCode,
            string requesterVatNumber)
        {
            try
            {
                var valid = false;
                string traderAddress = "";
                matchCode traderNameMatch;
                bool traderNameMatchSpecified;
                matchCode traderCompanyTypeMatch;
                bool traderCompanyTypeMatchSpecified;
                matchCode traderStreetMatch;
                bool traderStreetMatchSpecified;
                matchCode traderPostcodeMatch;
                bool traderPostcodeMatchSpecified;
                matchCode traderCityMatch;
                bool traderCityMatchSpecified;
                string requestIdentifier = "";


                var service = new checkVatService();

                // The country code, number and five trader fields are passed by ref, so the result
                // shows the values they hold after the call. The requester fields are passed by
                // value and are recorded as given.
                service.checkVatApprox(
                    ref countryCode,
                    ref vatNumber,
                    ref traderName,
                    ref traderCompanyType,
                    ref traderStreet,
                    ref traderPostcode,
                    ref traderCity,
                    requesterCountryCode,
                    requesterVatNumber,
                    out valid,
                    out traderAddress,
                    out traderNameMatch,
                    out traderNameMatchSpecified,
                    out traderCompanyTypeMatch,
                    out traderCompanyTypeMatchSpecified,
                    out traderStreetMatch,
                    out traderStreetMatchSpecified,
                    out traderPostcodeMatch,
                    out traderPostcodeMatchSpecified,
                    out traderCityMatch,
                    out traderCityMatchSpecified,
                    out requestIdentifier);

                // Each match code comes with a Specified flag from the call, and both are copied
                // as returned.
                LastVATCheckApproxResult =   new VATCheckApproxResult 
                {
                    CountryCode = countryCode,
                    Exception = null,
                    IsException = false,
                    IsValid = valid,
                    RequesterCountryCode = requesterCountryCode,
                    RequesterVATNumber = requesterVatNumber,
                    RequestIdentifier = requestIdentifier,
                    TraderAddress = traderAddress,
                    TraderCity = traderCity,
                    TraderCityMatch = traderCityMatch,
                    TraderCityMatchSpecified = traderCityMatchSpecified,
                    TraderCompanyType = traderCompanyType,
                    TraderCompanyTypeMatch = traderCompanyTypeMatch,
                    TraderCompanyTypeMatchSpecified = traderCompanyTypeMatchSpecified,
                    TraderName = traderName,
                    TraderNameMatch = traderNameMatch,
                    TraderNameMatchSpecified = traderNameMatchSpecified,
                    TraderPostcode = traderPostcode,
                    TraderPostcodeMatch = traderPostcodeMatch,
                    TraderPostcodeMatchSpecified = traderPostcodeMatchSpecified,
                    TraderStreet = traderStreet,
                    TraderStreetMatch = traderStreetMatch,
                    TraderStreetMatchSpecified = traderStreetMatchSpecified,
                    VATNumber = vatNumber

                };

                return LastVATCheckApproxResult;
            }
            catch (Exception ex)
            {
                // On failure no match codes, address or request identifier are stored, only the
                // request fields as they stand and the exception.
                LastVATCheckApproxResult = new VATCheckApproxResult 
                {
                    CountryCode = countryCode,
                    Exception = ex,
                    IsException = true,
                    RequesterCountryCode = requesterCountryCode,
                    RequesterVATNumber = requesterVatNumber,
                    TraderCity = traderCity,
                    TraderCompanyType = traderCompanyType,
                    TraderName = traderName,
                    TraderPostcode = traderPostcode,
                    TraderStreet = traderStreet,
                    VATNumber = vatNumber 
                };
                throw ex;
            }

        }


    }
}
