/*
 * Turns model objects into XML and back by reflecting over their public instance fields. Item
 * picks the element for each value: lists become ArrayList, strings, doubles and dates become
 * typed leaves, and other objects take their class name. Fields then writes each field as a child
 * element and sends list contents back through Item. Reading mirrors this: ReadItem maps an
 * element name to a new instance of a known class, and Read fills its fields. Js walks the same
 * field graph to produce JavaScript literals, while Text and Parse keep numbers and dates
 * culture-invariant so that both directions agree.
 */
using System;
using System.Collections;
using System.Data.SqlServerCe;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Xml;

namespace Rags
{
    /// <summary>
    /// Writes the public fields of the model classes as XML (one element per field, named after it) and as
    /// JavaScript object literals, reads the XML back, and runs the game database's SQL.
    /// </summary>
    internal static class GameData
    {
        /// <summary>
        /// Invariant culture makes values such as 1.5 and ISO dates read back the same on any
        /// machine locale.
        /// </summary>
        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        internal static string ToXml(object o)
        {
            StringBuilder sb = new StringBuilder();
            // Item writes nothing for null, so ToXml(null) returns an empty string.
            Item(sb, o);
            return sb.ToString();
        }

        internal static object FromXml(string xml)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            // The root element's name selects the type, and an unrecognised name yields null.
            return ReadItem(doc.DocumentElement);
        }

        internal static void Section(StringBuilder sb, string name, IList list)
        {
            sb.Append('<').Append(name).Append('>');
            foreach (object o in list)
            {
                Item(sb, o);
            }
            // An empty list still writes a matching open and close tag pair.
            sb.Append("</").Append(name).Append('>');
        }

        internal static void ReadSection(XmlNode section, IList list)
        {
            // A missing section leaves the existing list as it was rather than emptying it.
            if (section == null)
            {
                return;
            }
            // The list object is refilled in place, so anything already holding a reference to it
            // sees the new items.
            list.Clear();
            foreach (XmlNode n in section.ChildNodes)
            {
                object o = ReadItem(n);
                // Elements with unrecognised names read as null and are dropped, so the list can
                // end up shorter than the element count.
                if (o != null)
                {
                    list.Add(o);
                }
            }
        }

        /// <summary>Room fields (Player.StartingRoom) are written as the room's id and left to the caller on reading.</summary>
        internal static void Fields(StringBuilder sb, object o, params string[] skip)
        {
            // Null fields, Image fields and names in skip produce no element, so Read leaves those
            // fields at whatever the constructor set.
            foreach (FieldInfo f in o.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                object v = f.GetValue(o);
                if (v == null || v is Image || Array.IndexOf(skip, f.Name) >= 0)
                {
                    continue;
                }
                sb.Append('<').Append(f.Name).Append('>');
                if (v is Room room)
                {
                    sb.Append(room.UniqueID);
                }
                else if (v is Font font)
                {
                    El(sb, "Name", font.Name);
                    // The "R" format lets the float size parse back to exactly the same value.
                    El(sb, "Size", font.Size.ToString("R", Inv));
                    El(sb, "Style", font.Style.ToString());
                }
                else if (v is IList list)
                {
                    // Each item goes through Item, so it carries its own type element, and nested
                    // lists become ArrayList elements.
                    foreach (object item in list)
                    {
                        Item(sb, item);
                    }
                }
                else
                {
                    // Remaining values such as strings, numbers, enums, Guids and bools are
                    // written as invariant text and then escaped.
                    sb.Append(Escape(Text(v)));
                }
                sb.Append("</").Append(f.Name).Append('>');
            }
            // Image fields are skipped above, so a picture's bytes reach the XML only through this
            // base64 Data element.
            if (o is GamePicture picture && picture.GetData() is byte[] data)
            {
                El(sb, "Data", Convert.ToBase64String(data));
            }
        }

        internal static void Read(XmlNode node, object o)
        {
            foreach (FieldInfo f in o.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                // The indexer returns the first child element with that name.
                XmlElement e = node[f.Name];
                if (e == null)
                {
                    continue;
                }
                // The test is on the field's current value, so a list field still null after
                // construction is not read, and an existing list is refilled in place.
                if (f.GetValue(o) is IList list)
                {
                    ReadSection(e, list);
                }
                else if (f.FieldType == typeof(Font))
                {
                    // This expects the Name, Size and Style children that Fields writes, and a
                    // missing one throws. Enum.Parse accepts combined styles such as "Bold,
                    // Italic", as produced by ToString.
                    f.SetValue(o, new Font(e["Name"].InnerText, float.Parse(e["Size"].InnerText, Inv), (FontStyle)Enum.Parse(typeof(FontStyle), e["Style"].InnerText)));
                }
                else if (f.FieldType == typeof(string) || f.FieldType.IsValueType)
                {
                    // Fields of any other reference type, such as a room id, are not assigned
                    // here.
                    f.SetValue(o, Parse(f.FieldType, e.InnerText));
                }
            }
            if (o is GamePicture picture && node["Data"] != null)
            {
                picture.SetData(Convert.FromBase64String(node["Data"].InnerText));
            }
        }

        internal static string Js(object v)
        {
            if (v == null)
            {
                return "null";
            }
            if (v is bool b)
            {
                return b ? "true" : "false";
            }
            if (v is double || v is int)
            {
                return Text(v);
            }
            if (v is string || v is Guid || v is Enum || v is DateTime)
            {
                return Quote(Text(v));
            }
            StringBuilder sb = new StringBuilder();
            if (v is IList list)
            {
                foreach (object item in list)
                {
                    // An empty builder marks the first item. For example, a list {1, "a"} gives
                    // "[1", then ",\"a\"", then "]".
                    sb.Append(sb.Length == 0 ? "[" : ",").Append(Js(item));
                }
                return sb.Length == 0 ? "[]" : sb.Append(']').ToString();
            }
            foreach (FieldInfo f in v.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                object fv = f.GetValue(v);
                // Unlike Fields, only Image-typed fields are skipped here, and null fields are
                // written as null.
                if (f.FieldType == typeof(Image))
                {
                    continue;
                }
                sb.Append(sb.Length == 0 ? "{" : ",").Append(Quote(f.Name)).Append(':');
                // A Room field becomes its quoted id, or "" when it is null, rather than a nested
                // object.
                sb.Append(f.FieldType == typeof(Room) ? Quote(fv == null ? string.Empty : ((Room)fv).UniqueID.ToString()) : Js(fv));
            }
            return sb.Length == 0 ? "{}" : sb.Append('}').ToString();
        }

        internal static Image ToImage(byte[] data)
        {
            try
            {
                // The stream is left open because GDI+ needs it for the image's lifetime, and any
                // decode failure returns null instead of throwing.
                return data == null ? null : Image.FromStream(new MemoryStream(data));
            }
            catch (Exception)
            {
                return null;
            }
        }

        internal static byte[] ToPng(Image image)
        {
            MemoryStream ms = new MemoryStream();
            // The image is re-encoded as PNG whatever its source format was.
            image.Save(ms, ImageFormat.Png);
            return ms.ToArray();
        }

        internal static string ConnectionString(string path)
        {
            return "DataSource=" + path + ";Password=" + EncDec.RagsZone("F1$asDDFHappy");
        }

        /// <summary>A command on the game's connection; args are parameter name and value pairs.</summary>
        internal static SqlCeCommand Command(string sql, params object[] args)
        {
            SqlCeCommand cmd = new SqlCeCommand(sql, Game.GetDBConnection());
            // args alternate name and value. For example, ("@id", 5, "@n", null) binds @id=5 and
            // @n=NULL, and an odd count throws at args[i + 1].
            for (int i = 0; i < args.Length; i += 2)
            {
                // Null is mapped to DBNull because the provider needs DBNull to send SQL NULL.
                cmd.Parameters.AddWithValue((string)args[i], args[i + 1] ?? DBNull.Value);
            }
            return cmd;
        }

        internal static void Exec(string sql, params object[] args)
        {
            // Only the command is disposed here, and the shared connection stays open.
            using (SqlCeCommand cmd = Command(sql, args))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>The first column of the first row, or null when there is no database or no row.</summary>
        internal static object Scalar(string sql, params object[] args)
        {
            if (Game.GetDBConnection() == null)
            {
                return null;
            }
            using (SqlCeCommand cmd = Command(sql, args))
            {
                // A row whose first column is NULL returns DBNull, not null.
                return cmd.ExecuteScalar();
            }
        }

        private static void Item(StringBuilder sb, object v)
        {
            if (v is IList list)
            {
                // Nested lists always come back from ReadItem as ArrayList, whatever their
                // original list type.
                Section(sb, "ArrayList", list);
            }
            else if (v is string || v is double || v is DateTime)
            {
                // The element is named String, Double or DateTime, which matches ReadItem's cases.
                // Other primitives such as int fall to the next branch.
                El(sb, v.GetType().Name, Text(v));
            }
            else if (v != null)
            {
                // The short class name must match a ReadItem case, or the object reads back as
                // null.
                string name = v.GetType().Name;
                sb.Append('<').Append(name).Append('>');
                Fields(sb, v);
                sb.Append("</").Append(name).Append('>');
            }
        }

        private static object ReadItem(XmlNode n)
        {
            object o = null;
            switch (n.Name)
            {
                case "String":
                    return n.InnerText;
                case "Double":
                    return Parse(typeof(double), n.InnerText);
                case "DateTime":
                    return Parse(typeof(DateTime), n.InnerText);
                case "ArrayList":
                    ArrayList list = new ArrayList();
                    ReadSection(n, list);
                    return list;
                case "Room": o = new Room(); break;
                case "Exit": o = new Exit(); break;
                case "GameObject": o = new GameObject(); break;
                // Constructors that take arguments get empty strings, and Read then overwrites the
                // fields from the XML.
                case "Character": o = new Character(string.Empty); break;
                case "Timer": o = new Timer(); break;
                case "GameVariable": o = new GameVariable(string.Empty); break;
                case "StatusBarItem": o = new StatusBarItem(); break;
                case "GamePicture": o = new GamePicture(); break;
                case "Player": o = new Player(); break;
                case "CustomProperty": o = new CustomProperty(string.Empty, string.Empty); break;
                case "Action": o = new Action(); break;
                case "Command": o = new Command(); break;
                case "Condition": o = new Condition(); break;
            }
            if (o != null)
            {
                Read(n, o);
            }
            return o;
        }

        private static object Parse(Type t, string s)
        {
            if (t == typeof(string))
            {
                return s;
            }
            if (t.IsEnum)
            {
                return Enum.Parse(t, s);
            }
            if (t == typeof(Guid))
            {
                return new Guid(s);
            }
            if (t == typeof(DateTime))
            {
                // RoundtripKind keeps the UTC or local kind recorded by the "o" format.
                return DateTime.Parse(s, Inv, DateTimeStyles.RoundtripKind);
            }
            // This covers the remaining value types. For example, "True" becomes a bool and "42"
            // becomes an int.
            return Convert.ChangeType(s, t, Inv);
        }

        private static string Text(object v)
        {
            if (v is double d)
            {
                // "R" guarantees that the text parses back to the identical double, as with 0.1.
                return d.ToString("R", Inv);
            }
            if (v is DateTime dt)
            {
                return dt.ToString("o", Inv);
            }
            return Convert.ToString(v, Inv);
        }

        private static void El(StringBuilder sb, string name, string text)
        {
            sb.Append('<').Append(name).Append('>').Append(Escape(text)).Append("</").Append(name).Append('>');
        }

        // Carriage returns are written as references so that the XML parser does not fold CRLF to LF.
        private static string Escape(string s)
        {
            // The ampersand is replaced first so that the entities added by later replacements are
            // not escaped again.
            return s.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\r", "&#xD;");
        }

        private static string Quote(string s)
        {
            // The backslash is doubled first so that the escapes added afterwards are not doubled.
            // U+2028 and U+2029 are escaped because JavaScript treats them as line ends inside
            // string literals.
            return "\"" + s.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("'", "\\'").Replace("\r", "\\r").Replace("\n", "\\n")
                .Replace("\t", "\\t").Replace("\u2028", "\\u2028").Replace("\u2029", "\\u2029") + "\"";
        }
    }
}
