/*
 * Gives the text form of an ASN.1 string type.
 */
namespace Org.BouncyCastle.Asn1
{
    public interface IAsn1String
    {
        string GetString();
    }
}
