/*
 * Keeps one process-wide settings object per type T, loaded from an XML file on first use and
 * saved back on request, along with helpers for editing a copy and for one-off XML load and save.
 * _Persist<T>'s static constructor picks the path, deserializes or falls back to a new T, then
 * calls on_new_object. PersistEdit<T> lets callers edit a copy and write it back into the shared
 * instance. XmlArray and XmlArrayTypes collect the class types of stored objects.
 */
namespace ns_Persist
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Reflection;
    using System.Runtime.Serialization;
    using System.Runtime.Serialization.Formatters.Binary;
    using System.Xml.Serialization;

    // ===================================================================================================================
    // new object

    public interface IPersist
    {
        /// <summary>
        /// Called on a freshly constructed T before loading, so it must not depend on loaded data;
        /// returning null selects the default name.
        /// </summary>
        string get_file();

        void on_new_object();
    }

    // ===================================================================================================================
    // utilities

    [Serializable]
    public class _Persist<T> where T : IPersist, new()
    {
        /// <summary>
        /// Besides the debug line it does nothing itself; calling any static member runs the static
        /// constructor, so this forces the load at a chosen moment.
        /// </summary>
        public static void initialize()
        {
            UTIL.DEBUG("PERSIST - INITIALIZE");
        }

        static _Persist()
        {
            persist = new T();
            error = false;
            m_strFile = UTIL.AppName + "." + typeof(T).Name;
            bool bAddPath = true;
            // A returned name containing a backslash is used as a full path; otherwise the app
            // directory is prefixed. ".xml" is appended on every read and write.
            string strGetFile = persist.get_file();
            if (strGetFile != null)
            {
                m_strFile = strGetFile;
                if (m_strFile.Contains("\\"))
                {
                    bAddPath = false;
                }
            }

            if (bAddPath)
            {
                m_strFile = m_strFile.Insert(0, UTIL.AppDirectory);
            }

            try
            {
                // Any failure, including a missing file on first run, keeps the new T and sets
                // error, so callers can tell defaults from loaded data.
                persist = deserialize();
            }
            catch (Exception)
            {
                error = true;
            }

            persist.on_new_object();
        }

        public static void save()
        {
            serialize(persist);
        }

        private static void serialize(object o)
        {
            using (StreamWriter sw = new StreamWriter(m_strFile + ".xml", false))
            {
                XmlSerializer xmlSerializer = new XmlSerializer(o.GetType());
                xmlSerializer.Serialize(sw, o);
            }
        }

        private static T deserialize()
        {
            using (StreamReader sr = new StreamReader(m_strFile + ".xml"))
            {
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));
                return (T)xmlSerializer.Deserialize(sr);
            }
        }

        public static T persist;
        public static bool error;
        private static string m_strFile;

        /// <summary>
        /// MemberwiseClone is shallow, so reference fields stay shared with the original; the cast
        /// succeeds only when this object is itself a T.
        /// </summary>
        public T get_clone()
        {
            return (T)MemberwiseClone();
        }
    }

    [Serializable]
    public class PersistEdit<T> : _Persist<T> where T : IPersist, new()
    {
        /// <summary>
        /// Static, so each T has one pending copy shared by every PersistEdit&lt;T&gt; instance.
        /// </summary>
        private static T persist_copy = default(T);

        public T get_copy_clone()
        {
            persist_copy = get_clone();
            return persist_copy;
        }

        public void set_copy_clone()
        {
            // Needs get_copy_clone first: while persist_copy is still null, the as-cast yields
            // null and the call throws.
            persist = (persist_copy as _Persist<T>).get_clone();
            persist.on_new_object();
        }

        /// <summary>
        /// A deep copy made by a binary round trip, so edits to the result leave persist untouched
        /// until set_copy. T and everything it references must be marked Serializable.
        /// </summary>
        public static T get_copy()
        {
            using (var ms = new MemoryStream())
            {
                var formatter = new BinaryFormatter();
                formatter.Serialize(ms, persist);
                ms.Position = 0;
                persist_copy = (T)formatter.Deserialize(ms);
                return persist_copy;
            }
        }

        /// <summary>
        /// Commits the copy from get_copy by copying it deeply into persist, then reruns
        /// on_new_object.
        /// </summary>
        public static void set_copy()
        {
            using (var ms = new MemoryStream())
            {
                var formatter = new BinaryFormatter();
                formatter.Serialize(ms, persist_copy);
                ms.Position = 0;
                persist = (T)formatter.Deserialize(ms);
            }

            persist.on_new_object();
        }
    }

    internal sealed class DeserializationBinder : SerializationBinder
    {
        private string m_strAssembly;

        public DeserializationBinder(string strAssembly)
        {
            m_strAssembly = strAssembly;
        }

        /// <summary>
        /// Ignores assemblyName and resolves every type from the assembly at the stored path,
        /// loading it on each call.
        /// </summary>
        public override Type BindToType(string assemblyName, string typeName)
        {
            Assembly assembly = Assembly.LoadFrom(m_strAssembly);
            return assembly.GetType(typeName);
        }
    }

    public static class Persist
    {
        public static T load<T>(string strFileName) where T : new()
        {
            try
            {
                using (StreamReader sr = new StreamReader(strFileName + ".xml"))
                {
                    XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));
                    return (T)xmlSerializer.Deserialize(sr);
                }
            }
            catch (Exception)
            {
                // For a reference type default(T) is null, so a new T is returned; for a value
                // type the default is returned. A missing file and bad XML both end here.
                return default(T) != null ? default(T) : new T();
            }
        }

        public static void save(object o, string strFileName)
        {
            using (StreamWriter sw = new StreamWriter(strFileName + ".xml", false))
            {
                XmlSerializer xmlSerializer = new XmlSerializer(o.GetType());
                xmlSerializer.Serialize(sw, o);
            }
        }
    }

    public interface IXmlArray
    {
        Type[] extraTypes();
    }

    public class XmlArray : IXmlArray
    {
        /// <summary>
        /// Private, so XmlSerializer skips it and writes only m_aObjects, under the element name
        /// XmlArray. add rebuilds this list from the array each time, so the array holds the real
        /// state.
        /// </summary>
        private ArrayList m_list = new ArrayList();
        [XmlArray(ElementName = "XmlArray")]
        public object[] m_aObjects;

        public void add(object o)
        {
            m_list = new ArrayList(m_aObjects ?? new object[0]);
            m_list.Add(o);
            m_aObjects = m_list.ToArray();
        }

        /// <summary>
        /// Gives the runtime type of each class element, one entry per element even when types
        /// repeat. This is the form XmlSerializer accepts as extra types for elements declared as
        /// object.
        /// </summary>
        public Type[] extraTypes()
        {
            List<Type> types = new List<Type>();
            foreach (var o in m_aObjects ?? new object[0])
            {
                if (o.GetType().IsClass)
                {
                    types.Add(o.GetType());
                }
            }

            return types.ToArray();
        }
    }

    public class XmlArrayTypes
    {
        private List<Type> m_list = new List<Type>();

        /// <summary>
        /// Value types are dropped; only class types are kept.
        /// </summary>
        public void add(Type type)
        {
            if (type.IsClass)
            {
                m_list.Add(type);
            }
        }

        public Type[] extraTypes()
        {
            return m_list.ToArray();
        }
    }
}
