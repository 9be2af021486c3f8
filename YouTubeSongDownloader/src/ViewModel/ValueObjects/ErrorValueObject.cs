/*
 * Immutable pair of an error's priority and reason, assigned only in the constructor.
 */
namespace YouTubeSongDownloader.ViewModel.ValueObjects
{
	public class ErrorValueObject
	{
		public ErrorValueObject(ErrorValuePriority priority, ErrorValueReason reason)
		{
			this.Priority = priority;
			this.Reason = reason;
		}

		public ErrorValuePriority Priority { get; private set; }

		public ErrorValueReason Reason { get; private set; }
	}
}
