using System;
using System.Drawing;

namespace Rags
{
    [Serializable]
    public class GamePicture
    {
        public string TheName = string.Empty;
        public string GroupName = string.Empty;
        public Image TheImage;

        public GamePicture(string name, string filePath) { throw new NotImplementedException(); }
        public void InsertToDatabase() { throw new NotImplementedException(); }
        public void UpdatePictureGroup() { throw new NotImplementedException(); }
        public string GetJSData() { throw new NotImplementedException(); }
    }
}
