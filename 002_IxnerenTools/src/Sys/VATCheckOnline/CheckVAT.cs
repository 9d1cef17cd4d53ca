#region using directives

using System;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

#endregion

namespace Ixneren.Tools.Sys.VATCheckOnline 
{
	#region delegation

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.3038")]
    public delegate void checkVatCompletedEventHandler(object sender, checkVatCompletedEventArgs e);
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.3038")]
    public delegate void checkVatApproxCompletedEventHandler(object sender, checkVatApproxCompletedEventArgs e);
	#endregion

    /// <summary>
    /// Proxy of the VIES checkVat service. Url is read from appSettings key "VATCheckServiceUrl"
    /// of the config file; without it the EU address is used.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.3038")]
    [System.Web.Services.WebServiceBindingAttribute(Name="checkVatBinding", Namespace="urn:ec.europa.eu:taxud:vies:services:checkVat")]
    public partial class checkVatService : SoapHttpClientProtocol {
        
        public checkVatService() {
            this.Url = System.Configuration.ConfigurationManager.AppSettings["VATCheckServiceUrl"] ?? "https://ec.europa.eu/taxation_customs/vies/services/checkVatService";
        }
        
        [SoapDocumentMethodAttribute("", RequestNamespace=Types, ResponseNamespace=Types, Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public void checkVat(ref string countryCode, ref string vatNumber, out bool valid, [XmlElementAttribute(IsNullable=true)] out string name, [XmlElementAttribute(IsNullable=true)] out string address) {
            object[] results = this.Invoke("checkVat", new object[] {countryCode, vatNumber});
            countryCode = ((string)(results[0]));
            vatNumber = ((string)(results[1]));
            valid = ((bool)(results[2]));
            name = ((string)(results[3]));
            address = ((string)(results[4]));
        }
        
        [SoapDocumentMethodAttribute("", RequestNamespace=Types, ResponseNamespace=Types, Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public void checkVatApprox(ref string countryCode, ref string vatNumber, ref string traderName, ref string traderCompanyType, ref string traderStreet, ref string traderPostcode, ref string traderCity, string requesterCountryCode, string requesterVatNumber, out bool valid, out string traderAddress, out matchCode traderNameMatch, [XmlIgnoreAttribute()] out bool traderNameMatchSpecified, out matchCode traderCompanyTypeMatch, [XmlIgnoreAttribute()] out bool traderCompanyTypeMatchSpecified, out matchCode traderStreetMatch, [XmlIgnoreAttribute()] out bool traderStreetMatchSpecified, out matchCode traderPostcodeMatch, [XmlIgnoreAttribute()] out bool traderPostcodeMatchSpecified, out matchCode traderCityMatch, [XmlIgnoreAttribute()] out bool traderCityMatchSpecified, out string requestIdentifier) {
            object[] results = this.Invoke("checkVatApprox", new object[] {countryCode, vatNumber, traderName, traderCompanyType, traderStreet, traderPostcode, traderCity, requesterCountryCode, requesterVatNumber});
            countryCode = ((string)(results[0]));
            vatNumber = ((string)(results[1]));
            traderName = ((string)(results[2]));
            traderCompanyType = ((string)(results[3]));
            traderStreet = ((string)(results[4]));
            traderPostcode = ((string)(results[5]));
            traderCity = ((string)(results[6]));
            valid = ((bool)(results[7]));
            traderAddress = ((string)(results[8]));
            traderNameMatch = ((matchCode)(results[9]));
            traderNameMatchSpecified = ((bool)(results[10]));
            traderCompanyTypeMatch = ((matchCode)(results[11]));
            traderCompanyTypeMatchSpecified = ((bool)(results[12]));
            traderStreetMatch = ((matchCode)(results[13]));
            traderStreetMatchSpecified = ((bool)(results[14]));
            traderPostcodeMatch = ((matchCode)(results[15]));
            traderPostcodeMatchSpecified = ((bool)(results[16]));
            traderCityMatch = ((matchCode)(results[17]));
            traderCityMatchSpecified = ((bool)(results[18]));
            requestIdentifier = ((string)(results[19]));
        }
        
        private const string Types = "urn:ec.europa.eu:taxud:vies:services:checkVat:types";
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.3038")]
    public partial class checkVatCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal checkVatCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public string countryCode { get { this.RaiseExceptionIfNecessary(); return ((string)(this.results[0])); } }
        public string vatNumber { get { this.RaiseExceptionIfNecessary(); return ((string)(this.results[1])); } }
        public bool valid { get { this.RaiseExceptionIfNecessary(); return ((bool)(this.results[2])); } }
        public string name { get { this.RaiseExceptionIfNecessary(); return ((string)(this.results[3])); } }
        public string address { get { this.RaiseExceptionIfNecessary(); return ((string)(this.results[4])); } }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.3038")]
    public partial class checkVatApproxCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal checkVatApproxCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public string countryCode { get { this.RaiseExceptionIfNecessary(); return ((string)(this.results[0])); } }
        public string vatNumber { get { this.RaiseExceptionIfNecessary(); return ((string)(this.results[1])); } }
        public string traderName { get { this.RaiseExceptionIfNecessary(); return ((string)(this.results[2])); } }
        public string traderCompanyType { get { this.RaiseExceptionIfNecessary(); return ((string)(this.results[3])); } }
        public string traderStreet { get { this.RaiseExceptionIfNecessary(); return ((string)(this.results[4])); } }
        public string traderPostcode { get { this.RaiseExceptionIfNecessary(); return ((string)(this.results[5])); } }
        public string traderCity { get { this.RaiseExceptionIfNecessary(); return ((string)(this.results[6])); } }
        public bool valid { get { this.RaiseExceptionIfNecessary(); return ((bool)(this.results[7])); } }
        public string traderAddress { get { this.RaiseExceptionIfNecessary(); return ((string)(this.results[8])); } }
        public matchCode traderNameMatch { get { this.RaiseExceptionIfNecessary(); return ((matchCode)(this.results[9])); } }
        public bool traderNameMatchSpecified { get { this.RaiseExceptionIfNecessary(); return ((bool)(this.results[10])); } }
        public matchCode traderCompanyTypeMatch { get { this.RaiseExceptionIfNecessary(); return ((matchCode)(this.results[11])); } }
        public bool traderCompanyTypeMatchSpecified { get { this.RaiseExceptionIfNecessary(); return ((bool)(this.results[12])); } }
        public matchCode traderStreetMatch { get { this.RaiseExceptionIfNecessary(); return ((matchCode)(this.results[13])); } }
        public bool traderStreetMatchSpecified { get { this.RaiseExceptionIfNecessary(); return ((bool)(this.results[14])); } }
        public matchCode traderPostcodeMatch { get { this.RaiseExceptionIfNecessary(); return ((matchCode)(this.results[15])); } }
        public bool traderPostcodeMatchSpecified { get { this.RaiseExceptionIfNecessary(); return ((bool)(this.results[16])); } }
        public matchCode traderCityMatch { get { this.RaiseExceptionIfNecessary(); return ((matchCode)(this.results[17])); } }
        public bool traderCityMatchSpecified { get { this.RaiseExceptionIfNecessary(); return ((bool)(this.results[18])); } }
        public string requestIdentifier { get { this.RaiseExceptionIfNecessary(); return ((string)(this.results[19])); } }
    }

	#region enumaration

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:ec.europa.eu:taxud:vies:services:checkVat:types")]
    public enum matchCode {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("1")]
        Item1 = 1,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("2")]
        Item2 = 2,
    }
    #endregion
}
