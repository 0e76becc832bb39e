/*
 * Typed wrapper over the designer's persisted settings, built on ApplicationSettingsBase. Every
 * property reads or writes the settings store under a key equal to its own name and casts the
 * stored value to the property's type. User-scoped values can be changed and are kept per user.
 * The one application-scoped value only has a getter.
 */
namespace RagsDesigner.Properties
{
    using System.Configuration;
    using System.Drawing;
    using System.Windows.Forms;

    internal sealed partial class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the single shared instance so that reads and writes through Default
        /// are thread-safe.
        /// </summary>
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool CheckForUpdates
        {
            get { return (bool)this["CheckForUpdates"]; }
            set { this["CheckForUpdates"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool RunGameCheckOnSave
        {
            get { return (bool)this["RunGameCheckOnSave"]; }
            set { this["RunGameCheckOnSave"] = value; }
        }

        /// <summary>
        /// Defaults to true, so the new-game dialog is shown at startup until the user turns it
        /// off.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("True")]
        public bool displayNewGameDialogAtStartup
        {
            get { return (bool)this["displayNewGameDialogAtStartup"]; }
            set { this["displayNewGameDialogAtStartup"] = value; }
        }

        /// <summary>
        /// The default strings are converted to the property types, so "0, 0" becomes Point(0, 0)
        /// and "800, 600" below becomes Size(800, 600).
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("0, 0")]
        public Point Location
        {
            get { return (Point)this["Location"]; }
            set { this["Location"] = value; }
        }

        /// <summary>
        /// "Normal" is parsed as FormWindowState.Normal.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("Normal")]
        public FormWindowState State
        {
            get { return (FormWindowState)this["State"]; }
            set { this["State"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("800, 600")]
        public Size Size
        {
            get { return (Size)this["Size"]; }
            set { this["Size"] = value; }
        }

        /// <summary>
        /// The Splitcontainer and Splitter values all default to 0 until something stores a real
        /// value.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("0")]
        public int Splitcontainer2
        {
            get { return (int)this["Splitcontainer2"]; }
            set { this["Splitcontainer2"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("0")]
        public int Splitcontainer4
        {
            get { return (int)this["Splitcontainer4"]; }
            set { this["Splitcontainer4"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("0")]
        public int Splitcontainer5
        {
            get { return (int)this["Splitcontainer5"]; }
            set { this["Splitcontainer5"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("0")]
        public int Splitcontainer6
        {
            get { return (int)this["Splitcontainer6"]; }
            set { this["Splitcontainer6"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("0")]
        public int Splitcontainer7
        {
            get { return (int)this["Splitcontainer7"]; }
            set { this["Splitcontainer7"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("0")]
        public int Splitter2Height
        {
            get { return (int)this["Splitter2Height"]; }
            set { this["Splitter2Height"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("0")]
        public int Splitter3Height
        {
            get { return (int)this["Splitter3Height"]; }
            set { this["Splitter3Height"] = value; }
        }

        /// <summary>
        /// Marked as a web service URL setting and application-scoped, so it is read-only through
        /// this class.
        /// </summary>
        [ApplicationScopedSetting, SpecialSetting(SpecialSetting.WebServiceUrl), DefaultSettingValue("http://gamemaker.example/UpdateService/CheckUpdates.asmx")]
        public string RagsDesigner_UpdateService_CheckUpdates
        {
            get { return (string)this["RagsDesigner_UpdateService_CheckUpdates"]; }
        }
    }
}
