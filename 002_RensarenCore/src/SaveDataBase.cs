/*
 * Base class for save data objects. Serializable fields are turned into JSON with JsonUtility,
 * passed through SaveDataEncryption, and stored under persistentDataPath/SaveData. Load overwrites
 * the fields in place from that file, and if the file is missing it first creates it from the
 * current values.
 */
using UnityEngine;
using Rensaren.Core;
using System.IO;
using System.Text;

namespace Rensaren.Core
{
    public class SaveDataBase : ISaveData
    {
        private string m_filepath;

		/// <summary>
		/// The virtual defaultFilename is read during construction, so an override runs before the
		/// derived constructor body.
		/// </summary>
		public SaveDataBase(string filename = "")
        {
            DetermineFilepath(filename);
        }

        protected void DetermineFilepath(string filename)
        {
            if (string.IsNullOrEmpty(filename))
            {
                // A null or empty name falls back to the runtime type name, which gives each
                // subclass its own file.
                filename = defaultFilename;
            }
            // The file is named by the decimal text of filename.GetHashCode(), not by the name
            // itself.
            var filenameId = filename.GetHashCode().ToString();
            m_filepath = Path.Combine(DIR_NAME, filenameId);
        }

        public virtual void Save()
        {
            var filepathStr = filepath;
            Directory.CreateDirectory(Path.GetDirectoryName(filepathStr));
            // The full write goes to the .tmp file, and the real file is swapped in only after the
            // writer is closed.
            var tmpPathStr  = filepathStr + ".tmp";
            // m_filepath is private and has no SerializeField, so JsonUtility leaves it out and
            // Load cannot change the path.
            string   jsonStr = JsonUtility.ToJson(this);


            // 暗号化
            jsonStr         = SaveDataEncryption.Archive( jsonStr );

            // ファイルで保存
            using (StreamWriter writer = new StreamWriter(tmpPathStr, false))
            {
                // A write error is passed to the caller, and the existing file is left untouched.
                try
                {
                    writer.WriteLine(jsonStr);
                }
                catch(System.Exception)
                {
                    // 保存に失敗した
                    throw;
                }
                writer.Flush();
                writer.Close();
            }
            if (File.Exists(filepathStr))
            {
                // File.Replace needs the destination to exist, which is why a first save uses
                // Move; no backup copy is kept.
                File.Replace(tmpPathStr, filepathStr, null);
            }
            else
            {
                File.Move(tmpPathStr, filepathStr);
            }
        }

        void LoadFile(StreamReader sr)
        {
            var text        = sr.ReadToEnd();
            JsonUtility.FromJsonOverwrite(
                    SaveDataEncryption.Unarchive(text),
                    this );
        }

        public virtual void Load()
        {
            var directoryPath	= Path.GetDirectoryName(filepath);
            if(!Directory.Exists(directoryPath))
            {
                Directory.CreateDirectory(directoryPath);
            }

            if (!File.Exists(filepath))	//存在チェック
            {
                // Writes the current field values so a first run has a file to read. An exception
                // from this Save is not caught here.
                Save();
            }

            FileInfo fi = new FileInfo(filepath);
            try
            {
                using(StreamReader sr = new StreamReader(fi.OpenRead(), Encoding.UTF8))
                {
                    // Read and decode failures are swallowed, so Load returns normally after a bad
                    // file.
                    LoadFile(sr);
                }
            }
            catch (System.Exception)
            {
                // 読み込みに失敗した
            }
        }

        public bool		DoesFileExist
        {
            get
            {
                string	checkPath = filepath;
                if(!Directory.Exists( Path.GetDirectoryName( checkPath)))
                {
                    return false;
                }

                if(!File.Exists(checkPath))
                {
                    return false;
                }
                return true;
            }
        }

        public virtual void Delete()
        {
            File.Delete(filepath);
        }

        protected virtual string defaultFilename => this.GetType().Name;

        protected string filepath
        {
            get
            {
                return Path.Combine(Application.persistentDataPath, m_filepath);
            }
        }

        public static string    DirectoryName
        {
            get => DIR_NAME;
        }

        private static readonly string DIR_NAME = "SaveData";
    }
}
