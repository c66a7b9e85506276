/*
 * Stores WPF brushes as plain property values and rebuilds them on demand. SerializableBrush is
 * the base, and its ToBrush returns null. The color variant keeps four byte channels with change
 * notification, and the image variant keeps an image plus its tiling, stretch and alignment
 * settings. Each ToBrush call creates a new Brush.
 */
using System.Windows.Media;

namespace IMPluginInterface
{
    public class SerializableBrush
    {
        /// <summary>
        /// Base fallback: a plain SerializableBrush yields no brush, so callers get null unless a
        /// subclass overrides this.
        /// </summary>
        public virtual Brush ToBrush()
        {
            return null;
        }
    }
    
    public class SerializableColorBrush : SerializableBrush, System.ComponentModel.INotifyPropertyChanged
    {
        private byte _R;
        private byte _G;
        private byte _B;
        private byte _A;

        public byte R
        {
            get { return _R; }
            set
            {
                // Only a real change raises PropertyChanged, carrying the channel name.
                if (_R != value)
                {
                    _R = value;
                    PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("R"));
                }
            }
        }

        public byte G
        {
            get { return _G; }
            set
            {
                if (_G != value)
                {
                    _G = value;
                    PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("G"));
                }
            }
        }
        public byte B
        {
            get { return _B; }
            set
            {
                if (_B != value)
                {
                    _B = value;
                    PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("B"));
                }
            }
        }

        public byte A
        {
            get { return _A; }
            set
            {
                if (_A != value)
                {
                    _A = value;
                    PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("A"));
                }
            }
        }

        /// <summary>
        /// Reads only the brush's Color; other SolidColorBrush settings such as Opacity are not
        /// kept.
        /// </summary>
        public SerializableColorBrush(SolidColorBrush Brush)
        {
            this.A = Brush.Color.A;
            this.R = Brush.Color.R;
            this.G = Brush.Color.G;
            this.B = Brush.Color.B;
        }

        public SerializableColorBrush(System.Windows.Media.Color color)
        {
            this.A = color.A;
            this.R = color.R;
            this.G = color.G;
            this.B = color.B;
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public override Brush ToBrush()
        {
            // Channels are passed in A, R, G, B order; for example A 255, R 0, G 128, B 0 gives an
            // opaque green brush.
            return new SolidColorBrush(System.Windows.Media.Color.FromArgb(A, R, G, B));
        }
    }
    public class SerializableImageBrush : SerializableBrush
    {
        public ImageSource ImageSource { get; set; }
        public TileMode TileMode { get; set; }
        public Stretch Stretch { get; set; }
        public AlignmentX AlignmentX { get; set; }
        public AlignmentY AlignmentY { get; set; }

        /// <summary>
        /// Leaves every property at its default, with no ImageSource.
        /// </summary>
        public SerializableImageBrush()
        {
        }
        /// <summary>
        /// Copies five properties; other ImageBrush settings such as Viewport or Opacity are not
        /// carried over, and ImageSource refers to the same object as in the given brush.
        /// </summary>
        public SerializableImageBrush(ImageBrush Brush)
        {
            this.ImageSource = Brush.ImageSource;
            this.TileMode = Brush.TileMode;
            this.Stretch = Brush.Stretch;
            this.AlignmentX = Brush.AlignmentX;
            this.AlignmentY = Brush.AlignmentY;
        }

        public override Brush ToBrush()
        {
            return new ImageBrush()
            {
                ImageSource = this.ImageSource,
                TileMode = this.TileMode,
                Stretch = this.Stretch,
                AlignmentX = this.AlignmentX,
                AlignmentY = this.AlignmentY
            };
        }
    }
}
