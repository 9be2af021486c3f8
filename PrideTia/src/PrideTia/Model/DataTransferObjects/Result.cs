using System.Collections.Generic;

namespace PrideTia.Model.DataTransferObjects
{
    /// <summary>
    /// One video as youtube-dl describes it. A shallow result (from a search) holds only what a
    /// result list shows; a full one also holds the formats and the indexes of the best of them.
    /// </summary>
    public class Result
    {
        public Result()
        {
            Thumbnails = new List<string>();
            Formats = new List<Format>();
            BestVideoFormat = -1;
            BestAudioFormat = -1;
            BestVideoFormatWithAudio = -1;
            BestAudioFormatWithSmallestVideo = -1;
        }

        public string WebpageUrl { get; set; }

        /// <summary>
        /// youtube-dl's extractor name, e.g. "youtube".
        /// </summary>
        public string Extractor { get; set; }

        public bool IsShallow { get; set; }

        public string Title { get; set; }

        public string Artist { get; set; }

        /// <summary>
        /// The length as "m:ss" or "h:mm:ss"; null when unknown.
        /// </summary>
        public string Duration { get; set; }

        /// <summary>
        /// Thumbnail URLs, the best first.
        /// </summary>
        public List<string> Thumbnails { get; set; }

        public List<Format> Formats { get; set; }

        /// <summary>
        /// Index into Formats of the best format with a video track (maybe without audio), -1 if none.
        /// </summary>
        public int BestVideoFormat { get; set; }

        /// <summary>
        /// Index into Formats of the best audio-only format, -1 if none.
        /// </summary>
        public int BestAudioFormat { get; set; }

        /// <summary>
        /// Index into Formats of the best format with both video and audio, -1 if none.
        /// </summary>
        public int BestVideoFormatWithAudio { get; set; }

        /// <summary>
        /// Index into Formats of the format with audio and the smallest video, -1 if none.
        /// </summary>
        public int BestAudioFormatWithSmallestVideo { get; set; }
    }
}
