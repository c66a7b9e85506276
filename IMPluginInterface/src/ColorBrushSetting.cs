/*
 * Setting subclass with no members beyond those inherited from Setting.
 */
namespace IMPluginInterface
{
    public class ColorBrushSetting : Setting
    {
        public ColorBrushSetting()
        {
            
        }
    }
}
