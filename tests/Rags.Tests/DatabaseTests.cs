/*
 * Saves sample games to a database file and loads them back. Identical XML exports before and
 * after are the main proof that nothing was lost, and single values are then checked one by one.
 * The tests also cover importing exported XML, upgrading an older file that is a BinaryFormatter
 * stream encrypted with a key, running group SQL against the schema, reopening a compacted file,
 * salted password hashes and the licence check when there is no lock file. The Sql and Parent
 * helpers run parameterised commands on Game.GetDBConnection(), so a database must be created or
 * opened before they are called.
 */
using System;
using System.Data.SqlServerCe;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using System.Xml;
using Rags;
using Xunit;

namespace Rags.Tests
{
    public class DatabaseTests : TestBase
    {
        private static void Sql(string sql, params string[] args)
        {
            SqlCeCommand cmd = new SqlCeCommand(sql, Game.GetDBConnection());
            for (int i = 0; i < args.Length; i += 2)
            {
                cmd.Parameters.AddWithValue(args[i], args[i + 1]);
            }
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Gives the Parent column of the first group row with that name, or null when no row
        /// matches. This tells a missing group apart from a root group, whose Parent is the empty
        /// string.
        /// </summary>
        private static string Parent(string group)
        {
            SqlCeCommand cmd = new SqlCeCommand("select Parent from ItemGroups where Name=@name", Game.GetDBConnection());
            cmd.Parameters.AddWithValue("@name", group);
            SqlCeDataReader reader = cmd.ExecuteReader();
            return reader.Read() ? reader.GetString(0) : null;
        }

        /// <summary>
        /// Writes a 4 by 3 PNG and an mp3 file of a few fixed bytes into the test folder, and
        /// registers both by file name. The tests expect the PNG back as an Image and the mp3,
        /// which is not an image, back as a file path.
        /// </summary>
        private void AddMedia(Game g)
        {
            new Bitmap(4, 3).Save(Path.Combine(Dir, "pic.png"), ImageFormat.Png);
            File.WriteAllBytes(Path.Combine(Dir, "tune.mp3"), new byte[] { 73, 68, 51, 4, 0, 0 });
            g.PictureList.Add(new GamePicture("pic.png", Path.Combine(Dir, "pic.png")));
            g.PictureList.Add(new GamePicture("tune.mp3", Path.Combine(Dir, "tune.mp3")));
        }

        [Fact]
        public void SavedGameLoadsBackWithEverything()
        {
            Game g = Sample();
            string file = Path.Combine(Dir, "game.rags");
            // The database must exist before the SQL below, which needs its tables.
            g.CreateDatabase(file);
            AddMedia(g);
            // Puts the tune into a new Sounds group by SQL alone. UpdatePictureGroup then pulls
            // that group into the GamePicture, so the later GroupName check proves the group
            // survived the save.
            Sql("insert into MediaGroups (Name,Parent) values (@name,@parent)", "@name", "Sounds", "@parent", "");
            Sql("update media set GroupName=@Groupname where Name=@name", "@Groupname", "Sounds", "@name", "tune.mp3");
            g.GetGamePictureByName("tune.mp3").UpdatePictureGroup();
            g.UpdateDatabase();
            Assert.True(Game.bDoneWithWaitDlg);
            // Closes the shared connection so the load below starts from the closed file rather
            // than from the open session.
            Game.TheCon.Close();

            Game h = new Game(file);
            Assert.True(Game.bDoneWithWaitDlg);
            // The XML exports of both games must match, and the asserts after this one check
            // values set in Sample one at a time.
            Assert.Equal(Export(g), Export(h));
            Assert.Equal("Hi\r\nthere", h.OpeningMessage);
            Assert.True(EncDec.VerifyHash("pw", "SHA1", h.GamePassword));
            Assert.Equal(Game.SortOrder.Descending, h.SortOrderInventory);
            Assert.Equal(new[] { "Torso" }, h.LayeredClothingZones.ToArray());
            Assert.Equal(8.25f, h.GameFont.Size);
            Assert.Equal(Game.ObjectVersionNumber, Game.CurrentObjectVersionNumber);
            Assert.Same(Hall(h), h.ThePlayer.StartingRoom);
            // VariableList[1] is the grid variable from Sample. Its second row is {c, d}, so
            // element 0 is c.
            Assert.Equal("c", ((System.Collections.ArrayList)((GameVariable)h.VariableList[1]).VarArray[1])[0]);
            Assert.Equal("Sounds", h.GetGamePictureByName("tune.mp3").GroupName);
            // The lookup is made as PIC.png, so the test expects name lookup to ignore case; width
            // 4 is the width of the saved bitmap.
            Assert.Equal(4, ((Image)h.GetPictureByName("PIC.png")).Width);
            string tune = (string)h.GetPictureByName("tune.mp3");
            // The mp3 comes back as a path in the temp folder, which TestBase points at the run
            // folder, and the file holds the same bytes as the original.
            Assert.Equal(Path.GetTempPath(), Path.GetDirectoryName(tune) + Path.DirectorySeparatorChar);
            Assert.EndsWith("tune.mp3", tune);
            Assert.Equal(File.ReadAllBytes(Path.Combine(Dir, "tune.mp3")), File.ReadAllBytes(tune));
        }

        [Fact]
        public void ExportedXmlImportsIntoANewGameAndSaves()
        {
            Game g = Sample();
            AddMedia(g);
            string xml = Export(g);
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            // SetXMLData takes the RAGSGAME root node by reference, and the import must reproduce
            // the export exactly.
            XmlNode root = doc.SelectNodes("RAGSGAME")[0];
            Game h = new Game();
            h.SetXMLData(ref root);
            Assert.Equal(xml, Export(h));
            // Assert.Same shows that the player's starting room is tied to the Room object of the
            // imported game.
            Assert.Same(Hall(h), h.ThePlayer.StartingRoom);

            // The imported game is then saved to its own file and loaded again, and its export
            // must still be unchanged.
            h.CreateDatabase(Path.Combine(Dir, "imported.rags"));
            h.UpdateDatabase();
            Assert.Equal(xml, Export(new Game(Path.Combine(Dir, "imported.rags"))));
        }

        [Fact]
        public void OldEncryptedFileIsNoDatabaseButDecryptsAndUpgrades()
        {
            Game old = Sample();
            AddMedia(old);
            string file = Path.Combine(Dir, "old.rag");
            MemoryStream ms = new MemoryStream();
            // Builds a file of the older kind: the whole Game serialized with BinaryFormatter,
            // then encrypted with a key.
            new BinaryFormatter().Serialize(ms, old);
            EncDec.Encrypt(ms, file, "old-key");

            // With DBName pointing at this file, opening it as a database must throw.
            Game.DBName = file;
            Assert.ThrowsAny<Exception>(() => new Game(file));
            // A wrong key must fail either in Decrypt or when the decrypted bytes are
            // deserialized; ThrowsAny accepts any exception type.
            Assert.ThrowsAny<Exception>(() =>
            {
                MemoryStream wrong = new MemoryStream();
                CryptoStream wrongCs = null;
                EncDec.Decrypt(file, ref wrong, ref wrongCs, "other-key");
                wrong.Seek(0, SeekOrigin.Begin);
                new BinaryFormatter().Deserialize(wrong);
            });
            MemoryStream inStream = new MemoryStream();
            CryptoStream cs = null;
            // Decrypt fills inStream through its ref arguments and hands back the CryptoStream.
            // The stream is rewound to 0 before deserializing.
            EncDec.Decrypt(file, ref inStream, ref cs, "old-key");
            inStream.Seek(0, SeekOrigin.Begin);
            Game back = (Game)new BinaryFormatter().Deserialize(inStream);
            cs.Close();

            // To upgrade, a database is created at the same path and each picture is inserted one
            // by one before UpdateDatabase runs.
            back.CreateDatabase(file);
            foreach (GamePicture picture in back.PictureList)
            {
                picture.InsertToDatabase();
            }
            back.UpdateDatabase();
            Game loaded = new Game(file);
            Assert.Equal(Export(old), Export(loaded));
            Assert.IsAssignableFrom<Image>(loaded.GetPictureByName("pic.png"));
        }

        [Fact]
        public void GroupSqlOfTheDesignerWorksOnTheSchema()
        {
            Game g = Sample();
            g.CreateDatabase(Path.Combine(Dir, "groups.rags"));
            g.UpdateDatabase();
            // The Sample key, which is first in ObjectList.
            GameObject key = (GameObject)g.ObjectList[0];
            // The SQL strings keep their embedded line breaks, and both groups start at the root
            // with an empty Parent.
            Sql("insert into ItemGroups (Name,Parent)\r\n values (@name,@parent)", "@name", "A", "@parent", "");
            Sql("insert into ItemGroups (Name,Parent)\r\n values (@name,@parent)", "@name", "B", "@parent", "");
            // The parameter is added as @parent while the SQL names @Parent, and the test expects
            // it to bind anyway, so B ends up under A.
            Sql("update ItemGroups set Parent=@Parent\r\n where Name=@name", "@parent", "A", "@name", "B");
            Assert.Equal("A", Parent("B"));
            Assert.Equal("", Parent("A"));
            // A root is a group whose parent is null or empty. After the update only A qualifies,
            // so exactly one row comes back.
            SqlCeCommand roots = new SqlCeCommand("Select Name from ItemGroups where\r\n parent is null or parent=@parent", Game.GetDBConnection());
            roots.Parameters.AddWithValue("@parent", "");
            SqlCeDataReader reader = roots.ExecuteReader();
            Assert.True(reader.Read());
            Assert.Equal("A", reader["Name"]);
            Assert.False(reader.Read());

            // Puts the key in group B by its UniqueID; UpdateGroupName then reads the group from
            // the database into the object.
            Sql("update Items set GroupName=@Groupname\r\n where UniqueID=@name", "@Groupname", "B", "@name", key.UniqueIdentifier.ToString());
            key.UpdateGroupName();
            Assert.Equal("B", key.GroupName);
            // Deleting group B takes two steps: its items move to the parent A first, then the
            // group row is removed, so the key reads back A.
            Sql("update Items set GroupName=@newparent\r\n where GroupName=@curparent", "@newparent", "A", "@curparent", "B");
            Sql("delete from ItemGroups where name=@curparent", "@curparent", "B");
            key.UpdateGroupName();
            Assert.Equal("A", key.GroupName);
            // This variable has no row in the database, and UpdateGroupName is expected to leave
            // its GroupName as it was set.
            GameVariable unsaved = new GameVariable("new") { GroupName = "Kept" };
            unsaved.UpdateGroupName();
            Assert.Equal("Kept", unsaved.GroupName);
        }

        [Fact]
        public void CompactedFileOpensAndConnectionRecovers()
        {
            string file = Path.Combine(Dir, "big.rags");
            Game g = Sample();
            g.CreateDatabase(file);
            g.UpdateDatabase();
            // Disposes a connection obtained from GetDBConnection; the next call must still hand
            // back an open one.
            using (SqlCeConnection con = Game.GetDBConnection())
            {
            }
            Assert.Equal(System.Data.ConnectionState.Open, Game.GetDBConnection().State);
            // The connection is closed so the file can be moved. Compacting then writes a new file
            // under the original name from the .bak copy, encrypted with the same password the
            // game uses.
            Game.GetDBConnection().Close();
            File.Move(file, file + ".bak");
            using (SqlCeEngine engine = new SqlCeEngine("DataSource=" + file + ".bak;Password=" + EncDec.RagsZone("F1$asDDFHappy")))
            {
                engine.Compact("DataSource=" + file + ";Password=" + EncDec.RagsZone("F1$asDDFHappy") + ";encrypt database=TRUE");
            }
            Assert.Equal(Export(g), Export(new Game(file)));
            // After the reload, the shared connection points at the compacted file.
            Assert.Equal(file, Game.GetDBConnection().DataSource);
        }

        [Fact]
        public void PasswordHashVerifiesOnlyTheRightPassword()
        {
            // A null salt argument is passed. Two hashes of the same password differ, so each call
            // picks its own salt, yet each hash still verifies.
            string hash = EncDec.ComputeHash("secret", "SHA1", null);
            Assert.True(EncDec.VerifyHash("secret", "SHA1", hash));
            Assert.False(EncDec.VerifyHash("Secret", "SHA1", hash));
            Assert.NotEqual(hash, EncDec.ComputeHash("secret", "SHA1", null));
            // A plain password given in place of the hash is refused.
            Assert.False(EncDec.VerifyHash("secret", "SHA1", "secret"));
        }

        [Fact]
        public void NoLockFileMeansTrial()
        {
            // TestBase points APPDATA at an empty run folder, so no lock file exists and
            // IsLicensed must report false.
            Assert.False(File.Exists(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Rags", "lock.lck")));
            Assert.False(LockData.IsLicensed(true, "pieces"));
            // The MAC address lookup must give the same value on repeated calls.
            Assert.Equal(LockData.GetMacAddress(), LockData.GetMacAddress());
        }
    }
}
