/*
 * Keeps a named game image together with the raw bytes it was loaded from. SetData decodes the
 * bytes into TheImage and holds them as pending until InsertToDatabase writes them to the Media
 * table, which happens at once when Game.DBName is set. When no pending bytes are held, GetData
 * and InsertToDatabase both fall back to TheImage re-encoded as PNG.
 */
using System;
using System.Drawing;
using System.IO;

namespace Rags
{
    [Serializable]
    public class GamePicture
    {
        public string TheName = string.Empty;
        public string GroupName = string.Empty;
        public Image TheImage;
        /// <summary>
        /// Holds bytes not yet written to Media, and is null once they have been written.
        /// </summary>
        private byte[] pendingData;

        internal GamePicture() { }

        /// <summary>Reads the media file; its bytes go into the Media table at once when the game has a database.</summary>
        public GamePicture(string name, string filePath)
        {
            TheName = name;
            SetData(File.ReadAllBytes(filePath));
        }

        internal bool HasPendingData
        {
            get { return pendingData != null; }
        }

        internal void SetData(byte[] data)
        {
            TheImage = GameData.ToImage(data);
            pendingData = data;
            if (Game.DBName != string.Empty)
            {
                InsertToDatabase();
            }
        }

        internal byte[] GetData()
        {
            if (pendingData != null)
            {
                return pendingData;
            }
            // Without pending bytes the stored Media row comes first, and the PNG of TheImage is
            // used only when that row is missing.
            if (GameData.Scalar("select Data from Media where Name=@name", "@name", TheName) is byte[] data)
            {
                return data;
            }
            return TheImage == null ? null : GameData.ToPng(TheImage);
        }

        public void InsertToDatabase()
        {
            byte[] data = pendingData ?? (TheImage == null ? null : GameData.ToPng(TheImage));
            if (data == null)
            {
                return;
            }
            // Deleting and then inserting replaces any earlier row of the same name, so each name
            // keeps one row. Pending bytes are dropped only after the insert returns.
            GameData.Exec("delete from Media where Name=@name", "@name", TheName);
            GameData.Exec("insert into Media (Name, Data, GroupName) values (@name, @data, @group)", "@name", TheName, "@data", data, "@group", GroupName);
            pendingData = null;
        }

        public void UpdatePictureGroup()
        {
            if (GameData.Scalar("select GroupName from Media where Name=@name", "@name", TheName) is string group)
            {
                GroupName = group;
            }
        }

        public string GetJSData()
        {
            return GameData.Js(this);
        }
    }
}
