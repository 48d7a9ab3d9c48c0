/*
 * Holds a folder path for a property grid together with a default flag. While the flag is on, the
 * folder comes from m_strFolderDefault and the folder row is read-only. Instances convert
 * implicitly to their folder string, and the grid shows <default> while the flag is on.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using ns_Property;

namespace ns_PropertyCustom {
    [Serializable]
    public class FolderDefaultEdit<T> {
        string m_strFolder;

        protected string m_strFolderDefault;

        [Editor(typeof(ns_Property.FolderEditor), typeof(System.Drawing.Design.UITypeEditor)), Description("Locatia"), RefreshProperties(RefreshProperties.All), ReadOnly(true)]
        public string folder {
            get {
                return m_strFolder;
            }
            set {
                m_strFolder = m_bDefault ? m_strFolderDefault : value;

                // Always ends the path with a backslash, so C:\Data becomes C:\Data\; the value
                // must not be empty.
                if (m_strFolder[m_strFolder.Length - 1] != '\\')
                    m_strFolder += '\\';
            }
        }

        public static implicit operator string(FolderDefaultEdit<T> folderDefaultEdit) {
            return folderDefaultEdit.folder;
        }

        bool m_bDefault = true;

        [Editor(typeof(ns_Property.BoolEditor), typeof(System.Drawing.Design.UITypeEditor)), 
         TypeConverter(typeof(ns_Property.BoolConverter)), 
         Description("Implicit este folderul aplicatiei"), RefreshProperties(RefreshProperties.All), 
         DisplayName("default")]
        public bool folder_default {
            get {
                return m_bDefault;
            }
            set {
                m_bDefault = value;

                if (m_bDefault)
                    m_strFolder = m_strFolderDefault;

                // The change lands on the attribute that the type descriptor holds for the type,
                // so it applies to every instance at once.
                Property.set_read_only<FolderDefaultEdit<T>>("folder", m_bDefault);
            }
        }

        public override string ToString() {
            return folder_default ? "<default>" : folder;
        }
    }
}
