namespace xp_DalsaZaellaneous.TelrelioService {
    using System.Xml.Serialization;
    using System.Web.Services.Protocols;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.34209")]
    public delegate void ValidateCompletedEventHandler(object sender, ValidateCompletedEventArgs e);
    
    /// <remarks/>
    [System.Web.Services.WebServiceBindingAttribute(Name="ServiceRegisterSoap", Namespace="http://tempuri.org/")]
    public partial class ServiceRegister : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <remarks>The address is the setting TELRELIO_SERVICE_URL (environment), else the local default.</remarks>
        public ServiceRegister() {
            this.Url = System.Environment.GetEnvironmentVariable("TELRELIO_SERVICE_URL") ?? "http://127.0.0.1:8731/ServiceRegister.asmx";
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/Validate", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string Validate(decimal InvoiceNumber, decimal[] ArtVchNumbers, decimal[] ArtVchValues, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] HASH) {
            object[] results = this.Invoke("Validate", new object[] {
                        InvoiceNumber,
                        ArtVchNumbers,
                        ArtVchValues,
                        HASH});
            return ((string)(results[0]));
        }
    }
    
    /// <remarks/>
    public partial class ValidateCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal ValidateCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public string Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[0]));
            }
        }
    }
}
