/*
 * Holds the whole design-time model of a game and keeps it in a SQL Server Compact database. Each
 * entity kind has its own table, and each row stores its XML in a Data column. Loading sets the
 * shared static DBName, reads the settings row, then each table in Ord order, then the player,
 * then the media rows. Saving empties each table and inserts the lists again. DBName and TheCon
 * are static, so every Game instance and every GetDBConnection caller share one database and one
 * connection. ValidateText and PerformTextReplacements both use Resolve, and
 * ValidateCommandsAndConditions checks the parts of actions against the current lists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlServerCe;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;

namespace Rags
{
    [Serializable]
    public class Game
    {
        public enum SortOrder { Ascending, Descending, None }

        /// <summary>
        /// An empty string means no database is open, and GetDBConnection then returns null.
        /// </summary>
        public static string DBName = string.Empty;
        /// <summary>
        /// The cached connection shared by all callers; GetDBConnection replaces it when DBName
        /// changes.
        /// </summary>
        public static SqlCeConnection TheCon;
        /// <summary>
        /// Set to false while a load or save runs and restored in a finally block, so it is true
        /// again even when they throw.
        /// </summary>
        public static bool bDoneWithWaitDlg = true;
        public static bool bUpgrading;
        /// <summary>
        /// The Version text of the last loaded game's settings, or empty when the element is
        /// absent.
        /// </summary>
        public static string CurrentObjectVersionNumber = string.Empty;
        /// <summary>
        /// Written into the settings XML on every save.
        /// </summary>
        public static string ObjectVersionNumber = "2.4.0.0";
        /// <summary>
        /// An en-US date format, so DateTime variables render the same on every machine.
        /// </summary>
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

        /// <summary>
        /// Run in this order by CreateDatabase. The key columns match the names UpdateDatabase
        /// passes to Save, and every entity table has an Ord column that keeps list order when read
        /// back.
        /// </summary>
        private static readonly string[] Schema =
        {
            "create table Media (Name nvarchar(255), Data image, GroupName nvarchar(255) default '')",
            "create table MediaLayeredImages (MediaName nvarchar(255))",
            "create table MediaGroups (Name nvarchar(255), Parent nvarchar(255) default '')",
            "create table ItemGroups (Name nvarchar(255), Parent nvarchar(255) default '')",
            "create table VariableGroups (Name nvarchar(255), Parent nvarchar(255) default '')",
            "create table GameSettings (Ord int, Data ntext)",
            "create table Player (Ord int, Data ntext)",
            "create table Rooms (Ord int, UniqueID nvarchar(36), Name nvarchar(255), Data ntext)",
            "create table Items (Ord int, UniqueID nvarchar(36), GroupName nvarchar(255) default '', Data ntext)",
            "create table Characters (Ord int, Charname nvarchar(255), Data ntext)",
            "create table Timers (Ord int, Name nvarchar(255), Data ntext)",
            "create table Variables (Ord int, VarName nvarchar(255), GroupName nvarchar(255) default '', Data ntext)",
            "create table StatusBarItems (Ord int, Name nvarchar(255), Data ntext)"
        };

        /// <summary>
        /// Fields left out of the settings XML. All but QuickCommands have their own table or, for
        /// pictures, the Media table.
        /// </summary>
        private static readonly string[] NotSettings = { "ThePlayer", "RoomList", "ObjectList", "CharacterList", "TimerList", "VariableList", "PictureList", "QuickCommands", "StatusBarItems" };
        /// <summary>
        /// Tokens that only get a value while the game is played. ValidateText does not report
        /// them, even though Resolve with no context returns null for room.name and the others.
        /// </summary>
        private static readonly string[] PlayTimeTokens = { "inputdata", "currentcarry", "turns", "a/an", "exit.active", "exit.direction", "exit.destname", "exit.destid", "room.name", "room.id", "item.name", "item.id", "char.name" };
        /// <summary>
        /// Matches a bracketed token with no brackets inside it, and group 1 is the inner text; for
        /// example, "[v:score]" gives "v:score".
        /// </summary>
        private static readonly Regex Token = new Regex(@"\[([^\[\]]+)\]");
        private const string DateFormat = "dddd, MMMM, dd yyyy hh:mm:ss tt";

        /// <summary>A new game; the quick commands come from %APPDATA%\Rags\QuickCommands.bin, else the defaults.</summary>
        public Game()
        {
            // The per-user file sits under the roaming application data folder, in a Rags
            // subfolder.
            string file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Rags", "QuickCommands.bin");
            if (File.Exists(file))
            {
                try
                {
                    using (FileStream fs = File.OpenRead(file))
                    {
                        // The assignment only happens when both deserialization and the cast
                        // succeed, so on any failure QuickCommands is still the empty list from
                        // its initializer.
                        QuickCommands = (ArrayList)new BinaryFormatter().Deserialize(fs);
                    }
                    // Returning here skips the defaults; any exception instead falls through to
                    // RestoreDefaults.
                    return;
                }
                catch (Exception)
                {
                }
            }
            RestoreDefaults(ref QuickCommands);
        }

        /// <summary>Loads a game database; throws when the file is not one.</summary>
        public Game(string filename) : this()
        {
            bDoneWithWaitDlg = false;
            try
            {
                // DBName is set before any read, and it stays set to filename even when loading
                // then throws.
                DBName = filename;
                // Throws ArgumentOutOfRangeException when GameSettings has no rows; only the first
                // row, by Ord, is used.
                XmlElement settings = Rows("GameSettings")[0];
                GameData.Read(settings, this);
                CurrentObjectVersionNumber = settings["Version"] == null ? string.Empty : settings["Version"].InnerText;
                // Rooms load before the player, so that SetPlayer can find the starting room with
                // GetRoomByID.
                Load("Rooms", RoomList);
                Load("Items", ObjectList);
                Load("Characters", CharacterList);
                Load("Timers", TimerList);
                Load("Variables", VariableList);
                Load("StatusBarItems", StatusBarItems);
                // Every loaded object and variable gets UpdateGroupName once the lists are
                // complete.
                foreach (GameObject o in ObjectList)
                {
                    o.UpdateGroupName();
                }
                foreach (GameVariable v in VariableList)
                {
                    v.UpdateGroupName();
                }
                SetPlayer(Rows("Player")[0]);
                using (SqlCeDataReader reader = GameData.Command("select Name, GroupName, Data from Media").ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // A null GroupName in the database becomes an empty string; the raw bytes
                        // go through GameData.ToImage.
                        PictureList.Add(new GamePicture { TheName = (string)reader["Name"], GroupName = reader["GroupName"] as string ?? string.Empty, TheImage = GameData.ToImage(reader["Data"] as byte[]) });
                    }
                }
            }
            finally
            {
                bDoneWithWaitDlg = true;
            }
        }

        /// <summary>The open connection to DBName: reopened when closed, re-created when disposed or for another file; null without a database.</summary>
        public static SqlCeConnection GetDBConnection()
        {
            if (DBName == string.Empty)
            {
                return null;
            }
            // The DataSource comparison is an exact string match, so the same file named in a
            // different form counts as another database.
            if (TheCon == null || TheCon.DataSource != DBName)
            {
                if (TheCon != null)
                {
                    TheCon.Dispose();
                }
                TheCon = new SqlCeConnection(GameData.ConnectionString(DBName));
            }
            // A failed Open is retried once on a brand-new connection; a second failure propagates
            // to the caller.
            if (TheCon.State != ConnectionState.Open)
            {
                try
                {
                    TheCon.Open();
                }
                catch (Exception)
                {
                    TheCon = new SqlCeConnection(GameData.ConnectionString(DBName));
                    TheCon.Open();
                }
            }
            return TheCon;
        }

        /// <summary>Clears the list and fills it with the default quick commands.</summary>
        public static void RestoreDefaults(ref ArrayList commands)
        {
            if (commands == null)
            {
                commands = new ArrayList();
            }
            commands.Clear();
            // Eight defaults in all; the flags are the kinds of target each command is offered
            // for.
            commands.Add(new QuickMenuItem { Name = "Examine", bObjects = true, bCharacters = true, bRooms = true, bPlayer = true });
            commands.Add(new QuickMenuItem { Name = "Take", bObjects = true, bCarryable = true });
            commands.Add(new QuickMenuItem { Name = "Drop", bObjects = true, bCarryable = true });
            commands.Add(new QuickMenuItem { Name = "Open", bObjects = true, bOpenable = true });
            commands.Add(new QuickMenuItem { Name = "Close", bObjects = true, bOpenable = true });
            commands.Add(new QuickMenuItem { Name = "Wear", bObjects = true, bWearable = true });
            commands.Add(new QuickMenuItem { Name = "Read", bObjects = true, bReadable = true });
            commands.Add(new QuickMenuItem { Name = "Talk To", bCharacters = true });
        }

        /// <summary>Creates an empty game database at path (replacing any file there) and makes it the current one.</summary>
        public void CreateDatabase(string path)
        {
            // The shared connection is disposed and cleared first, so nothing is left connected to
            // the file about to be replaced.
            if (TheCon != null)
            {
                TheCon.Dispose();
                TheCon = null;
            }
            if (File.Exists(path))
            {
                File.Delete(path);
            }
            using (SqlCeEngine engine = new SqlCeEngine(GameData.ConnectionString(path)))
            {
                engine.CreateDatabase();
            }
            // DBName must be set before the schema runs, because GetDBConnection reads it.
            DBName = path;
            foreach (string sql in Schema)
            {
                GameData.Exec(sql);
            }
        }

        /// <summary>Writes the game into the database. Media and the group tables are kept: Form1 edits them with SQL.</summary>
        public void UpdateDatabase()
        {
            bDoneWithWaitDlg = false;
            try
            {
                // The settings row is one hand-built XML string: a Version element followed by the
                // game's own fields, with the listed ones left out.
                StringBuilder settings = new StringBuilder("<Game><Version>" + ObjectVersionNumber + "</Version>");
                GameData.Fields(settings, this, NotSettings);
                // A string entry is stored as its own Data without going through ToXml; settings
                // and player have no key columns.
                Save("GameSettings", new ArrayList { settings.Append("</Game>").ToString() }, o => new object[0]);
                Save("Player", new ArrayList { ThePlayer }, o => new object[0]);
                Save("Rooms", RoomList, o => new object[] { "UniqueID", ((Room)o).UniqueID.ToString(), "Name", ((Room)o).Name });
                Save("Items", ObjectList, o => new object[] { "UniqueID", ((GameObject)o).UniqueIdentifier.ToString(), "GroupName", ((GameObject)o).GroupName });
                Save("Characters", CharacterList, o => new object[] { "Charname", ((Character)o).Charname });
                Save("Timers", TimerList, o => new object[] { "Name", ((Timer)o).Name });
                Save("Variables", VariableList, o => new object[] { "VarName", ((GameVariable)o).varname, "GroupName", ((GameVariable)o).GroupName });
                Save("StatusBarItems", StatusBarItems, o => new object[] { "Name", ((StatusBarItem)o).Name });
                // Only pictures with pending data are inserted; the rest already sit in Media,
                // which is never cleared here.
                foreach (GamePicture picture in PictureList)
                {
                    if (picture.HasPendingData)
                    {
                        picture.InsertToDatabase();
                    }
                }
            }
            finally
            {
                bDoneWithWaitDlg = true;
            }
        }

        /// <summary>
        /// Returns the first room with that id, or null when there is none.
        /// </summary>
        public Room GetRoomByID(Guid id)
        {
            foreach (Room room in RoomList)
            {
                if (room.UniqueID == id)
                {
                    return room;
                }
            }
            return null;
        }

        /// <summary>Callers pass the object's UniqueIdentifier as a string.</summary>
        public GameObject GetObjectByID(string id)
        {
            foreach (GameObject o in ObjectList)
            {
                if (string.Equals(o.UniqueIdentifier.ToString(), id, StringComparison.OrdinalIgnoreCase))
                {
                    return o;
                }
            }
            return null;
        }

        /// <summary>An Image for pictures; for other media the path of a temp file, ending in the name, that holds the bytes.</summary>
        public object GetPictureByName(string name)
        {
            GamePicture picture = GetGamePictureByName(name);
            if (picture == null || picture.TheImage != null)
            {
                return picture == null ? null : picture.TheImage;
            }
            byte[] data = picture.GetData();
            if (data == null)
            {
                return null;
            }
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + picture.TheName);
            File.WriteAllBytes(file, data);
            return file;
        }

        /// <summary>
        /// The name match ignores case; the first match wins.
        /// </summary>
        public GamePicture GetGamePictureByName(string name)
        {
            foreach (GamePicture picture in PictureList)
            {
                if (string.Compare(picture.TheName, name, true) == 0)
                {
                    return picture;
                }
            }
            return null;
        }

        /// <summary>
        /// Unlike pictures, the status bar name match is exact and case-sensitive.
        /// </summary>
        public StatusBarItem GetStatusBarItemByName(string name)
        {
            foreach (StatusBarItem item in StatusBarItems)
            {
                if (item.Name == name)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>Takes the objects of that name out of the room.</summary>
        public void RemoveRoomObject(Guid roomId, string objectName)
        {
            foreach (GameObject o in ObjectList)
            {
                if (o.locationtype == GameObject.LocationType.Room && o.name == objectName && Guid.TryParse(o.locationname, out Guid id) && id == roomId)
                {
                    o.locationtype = GameObject.LocationType.Nowhere;
                    o.locationname = string.Empty;
                }
            }
        }

        /// <summary>One line per [token] that names nothing; shown in a message box unless notifications are off.</summary>
        public string ValidateText(string text)
        {
            StringBuilder sb = new StringBuilder();
            foreach (Match m in Token.Matches(text ?? string.Empty))
            {
                if (Resolve(m.Groups[1].Value, null) == null && Array.IndexOf(PlayTimeTokens, m.Groups[1].Value.ToLowerInvariant()) < 0)
                {
                    sb.Append("The replacement text " + m.Value + " names nothing in this game.\r\n");
                }
            }
            if (sb.Length > 0 && !bTurnOffNotifications)
            {
                MessageBox.Show(sb.ToString(), "Text replacement");
            }
            return sb.ToString();
        }

        /// <summary>One line per command or condition whose room, object, character or variable no longer exists.</summary>
        public string ValidateCommandsAndConditions()
        {
            StringBuilder sb = new StringBuilder();
            foreach (Room room in RoomList)
            {
                Validate(sb, "Room " + room.Name, room.Actions);
            }
            foreach (GameObject o in ObjectList)
            {
                Validate(sb, "Object " + o.name, o.Actions);
            }
            foreach (Character character in CharacterList)
            {
                Validate(sb, "Character " + character.Charname, character.Actions);
            }
            foreach (Timer timer in TimerList)
            {
                Validate(sb, "Timer " + timer.Name, timer.Actions);
            }
            Validate(sb, "Player", ThePlayer.Actions);
            return sb.ToString();
        }

        /// <summary>Replaces the [tokens] that have a value at design time; context is the Room, GameObject, Character, Timer or GameVariable the text belongs to.</summary>
        public string PerformTextReplacements(string text, object context, string loopItem)
        {
            return text == null ? null : Token.Replace(text, m => Resolve(m.Groups[1].Value, context) ?? m.Value);
        }

        /// <summary>Points every part that holds oldId at newId.</summary>
        public void RefactorAction(ref Action action, string oldId, string newId)
        {
            foreach (Command c in action.Commands)
            {
                c.Part1 = Refactor(c.Part1, oldId, newId);
                c.Part2 = Refactor(c.Part2, oldId, newId);
                c.Part3 = Refactor(c.Part3, oldId, newId);
            }
            foreach (Condition c in action.Conditions)
            {
                c.Part1 = Refactor(c.Part1, oldId, newId);
                c.Part2 = Refactor(c.Part2, oldId, newId);
                c.Part3 = Refactor(c.Part3, oldId, newId);
            }
        }

        /// <summary>
        /// The chosen sections are built in a fixed order inside one RAGSGAME element and written
        /// in a single Write; the writer is left open for the caller.
        /// </summary>
        public void GetXMLData(ref StreamWriter sw, bool rooms, bool characters, bool objects, bool variables, bool timers, bool statusBarItems, bool player, bool images)
        {
            StringBuilder sb = new StringBuilder("<RAGSGAME>");
            if (rooms)
            {
                GameData.Section(sb, "Rooms", RoomList);
            }
            if (characters)
            {
                GameData.Section(sb, "Characters", CharacterList);
            }
            if (objects)
            {
                GameData.Section(sb, "Objects", ObjectList);
            }
            if (variables)
            {
                GameData.Section(sb, "Variables", VariableList);
            }
            if (timers)
            {
                GameData.Section(sb, "Timers", TimerList);
            }
            if (statusBarItems)
            {
                GameData.Section(sb, "StatusBarItems", StatusBarItems);
            }
            if (player)
            {
                sb.Append(GameData.ToXml(ThePlayer));
            }
            if (images)
            {
                GameData.Section(sb, "Images", PictureList);
            }
            sw.Write(sb.Append("</RAGSGAME>").ToString());
        }

        /// <summary>Each section the document holds replaces that part of the game.</summary>
        public void SetXMLData(ref XmlNode root)
        {
            GameData.ReadSection(root["Rooms"], RoomList);
            GameData.ReadSection(root["Characters"], CharacterList);
            GameData.ReadSection(root["Objects"], ObjectList);
            GameData.ReadSection(root["Variables"], VariableList);
            GameData.ReadSection(root["Timers"], TimerList);
            GameData.ReadSection(root["StatusBarItems"], StatusBarItems);
            GameData.ReadSection(root["Images"], PictureList);
            if (root["Player"] != null)
            {
                SetPlayer(root["Player"]);
            }
        }

        /// <summary>
        /// The old player is replaced outright. StartingRoom is null when the element is missing,
        /// is not a Guid, or names no room in RoomList.
        /// </summary>
        private void SetPlayer(XmlElement node)
        {
            ThePlayer = new Player();
            GameData.Read(node, ThePlayer);
            ThePlayer.StartingRoom = node["StartingRoom"] != null && Guid.TryParse(node["StartingRoom"].InnerText, out Guid id) ? GetRoomByID(id) : null;
        }

        /// <summary>
        /// Each row's Data is parsed as its own XML document, and rows come back in Ord order.
        /// Callers only pass table names from this class.
        /// </summary>
        private static List<XmlElement> Rows(string table)
        {
            List<XmlElement> rows = new List<XmlElement>();
            using (SqlCeDataReader reader = GameData.Command("select Data from " + table + " order by Ord").ExecuteReader())
            {
                while (reader.Read())
                {
                    XmlDocument doc = new XmlDocument();
                    doc.LoadXml((string)reader["Data"]);
                    rows.Add(doc.DocumentElement);
                }
            }
            return rows;
        }

        /// <summary>
        /// The rows are wrapped in one element named after the table, so that ReadSection reads
        /// database rows the same way it reads a section.
        /// </summary>
        private static void Load(string table, IList list)
        {
            XmlDocument doc = new XmlDocument();
            XmlElement section = doc.CreateElement(table);
            foreach (XmlElement row in Rows(table))
            {
                section.AppendChild(doc.ImportNode(row, true));
            }
            GameData.ReadSection(section, list);
        }

        /// <summary>Rewrites the table: one row per entity with its key columns (name/value pairs from keys) and its XML.</summary>
        private static void Save(string table, IList list, Func<object, object[]> keys)
        {
            GameData.Exec("delete from " + table);
            for (int i = 0; i < list.Count; i++)
            {
                ArrayList args = new ArrayList { "Ord", i, "Data", list[i] as string ?? GameData.ToXml(list[i]) };
                args.AddRange(keys(list[i]));
                string columns = string.Empty;
                for (int j = 0; j < args.Count; j += 2)
                {
                    columns += (j == 0 ? string.Empty : ",") + args[j];
                    // Only the even entries, the names, get the @ prefix; the values at odd
                    // indexes are untouched.
                    args[j] = "@" + args[j];
                }
                GameData.Exec("insert into " + table + " (" + columns + ") values (@" + columns.Replace(",", ",@") + ")", args.ToArray());
            }
        }

        /// <summary>
        /// The checks run in a fixed order: the v: prefix, then len(...), then the .cp: property
        /// form, then fixed names. Prefixes are matched ignoring case, but variable and property
        /// names are taken from the original token with their case kept.
        /// </summary>
        private string Resolve(string token, object context)
        {
            string t = token.ToLowerInvariant();
            if (t.StartsWith("v:"))
            {
                GameVariable v = Variable(token.Substring(2));
                return v == null ? null : ValueText(v);
            }
            if (t.StartsWith("len(") && t.EndsWith(")"))
            {
                // For "len(Name)" the substring from 4 with length 9 - 5 gives "Name"; if its
                // value is "Bob", the result is "3".
                GameVariable v = Variable(token.Substring(4, token.Length - 5));
                return v == null ? null : ValueText(v).Length.ToString(CultureInfo.InvariantCulture);
            }
            int cp = t.IndexOf(".cp:");
            // cp must be above 0, so a token that starts with ".cp:" has no kind and does not
            // count; "room.cp:Size" gives kind "room" and name "Size".
            if (cp > 0)
            {
                return Property(t.Substring(0, cp), token.Substring(cp + 4), context);
            }
            switch (t)
            {
                case "playername": return ThePlayer.Name;
                case "maxcarry": return ThePlayer.dWeightLimit.ToString(CultureInfo.InvariantCulture);
                case "male/female":
                case "man/woman":
                // The word comes from the token's own casing; for example, "man/woman" gives
                // "woman" for a female player and "man" otherwise.
                case "boy/girl": return token.Split('/')[ThePlayer.PlayerGender == Player.Gender.Female ? 1 : 0];
                // Without a context of the matching type these give null, which is why
                // ValidateText treats them as play-time tokens.
                case "room.name": return (context as Room)?.Name;
                case "room.id": return (context as Room)?.UniqueID.ToString();
                case "item.name": return (context as GameObject)?.name;
                case "item.id": return (context as GameObject)?.UniqueIdentifier.ToString();
                case "char.name": return (context as Character)?.Charname;
            }
            return null;
        }

        /// <summary>The property on the context when it is of that kind, else on the first owner of that kind that has it.</summary>
        private string Property(string kind, string name, object context)
        {
            IList all = kind == "room" ? RoomList : kind == "item" ? ObjectList : kind == "char" ? CharacterList : kind == "timer" ? TimerList : kind == "v" ? VariableList : kind == "player" ? new ArrayList { ThePlayer } : new ArrayList();
            ArrayList owners = new ArrayList(all);
            if (context != null && all.Contains(context))
            {
                owners.Insert(0, context);
            }
            foreach (object owner in owners)
            {
                foreach (CustomProperty p in (List<CustomProperty>)owner.GetType().GetField("CustomProperties").GetValue(owner))
                {
                    if (string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase))
                    {
                        return p.Value;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Variable names match exactly, with case.
        /// </summary>
        private GameVariable Variable(string name)
        {
            foreach (GameVariable v in VariableList)
            {
                if (v.varname == name)
                {
                    return v;
                }
            }
            return null;
        }

        /// <summary>
        /// Number, Text and DateTime give their single value; any other type is shown as its
        /// VarArray.
        /// </summary>
        private static string ValueText(GameVariable v)
        {
            switch (v.vartype)
            {
                case GameVariable.VarType.Number: return ItemText(v.dNumType);
                case GameVariable.VarType.Text: return v.sString;
                case GameVariable.VarType.DateTime: return ItemText(v.dtDateTime);
            }
            return ItemText(v.VarArray);
        }

        /// <summary>
        /// Lists are rendered item by item, recursively, joined with ", ", so a list holding 1 and
        /// 2.5 gives "1, 2.5". Dates use DateFormat in en-US, and everything else uses the
        /// invariant culture.
        /// </summary>
        private static string ItemText(object item)
        {
            if (item is IList list)
            {
                string[] items = new string[list.Count];
                for (int i = 0; i < items.Length; i++)
                {
                    items[i] = ItemText(list[i]);
                }
                return string.Join(", ", items);
            }
            if (item is DateTime dt)
            {
                return dt.ToString(DateFormat, myDTFI);
            }
            return Convert.ToString(item, CultureInfo.InvariantCulture);
        }

        private void Validate(StringBuilder sb, string owner, ArrayList actions)
        {
            foreach (Action action in actions)
            {
                foreach (Condition c in action.Conditions)
                {
                    // The location reads like "Room Hall, action Enter, condition PlayerInRoom".
                    Validate(sb, owner + ", action " + action.Name + ", condition " + c.CondType, Condition.PartsOf(c.CondType), c.Part1, c.Part2, c.Part3);
                }
                foreach (Command c in action.Commands)
                {
                    Validate(sb, owner + ", action " + action.Name + ", command " + c.CmdType, Command.PartsOf(c.CmdType), c.Part1, c.Part2, c.Part3);
                }
            }
        }

        private void Validate(StringBuilder sb, string where, PartKind[] kinds, params string[] parts)
        {
            // Only as many parts as the type uses are checked, and only room, object, character
            // and variable parts. Other kinds keep found true.
            for (int i = 0; i < kinds.Length; i++)
            {
                string part = parts[i];
                bool found = true;
                switch (kinds[i])
                {
                    case PartKind.Room:
                        // A room part must be a Guid that is the void room or a room in RoomList.
                        found = Guid.TryParse(part, out Guid id) && (id == Room.VoidRoomGuid || GetRoomByID(id) != null);
                        break;
                    case PartKind.Object:
                        found = GetObjectByID(part) != null;
                        break;
                    case PartKind.Character:
                        // Characters are matched by exact Charname, with case.
                        found = CharacterList.Cast<Character>().Any(c => c.Charname == part);
                        break;
                    case PartKind.Variable:
                        found = Variable(part) != null;
                        break;
                }
                // An empty part is never reported. For example, a missing object id "abc" gives
                // "...: the object abc no longer exists."
                if (!found && !string.IsNullOrEmpty(part))
                {
                    sb.Append(where + ": the " + kinds[i].ToString().ToLowerInvariant() + " " + part + " no longer exists.\r\n");
                }
            }
        }

        /// <summary>
        /// A null part stays null unless oldId is also null.
        /// </summary>
        private static string Refactor(string part, string oldId, string newId)
        {
            return string.Equals(part, oldId, StringComparison.OrdinalIgnoreCase) ? newId : part;
        }
    }
}
