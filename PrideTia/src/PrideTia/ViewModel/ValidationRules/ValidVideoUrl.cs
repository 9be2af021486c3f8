/*
 * Validation rule that accepts a value only when it is a non-blank string from which the assigned
 * streaming host searcher extracts a non-blank video id.
 */
using System.Globalization;
using System.Windows;
using AbCommons.ValidationRules;
using PrideTia.Model.Api;

namespace PrideTia.ViewModel.ValidationRules
{
    public class ValidVideoUrl : AbValidationRule
    {
        public static readonly DependencyProperty StreamingHostSearcherProperty = DependencyProperty.Register("StreamingHostSearcher", typeof(IStreamingHostSearcher), typeof(ValidVideoUrl), new PropertyMetadata(null));
        public IStreamingHostSearcher StreamingHostSearcher { get; set; }
        protected override bool IsValid(object value, CultureInfo cultureInfo = null)
        {
            // A missing searcher is treated as a setup error, so it throws rather than reporting
            // the value as invalid.
            if (StreamingHostSearcher == null)
                throw new System.MissingMemberException("In ValidVideoUrl DP StreamingHostSearcher not set");
             
            // Non-string values become null here and are then rejected by the blank check.
            var url = value as string;

            if (string.IsNullOrWhiteSpace(url))
                return false;

            var videoId = StreamingHostSearcher.GetVideoId(url);

            if (string.IsNullOrWhiteSpace(videoId))
                return false;
             
            return true;
        }
    }
}
