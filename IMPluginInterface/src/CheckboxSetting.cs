/*
 * Setting subclass that adds no members; only its type sets it apart.
 */
namespace IMPluginInterface
{
    public class CheckboxSetting : Setting
    {
        public CheckboxSetting()
        {
        }
    }
}
