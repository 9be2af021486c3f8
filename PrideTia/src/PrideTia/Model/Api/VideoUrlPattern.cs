using System.Text.RegularExpressions;

namespace PrideTia.Model.Api
{
    /// <summary>
    /// The URL forms of one host's videos. Kept apart from the searchers, whose logo ties them to WPF.
    /// </summary>
    public class VideoUrlPattern
    {
        /// <summary>
        /// youtube.com/watch?v=ID (also www., m., music.), youtube.com/embed/ID,
        /// youtube.com/shorts/ID and youtu.be/ID; the id has 11 characters.
        /// </summary>
        public static readonly VideoUrlPattern YouTube = new VideoUrlPattern(
            @"^(?:https?://)?(?:(?:www|m|music)\.)?(?:youtube\.com/(?:watch\?(?:[^#]*&)?v=|embed/|shorts/)|youtu\.be/)([\w-]{11})(?![\w-])");

        /// <summary>
        /// vevo.com/watch/ID, vevo.com/watch/artist/ID, vevo.com/watch/artist/title/ID and
        /// embed.vevo.com/?isrc=ID; the id is a 12 character ISRC.
        /// </summary>
        public static readonly VideoUrlPattern Vevo = new VideoUrlPattern(
            @"^(?:https?://)?(?:(?:www|embed)\.)?vevo\.com/(?:watch/(?:[^/?#]+/){0,2}|\?(?:[^#]*&)?isrc=)([a-z0-9]{12})(?![a-z0-9])");

        private readonly Regex _regex;

        /// <summary>
        /// The pattern's first group is the video id.
        /// </summary>
        public VideoUrlPattern(string pattern)
        {
            _regex = new Regex(pattern, RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// The video id in the URL, or an empty string when the URL has another form.
        /// </summary>
        public string GetVideoId(string url)
        {
            var match = _regex.Match((url ?? string.Empty).Trim());
            return match.Success ? match.Groups[1].Value : string.Empty;
        }

        public bool IsDirectUrl(string text)
        {
            return !string.IsNullOrEmpty(GetVideoId(text));
        }
    }
}
