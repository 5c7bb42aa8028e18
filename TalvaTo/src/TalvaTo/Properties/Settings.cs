namespace TalvaTo.Properties
{
    using System.Configuration;

    /// <summary>
    /// User settings of the section mapping tool, kept between runs: one connection string per
    /// section database and whether the overview opens with the default sections window.
    /// </summary>
    public sealed class Settings : ApplicationSettingsBase
    {
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        /// <summary>
        /// Mono's settings provider writes a string still at its default as empty, so each value is
        /// set again before saving and is written as it reads.
        /// </summary>
        public override void Save()
        {
            foreach (SettingsPropertyValue value in PropertyValues)
            {
                value.PropertyValue = value.PropertyValue;
            }
            base.Save();
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool DisplayOverview
        {
            get { return (bool)this["DisplayOverview"]; }
            set { this["DisplayOverview"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("Data Source=127.0.0.1,14330;Initial Catalog=Default Sections Database;User ID=renledor;Password=renledor;Connect Timeout=5")]
        public string DefaultSectionsConnection
        {
            get { return (string)this["DefaultSectionsConnection"]; }
            set { this["DefaultSectionsConnection"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("Data Source=127.0.0.1,14330;Initial Catalog=RenleDor Section Mapping Database;User ID=renledor;Password=renledor;Connect Timeout=5")]
        public string RenleDorMappingConnection
        {
            get { return (string)this["RenleDorMappingConnection"]; }
            set { this["RenleDorMappingConnection"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("Data Source=127.0.0.1,14330;Initial Catalog=User Section Mapping Database;User ID=renledor;Password=renledor;Connect Timeout=5")]
        public string UserMappingConnection
        {
            get { return (string)this["UserMappingConnection"]; }
            set { this["UserMappingConnection"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("Data Source=127.0.0.1,14330;Initial Catalog=User Section Direct Mapping Database;User ID=renledor;Password=renledor;Connect Timeout=5")]
        public string UserDirectMappingConnection
        {
            get { return (string)this["UserDirectMappingConnection"]; }
            set { this["UserDirectMappingConnection"] = value; }
        }
    }
}
