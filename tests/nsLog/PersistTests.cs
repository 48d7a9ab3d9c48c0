/*
 * Tests the persistence helpers on files in a temporary folder: _Persist<T> creating, loading and
 * saving its object of T, PersistEdit<T> restoring a copy, Persist.load falling back to a new
 * object, and XmlArray naming its class types for XmlSerializer. The statics of _Persist<T> are
 * separate for each T, so each test uses its own IPersist class with its own file. The order of
 * steps within a test decides whether the object is created or loaded.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using ns_Persist;
using Xunit;

namespace Tests.nsLog
{
    public class PersistTests
    {
        /// <summary>
        /// Created once for the class, so every test shares one folder.
        /// </summary>
        static readonly string m_strFolder = Directory.CreateDirectory( Path.Combine( Path.GetTempPath(), "persist_" + Guid.NewGuid().ToString( "N" ) ) ).FullName;

        // a name with a backslash is taken as it is, without the application's folder in front
        static string file( string strName ) { return m_strFolder + "\\" + strName; }
        static string real_file( string strName ) { return Path.Combine( m_strFolder, strName ); }

        /// <summary>
        /// Created, Loaded and Edited each name a different file, which keeps the tests apart.
        /// </summary>
        [Serializable]
        public class Created : IPersist
        {
            public string m_strName = "default";
            public int m_nNew;
            public string get_file() { return file( "created" ); }
            /// <summary>
            /// Counts how often a new object is made; the test expects exactly one.
            /// </summary>
            public void on_new_object() { m_nNew++; }
        }

        [Serializable]
        public class Loaded : IPersist
        {
            public string m_strName = "default";
            public string get_file() { return file( "loaded" ); }
            public void on_new_object() { }
        }

        [Serializable]
        public class Edited : IPersist
        {
            public string m_strName = "default";
            public string get_file() { return file( "edited" ); }
            public void on_new_object() { }
        }

        public class Item { public string m_str; }

        [Fact]
        public void Persist_creates_its_object_when_the_file_is_missing_and_saves_it()
        {
            // No file exists yet, so the first use creates the object, sets error and calls
            // on_new_object once.
            Created created = _Persist<Created>.persist;

            Assert.True( _Persist<Created>.error );
            Assert.Equal( "default", created.m_strName );
            Assert.Equal( 1, created.m_nNew );
            created.m_strName = "saved";
            _Persist<Created>.save();

            // save writes get_file's name with .xml appended.
            Assert.True( File.Exists( real_file( "created.xml" ) ) );
            Assert.Equal( "saved", Persist.load<Created>( real_file( "created" ) ).m_strName );
        }

        [Fact]
        public void Persist_loads_an_existing_file()
        {
            // The file is written before the first use of _Persist<Loaded>, so that use loads it
            // and error stays false.
            Persist.save( new Loaded { m_strName = "from file" }, real_file( "loaded" ) );

            Assert.Equal( "from file", _Persist<Loaded>.persist.m_strName );
            Assert.False( _Persist<Loaded>.error );
        }

        [Fact]
        public void PersistEdit_restores_the_copy()
        {
            _Persist<Edited>.persist.m_strName = "before";

            // get_copy keeps a copy, and set_copy brings back its values in an object other than
            // the one get_copy returned.
            Edited copy = PersistEdit<Edited>.get_copy();
            _Persist<Edited>.persist.m_strName = "changed";
            PersistEdit<Edited>.set_copy();

            Assert.Equal( "before", _Persist<Edited>.persist.m_strName );
            Assert.NotSame( copy, _Persist<Edited>.persist );
        }

        [Fact]
        public void Persist_load_of_a_missing_or_broken_file_gives_a_new_object()
        {
            // The broken file holds unfinished XML.
            File.WriteAllText( real_file( "broken.xml" ), "<not" );

            Assert.Equal( "default", Persist.load<Loaded>( real_file( "missing" ) ).m_strName );
            Assert.Equal( "default", Persist.load<Loaded>( real_file( "broken" ) ).m_strName );
        }

        [Fact]
        public void XmlArray_names_the_class_types_it_holds_for_the_serializer()
        {
            XmlArray array = new XmlArray();
            array.add( new Item { m_str = "one" } );
            // A boxed int sits beside the class instance.
            array.add( 5 );
            XmlArrayTypes types = new XmlArrayTypes();
            types.add( typeof( int ) );
            types.add( typeof( Item ) );

            StringWriter writer = new StringWriter();
            new XmlSerializer( typeof( XmlArray ), array.extraTypes() ).Serialize( writer, array );
            XmlArray read = (XmlArray)new XmlSerializer( typeof( XmlArray ), types.extraTypes() ).Deserialize( new StringReader( writer.ToString() ) );

            // Only class types are listed: int is left out even when it is added to XmlArrayTypes.
            Assert.Equal( new[] { typeof( Item ) }, array.extraTypes() );
            Assert.Equal( new[] { typeof( Item ) }, types.extraTypes() );
            Assert.Equal( "one", ( (Item)read.m_aObjects[0] ).m_str );
            Assert.Equal( 5, read.m_aObjects[1] );
            // add appends after the items that were read.
            read.add( 6 );
            Assert.Equal( new object[] { 5, 6 }, new[] { read.m_aObjects[1], read.m_aObjects[2] } );
        }
    }
}
