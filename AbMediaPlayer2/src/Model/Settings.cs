/*
 * Hides the base Load so loading a file yields this Settings type.
 */
using AbCommons.Models;
using AbGui.Models;

namespace AbMediaPlayer2.Model
{
    public class Settings : BaseSettings
    {
        public static new Settings Load(string filePath)
        {
            return BaseSettings.Load<Settings>(filePath);
        }
    }
}
