/*
 * Holds the fields of one work item and converts it to and from encrypted XML text. Writing builds
 * an indented XML element with one child per field and encrypts the text with CipherUtil, using
 * the MD5 hash of a key file's bytes as the key. Reading hashes a key file, decrypts, and picks
 * each field out by element name. The parameterless entry points both use the running executable
 * as the key file, so a text written with one file needs a file with the same bytes to be read.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Xml;
using ResourceStrings;
using SecureStorage;
namespace App.Records
{
  internal class MediaRecord
  {
    internal string Label;
    internal string LocalAddress;
    internal string StatusText;
    internal string Result;
    internal string WorkName;
    internal long Length;
    internal DateTime Timestamp;
    internal string OutputPath;
    internal string RemoteAddress;
    internal string HostAddress;
    [MethodImpl( MethodImplOptions.NoInlining )]
    internal string ToXmlString()
    {
      // Keys with the executable's hash, whereas ToXmlForFile keys with whatever file the caller
      // names.
      return SerializeRecord( this );
    }
    [MethodImpl( MethodImplOptions.NoInlining )]
    internal string ToXmlForFile( string keyFilePath )
    {
      return WriteRecordXml( this, keyFilePath );
    }
    [MethodImpl( MethodImplOptions.NoInlining )]
    internal static string SerializeRecord( object record )
    {
      return WriteRecordXml( record, Application.ExecutablePath );
    }
    [MethodImpl( MethodImplOptions.NoInlining )]
    [Obfuscation( Exclude = false, Feature = "stringencryption" )]
    internal static string WriteRecordXml( object record, object keyFilePath )
    {
      MediaRecord item = (MediaRecord)record;
      StringWriter text = new StringWriter();
      XmlTextWriter writer = new XmlTextWriter( text );
      writer.Formatting = Formatting.Indented;
      writer.WriteStartElement( StringTable.GetString( 88464 ) );
      // Only Label is replaced by an empty string when null; the other string fields are passed to
      // the writer as they are.
      writer.WriteElementString( StringTable.GetString( 91490 ), item.Label == null ? string.Empty : item.Label );
      writer.WriteElementString( StringTable.GetString( 14200 ), item.LocalAddress );
      writer.WriteElementString( StringTable.GetString( 91514 ), item.StatusText );
      writer.WriteElementString( StringTable.GetString( 89538 ), item.Result );
      writer.WriteElementString( StringTable.GetString( 48854 ), item.WorkName );
      // XmlConvert is used so these values parse back with ToInt64 and ToDateTime in
      // ParseRecordXml; RoundtripKind keeps the DateTimeKind, so a UTC time stays UTC after
      // reading.
      writer.WriteElementString( StringTable.GetString( 91536 ), XmlConvert.ToString( item.Length ) );
      writer.WriteElementString( StringTable.GetString( 91564 ), XmlConvert.ToString( item.Timestamp, XmlDateTimeSerializationMode.RoundtripKind ) );
      writer.WriteElementString( StringTable.GetString( 91588 ), item.OutputPath );
      writer.WriteElementString( StringTable.GetString( 91608 ), item.RemoteAddress );
      writer.WriteElementString( StringTable.GetString( 91622 ), item.HostAddress );
      writer.WriteEndElement();
      // Closing flushes the writer, so the StringWriter holds the complete XML before it is read
      // out.
      writer.Close();
      string xml = text.ToString();
      byte[] key;
      // FileShare.ReadWrite lets the file be hashed while other handles hold it open, such as the
      // executable that is running.
      using ( FileStream stream = new FileStream( (string)keyFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite ) )
      {
        using ( HashAlgorithm hash = MD5.Create() )
        {
          // The 16-byte digest of the whole file content is the key, so any change to the file's
          // bytes gives a different key.
          key = hash.ComputeHash( stream );
        }
      }
      xml = CipherUtil.EncryptString( xml, key );
      return xml;
    }
    [MethodImpl( MethodImplOptions.NoInlining )]
    internal static MediaRecord ReadRecord( object encrypted )
    {
      return ParseRecordXml( encrypted, Application.ExecutablePath );
    }
    [MethodImpl( MethodImplOptions.NoInlining )]
    [Obfuscation( Exclude = false, Feature = "stringencryption" )]
    internal static MediaRecord ParseRecordXml( object encrypted, object keyFilePath )
    {
      byte[] key;
      using ( FileStream stream = new FileStream( (string)keyFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite ) )
      {
        using ( HashAlgorithm hash = MD5.Create() )
        {
          key = hash.ComputeHash( stream );
        }
      }
      // Decryption must use the key from a file with the same bytes as the one used when writing;
      // LoadXml throws if the result is not well-formed XML.
      string xml = CipherUtil.DecryptString( encrypted, key );
      XmlDocument document = new XmlDocument();
      document.LoadXml( xml );
      MediaRecord record = new MediaRecord();
      // Lookup is by element name, so the order here need not match the write order; a missing
      // element makes the indexer return null and InnerText throw.
      record.Label = document.GetElementsByTagName( StringTable.GetString( 91490 ) )[0].InnerText;
      record.LocalAddress = document.GetElementsByTagName( StringTable.GetString( 14200 ) )[0].InnerText;
      record.StatusText = document.GetElementsByTagName( StringTable.GetString( 91514 ) )[0].InnerText;
      record.Result = document.GetElementsByTagName( StringTable.GetString( 89538 ) )[0].InnerText;
      record.OutputPath = document.GetElementsByTagName( StringTable.GetString( 91588 ) )[0].InnerText;
      record.WorkName = document.GetElementsByTagName( StringTable.GetString( 48854 ) )[0].InnerText;
      record.Length = XmlConvert.ToInt64( document.GetElementsByTagName( StringTable.GetString( 91536 ) )[0].InnerText );
      record.Timestamp = XmlConvert.ToDateTime( document.GetElementsByTagName( StringTable.GetString( 91564 ) )[0].InnerText, XmlDateTimeSerializationMode.RoundtripKind );
      record.RemoteAddress = document.GetElementsByTagName( StringTable.GetString( 91608 ) )[0].InnerText;
      record.HostAddress = document.GetElementsByTagName( StringTable.GetString( 91622 ) )[0].InnerText;
      return record;
    }
  }
}
