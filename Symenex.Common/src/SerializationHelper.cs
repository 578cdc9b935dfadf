/*
 * Converts DataContract types to and from XML or JSON text and files. Serialize and Deserialize
 * work through a MemoryStream with DataContractSerializer or DataContractJsonSerializer, and in
 * JSON mode both sides use the same settings so their output round-trips. The file methods wrap
 * these two with UTF-8 file I/O. Failures turn into an empty string or null, except in
 * SerializeToFile, which turns an empty result into an exception.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Xml;

namespace Symenex.Common {

  public static class SerializationHelper {

    //-----------------------------------------------------------------------------------------------

    public static string Serialize<T>(T source, bool json = false, bool pretty = false) where T : class { // must have the DataContractAttribute
      // An empty string is the result both for a null source and for any serialization error.
      string ret = string.Empty;
      if (source != null) {
        try {
          using (MemoryStream cache = new MemoryStream()) {
            XmlWriterSettings settings = null;
            XmlObjectSerializer serializer;
            if (json) {
              DataContractJsonSerializerSettings serializerSettings = new DataContractJsonSerializerSettings();
              // No "__type" hints are written, and a dictionary is written as a plain
              // {"key":value} object instead of a list of Key/Value pairs.
              serializerSettings.EmitTypeInformation = EmitTypeInformation.Never;
              serializerSettings.UseSimpleDictionaryFormat = true;
              serializer = new DataContractJsonSerializer(typeof(T), serializerSettings);
            } else {
              // The pretty flag only affects XML, which it indents with tabs and CRLF line breaks;
              // JSON output is always compact.
              if (pretty)
                settings = new XmlWriterSettings { Encoding = Encoding.UTF8, Indent = true, IndentChars = "\t", NewLineChars = "\r\n", NewLineHandling = NewLineHandling.Replace };
              serializer = new DataContractSerializer(typeof(T));
            }
            if (settings == null)
              serializer.WriteObject(cache, source);
            else {
              // The XmlWriter must be disposed before the cache is read so that its buffered
              // output reaches the stream. CloseOutput defaults to false, so the stream stays
              // open.
              using (XmlWriter writer = XmlWriter.Create(cache, settings))
                serializer.WriteObject(writer, source);
            }
            cache.Flush();
            // Rewinds the stream before reading. The StreamReader detects the UTF-8 byte order
            // mark, so the mark does not appear in the returned string.
            cache.Position = 0L;
            using (StreamReader reader = new StreamReader(cache))
              ret = reader.ReadToEnd();
          }
        } catch (Exception) {
          // ignored
        }
      }
      return ret;
    }

    public static void SerializeToFile<T>(string pathAndFileName, T source, bool json = false, bool pretty = false) where T : class { // must have the DataContractAttribute
      // A null source skips the check below and writes an empty file.
      string contents = Serialize(source, json, pretty);
      // Write errors are not caught here, and a failed serialization leaves the file untouched.
      if (source != null && contents.Length == 0)
        throw new SerializationException("The object could not be serialized.");
      File.WriteAllText(pathAndFileName, contents, Encoding.UTF8);
    }

    public static T Deserialize<T>(string source, bool json = false) where T : class { // must have the DataContractAttribute
      T result = null;
      // Null or empty text returns null without parsing. Malformed text, or an object that is not
      // a T, also returns null.
      if (!string.IsNullOrEmpty(source)) {
        try {
          using (MemoryStream cache = new MemoryStream()) {
            // The text is written as UTF-8 and rewound so the serializer reads from the start. The
            // reader stays inside this using block because disposing the StreamWriter also closes
            // the MemoryStream.
            using (StreamWriter writer = new StreamWriter(cache, Encoding.UTF8)) {
              writer.Write(source);
              writer.Flush();
              cache.Position = 0L;
              if (json) {
                DataContractJsonSerializerSettings serializerSettings = new DataContractJsonSerializerSettings();
                serializerSettings.EmitTypeInformation = EmitTypeInformation.Never;
                serializerSettings.UseSimpleDictionaryFormat = true;
                result = new DataContractJsonSerializer(typeof(T), serializerSettings).ReadObject(cache) as T;
              } else
                result = new DataContractSerializer(typeof(T)).ReadObject(cache) as T;
            }
          }
        } catch (Exception) {
          // ignored
        }
      }
      return result;
    }

    public static T DeserializeFromFile<T>(string pathAndFileName, bool json = false) where T : class { // must have the DataContractAttribute
      T result = null;
      // A missing file gives null. Read errors from File.ReadAllText are not caught here.
      if (File.Exists(pathAndFileName))
        result = Deserialize<T>(File.ReadAllText(pathAndFileName, Encoding.UTF8), json);
      return result;
    }

    //-----------------------------------------------------------------------------------------------

  }

}
