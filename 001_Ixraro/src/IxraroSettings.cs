using System;
using System.Xml.Serialization;
using System.IO;

namespace Ixraro
{
    [XmlRoot("IxraroSettings")]
    public class IxraroSettings
    {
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

        [XmlElement("SavedPassword")]
        public string SavedPassword
        {
            get { return password; }
            set { password = value; }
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
            FirstStart = true;
        }

        public static void Read(ref IxraroSettings In)
        {
            string filePath = In.FilePath;
           
            try
            {
                StreamReader sr = new StreamReader(filePath);
                XmlSerializer serializer = new XmlSerializer(typeof(IxraroSettings));
                In = (IxraroSettings)serializer.Deserialize(sr);
                sr.Close();
            }
            catch(Exception)
            {
            }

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
                StreamWriter sw = new StreamWriter(FilePath);
                serializer.Serialize(sw, this);
                sw.Close();
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("Error saving config: " + ex.Message);
                return false;
            }

            return true;
        }
    }
}
