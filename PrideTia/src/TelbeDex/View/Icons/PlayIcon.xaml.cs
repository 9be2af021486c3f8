namespace TelbeDex.View.Icons
{
    /// <summary>
    /// The play icon (a blank placeholder).
    /// </summary>
    public partial class PlayIcon
    {
        public PlayIcon()
        {
            InitializeComponent();
        }
    }
}
