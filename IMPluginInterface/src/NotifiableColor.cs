/*
 * Mutable ARGB color whose channels may be null, raising PropertyChanged whenever a channel
 * actually changes. A null channel means unset: MergeColor copies a source color and lets only the
 * overlay's non-null channels replace it.
 */
namespace IMPluginInterface
{
    //One of the main ways to represent color in input mapper
    public class NotifiableColor : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Defaults are opaque black: A is 255 and R, G and B are 0.
        /// </summary>
        private byte? _A = 255;
        public byte? A
        {
            get { return _A; }
            set
            {
                // Nullable comparison treats null as equal to null, so assigning null to a null
                // channel raises no event.
                if (value != _A)
                {
                    _A = value;
                    PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("A"));
                }
            }
        }

        private byte? _R = 0;
        public byte? R
        {
            get { return _R; }
            set
            {
                if (value != _R)
                {
                    _R = value;
                    PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("R"));
                }
            }
        }
        private byte? _G = 0;
        public byte? G
        {
            get { return _G; }
            set
            {
                if (value != _G)
                {
                    _G = value;
                    PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("G"));
                }
            }
        }
        private byte? _B = 0;
        public byte? B
        {
            get { return _B; }
            set
            {
                if (value != _B)
                {
                    _B = value;
                    PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("B"));
                }
            }
        }

        public NotifiableColor() { }
        /// <summary>
        /// Channels come in R, G, B, A order here, unlike FromArgb, and A defaults to 255; null
        /// arguments leave those channels unset.
        /// </summary>
        public NotifiableColor(byte? R, byte? G, byte? B, byte? A = 255)
        {
            this.R = R;
            this.G = G;
            this.B = B;
            this.A = A;
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public override string ToString()
        {
            // Alpha is left out, so opaque red prints as "255,0,0", and a null channel prints as
            // an empty field.
            return string.Format("{0},{1},{2}", R, G, B);
        }

        /// <summary>
        /// Takes non-null bytes in A, R, G, B order, so every channel of the result is set.
        /// </summary>
        public static NotifiableColor FromArgb(byte a, byte r, byte g, byte b)
        {
            return new NotifiableColor() { A = a, R = r, G = g, B = b };
        }
    }

    public static class NotifiableColorExtensionMethods
    {
        public static IMPluginInterface.NotifiableColor MergeColor(this IMPluginInterface.NotifiableColor sourceColor, IMPluginInterface.NotifiableColor overlayColor)
        {
            // Works on a new copy, leaving sourceColor unchanged. Example: source (R10, G20, B30,
            // A255) with overlay (null, 99, null, null) gives (10, 99, 30, 255).
            var c = new IMPluginInterface.NotifiableColor(sourceColor.R, sourceColor.G, sourceColor.B, sourceColor.A);
            if (overlayColor.R != null)
            {
                c.R = overlayColor.R;
            }
            if (overlayColor.G != null)
            {
                c.G = overlayColor.G;
            }
            if (overlayColor.B != null)
            {
                c.B = overlayColor.B;
            }
            if (overlayColor.A != null)
            {
                c.A = overlayColor.A;
            }
            return c;
        }
    }
}
