/*
 * Holds the user's download settings, raises change notifications for WPF binding and is
 * serialized to XML. The constructor fills the lists of choices and picks defaults by writing
 * fields directly, so no notifications fire and no folders are created at that point. The lists
 * are marked XmlIgnore, so on load they come from the constructor while XmlSerializer assigns the
 * selected values through the public setters. That means setter side effects apply on load too:
 * folders get created, and the two conversion switches overwrite their dependent flags.
 * GenerateDefaultPostProcessOptions copies a subset of the current values into a new options
 * object for a download.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using AbLanguage.ViewModels;
using KKCore;
using CodecInfo = YouTubeSongDownloader.Model.Ffmpeg.CodecInfo;

namespace YouTubeSongDownloader.ViewModel.ValueObjects
{
    /// <summary>
    /// The XML root is named SettingsModel, not after the class, so stored files must use that
    /// element name.
    /// </summary>
    [XmlRoot(ElementName = "SettingsModel")]
    public class Settings : INotifyPropertyChanged
    {
        #region private fields

        private LanguageViewModel _language;
        private bool _showAdvertisement;
        private string _videoDownloadFolder;
        private string _musicDownloadFolder;
        private VideoFormatValueObject _videoFormat;
        private AudioFormatValueObject _audioFormat;
        private ResolutionValueObject _resolution;
        private List<VideoFormatValueObject> _videoFormats;
        private List<AudioFormatValueObject> _audioFormats;
        private List<ResolutionValueObject> _resolutions;
        private bool _overrideExistingFiles;
        /// <summary>
        /// These four start as true, while ShouldScaleVideo starts false; the coupling between them
        /// only acts through the setters.
        /// </summary>
        private bool _shouldConvertVideo = true;
        private bool _useAudioFormat = true;
        private bool _shouldChangeAudioBitrate = true;
        private bool _shouldConvertAudio = true;
        private bool _shouldScaleVideo;
        private AudioBitrateValueObject _audioBitrate;
        private List<AudioBitrateValueObject> _audioBitrates;
        private bool _normalizeMp3;

        #endregion

        public Settings()
        {
            this._audioFormats = new List<AudioFormatValueObject>
            {
                new AudioFormatValueObject { Format = CodecInfo.AudioFormatType.MP3 },
                new AudioFormatValueObject { Format = CodecInfo.AudioFormatType.AAC },
                new AudioFormatValueObject { Format = CodecInfo.AudioFormatType.Opus },
                new AudioFormatValueObject { Format = CodecInfo.AudioFormatType.Vorbis }
            };

            // The default is the list's own first instance, so a reference comparison with a list
            // item can find it.
            this._audioFormat = this._audioFormats[0];

            this._resolutions = new List<ResolutionValueObject>
            {
                new ResolutionValueObject { Resolution = ValueObjects.Resolution.x1080 },
                new ResolutionValueObject { Resolution = ValueObjects.Resolution.x720 },
                new ResolutionValueObject { Resolution = ValueObjects.Resolution.x480 },
                new ResolutionValueObject { Resolution = ValueObjects.Resolution.x360 },
                new ResolutionValueObject { Resolution = ValueObjects.Resolution.x240 },
                new ResolutionValueObject { Resolution = ValueObjects.Resolution.x144 },
            };

            // Defaults to the first list entry, x1080.
            this._resolution = this._resolutions[0];

            this._videoFormats = new List<VideoFormatValueObject>
            {
                new VideoFormatValueObject { Format = CodecInfo.VideoFormatType.Mpeg4 },
                new VideoFormatValueObject { Format = CodecInfo.VideoFormatType.Avi },
                new VideoFormatValueObject { Format = CodecInfo.VideoFormatType.Mkv }
            };

            this._videoFormat = this._videoFormats[0];

            this._audioBitrates = new List<AudioBitrateValueObject>
            {
                new AudioBitrateValueObject { Bitrate = CodecInfo.AudioBitrate.c320kbps },
                new AudioBitrateValueObject { Bitrate = CodecInfo.AudioBitrate.c192kbps },
                new AudioBitrateValueObject { Bitrate = CodecInfo.AudioBitrate.c160kbps },
                new AudioBitrateValueObject { Bitrate = CodecInfo.AudioBitrate.c128kbps },
                new AudioBitrateValueObject { Bitrate = CodecInfo.AudioBitrate.c96kbps },
            };

            // Index 2 selects c160kbps as the default bitrate.
            this._audioBitrate = this._audioBitrates[2];

            // Written to the fields, bypassing the setters, so these folders are not created here.
            this._videoDownloadFolder =    Environment.GetFolderPath(Environment.SpecialFolder.MyVideos);
            this._musicDownloadFolder =    Environment.GetFolderPath(Environment.SpecialFolder.MyMusic);

            this._overrideExistingFiles = true;
            this._showAdvertisement = true;
        }

        /// <summary>
        /// Returns a new object on each call. Only these seven values are carried over;
        /// AudioBitrate, NormalizeMp3 and the conversion switches are not part of it.
        /// </summary>
        public PostProcessValueObject GenerateDefaultPostProcessOptions()
        {
            return new PostProcessValueObject
            {
                OverrideExisting = this.OverrideExistingFiles,
                VideoTargetLocation = this.VideoDownloadFolder,
                AudioTargetLocation = this.MusicDownloadFolder,

                VideoFormat = this.VideoFormat,
                AudioFormat = this.AudioFormat,
                Resolution = this.Resolution,

                UseAudioFormat = this.UseAudioFormat
            };
        }


        #region properties

        /// <summary>
        /// Not serialized, so the list of choices always comes from the constructor.
        /// </summary>
        [XmlIgnore]
        public List<ResolutionValueObject> Resolutions
        {
            get { return this._resolutions; }
            set
            {
                // Assigning the same list instance raises no notification.
                if (value == this._resolutions) { return; }
                this._resolutions = value;
                this.OnPropertyChanged();
            }
        }

        public ResolutionValueObject Resolution
        {
            get { return this._resolution; }
            set
            {
                if (value == this._resolution) { return; }
                this._resolution = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Turning video conversion on or off also sets ShouldScaleVideo to the same value, which
        /// raises that property's own notification when it changes. Example: setting false here
        /// makes ShouldScaleVideo false.
        /// </summary>
        public bool ShouldConvertVideo
        {
            get { return this._shouldConvertVideo; }
            set
            {
                if (value == this._shouldConvertVideo) return;
                this._shouldConvertVideo = value;
                this.OnPropertyChanged();
                // Reads the field just stored, after this property's own notification has fired.
                this.ShouldScaleVideo = this._shouldConvertVideo;
            }
        }

        public bool UseAudioFormat
        {
            get { return this._useAudioFormat; }
            set
            {
                if (value == this._useAudioFormat) return;
                this._useAudioFormat = value;
                this.OnPropertyChanged();
            }
        }
        public bool ShouldChangeAudioBitrate
        {
            get { return this._shouldChangeAudioBitrate; }
            set
            {
                if (value == this._shouldChangeAudioBitrate) return;
                this._shouldChangeAudioBitrate = value;
                this.OnPropertyChanged();
            }
        }
        /// <summary>
        /// Mirrors the video switch: the new value is copied to ShouldChangeAudioBitrate.
        /// </summary>
        public bool ShouldConvertAudio
        {
            get { return this._shouldConvertAudio; }
            set
            {
                if (value == this._shouldConvertAudio) return;
                this._shouldConvertAudio = value;
                this.OnPropertyChanged();
                this.ShouldChangeAudioBitrate = this._shouldConvertAudio;
            }
        }
        public bool ShouldScaleVideo
        {
            get { return this._shouldScaleVideo; }
            set
            {
                if (value == this._shouldScaleVideo) return;
                this._shouldScaleVideo = value;
                this.OnPropertyChanged();
            }
        }

        [XmlIgnore]
        public List<AudioBitrateValueObject> AudioBitrates
        {
            get { return this._audioBitrates; }
            set
            {
                if (value == this._audioBitrates) { return; }
                this._audioBitrates = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Serialized, unlike the list it is chosen from.
        /// </summary>
        public AudioBitrateValueObject AudioBitrate
        {
            get { return this._audioBitrate; }
            set
            {
                if (value == this._audioBitrate) { return; }
                this._audioBitrate = value;
                this.OnPropertyChanged();
            }
        }

        [XmlIgnore]
        public List<AudioFormatValueObject> AudioFormats
        {
            get { return this._audioFormats; }
            set
            {
                if (value == this._audioFormats) { return; }
                this._audioFormats = value;
                this.OnPropertyChanged();
            }
        }

        public bool NormalizeMp3
        {
            get { return this._normalizeMp3; }
            set
            {
                if (value == this._normalizeMp3) return;
                this._normalizeMp3 = value;
                this.OnPropertyChanged();
            }
        }

        [XmlIgnore]
        public List<VideoFormatValueObject> VideoFormats
        {
            get { return this._videoFormats; }
            set
            {
                if (value == this._videoFormats) { return; }
                this._videoFormats = value;
                this.OnPropertyChanged();
            }
        }

        public AudioFormatValueObject AudioFormat
        {
            get { return this._audioFormat; }
            set
            {
                // The static Equals accepts a null value without throwing, so null reaches the
                // replacement below.
                if (Equals(value, this._audioFormat)) { return; }

                // Null, Unknown or None formats are logged with a stack trace and replaced by a
                // new MP3 object, which is not the instance held in AudioFormats.
                if (value == null || value.Format == CodecInfo.AudioFormatType.Unknown || value.Format == CodecInfo.AudioFormatType.None)
                {
                    AbLog.Log.Instance.Error("This Audioformat should not happen" + Environment.NewLine + new System.Diagnostics.StackTrace());
                    value = new AudioFormatValueObject { Format = CodecInfo.AudioFormatType.MP3 };
                }

                this._audioFormat = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// value must not be null: its Format is read before any other check.
        /// </summary>
        public VideoFormatValueObject VideoFormat
        {
            get { return this._videoFormat; }
            set
            {
                if (value.Format == CodecInfo.VideoFormatType.Unknown || value.Format == CodecInfo.VideoFormatType.None)
                {
                    AbLog.Log.Instance.Error("This Videoformat should not happen" + Environment.NewLine + new System.Diagnostics.StackTrace());
                    // The passed object itself is changed to Mpeg4 rather than replaced. This
                    // correction runs before the equality guard, so it applies even when value is
                    // the current instance.
                    value.Format = CodecInfo.VideoFormatType.Mpeg4;
                }
                if (value == this._videoFormat) { return; }
                this._videoFormat = value;
                this.OnPropertyChanged();
            }
        }

        public bool OverrideExistingFiles
        {
            get { return this._overrideExistingFiles; }
            set
            {
                if (value == this._overrideExistingFiles) return;
                this._overrideExistingFiles = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Setting a path creates the folder if it is missing, intermediate folders included. If
        /// creation throws, the field already holds the new path.
        /// </summary>
        public string VideoDownloadFolder
        {
            get { return this._videoDownloadFolder; }
            set
            {
                if (value == this._videoDownloadFolder) return;
                this._videoDownloadFolder = value;
                this.OnPropertyChanged();
                if (!Directory.Exists(this._videoDownloadFolder)) { Directory.CreateDirectory(this._videoDownloadFolder); }
            }
        }

        public string MusicDownloadFolder
        {
            get { return this._musicDownloadFolder; }
            set
            {
                if (value == this._musicDownloadFolder) return;
                this._musicDownloadFolder = value;
                // Here the folder is created before the notification, while the video folder
                // setter notifies first.
                if (!Directory.Exists(this._musicDownloadFolder)) { Directory.CreateDirectory(this._musicDownloadFolder); }
                this.OnPropertyChanged();
            }
        }

        public bool ShowAdvertisement
        {
            // While the Advertisements feature flag is on, this reads true whatever was stored;
            // the setter still stores and compares against the field, not the getter.
            get { return AbstractApplication.Information.Features.Advertisements || this._showAdvertisement; }
            set
            {
                if (value == this._showAdvertisement) return;
                this._showAdvertisement = value;
                this.OnPropertyChanged();
            }
        }

        public LanguageViewModel Language
        {
            get { return this._language; }
            set
            {
                if (Equals(value, this._language)) { return; }
                this._language = value;
                this.OnPropertyChanged();
            }
        }

        [XmlIgnore]
        public bool AllowAdvertismentToggle
        {
            get
            {
                // The inverse of the same flag: when advertisements are forced on, the toggle is
                // disallowed.
                return !AbstractApplication.Information.Features.Advertisements;
            }
        }

        [XmlIgnore]
        public string Version
        {
            get
            {
                return AbstractApplication.Information.Version;
            }
        }
        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName supplies the calling property's name, so setters pass no argument.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
