/*
 * Base for a named, bindable setting whose payload is an untyped Value. Every property setter
 * raises PropertyChanged only when the new value differs. Name and Value are serialized, with Name
 * marked as the merge key. The visibility flags, description and icon are display-only and skipped
 * by JSON.
 */
using InputMapperIcons;
using System.ComponentModel;

namespace IMPluginInterface
{
    public class Setting : INotifyPropertyChanged
    {
        public Setting()
        {

        }

        public Setting(string name)
        {
            Name = name;
        }

        /// <summary>
        /// All three visibility flags start true, so a new setting shows itself, its label and its
        /// description.
        /// </summary>
        private bool _Visible = true;
        [Newtonsoft.Json.JsonIgnore]
        public bool Visible
        {
            get { return _Visible; }
            set
            {
                if (value != _Visible)
                {
                    _Visible = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Visible"));
                }
            }
        }
        private bool _LabelVisible = true;
        [Newtonsoft.Json.JsonIgnore]
        public bool LabelVisible
        {
            get { return _LabelVisible; }
            set
            {
                if (value != _LabelVisible)
                {
                    _LabelVisible = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("LabelVisible"));
                }
            }
        }

        private bool _DescriptionVisible = true;
        [Newtonsoft.Json.JsonIgnore]
        public bool DescriptionVisible
        {
            get { return _DescriptionVisible; }
            set
            {
                if (value != _DescriptionVisible)
                {
                    _DescriptionVisible = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("DescriptionVisible"));
                }
            }
        }

        /// <summary>
        /// Starts as an empty string rather than null; the one-argument constructor replaces it.
        /// </summary>
        private string _Name = "";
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

        private object _Value;
        public object Value
        {
            get { return _Value; }
            set
            {
                // object.Equals compares boxed values by content, so assigning 5 over a stored 5
                // raises nothing, and null over null also raises nothing.
                if (!Equals(value, _Value))
                {
                    _Value = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Value"));
                }
            }
        }

        private string _Description = "";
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
        /// Defaults to Undefined until an icon is assigned.
        /// </summary>
        private InputMapperIcon.IMIcons _Icon = InputMapperIcon.IMIcons.Undefined;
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

        /// <summary>
        /// C# lets only the declaring class invoke an event, so subclasses such as ComboBoxSetting
        /// and FileSetting raise PropertyChanged through this method. The setters in this class
        /// invoke the event directly, so an override sees only the calls made through here.
        /// </summary>
        public virtual void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            PropertyChanged?.Invoke(this, e);
        }
    }
}
