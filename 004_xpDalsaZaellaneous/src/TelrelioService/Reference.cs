namespace xp_DalsaZaellaneous.TelrelioService {
    using System.Xml.Serialization;
    using System.Web.Services.Protocols;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.34209")]
    public delegate void ValidateCompletedEventHandler(object sender, ValidateCompletedEventArgs e);
}
