/*
 * Saves objects of any type as XML files and reads them back with XmlSerializer, using UTF-8
 * throughout. SaveToXML serializes into a memory stream, turns the bytes into a string, logs it
 * and writes it over the file. LoadFromXML reads the whole file into a string, logs it and
 * deserializes it as T.
 */
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;
using com.next.utils;
namespace com.seldelix.games.shared.puzzle
{
    public class SerializationHelper
    {

        private string UTF8ByteArrayToString(byte[] characters)
        {

            UTF8Encoding encoding = new UTF8Encoding();
            string constructedString = encoding.GetString(characters);
            return (constructedString);

        }

        private byte[] StringToUTF8ByteArray(string pXmlString)
        {

            UTF8Encoding encoding = new UTF8Encoding();
            byte[] byteArray = encoding.GetBytes(pXmlString);
            return byteArray;

        }

        /// <summary>
        /// The serializer is built for T rather than for pObject's runtime type, so T must describe
        /// the members to write and pObject must be a T.
        /// </summary>
        private string SerializeObject<T>(object pObject)
        {
            string XmlizedString = null;
            MemoryStream memoryStream = new MemoryStream();
            XmlSerializer xs = new XmlSerializer(typeof(T));
            XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream, Encoding.UTF8);
            xs.Serialize(xmlTextWriter, pObject);
            memoryStream = (MemoryStream)xmlTextWriter.BaseStream;
            XmlizedString = UTF8ByteArrayToString(memoryStream.ToArray());
            return XmlizedString;
        }

        private T DeserializeObject<T>(string pXmlizedString)
        {
            XmlSerializer xs = new XmlSerializer(typeof(T));
            MemoryStream memoryStream = new MemoryStream(StringToUTF8ByteArray(pXmlizedString));
            // XmlSerializer.Deserialize throws InvalidOperationException when the text is not
            // valid XML for T.
            return (T)xs.Deserialize(memoryStream);
        }

        public void SaveToXML<T>(string filepath, T data)
        {
            string data1 = this.SerializeObject<T>(data);
            TBLog.LogInfo("Data saved:" + data1);

            StreamWriter writer;
            FileInfo t = new FileInfo(filepath);
            // Either branch ends with a new empty file, so old content never mixes with the new
            // XML.
            if (!t.Exists)
            {
                writer = t.CreateText();
            }
            else
            {
                t.Delete();
                writer = t.CreateText();
            }
            writer.Write(data1);
            writer.Close();
        }

        public T LoadFromXML<T>(string filepath)
        {
            string data;
            // The save file lies in persistentDataPath and is read on the main thread, where
            // FileReadStream (served by FileStreamHelper for other threads) gives nothing.
            IOFileReadStream reader = new IOFileReadStream(filepath);
            StreamReader textReader = new StreamReader(reader);
            // Reads the whole file at once; the full text is logged before it is deserialized.
            string data2 = textReader.ReadToEnd();
            textReader.Close();

            data = data2;
            TBLog.LogInfo("Data loaded:" + data);
            return this.DeserializeObject<T>(data);
        }
    }
}
