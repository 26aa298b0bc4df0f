/*
 * Saves a model to an indented XML file, reads one back from a file, and deep-copies one by a
 * round trip through memory. Each call uses a DataContractSerializer built for typeof(T). The
 * serializer field is replaced on every call, so nothing carries over from one call to the next.
 * Errors reach the caller.
 */
using CMIOManager;
using System;
using System.IO;
using System.Windows;

using System.Runtime.Serialization;
using System.Xml;

namespace CMIOApp.Services
{
    class DataContractSerializationService : ISerializerService
    {

        private DataContractSerializer ser;

        public void Save<T>(string path, T model)
        {
            try
            {
                ser = new DataContractSerializer(typeof(T));
                var settings = new XmlWriterSettings() { Indent = true };
                using (XmlWriter writer = XmlWriter.Create(path, settings))
                {
                    ser.WriteObject(writer, model);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public T Load<T>(string path)
        {
            try
            {
                ser = new DataContractSerializer(typeof(T));
                // FileMode.Open throws when the file does not exist.
                using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
                {
                    return (T)ser.ReadObject(fs);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        public T Clone<T>(T model)
        {
            try
            {
                ser = new DataContractSerializer(typeof(T));
                using (MemoryStream s = new MemoryStream())
                {
                    ser.WriteObject(s, model);
                    s.Position = 0;
                    // Rewinding is needed because ReadObject reads from the current position, and
                    // WriteObject left it at the end.
                    return (T)ser.ReadObject(s);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }
    }

}
