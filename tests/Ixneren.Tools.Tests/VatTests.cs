using System;
using Ixneren.Tools.Sys.VATCheckOnline;
using Xunit;

namespace Ixneren.Tools.Tests
{
    /// <summary>VATCheck against stubs/vies (its registry.json holds SK2020987654 and CZ12345678).</summary>
    public class VatTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so each test starts its own stub on 28181.
        /// Dispose must also wait for the exit, or the next start can find the port still taken.
        /// </summary>
        readonly System.Diagnostics.Process vies = Host.Stub("vies/vies_stub.py", 28181);
        public void Dispose() { vies.Kill(); vies.WaitForExit(); }

        [Fact]
        public void CheckVAT_ValidAndUnknownNumber()
        {
            var v = new VATCheck();
            var r = v.CheckVAT("SK2020987654", 5000);
            Assert.True(r.IsValid);
            Assert.Equal("MELTA TRADE s.r.o.", r.Name);
            Assert.Equal("SK2020987654 is valid, MELTA TRADE s.r.o., Hlavna 12, 04001 Kosice", r.ToString());
            // Country code and number are padded and lower-case here. The result must carry them
            // trimmed and upper-cased as "CZ87654321". A number missing from the registry is
            // expected to come back not valid rather than as an exception.
            Assert.False(v.CheckVATInCountry(" cz", " 87654321 ", 0).IsValid);
            Assert.Equal("CZ87654321", v.LastVATCheckResult.VATNumberWithCountryCode);
        }

        [Fact]
        public void CheckVAT_MalformedNumberIsFormatError()
        {
            var v = new VATCheck();
            // The service answers INVALID_INPUT for this number. It must be recorded as a
            // FormatException in LastVATCheckResult as well as thrown.
            Assert.ThrowsAny<Exception>(() => v.CheckVAT("SK20-20/98", 5000));
            Assert.True(v.LastVATCheckResult.IsException);
            Assert.Contains("INVALID_INPUT", v.LastVATCheckResult.ExceptionMessage);
            Assert.Equal(CheckVATExceptionType.FormatException, v.LastVATCheckResult.ExceptionType);
            // A number as short as "SK1" must throw FormatException itself, not some other
            // exception type.
            Assert.Throws<FormatException>(() => v.CheckVAT("SK1", 5000));
            Assert.Equal(CheckVATExceptionType.FormatException, v.LastVATCheckResult.ExceptionType);
        }

        [Fact]
        public void CheckVATApprox_MatchesTraderFields()
        {
            var v = new VATCheck();
            // The requester CZ12345678 also has to be in the stub registry for the approximate
            // check to answer.
            var r = v.CheckVATApprox("SK", "2020987654", "melta trade", null, "Hlavna 12", null, "Presov", "CZ", "12345678");
            Assert.True(r.IsValid);
            // The address comes back as registered, not as the street and city that were sent.
            Assert.Equal("Hlavna 12, 04001 Kosice", r.TraderAddress);
            Assert.True(r.TraderNameMatchSpecified && r.TraderStreetMatchSpecified && r.TraderCityMatchSpecified);
            Assert.Equal(matchCode.Item1, r.TraderNameMatch);
            Assert.Equal(matchCode.Item2, r.TraderCityMatch);
            // No postcode was sent, so no postcode match is reported.
            Assert.False(r.TraderPostcodeMatchSpecified);
            Assert.False(string.IsNullOrEmpty(r.RequestIdentifier));
            Assert.False(v.CheckVATApprox("CZ", "99999999", "X", null, null, null, null, "SK", "2020987654").IsValid);
            // A one-letter country code must fail and still leave LastVATCheckApproxResult marked
            // as an exception.
            Assert.ThrowsAny<Exception>(() => v.CheckVATApprox("C", "1", null, null, null, null, null, null, null));
            Assert.True(v.LastVATCheckApproxResult.IsException);
        }
    }
}
