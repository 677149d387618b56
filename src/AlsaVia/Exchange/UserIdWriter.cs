/*
 * Serializes an ErrorPayload by choosing one child element from the exact runtime type of Data. An
 * ErrorContext becomes PrincipalName, an ErrorSource becomes SID, an ErrorCode becomes
 * PrimarySmtpAddress, and an ErrorDetail becomes SmtpAddress. Each child writer is fetched from
 * its registry when needed and kept in a field. There is no common base content here, unlike the
 * request writers.
 */
namespace AlsaVia.Exchange {
    using System.IO;
    using System.Xml;

    internal class UserIdWriter : ElementWriter<ErrorPayload> {
    private PrincipalNameWriter principalNameWriter;
    private SidWriter sidWriter;
    private PrimarySmtpAddressWriter primarySmtpAddressWriter;
    private SmtpAddressWriter smtpAddressWriter;
    // Constructor.
    public UserIdWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace) {
    }
    // Methods.
    public static UserIdWriter Create(string elementName, string xmlNamespace) {
    UserIdWriter instance = NamespacedObjectRegistry.FindObject<UserIdWriter>(xmlNamespace + "/" + elementName);
    if (instance == null) {
    instance = new UserIdWriter(elementName, xmlNamespace);
    NamespacedObjectRegistry.RegisterObject(instance);
    }
    return instance;
    }
    public override void WriteXml(XmlWriter writer, ErrorPayload value) {
    if (ElementName != null) {
    writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
    }
    // A null Data writes no child, which leaves an empty element, or no output at all when
    // ElementName is null. A Data of any other type, including a subclass of the four, also writes
    // no child. At most one branch matches because the four types differ.
    if (value.Data != null) {
    if (value.Data.GetType() == typeof(ErrorContext)) {
    principalNameWriter = PrincipalNameWriter.Create("PrincipalName", "http://schemas.microsoft.com/exchange/services/2006/types");
    principalNameWriter.WriteXml(writer, (ErrorContext) value.Data);
    }
    if (value.Data.GetType() == typeof(ErrorSource)) {
    sidWriter = SidWriter.Create("SID", "http://schemas.microsoft.com/exchange/services/2006/types");
    sidWriter.WriteXml(writer, (ErrorSource) value.Data);
    }
    if (value.Data.GetType() == typeof(ErrorCode)) {
    primarySmtpAddressWriter = PrimarySmtpAddressWriter.Create("PrimarySmtpAddress", "http://schemas.microsoft.com/exchange/services/2006/types");
    primarySmtpAddressWriter.WriteXml(writer, (ErrorCode) value.Data);
    }
    if (value.Data.GetType() == typeof(ErrorDetail)) {
    smtpAddressWriter = SmtpAddressWriter.Create("SmtpAddress", "http://schemas.microsoft.com/exchange/services/2006/types");
    smtpAddressWriter.WriteXml(writer, (ErrorDetail) value.Data);
    }
    }
    if (ElementName != null) {
    writer.WriteEndElement();
    }
    }
    }
}
