/*
 * Holds the user's preferences and saved login, stored as XML at FilePath. Read replaces the
 * caller's instance with the one deserialized from that file, and keeps the old instance when
 * reading fails. Save writes the current values back, creating the folder first. A non-empty
 * password is serialized only in its Base64, per-user DPAPI-protected form.
 */
using System;
using System.Xml.Serialization;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Ixraro
{
    [XmlRoot("IxraroSettings")]
    public class IxraroSettings
    {
        /// <summary>
        /// This field is not serialized, so Read must copy it back onto the deserialized object.
        /// </summary>
        [XmlIgnore]
        public string FilePath;
        
        private string username;
        private string password;
        private bool remember;
        private int refresh;
        private bool autorefresh;
        private bool picturerefresh;
        private bool firststart;

        [XmlElement("SavedUsername")]
        public string SavedUsername
       {
            get { return username; }
            set { username = value; }
        }

        /// <summary>
        /// Excluded from the XML; ProtectedPassword carries this value instead.
        /// </summary>
        [XmlIgnore]
        public string SavedPassword
        {
            get { return password; }
            set { password = value; }
        }

        // The password is written encrypted for the current user, never as plain text.
        [XmlElement("ProtectedPassword")]
        public string ProtectedPassword
        {
            // A null or empty password passes through unchanged and is not encrypted. Otherwise
            // the getter protects the UTF-8 bytes and Base64-encodes them, and the setter reverses
            // both steps.
            get { return String.IsNullOrEmpty(password) ? password : Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(password), null, DataProtectionScope.CurrentUser)); }
            set { password = String.IsNullOrEmpty(value) ? value : Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(value), null, DataProtectionScope.CurrentUser)); }
        }

        [XmlElement("RememberPassword")]
        public bool RememberPassword
        {
            get { return remember; }
            set { remember = value; }
        }

        [XmlElement("RefreshCount")]
        public int RefreshCount
        {
            get { return refresh; }
            set { refresh = value; }
        }

        [XmlElement("AutoRefresh")]
        public bool AutoRefresh
        {
            get { return autorefresh; }
            set { autorefresh = value; }
        }

        [XmlElement("PictureRefresh")]
        public bool PictureRefresh
        {
            get { return picturerefresh; }
            set { picturerefresh = value; }
        }

        [XmlElement("FirstStart")]
        public bool FirstStart
        {
            get { return firststart; }
            set { firststart = value; }
        }
        
        public IxraroSettings()
        {
            FilePath = null;
            DefaultInit();
        }

        public IxraroSettings(string filePath)
        {
            FilePath = filePath;
            DefaultInit();
        }

        public void DefaultInit()
        {
            // XmlSerializer runs the parameterless constructor when it deserializes, so FirstStart
            // stays true unless the file contains a FirstStart element.
            FirstStart = true;
        }

        /// <summary>
        /// Any failure is swallowed and leaves In unchanged except for FilePath. This includes a
        /// missing file or a password that cannot be unprotected for the current user.
        /// </summary>
        public static void Read(ref IxraroSettings In)
        {
            string filePath = In.FilePath;
           
            try
            {
                using (StreamReader sr = new StreamReader(filePath))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(IxraroSettings));
                    In = (IxraroSettings)serializer.Deserialize(sr);
                }
            }
            catch(Exception)
            {
            }

            // Restored after deserializing, because the new object gets a null FilePath from its
            // constructor.
            In.FilePath = filePath;
        }

        public bool Save()
        {
            try
            {
                string path = Path.GetDirectoryName(FilePath);
                if (!Directory.Exists(path))
                    Directory.CreateDirectory(path);

                XmlSerializer serializer = new XmlSerializer(typeof(IxraroSettings));
                using (StreamWriter sw = new StreamWriter(FilePath))
                    serializer.Serialize(sw, this);
            }
            catch (Exception ex)
            {
                // Failures are shown to the user here and returned as false instead of being
                // thrown.
                System.Windows.Forms.MessageBox.Show("Error saving config: " + ex.Message);
                return false;
            }

            return true;
        }
    }
}
