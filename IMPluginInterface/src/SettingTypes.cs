/*
 * Defines Setting subclasses. Most carry only their type; ComboBoxSetting adds a list of choices,
 * and FileSetting adds a command that picks a file path into Value.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;

namespace IMPluginInterface
{
    public class DeviceSelectionSetting : Setting
    {
        public DeviceSelectionSetting()
        {

        }
    }

    public class ComboBoxSetting : Setting
    {
        /// <summary>
        /// Choices are not serialized, so a deserialized instance starts with an empty list; only
        /// the inherited Value is stored.
        /// </summary>
        private ObservableCollection<object> _Choices = new ObservableCollection<object>();
        [Newtonsoft.Json.JsonIgnore]
        public ObservableCollection<object> Choices
        {
            get
            {
                return _Choices;
            }
            set
            {
                if (value != _Choices)
                {
                    _Choices = value;
                    this.OnPropertyChanged(new PropertyChangedEventArgs("Choices"));
                }
            }
        }
    }

    public class ProfileSelectionSetting : Setting
    {
        public ProfileSelectionSetting()
        {

        }
    }

	public class TextSetting : Setting
	{
        public TextSetting()
        {

        }
    }

	public class FileSetting : Setting
	{
		public FileSetting()
		{ 
		}

        /// <summary>
        /// The defaults accept any file; Filter is a list of label and pattern pairs separated by
        /// |.
        /// </summary>
        private string _DefaultExt = "*.*";
		[Newtonsoft.Json.JsonIgnore]
        public string DefaultExt
        {
			get { return _DefaultExt; }
			set
            {
				if (value != _DefaultExt)
                {
					_DefaultExt = value;
					this.OnPropertyChanged(new PropertyChangedEventArgs("DefaultExt"));
				}
			}
        }

		private string _Filter = "All Files(*.*)|*.*";
		[Newtonsoft.Json.JsonIgnore]
		public string Filter
		{
			get { return _Filter; }
			set
			{
				if (value != _Filter)
				{
					_Filter = value;
					this.OnPropertyChanged(new PropertyChangedEventArgs("Filter"));
				}
			}
		}

		private System.Windows.Input.ICommand _clickCommand;
		[Newtonsoft.Json.JsonIgnore]
		public System.Windows.Input.ICommand OpenFileDialog
		{
			get
			{
				// Created on first read and reused afterwards; running it opens the dialog.
				return _clickCommand ?? (_clickCommand = new CommandHandler(() =>
				{
					OpenFileDialogAction();
				}, true));
			}
		}
        private void OpenFileDialogAction()
        {
            Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();
            dialog.DefaultExt = DefaultExt;
            dialog.Filter = Filter;

            // ShowDialog blocks until the dialog closes and returns true only when the user
            // confirms a file.
            bool? result = dialog.ShowDialog();
            if (result == true)
            {
                string filename = dialog.FileName;
                // Cancelling leaves Value unchanged. On confirm, the full path goes into the
                // inherited Value, which raises PropertyChanged if it differs.
                Value = filename;
            }

        }
    }
    public class BrushSetting : Setting
    {
        public BrushSetting()
        {
        }
    }

    public class IntRollerSetting : Setting
    {
        public IntRollerSetting()
        {
            
        }
    }
}
