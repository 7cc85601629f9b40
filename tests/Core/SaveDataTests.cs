/*
 * Exercises the two save-data bases from Rensaren.Core: one backed by a file and one backed by
 * PlayerPrefs. GameSave keeps a public field and a private [SerializeField] field, so a round trip
 * shows that both are written. It also exposes the protected filepath so tests can read or
 * overwrite the file directly. Fresh resets the engine and removes the save directory, so each
 * file test begins with no file on disk.
 */
using System.IO;
using Rensaren.Core;
using UnityEngine;
using Xunit;
using Assert = Xunit.Assert;

namespace Rensaren.Tests.Core
{
    public class SaveDataTests
    {
        class GameSave : SaveDataBase
        {
            public int score = 1;
            [SerializeField] string m_name = "none";
            public string Name { get => m_name; set => m_name = value; }
            public string Path => filepath;
        }

        class PrefsSave : SaveDataPlayerPrefsBase
        {
            public int level = 3;
        }

        static GameSave Fresh()
        {
            StandIn.Engine.Reset();
            var dir = Path.Combine(Application.persistentDataPath, SaveDataBase.DirectoryName);
            if (Directory.Exists(dir)) Directory.Delete(dir, true);
            return new GameSave();
        }

        [Fact]
        public void SavesEncryptedJsonUnderPersistentDataAndLoadsIntoANewObject()
        {
            var save = Fresh();
            save.score = 42;
            save.Name = "rin";
            save.Save();

            Assert.StartsWith(Application.persistentDataPath, save.Path);
            var text = File.ReadAllText(save.Path).Trim();
            // The raw file must not contain the field name, while its Unarchive result holds
            // compact JSON, so the file stores an encoded form of that JSON.
            Assert.DoesNotContain("score", text);
            Assert.Contains("\"score\":42", SaveDataEncryption.Unarchive(text));

            var loaded = new GameSave();
            loaded.Load();
            Assert.Equal(42, loaded.score);
            Assert.Equal("rin", loaded.Name);
        }

        [Fact]
        public void MissingFileIsWrittenFromDefaultsAndACorruptFileLeavesTheFields()
        {
            var save = Fresh();
            save.score = 7;
            // Loading with no file is expected to write the current field values out, so 7
            // survives and the file now exists.
            save.Load();
            Assert.True(save.DoesFileExist);
            Assert.Equal(7, save.score);

            // Text that is not an encoded save makes the next Load fail to read it, and the new
            // object keeps its initializer value of 1.
            File.WriteAllText(save.Path, "not a save");
            var other = new GameSave();
            other.Load();
            Assert.Equal(1, other.score);

            other.Delete();
            Assert.False(other.DoesFileExist);
        }

        [Fact]
        public void PlayerPrefsSaveWritesDefaultsThenLoadsSavedValues()
        {
            StandIn.Engine.Reset();
            var prefs = new PrefsSave();
            // Constructing a PrefsSave is enough to create a PlayerPrefs key named after the
            // class.
            Assert.True(PlayerPrefs.HasKey(nameof(PrefsSave)));

            prefs.level = 9;
            prefs.Save();
            // A new instance reads the stored value during construction, so it sees 9 rather than
            // its default of 3.
            Assert.Equal(9, new PrefsSave().level);

            prefs.Delete();
            Assert.False(PlayerPrefs.HasKey(nameof(PrefsSave)));
        }
    }
}
