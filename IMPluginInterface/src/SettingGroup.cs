/*
 * Forms a tree of named groups, each holding child groups and settings in observable collections.
 * Lookups search one level only: getGroup and getSetting return the first child whose Name
 * matches, or null, and g, s and v are short forms of them. The string indexer searches groups
 * first, then settings, and returns either as dynamic. Only Name, Groups and Settings are
 * serialized; the rest is display state.
 */
using InputMapperIcons;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace IMPluginInterface
{
    public class SettingGroup : INotifyPropertyChanged
    {
        public SettingGroup()
        {

        }

        public SettingGroup(string name)
        {
            Name = name;
        }

        /// <summary>
        /// Unlike the other properties, its setter raises no PropertyChanged.
        /// </summary>
        private SettingSubGroupDisplayStyle _settingSubGroupDisplayStyle;
        [Newtonsoft.Json.JsonIgnore]
        public SettingSubGroupDisplayStyle settingSubGroupDisplayStyle
        {
            get { return _settingSubGroupDisplayStyle; }
            set
            {
                _settingSubGroupDisplayStyle = value;
            }
        }

        /// <summary>
        /// Defaults to null, unlike Setting.Name, which starts empty.
        /// </summary>
        private string _Name;
        [JsonMergeKey]
        public string Name
        {
            get { return _Name; }
            set
            {
                if (value != _Name)
                {
                    _Name = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Name"));
                }
            }
        }
        
        private bool _visible = true;
        [Newtonsoft.Json.JsonIgnore]
        public bool visible
        {
            get { return _visible; }
            set
            {
                if (value != _visible)
                {
                    _visible = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("visible"));
                }
            }
        }

        /// <summary>
        /// Both collections start empty and non-null. Replacing one with a different instance
        /// raises PropertyChanged, while the collection itself reports added or removed items.
        /// </summary>
        private ObservableCollection<SettingGroup> _Groups = new ObservableCollection<SettingGroup>();
        public ObservableCollection<SettingGroup> Groups
        {
            get { return _Groups; }
            set
            {
                if (value != _Groups)
                {
                    _Groups = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Groups"));
                }
            }
        }

        private ObservableCollection<Setting> _Settings = new ObservableCollection<Setting>();
        public ObservableCollection<Setting> Settings
        {
            get { return _Settings; }
            set
            {
                if (value != _Settings)
                {
                    _Settings = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Settings"));
                }
            }
        }

        private string _Description;
        [Newtonsoft.Json.JsonIgnore]
        public string Description
        {
            get { return _Description; }
            set
            {
                if (value != _Description)
                {
                    _Description = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Description"));
                }
            }
        }

        /// <summary>
        /// Has no initializer, so it holds the enum's default value until set.
        /// </summary>
        private InputMapperIcon.IMIcons _Icon;
        [Newtonsoft.Json.JsonIgnore]
        public InputMapperIcon.IMIcons Icon
        {
            get { return _Icon; }
            set
            {
                if (value != _Icon)
                {
                    _Icon = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Icon"));
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public SettingGroup g(string groupName)
        {
            return getGroup(groupName);
        }

        public SettingGroup getGroup(string groupName)
        {
            // Matching uses string ==, so it is case-sensitive; with duplicate names the first in
            // collection order is returned.
            if (Groups.Where((g) => g.Name == groupName).Count() > 0)
            {
                return Groups.Where((g) => g.Name == groupName).First();
            }
            else
            {
                return null;
            }
        }

        public object v(string settingName)
        {
            // Reads Value straight off getSetting's result, so a missing name throws
            // NullReferenceException instead of returning null.
            return getSetting(settingName).Value;
        }

        public Setting s(string settingName)
        {
            return getSetting(settingName);
        }

        public Setting getSetting(string settingName)
        {
            if (Settings.Where((g) => g.Name == settingName).Count() > 0)
            {
                return Settings.Where((g) => g.Name == settingName).First();
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Returning dynamic lets callers chain lookups such as group["Audio"]["Volume"].Value,
        /// with member names resolved at run time.
        /// </summary>
        public dynamic this[string str]
        {
            get
            {
                // When a group and a setting share a name, the lookup returns the group; that
                // setting is then reachable only through getSetting or s.
                if (Groups.Where(g => g.Name == str).Count() > 0)
                {
                    // Each lookup, hit or miss, writes a line to the console.
                    System.Console.WriteLine("========== Key Looup Group Found: " + str);
                    return Groups.Where(g => g.Name == str).First();
                }
                else if (Settings.Where(s => s.Name == str).Count() > 0)
                {
                    System.Console.WriteLine("========== Key Looup Setting Found: " + str);
                    return Settings.Where(s => s.Name == str).First();
                } else
                {
                    System.Console.WriteLine("========== Key Looup NONE Found: " + str);
                    return null;
                }
            }
        }
    }
}
