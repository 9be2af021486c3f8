/*
 * Holds one Result and, when a shallow one is assigned, fetches its full details on a background
 * task through a youtube-dl wrapper. The Result setter starts Parse, which checks that the
 * result's extractor belongs to a supported host, stops any wrapper call in progress and assigns
 * the fetched result back through the same setter. IsParsing is true while the fetch runs.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using PrideTia.Model;
using PrideTia.Model.Api;
using PrideTia.Model.DataTransferObjects;

namespace PrideTia.ViewModel.ViewModels
{
	public class ParseModel : INotifyPropertyChanged
	{
		private bool _isParsing;
		private Result _result;
		private readonly YouTubeDlWrapper _youTubeDlWrapper = new YouTubeDlWrapper();

		public ParseModel()
		{
		}

		private void Parse()
		{
			if (Result == null || string.IsNullOrWhiteSpace(Result.WebpageUrl))
				return;

			// Results whose extractor no supported host names keep their shallow data.
			if (!StreamParserModel.Instance.SupportedHosts.Any(streamingHostSearcher => Result.Extractor == streamingHostSearcher.GetExtractorName()))
				return;

			try
			{
				IsParsing = true;
				_youTubeDlWrapper.Stop();
				// If the fetched result is itself marked shallow, the setter starts another Parse.
				Result = _youTubeDlWrapper.GetResultsForUrl(Result.WebpageUrl, null);
			}
			catch (Exception)
			{
			}
			finally
			{
				// Also reached when the fetch throws; that exception is dropped and the shallow
				// Result stays in place.
				IsParsing = false;
			}
		}

		public bool IsParsing
		{
			get { return _isParsing; }
			set
			{
				if (value == _isParsing)
					return;
				_isParsing = value;
				OnPropertyChanged();
			}
		}

		public Result Result
		{
			get { return _result; }
			set
			{
				if (Equals(value, _result))
					return;
				_result = value;
				OnPropertyChanged();
				// The detailed result fetched by Parse comes back through this setter.
				if (value != null && value.IsShallow == true)
				{
					Task.Factory.StartNew(Parse);
				}
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

		protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
			var handler = PropertyChanged;
			if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
