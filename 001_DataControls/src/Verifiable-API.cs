/*
 * Saves a subclass as XML, signs the XML bytes with RSA over an MD5 hash, and writes the 128-byte
 * signature followed by the XML into a GZip stream. ToString turns that blob into base64 split
 * into 54-character lines. Loading runs the same steps in reverse: decode the base64, decompress,
 * take the first 128 bytes as the signature, check it against the rest with the key held by a
 * fresh T, and only then deserialize. A failed check sets the static LastError and returns null.
 */
using System;
using System.Xml.Serialization;
using System.Security.Cryptography;

namespace DataControls
{
  public abstract class Verifiable
  {
    public static string LastError;

    public byte[] ToBinary()
    {
      using (var finalStream = new System.IO.MemoryStream())
      {
        using (var zStream = new System.IO.Compression.GZipStream(finalStream, System.IO.Compression.CompressionMode.Compress))
        using (var minStream = new System.IO.MemoryStream())
        {
          XmlSerializer serializer = new XmlSerializer(this.GetType());
          serializer.Serialize(minStream, this);
          minStream.Position = 0;

          var signature = RSA.SignData(minStream.ToArray(), MD5.Create());

          // Writes a fixed 128 bytes, and FromBinary reads back exactly that many before the XML
          // starts.
          zStream.Write(signature, 0, 128);

          minStream.WriteTo(zStream);
        }
        return finalStream.ToArray();
      }
    }

    static protected T FromBinary<T>(byte[] blob) where T : Verifiable, new()
    {
      // This instance exists only to supply its RSA key for the check; the deserialized object
      // replaces it.
      T fromFile = new T();

      var finalStream = new System.IO.MemoryStream(blob);
      var zStream = new System.IO.Compression.GZipStream(finalStream, System.IO.Compression.CompressionMode.Decompress);

      byte[] signature = new byte[128];
      zStream.Read(signature, 0, 128);

      var minStream = new System.IO.MemoryStream();
      byte[] chunk = new byte[65536];
      int read;

      // Copies the decompressed XML in 64 KB pieces and stops after the first read that returns
      // less than a full piece.
      do
      {
        read = zStream.Read(chunk, 0, chunk.Length);
        minStream.Write(chunk, 0, read);

      }
      while (read >= chunk.Length);

      chunk = minStream.ToArray();

      if (!fromFile.RSA.VerifyData(chunk, MD5.Create(), signature))
      {
        LastError = "Certificate is not authentic";
        return default(T);
      }

      // Rewinds the stream so the deserializer reads from the start of the XML that was just
      // checked.
      minStream.Position = 0;

      var serializer = new XmlSerializer(typeof(T));
      fromFile = serializer.Deserialize(minStream) as T;

      return fromFile;
    }

    public void ImportRSA(string base64string)
    {
      RSA.ImportCspBlob(Convert.FromBase64String(base64string));
    }

    public override string ToString()
    {
      var encodedBinary = ToBinary();
      return Chop(Convert.ToBase64String(encodedBinary), 54);
    }

    protected static T FromString<T>(string base64data) where T : Verifiable, new()
    {
      var blob = Convert.FromBase64String(base64data);
      return FromBinary<T>(blob);
    }

    private RSACryptoServiceProvider RSA = new RSACryptoServiceProvider();
    protected Verifiable() { }

    /// <summary>
    /// Example with a 120-character source and lineLength 54: two lines of 54 characters, each
    /// ending in CRLF, then the last 12 characters with no line break. Convert.FromBase64String
    /// ignores these breaks when reading.
    /// </summary>
    static private string Chop(string source, int lineLength)
    {
      var builder = new System.Text.StringBuilder();
      for (int i = 0; i < source.Length; i += lineLength)
      {
        if (source.Length > i + lineLength)
          builder.AppendFormat("{0}\r\n", source.Substring(i, lineLength));
        else
          builder.Append(source.Substring(i));
      }
      return builder.ToString();
    }
  }

  public class DRABETROCoreLicence : Verifiable
  {
    /// <summary>
    /// XmlSerializer also calls this constructor when it deserializes, so loaded licences get the
    /// same key; any IssueDate attribute in the XML overwrites the current time.
    /// </summary>
    public DRABETROCoreLicence()
    {
      this.ImportRSA(reassurance());
      this.IssueDate = DateTime.Now;
    }

    public static DRABETROCoreLicence FromString(string base64data)
    {
      return Verifiable.FromString<DRABETROCoreLicence>(base64data);
    }

    [XmlAttribute]
    public Guid LicenceID { get; set; }

    [XmlAttribute]
    public Guid OrganisationID { get; set; }

    [XmlAttribute]
    public string Organisation { get; set; }

    [XmlAttribute]
    public string Site { get; set; }

    [XmlAttribute]
    public string Product { get; set; }

    [XmlAttribute]
    public string Edition { get; set; }

    [XmlAttribute]
    public int FullUsers { get; set; }

    [XmlAttribute]
    public int ReadOnlyUsers { get; set; }

    [XmlAttribute]
    public DateTime IssueDate { get; set; }

    [XmlAttribute]
    public DateTime ExpiryDate { get; set; }

    /// <summary>
    /// Returns true for any ExpiryDate below MaxValue, including the default MinValue of a new
    /// licence. Setting it to false moves ExpiryDate to MaxValue; setting it to true changes
    /// nothing.
    /// </summary>
    [XmlIgnore]
    public bool Expires
    {
      get
      {
        return this.ExpiryDate < DateTime.MaxValue ? true : false;
      }
      set
      {
        if (!value)
          ExpiryDate = DateTime.MaxValue;
      }
    }

    private static string reassurance()
    {
      return
@"
BgIAAACkAABSU0ExAAQAAAEAAQAl5BXruMojSwK0QZPRjCqR5kwqQVbnP3fcu9QBfU4
YC2a3QEUIKeB25aNCLpRQLF7txhI48U0YqKTbndKXHRZdwqh0A0MYdEr92GSbMP3GK3
kwYHCW6XEFXg9CNZp2v9G5+fDqY2Qm+A/hcxBbEs9AThJh/3zAaf9ZjN49Cfouow==";
    }
  }
}
