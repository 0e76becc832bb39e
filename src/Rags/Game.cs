using System;
using System.Collections;
using System.Data.SqlServerCe;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Xml;

namespace Rags
{
    [Serializable]
    public class Game
    {
        public enum SortOrder { Ascending, Descending, None }

        public static string DBName = string.Empty;
        public static SqlCeConnection TheCon;
        public static bool bDoneWithWaitDlg = true;
        public static bool bUpgrading;
        public static string CurrentObjectVersionNumber = string.Empty;
        public static string ObjectVersionNumber = "2.4.0.0";
        public static DateTimeFormatInfo myDTFI = new CultureInfo("en-US", false).DateTimeFormat;

        public string Title = string.Empty;
        public string OpeningMessage = string.Empty;
        public Font GameFont = new Font("Microsoft Sans Serif", 8.25f);
        public string bgMusic = string.Empty;
        public bool bRepeatbgMusic;
        public bool bPasswordProtected;
        public string GamePassword = string.Empty;
        public bool bHideMainPicDisplay;
        public bool bUseInlineImages;
        public bool bHidePortrait;
        public string GameInformation = string.Empty;
        public string GameVersion = string.Empty;
        public string AuthorName = string.Empty;
        public bool bTurnOffNotifications;
        public SortOrder SortOrderInventory;
        public SortOrder SortOrderCharacters;
        public SortOrder SortOrderRoomObjects;
        public Player ThePlayer = new Player();
        public ArrayList RoomList = new ArrayList();
        public ArrayList ObjectList = new ArrayList();
        public ArrayList CharacterList = new ArrayList();
        public ArrayList TimerList = new ArrayList();
        public ArrayList VariableList = new ArrayList();
        public ArrayList PictureList = new ArrayList();
        public ArrayList QuickCommands = new ArrayList();
        public ArrayList StatusBarItems = new ArrayList();
        public ArrayList LayeredClothingZones = new ArrayList();
        public ArrayList RoomGroups = new ArrayList();

        public Game() { throw new NotImplementedException(); }
        public Game(string filename) { throw new NotImplementedException(); }

        public static SqlCeConnection GetDBConnection() { throw new NotImplementedException(); }
        public static void RestoreDefaults(ref ArrayList commands) { throw new NotImplementedException(); }

        public void CreateDatabase(string path) { throw new NotImplementedException(); }
        public void UpdateDatabase() { throw new NotImplementedException(); }
        public Room GetRoomByID(Guid id) { throw new NotImplementedException(); }
        public GameObject GetObjectByName(string id) { throw new NotImplementedException(); }
        public object GetPictureByName(string name) { throw new NotImplementedException(); }
        public GamePicture GetGamePictureByName(string name) { throw new NotImplementedException(); }
        public StatusBarItem GetStatusBarItemByName(string name) { throw new NotImplementedException(); }
        public void RemoveRoomObject(Guid roomId, string objectName) { throw new NotImplementedException(); }
        public string ValidateText(string text) { throw new NotImplementedException(); }
        public string ValidateCommandsAndConditions() { throw new NotImplementedException(); }
        public string PerformTextReplacements(string text, object context, string loopItem) { throw new NotImplementedException(); }
        public void RefactorAction(ref Action action, string oldId, string newId) { throw new NotImplementedException(); }
        public void GetXMLData(ref StreamWriter sw, bool rooms, bool characters, bool objects, bool variables, bool timers, bool statusBarItems, bool player, bool images) { throw new NotImplementedException(); }
        public void SetXMLData(ref XmlNode root) { throw new NotImplementedException(); }
    }
}
