/*
 * Holds a list of setting groups as its value and exposes add and remove commands. The commands
 * only raise events, so whoever subscribes makes the actual change to the list.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace IMPluginInterface
{
    public class MappingsSetting : Setting
    {
        /// <summary>
        /// This Value hides Setting.Value with separate storage, so code holding a plain Setting
        /// reference sees the inherited object property, not this collection. Each item's type name
        /// is written so that group subclasses survive a JSON round trip.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(ItemTypeNameHandling = Newtonsoft.Json.TypeNameHandling.Objects)]
        public new ObservableCollection<SettingGroup> Value { get; set; }

        public MappingsSetting() : base()
        {
            Value = new ObservableCollection<SettingGroup>();
        }

        public event EventHandler addMapping;
        [Newtonsoft.Json.JsonIgnore]
        public ICommand addCommand
        {
            get
            {
                // Created on first read; every later read returns the same command instance.
                return _addCommand ?? (_addCommand = new CommandHandler(() =>
                {
                    addMapping?.Invoke(this, EventArgs.Empty);
                }, true));
            }
        }
        private ICommand _addCommand;

        public event EventHandler removeMapping;
        [Newtonsoft.Json.JsonIgnore]
        public ICommand removeCommand
        {
            get
            {
                return _removeCommand ?? (_removeCommand = new CommandHandler(() =>
                {
                    removeMapping?.Invoke(this, EventArgs.Empty);
                }, true));
            }
        }
        private ICommand _removeCommand;
    }
}
