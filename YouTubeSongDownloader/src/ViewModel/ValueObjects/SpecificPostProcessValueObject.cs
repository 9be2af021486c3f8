/*
 * Holds a single file extension for one download's specific post-processing. Unlike the other
 * value objects, it raises no change notifications.
 */
namespace YouTubeSongDownloader.ViewModel.ValueObjects
{
	public class SpecificPostProcessValueObject
	{
		private string _fileExtension;

	    public string FileExtension
	    {
	        get
	        {
	            return _fileExtension;
	        }
	        set
	        {
	            if (value == _fileExtension)
	            {
	                return;
	            }
	            _fileExtension = value;
	        }
	    }
	}
}
