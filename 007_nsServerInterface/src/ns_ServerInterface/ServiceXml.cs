/*
 * Holds an XML string plus an optional table, object and extra types, and deserializes the string
 * with XmlSerializer. Both get_object forms build a serializer for the requested type, add
 * m_extraTypes when they are set, and read through the shared reader settings.
 */
using System;
using System.Reflection.Emit;
using System.Data;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace ns_ServerInterface
{
    public class    ServiceXml
    {
        public T    get_object<T>() where T : new()
        {
            // With no XML, this returns default(T) when that is non-null, as for most value types,
            // and otherwise a new T() instance; the Type overload returns null in the same case.
            if ( m_String.is_null_or_empty() ) 
                return default( T ) != null ? default( T ) : new T();
            
            using ( StringReader reader = new StringReader( m_String ) )
            using ( XmlReader xmlReader = XmlReader.Create( reader, reader_settings() ) )
            {
                XmlSerializer   serializer;

                if ( m_extraTypes == null )
                    serializer = new XmlSerializer( typeof( T ) );
                else
                    serializer = new XmlSerializer( typeof( T ), m_extraTypes );

                return ( T ) serializer.Deserialize( xmlReader );
            }
        }

        public object   get_object( Type t )
        {
            if ( m_String.is_null_or_empty() )
                return null;

            using ( StringReader reader = new StringReader( m_String ) )
            using ( XmlReader xmlReader = XmlReader.Create( reader, reader_settings() ) )
            {
                XmlSerializer   serializer;

                if ( m_extraTypes == null )
                    serializer = new XmlSerializer( t );
                else
                    serializer = new XmlSerializer( t, m_extraTypes );

                return serializer.Deserialize( xmlReader );
            }
        }

        /// <summary>
        /// DTD content is skipped rather than processed, and no resolver is set, so no external
        /// resources are resolved while reading.
        /// </summary>
        private static XmlReaderSettings    reader_settings()
        {
            XmlReaderSettings   settings = new XmlReaderSettings();

            settings.DtdProcessing = DtdProcessing.Ignore;
            settings.XmlResolver = null;

            return settings;
        }
        
        public DataTable    m_table = null;
        public object       m_Object = null;
        public Type[]       m_extraTypes = null;
        public string       m_String = null;
    }

}
