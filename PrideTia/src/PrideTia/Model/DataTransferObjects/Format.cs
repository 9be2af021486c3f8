namespace PrideTia.Model.DataTransferObjects
{
    /// <summary>
    /// One downloadable stream of a video. Numbers are kept as invariant strings, null when
    /// unknown; codecs are normalised to the names ffmpeg and CodecInfo use ("aac", "ogg", "vp9"...).
    /// </summary>
    public class Format
    {
        public string Url { get; set; }

        /// <summary>
        /// The file extension, without the dot.
        /// </summary>
        public string Extension { get; set; }

        public bool HasAudioTrack { get; set; }

        public bool HasVideoTrack { get; set; }

        public string VideoHeight { get; set; }

        public string VideoWidth { get; set; }

        /// <summary>
        /// kbit/s, an integer.
        /// </summary>
        public string AudioBitRate { get; set; }

        /// <summary>
        /// kbit/s, an integer.
        /// </summary>
        public string VideoBitRate { get; set; }

        public string AudioCodec { get; set; }

        public string VideoCodec { get; set; }

        public string FramesPerSeconds { get; set; }

        public string AudioSamplingRate { get; set; }

        public string ContainerFormat { get; set; }
    }
}
