/*
 * Takes each requested song through format selection, download, post-processing and delivery of
 * the final files. StartDownloadProcess resolves formats in PreProcess, re-parsing shallow results
 * with youtube-dl. Downloading then puts one download item, or a DownloadManager grouping several,
 * on the shared _downloadManager. When a queued item stops in the LocalCopied state, ItemOnStopped
 * finds its DownloadItemValueObject, and PostProcessing combines, converts, extracts or normalizes
 * media with ffmpeg, copies the results to the target folders and clears the download cache.
 * FetchModel must run before any download so that _downloadManager exists, and StoreModel stops
 * the queue and writes its state file.
 */
using AbCommons.Helper;
using AbDownloader.Core;
using AbDownloader.Data;
using AbFileSystem.Util;
using AbLog;
using AbNormalize;
using AbNormalize.ViewModel.Vo;
using PrideTia.Model;
using PrideTia.Model.DataTransferObjects;
using KKCore;
using KKCore.Model.Api;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using System.Xml.Serialization;
using ZetaLongPaths;
using YouTubeSongDownloader.Model;
using YouTubeSongDownloader.Model.Ffmpeg;
using YouTubeSongDownloader.ViewModel.ValueObjects;

namespace YouTubeSongDownloader.ViewModel.ViewModels
{
    /// <summary>
    /// Holds the visible download list and the shared download queue, and raises PropertyChanged
    /// when either collection property is replaced.
    /// </summary>
    public class DownloadModel : INotifyPropertyChanged
    {
        #region Constants

        #region Resource keys

        private const string DownloadListFileName = "DownloadList.xml";
        /// <summary>
        /// These keys are looked up through ViewHelper.GetLanguageResourceString to set the item's
        /// status text before re-parsing and before copying.
        /// </summary>
        private const string StatusPreParse = "YouTubeSongDownloader.Download.Status.Pre.Parse";
        private const string StatusPostCopy = "YouTubeSongDownloader.Download.Status.Post.CopyFile";
        /// <summary>
        /// Downloading tests this with EndsWith against the whole format URL, so a URL that has
        /// anything after the suffix, such as a query string, is not treated as a playlist.
        /// </summary>
        private const string ContainerFormatM3U8 = ".m3u8";
        /// <summary>
        /// These names are combined with the application's storage path each time the private path
        /// properties below are read.
        /// </summary>
        private const string ThumbnailFolder = "Thumbnail Cache";
        private const string DownloadCacheFolderName = "Download Cache";
        private const string DownloadStateFileName = "DownloadState.xml";

        #endregion Resource keys

        #endregion Constants

        #region private members

        /// <summary>
        ///     private member of <see cref="Downloads" />
        /// </summary>
        private ObservableCollection<DownloadItemValueObject> _downloads;

        /// <summary>
        ///     A list used to serialize the users download collection.
        /// </summary>
        private ObservableCollection<SongValueObject> _downloadList;

        /// <summary>
        /// This is the shared queue for every download, and it is created only in
        /// FetchDownloadManager. Downloading, RemoveDownloadItem and Initialised therefore need
        /// FetchModel to have run first.
        /// </summary>
        private DownloadManager _downloadManager;

        #endregion private members

        #region ctor

        /// <summary>
        /// Both collections start empty, and FetchDownloadModel relies on Downloads being non-null
        /// because it takes its serializer type from it.
        /// </summary>
        public DownloadModel()
        {
            Downloads = new ObservableCollection<DownloadItemValueObject>();
            DownloadList = new ObservableCollection<SongValueObject>();
        }

        #endregion ctor

        #region public methods


        /// <summary>
        /// Runs the first two stages and returns to the caller at the first await. The item is
        /// added to Downloads before pre-processing, so it is visible while formats are resolved.
        /// Post-processing is not started here; ItemOnStopped starts it once the queued download
        /// finishes. With null options the settings' default post-process options are used.
        /// </summary>
        public async void StartDownloadProcess(SongValueObject song, PostProcessValueObject options)
        {
            song.DownloadTriggert = true;
            var item = new DownloadItemValueObject { SongValueObject = song };
            item.PostProcessValueObject = options ?? MainViewModel.Instance.Settings.GenerateDefaultPostProcessOptions();
            Downloads.Add(item);

            item.ProcessStep = DownloadItemValueObject.Step.PreProcessing;
            var formats = await PreProcess(item);

            // Downloading is entered even when PreProcess failed or found nothing. An empty format
            // list makes it return at once, so the item stays in the Downloading step with nothing
            // queued.
            item.ProcessStep = DownloadItemValueObject.Step.Downloading;
            Downloading(item, formats);
        }

        /// <summary>
        /// Called from the Stopped handler and not awaited. Finished is set only if PostProcessing
        /// completes without throwing; an exception leaves the step at PostProcessing.
        /// </summary>
        private async void ContinueDownloadProcess(DownloadItemValueObject item)
        {
            item.ProcessStep = DownloadItemValueObject.Step.PostProcessing;
            await PostProcessing(item);
            item.ProcessStep = DownloadItemValueObject.Step.Finished;
        }

        /// <summary>
        /// The video branch produces the delivered video, combined with the separate audio stream
        /// or converted where needed. The music branch then produces the audio file, taken from the
        /// audio-only download or extracted from the video, and converted when the settings require
        /// it. Each resulting path is optionally normalized and copied to its target folder.
        /// Afterwards the item's cache files are deleted.
        /// </summary>
        private async Task PostProcessing(DownloadItemValueObject item)
        {
            var locations = new List<string>();
            var deleteLocations = new List<string>();
            try
            {
                if (item.PostProcessValueObject.TargetMedia == PostProcessValueObject.Target.Video
                    || item.PostProcessValueObject.TargetMedia == PostProcessValueObject.Target.MusicAndVideo)
                {
                    // Takes the first download that has a video track. With two formats this is
                    // the video-only stream that GetBestFormat paired with the best audio.
                    var oldLocation = GetVideoFromDownloadItemValueObject(item).Item1.DownloadData.FileDestination;
                    var shouldCombine = VideoAndAudioHasToBeCombined(item);
                    // The non-short-circuit | evaluates VideoHasToBeConverted even when combining.
                    // Either case produces a new file through ConvertVideo, so the source video is
                    // scheduled for deletion, and when combining the audio-only file is scheduled
                    // too.
                    if (shouldCombine | VideoHasToBeConverted(item, oldLocation))
                    {
                        deleteLocations.Add(oldLocation);
                        if (shouldCombine)
                        {
                            deleteLocations.Add(GetAudioFromDownloadItemValueObject(item));
                        }
                        // The ffmpeg work runs on a thread-pool thread, and the returned path
                        // replaces the source as the video to deliver.
                        oldLocation = await Task.Run(() => ConvertVideo(item, shouldCombine));
                    }

                    // A blank path coming back from conversion is dropped, so nothing is copied
                    // for it.
                    if (!string.IsNullOrWhiteSpace(oldLocation))
                    {
                        locations.Add(oldLocation);
                    }
                }


                if (item.PostProcessValueObject.TargetMedia == PostProcessValueObject.Target.Music
                    || item.PostProcessValueObject.TargetMedia == PostProcessValueObject.Target.MusicAndVideo)
                {
                    var audioFile = string.Empty;
                    // No audio-only download exists, so the audio track is pulled out of the video
                    // download. ExtractAudioFromVideo returns null when ffmpeg fails.
                    if (AudioHasToBeStripped(item))
                    {
                        audioFile = await Task.Run(() => ExtractAudioFromVideo(item));
                    }
                    else
                    {
                        audioFile = GetAudioFromDownloadItemValueObject(item);
                    }

                    // A null audio path makes AudioHasToBeConverted return false, and the blank
                    // check below then keeps it out of the copy list.
                    if (AudioHasToBeConverted(item, audioFile))
                    {
                        // The file that existed before conversion, either the extracted track or
                        // the downloaded audio-only stream, is kept so it can be deleted.
                        var oldAudioFile = audioFile;
                        audioFile = await Task.Run(() => ConvertAudio(item, audioFile));
                        deleteLocations.Add(oldAudioFile);
                    }

                    if (!string.IsNullOrWhiteSpace(audioFile))
                    {
                        locations.Add(audioFile);
                    }
                }

                item.Status = ViewHelper.GetLanguageResourceString(StatusPostCopy);
                // FinalFiles is reset here because TransferFile appends every successful copy to
                // it.
                item.FinalFiles = new List<string>();
                var failedTransfers = new List<string>();
                foreach (var fullPath in locations)
                {
                    // Normalization runs on the path in the download cache before the copy, so the
                    // delivered file is the normalized one.
                    if (MainViewModel.Instance.Settings.NormalizeMp3)
                        await Api.NormalizeFile(new StatusVo(), fullPath);
                    // A failed copy marks the item with an error, but the loop continues.
                    // ErrorDetail is overwritten on each failure, so it names only the last failed
                    // path.
                    if (!TransferFile(item, fullPath))
                    {
                        failedTransfers.Add(fullPath);
                        item.HasError = true;
                        item.ErrorDetail = "Could not copy " + fullPath;
                    }
                }

                // Union removes duplicate paths, so a file listed as both a download and an
                // intermediate is deleted once. Every cache file of the item is removed, including
                // the converted outputs that were just copied, but not a file whose copy failed. A
                // failed delete is logged and does not stop the rest.
                foreach (var location in GetFileLocations(item).Union(locations).Union(deleteLocations).Except(failedTransfers))
                {
                    try
                    {
                        if (ZlpIOHelper.FileExists(location))
                        {
                            ZlpIOHelper.DeleteFile(location);
                        }
                    }
                    catch (Exception e)
                    {
                        Log.Error("Could not delete file.", e);
                    }
                }
            }
            catch(Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Each call builds a new wrapper with the configured audio bitrate cast to int, so no
        /// wrapper is shared between items or steps.
        /// </summary>
        private FfmpegWrapper CreateFfmpegWrapper()
        {
            return new FfmpegWrapper((int) MainViewModel.Instance.Settings.AudioBitrate.Bitrate);
        }

        /// <summary>
        /// Writes the combined file next to the video under a free name with the video's own
        /// extension. For example, song.mp4 becomes song(1).mp4, because the source song.mp4
        /// already exists.
        /// </summary>
        private string CombineAudioAndVideo(DownloadItemValueObject item)
        {
            var wrapper = CreateFfmpegWrapper();
            var oldLocation = GetVideoFromDownloadItemValueObject(item).Item1.DownloadData.FileDestination;
            var newLocation = GenerateFileName(ZlpPathHelper.GetDirectoryPathNameFromFilePath(oldLocation), ZlpPathHelper.GetFileNameWithoutExtension(oldLocation), ZlpPathHelper.GetExtension(oldLocation));
            var audioFile = GetAudioFromDownloadItemValueObject(item);
            newLocation = wrapper.CombineAudioAndVideo(
                oldLocation,
                audioFile, newLocation);
            return newLocation;
        }

        /// <summary>
        /// Returns the wrapper's output path. The audio codec is passed only when UseAudioFormat is
        /// set, and the separate audio file only when combining; otherwise both arguments are null.
        /// </summary>
        private string ConvertVideo(DownloadItemValueObject item, bool combineAudioAndVideo = false)
        {
            var videoObject = GetVideoFromDownloadItemValueObject(item);
            var audioFormat = item.PostProcessValueObject.AudioFormat;
            if (!item.PostProcessValueObject.UseAudioFormat)
            {
                audioFormat = null;
            }
            string audioFile = null;
            if (combineAudioAndVideo)
            {
                audioFile = GetAudioFromDownloadItemValueObject(item);
            }
            var oldLocation = videoObject.Item1.DownloadData.FileDestination;
            var format = videoObject.Item2;
            var videoFormat = item.PostProcessValueObject.VideoFormat;
            // When ShouldConvertVideo is off, the output keeps the source's extension and gets a
            // numbered name beside it; for example, song.webm becomes song(1).webm.
            var extension = MainViewModel.Instance.Settings.ShouldConvertVideo ? "."+item.PostProcessValueObject.VideoFormat.FileExtension : ZlpPathHelper.GetExtension(oldLocation);
            var newLocation = GenerateFileName(ZlpPathHelper.GetDirectoryPathNameFromFilePath(oldLocation), ZlpPathHelper.GetFileNameWithoutExtension(oldLocation), extension);
            var wrapper = CreateFfmpegWrapper();
            item.ConversionItem = wrapper;
            // An unparseable VideoHeight yields 0. A target height is passed only when
            // ShouldScaleVideo is set and the heights differ; for example, 1080 against a 720
            // target passes 720. Otherwise 0 is passed as the height.
            int.TryParse(format.VideoHeight, out var height);
            var targetHeight = item.PostProcessValueObject.Resolution.Height;
            if (MainViewModel.Instance.Settings.ShouldScaleVideo && height != targetHeight)
            {
                newLocation = wrapper.ConvertVideo(newLocation, videoFormat.Format, oldLocation, audioFormat?.Format, audioFile, targetHeight);
            }
            else
            {
                newLocation = wrapper.ConvertVideo(newLocation, videoFormat.Format, oldLocation, audioFormat?.Format, audioFile, 0);
            }
            return newLocation;
        }

        /// <summary>
        /// Compares the configured video extension, prefixed with a dot, to the file's extension,
        /// ignoring case. For example, mp4 against song.webm compares .MP4 with .WEBM and returns
        /// true. The result depends only on the extension and not on ShouldConvertVideo.
        /// </summary>
        private bool VideoHasToBeConverted(DownloadItemValueObject item, string videoFileFullPath)
        {
            var videoObject = GetVideoFromDownloadItemValueObject(item);
            var videoFormat = videoObject.Item2;
            return "." + item?.PostProcessValueObject?.VideoFormat?.FileExtension?.ToUpperInvariant() != ZlpPathHelper.GetExtension(videoFileFullPath)?.ToUpperInvariant();
        }

        /// <summary>
        /// Writes beside the source with the target extension under a free name. For example,
        /// song.m4a converted to mp3 becomes song.mp3, or song(1).mp3 if song.mp3 exists.
        /// </summary>
        private string ConvertAudio(DownloadItemValueObject item, string audioLocation)
        {
            var wrapper = CreateFfmpegWrapper();
            item.ConversionItem = wrapper;
            var newLocation = GenerateFileName(ZlpPathHelper.GetDirectoryPathNameFromFilePath(audioLocation), ZlpPathHelper.GetFileNameWithoutExtension(audioLocation), "." + item.PostProcessValueObject.AudioFormat.FileExtension);
            newLocation = wrapper.ConvertAudio(audioLocation, newLocation, item.PostProcessValueObject.AudioFormat.Format);
            return newLocation;
        }

        /// <summary>
        /// Returns false for a null path and whenever ShouldConvertAudio is off. Otherwise
        /// conversion is needed if the extension differs. It is also needed, with
        /// ShouldChangeAudioBitrate on, if the bitrate ffmpeg reports differs from the configured
        /// one; for example, a reported 128 with a setting of 192 converts. The file's metadata is
        /// read before ShouldConvertAudio is checked.
        /// </summary>
        private bool AudioHasToBeConverted(DownloadItemValueObject item, string audioFileFullPath)
        {
            if (audioFileFullPath == null)
            {
                return false;
            }
            string extension = "." + item?.PostProcessValueObject?.AudioFormat?.FileExtension?.ToUpperInvariant();
            string fileExtension = ZlpPathHelper.GetExtension(audioFileFullPath)?.ToUpperInvariant();
            var isSameFormat = extension == fileExtension;
            var metadata = CreateFfmpegWrapper().GetVideoMetadata(audioFileFullPath);
            var isSameBitrate = !MainViewModel.Instance.Settings.ShouldChangeAudioBitrate ||
                                metadata.AudioBitrate == (int) MainViewModel.Instance.Settings.AudioBitrate.Bitrate;
            return MainViewModel.Instance.Settings.ShouldConvertAudio &&
                   (!isSameFormat || !isSameBitrate);
        }

        /// <summary>
        /// Lazily yields the cache path of every download of the item in download order;
        /// PostProcessing uses these paths for cleanup.
        /// </summary>
        private IEnumerable<string> GetFileLocations(DownloadItemValueObject item)
        {
            foreach (var val in item.Downloads)
            {
                yield return val.Item1.DownloadData.FileDestination;
            }
        }

        /// <summary>
        /// Returns the cache path of the first download that has audio and no video. It returns
        /// null when no download is audio-only, including when there are no downloads.
        /// </summary>
        private string GetAudioFromDownloadItemValueObject(DownloadItemValueObject item)
        {
            foreach (var val in item.Downloads)
            {
                if (val.Item2.HasAudioTrack && !val.Item2.HasVideoTrack)
                    return val.Item1.DownloadData.FileDestination;
            }
            return null;
        }

        /// <summary>
        /// Uses the same selection as the method above but returns the whole tuple instead of only
        /// the path.
        /// </summary>
        private Tuple<IDownloadItem, Format, SpecificPostProcessValueObject> GetAudioObjectFromDownloadItemValueObject(DownloadItemValueObject item)
        {
            foreach (var val in item.Downloads)
            {
                if (val.Item2.HasAudioTrack && !val.Item2.HasVideoTrack)
                    return val;
            }
            return null;
        }

        /// <summary>
        /// Returns the first download with a video track, whether or not it also carries audio, or
        /// null when there is none.
        /// </summary>
        private Tuple<IDownloadItem, Format, SpecificPostProcessValueObject> GetVideoFromDownloadItemValueObject(DownloadItemValueObject item)
        {
            foreach (var val in item.Downloads)
            {
                if (val.Item2.HasVideoTrack)
                    return val;
            }
            return null;
        }

        /// <summary>
        /// Returns true when no download is audio-only, so any audio must come from a video
        /// download, as with the BestAudioFormatWithSmallestVideo fallback. It is also true when
        /// there are no downloads at all.
        /// </summary>
        private bool AudioHasToBeStripped(DownloadItemValueObject item)
        {
            foreach (var val in item.Downloads)
            {
                if (!val.Item2.HasVideoTrack && val.Item2.HasAudioTrack)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Maps the format's string fields onto ffmpeg metadata. Bitrates that do not parse become
        /// null, while unparseable width and height become 0, because int.TryParse sets its out
        /// value to 0 on failure.
        /// </summary>
        public FfmpegWrapper.MediaFileMetaInformation Convert(Format param)
        {
            var ret = new FfmpegWrapper.MediaFileMetaInformation();
            int i;
            if (int.TryParse(param.AudioBitRate, out i))
                ret.AudioBitrate = i;
            else
                ret.AudioBitrate = null;
            ret.AudioCodec = param.AudioCodec;
            ret.FrameRate = param.FramesPerSeconds;
            ret.HasAudioTrack = param.HasAudioTrack;
            ret.HasVideoTrack = param.HasVideoTrack;
            ret.SampleRate = param.AudioSamplingRate;
            if (int.TryParse(param.VideoBitRate, out i))
                ret.VideoBitrate = i;
            else
                ret.VideoBitrate = null;
            ret.VideoCodec = param.VideoCodec;
            ret.VideoFormat = param.ContainerFormat;
            i = 0;
            int.TryParse(param.VideoHeight, out i);
            ret.VideoHeight = i;
            int.TryParse(param.VideoWidth, out i);
            ret.VideoWidth = i;
            return ret;
        }

        /// <summary>
        /// Creates the directory if needed, then appends (1), (2) and so on until the name is free.
        /// For example, with song.mp3 and song(1).mp3 present it returns song(2).mp3.
        /// </summary>
        private string GenerateFileName(string directory, string filename, string extension)
        {
            if (!Directory.Exists(directory))
            {
                ZlpIOHelper.CreateDirectory(directory);
            }
            var additional = string.Empty;
            int i = 1;
            while (ZlpIOHelper.FileExists(ZlpPathHelper.Combine(directory, filename + additional + extension)))
            {
                additional = "(" + i + ")";
                i++;
            }
            return ZlpPathHelper.Combine(directory, filename + additional + extension);
        }

        /// <summary>
        /// The extension comes from YouTubeDlWrapper.GetAudioExtension for the video's format, and
        /// the codec type comes from Convert. An FfmpegWrapperException is reported as a
        /// low-priority error and yields null, which PostProcessing then skips. Other exceptions
        /// propagate to the caller.
        /// </summary>
        private string ExtractAudioFromVideo(DownloadItemValueObject item)
        {
            var wrapper = CreateFfmpegWrapper();
            var videoObject = GetVideoFromDownloadItemValueObject(item);
            var oldLocation = videoObject.Item1.DownloadData.FileDestination;
            var audioFormat = YouTubeDlWrapper.GetAudioExtension(videoObject.Item2);
            var newPath = GenerateFileName(ZlpPathHelper.GetDirectoryPathNameFromFilePath(oldLocation),
                ZlpPathHelper.GetFileNameWithoutExtension(oldLocation), "." + audioFormat);
            try
            {
                newPath = wrapper.ExtractAudioFromVideo(oldLocation, newPath, Convert(videoObject.Item2).AudioFormatType);
            }
            catch (FfmpegWrapperException)
            {
                MainViewModel.Instance.ErrorModel.AddError(
                    new ErrorValueObject(ErrorValuePriority.Low,
                        ErrorValueReason.CouldNotExtractAudio));
                return null;
            }
            return newPath;
        }

        /// <summary>
        /// Returns true only when there is more than one download and at least one of them is video
        /// without audio. That is the pair GetBestFormat returns when the chosen video format is
        /// not BestVideoFormatWithAudio.
        /// </summary>
        private bool VideoAndAudioHasToBeCombined(DownloadItemValueObject item)
        {
            if (item.Downloads.Count > 1)
            {
                foreach (var format in item.Downloads)
                {
                    if (format.Item2.HasVideoTrack && !format.Item2.HasAudioTrack)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Files ending with any known video extension go to VideoTargetLocation, skipping Unknown
        /// and None; everything else goes to AudioTargetLocation. The copy keeps the file name. Any
        /// exception turns into false with a log entry. Only successful copies are added to
        /// FinalFiles, which must be initialized before this is called.
        /// </summary>
        private bool TransferFile(DownloadItemValueObject item, string fileDestination)
        {
            var targetLocation = item.PostProcessValueObject.AudioTargetLocation;
            foreach (CodecInfo.VideoFormatType videoFormat in Enum.GetValues(typeof(CodecInfo.VideoFormatType)))
            {
                if (videoFormat != CodecInfo.VideoFormatType.Unknown && videoFormat != CodecInfo.VideoFormatType.None)
                {
                    if (fileDestination.EndsWith(VideoFormatValueObject.GetFileExtension(videoFormat)))
                    {
                        targetLocation = item.PostProcessValueObject.VideoTargetLocation;
                        break;
                    }
                }
            }
            var fullPath = ZlpPathHelper.Combine(targetLocation, ZlpPathHelper.GetFileNameFromFilePath(fileDestination));
            bool success = true;
            try
            {
                PathUtil.CopyFileTo(fileDestination, fullPath, item.PostProcessValueObject.OverrideExisting);
            }
            catch (Exception)
            {
                success = false;
            }
            if (success)
            {
                item.FinalFiles.Add(fullPath);
            }
            if (!success)
            {
                Log.Instance.Error("DownloadModel: TransferFile - " + fileDestination + " not found!");
            }
            return success;
        }

        /// <summary>
        /// The file name is the song title with invalid path characters replaced, placed in the
        /// shared download cache. A single format becomes one download item, and an HLS playlist is
        /// fetched through the M3U8 container parser and saved as .mp4. Several formats are grouped
        /// under one DownloadManager, so the item is tracked through a single download item. A
        /// download cache that may not be created is reported, and nothing is queued.
        /// </summary>
        private void Downloading(DownloadItemValueObject item, List<Format> formats)
        {
            // A null or empty format list, for example after a failed PreProcess, queues nothing
            // and registers no handler.
            if (formats == null || formats.Count == 0)
            {
                return;
            }
            if (formats.Count < 2)
            {
                var format = formats.First();
                if (format.Url.EndsWith(ContainerFormatM3U8))
                {
                    // The playlist result is always saved as .mp4, whatever the format's Extension
                    // says.
                    var filePath = item.SongValueObject.Title + ".mp4";
                    filePath = FileSystemHelper.ReplaceInvalidPathChars(filePath);
                    try
                    {
                        item.DownloadItem = new DownloadContainer(new AbDownloader.ContainerParser.M3U8Parser(),
                        new Uri(format.Url), filePath, DownloadCacheFolder);
                    }
                    catch (UnauthorizedAccessException)
                    {
                        MainViewModel.Instance.ErrorModel?.AddError(new ErrorValueObject(ErrorValuePriority.Medium,
                            ErrorValueReason.FileAuthorizationIssueDownloadCache));
                        return;
                    }
                }
                else
                {
                    var filePath = item.SongValueObject.Title + "." + format.Extension;
                    filePath = FileSystemHelper.ReplaceInvalidPathChars(filePath);
                    try
                    {
                        item.DownloadItem = new DownloadItem(new DownloadItemData(
                        new Uri(format.Url), DownloadCacheFolder, filePath
                        , true));
                    }
                    catch (UnauthorizedAccessException)
                    {
                        MainViewModel.Instance.ErrorModel?.AddError(new ErrorValueObject(ErrorValuePriority.Medium,
                            ErrorValueReason.FileAuthorizationIssueDownloadCache));
                        return;
                    }
                }
                // Recorded so that post-processing can find the cache file and inspect its tracks
                // through the Format.
                item.Downloads.Add(Tuple.Create(item.DownloadItem, format, new SpecificPostProcessValueObject { FileExtension = "." + format.Extension }));
            }
            else
            {
                // Each format becomes its own DownloadItem inside the manager and is recorded in
                // item.Downloads, but only the manager is queued. If creating one of them fails,
                // the method returns with the earlier formats already recorded and nothing queued.
                var manager = new DownloadManager { DownloadData = new DownloadItemData() };
                foreach (var format in formats)
                {
                    var filePath = item.SongValueObject.Title + "." + format.Extension;
                    filePath = FileSystemHelper.ReplaceInvalidPathChars(filePath);
                    IDownloadItem downloadItem;
                    try
                    {
                        downloadItem = new DownloadItem(new DownloadItemData(
                        new Uri(format.Url), DownloadCacheFolder, filePath
                        , true));
                    }
                    catch (UnauthorizedAccessException)
                    {
                        MainViewModel.Instance.ErrorModel?.AddError(new ErrorValueObject(ErrorValuePriority.Medium,
                            ErrorValueReason.FileAuthorizationIssueDownloadCache));
                        return;
                    }
                    manager.DownloadItems.Add(downloadItem);
                    item.Downloads.Add(Tuple.Create(downloadItem, format, new SpecificPostProcessValueObject { FileExtension = "." + format.Extension }));
                }
                item.DownloadItem = manager;
            }
            // The handler is subscribed before queuing, so the item's stop is seen and
            // ItemOnStopped can continue the pipeline.
            item.DownloadItem.Stopped += ItemOnStopped;
            _downloadManager.DownloadItems.Add(item.DownloadItem);
        }

        /// <summary>
        /// A stop in any other state leaves the handler attached, so a later LocalCopied stop still
        /// continues the item. The handler detaches before continuing, so post-processing starts
        /// once. The item is matched by download ID across _downloads, and with duplicates the last
        /// match is used.
        /// </summary>
        private void ItemOnStopped(IDownloadItem sender, EventArgs eventArgs)
        {
            if (sender.State.State != AbDownloader.Core.DownloadState.LocalCopied) return;
            ViewHelper.InvalidateCommands();
            sender.Stopped -= ItemOnStopped;
            DownloadItemValueObject item = null;
            foreach (var t in _downloads)
            {
                if (t.DownloadItem?.DownloadData.ID == sender.DownloadData.ID)
                {
                    item = t;
                }
            }
            if (item != null)
            {
                ContinueDownloadProcess(item);
            }
        }

        /// <summary>
        /// A shallow result is re-parsed with youtube-dl first. Any exception marks the item with
        /// its message and yields an empty list, which ends the process in Downloading without
        /// queuing anything.
        /// </summary>
        private async Task<List<Format>> PreProcess(DownloadItemValueObject item)
        {
            var returnValue = new List<Format>();
            try
            {
                if (item.SongValueObject.Result.IsShallow)
                {
                    item.Status = ViewHelper.GetLanguageResourceString(StatusPreParse);
                    await ParseResult(item);
                }
                // Uses the Result that ParseResult may have replaced. ParseResult handles its own
                // errors, so after a failed re-parse the shallow result is still used here.
                returnValue = GetBestFormat(item.SongValueObject.Result, item.PostProcessValueObject);
            }
            catch (Exception e)
            {
                item.HasError = true;
                item.ErrorDetail = e.Message;
            }
            return returnValue;
        }

        /// <summary>
        /// For video targets with SpecificFormatIndex -1, the best video format is chosen. If it
        /// differs from BestVideoFormatWithAudio, the video and the best audio format are returned
        /// to be combined later. For example, BestVideoFormat 5, BestVideoFormatWithAudio 2 and
        /// BestAudioFormat 1 give Formats[5] and Formats[1].
        /// </summary>
        private List<Format> GetBestFormat(Result result, PostProcessValueObject postProcess)
        {
            var ret = new List<Format>();
            if (result.Formats.Count == 0)
            {
                return ret;
            }
            // A SpecificFormatIndex of -1 means no specific choice was made, and a BestVideoFormat
            // of -1 means the result has no usable video format.
            var targetFormat = postProcess.SpecificFormatIndex == -1
                ? result.BestVideoFormat
                : postProcess.SpecificFormatIndex;
            if (postProcess.TargetMedia == PostProcessValueObject.Target.Video
                || postProcess.TargetMedia == PostProcessValueObject.Target.MusicAndVideo)
            {
                if (targetFormat != -1 && result.BestVideoFormatWithAudio != targetFormat)
                {
                    if (targetFormat != -1)
                    {
                        ret.Add(result.Formats[targetFormat]);
                    }
                    if (result.BestAudioFormat != -1)
                    {
                        ret.Add(result.Formats[result.BestAudioFormat]);
                    }
                    return ret;
                }
            }
            // Reached for Music targets, or when the target format equals
            // BestVideoFormatWithAudio. For example, with both equal to 2, Video gets Formats[2]
            // alone, and MusicAndVideo also gets Formats[BestAudioFormat].
            bool validFormatFound = false;
            if (postProcess.TargetMedia == PostProcessValueObject.Target.Video ||
                postProcess.TargetMedia == PostProcessValueObject.Target.MusicAndVideo)
            {
                if (targetFormat != -1)
                {
                    ret.Add(result.Formats[targetFormat]);
                    validFormatFound = true;
                }
                else
                {
                    MainViewModel.Instance.ErrorModel.AddError(new ErrorValueObject(ErrorValuePriority.Low, ErrorValueReason.NoSuitableVideoFormatFound));
                }
            }
            if (postProcess.TargetMedia == PostProcessValueObject.Target.Music ||
                postProcess.TargetMedia == PostProcessValueObject.Target.MusicAndVideo)
            {
                if (result.BestAudioFormat != -1)
                {
                    ret.Add(result.Formats[result.BestAudioFormat]);
                }
                else
                {
                    // The fallback to the audio inside the smallest video is tried only when no
                    // video format was added. MusicAndVideo without an audio-only format therefore
                    // relies on the chosen video's own track.
                    if (!validFormatFound)
                    {
                        if (result.BestAudioFormatWithSmallestVideo != -1)
                        {
                            ret.Add(result.Formats[result.BestAudioFormatWithSmallestVideo]);
                        }
                        else
                        {
                            MainViewModel.Instance.ErrorModel.AddError(new ErrorValueObject(ErrorValuePriority.Low, ErrorValueReason.NoSuitableAudioFormatFound));
                        }
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Re-queries youtube-dl for the song's page URL on a worker task and replaces the shallow
        /// Result. The query asks for the configured audio and video extensions and height. Update
        /// and no-video failures go to the global error list without flagging the item. Any other
        /// failure flags the item with youtube-dl's error text or a fixed fallback message. In
        /// every error case the old Result is kept.
        /// </summary>
        private static async Task ParseResult(DownloadItemValueObject item)
        {

            var wrapper = new YouTubeDlWrapper();
            try
            {
                var option = new YouTubeDlWrapper.FormatFilterOptions
                {
                    PreferredAudioFormat = item.PostProcessValueObject.AudioFormat.FileExtension,
                    PreferredVideoFormat = item.PostProcessValueObject.VideoFormat.FileExtension,
                    PreferredHeight = item.PostProcessValueObject.Resolution.Height
                };
                item.SongValueObject.Result = await Task<Result>.Factory.StartNew(() =>
                {
                    return wrapper.GetResultsForUrl(item.SongValueObject.Result.WebpageUrl, option);
                });
            }
            catch (YoutubeDlException ex)
            {
                if (ex.Error == YouTubeDlWrapper.YoutubeDlError.CouldNotUpdate)
                {
                    MainViewModel.Instance.ErrorModel.AddError(new ErrorValueObject(ErrorValuePriority.Medium, ErrorValueReason.UpdateYoutubeDl));
                }
                else if (ex.Error == YouTubeDlWrapper.YoutubeDlError.NoVideoFound)
                {
                    MainViewModel.Instance.ErrorModel.AddError(new ErrorValueObject(ErrorValuePriority.Low, ErrorValueReason.NoVideoFound));
                }
                else
                {
                    item.HasError = true;
                    string errorString = wrapper.GetErrorString();
                    item.ErrorDetail = string.IsNullOrWhiteSpace(errorString) ? "something went wrong!" : errorString;
                }
            }
            catch(Exception){
                item.HasError = true;
                var errorString = wrapper.GetErrorString();
                item.ErrorDetail = string.IsNullOrWhiteSpace(errorString) ? "something went wrong!" : errorString;
            }
        }

        /// <summary>
        /// Removes the item from the queue first, then from the visible list; a null item is passed
        /// to both Remove calls unchanged.
        /// </summary>
        public void RemoveDownloadItem(DownloadItemValueObject item)
        {
            _downloadManager.DownloadItems.Remove(item?.DownloadItem);
            Downloads.Remove(item);
        }

        #endregion public methods

        #region public properties

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The setter raises PropertyChanged only when a different collection reference is
        /// assigned.
        /// </summary>
        public ObservableCollection<SongValueObject> DownloadList
        {
            get { return _downloadList; }
            private set
            {
                if (value == _downloadList) return;
                _downloadList = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Unlike DownloadList, this setter compares with Equals before raising PropertyChanged.
        /// </summary>
        public ObservableCollection<DownloadItemValueObject> Downloads
        {
            get
            {
                return _downloads;
            }

            private set
            {
                if (Equals(value, _downloads)) return;
                _downloads = value;
                OnPropertyChanged();
            }
        }

        #endregion public properties

        #region private properties

        /// <summary>
        /// Each read recomputes the path from XmlModelStorer's storage path, and nothing is cached.
        /// </summary>
        private static string DownloadListFilePath
        {
            get
            {
                var path = XmlModelStorer.GetStoragePath(AbstractApplication.Information);
                return  ZlpPathHelper.Combine(path, DownloadListFileName);
            }
        }

        /// <summary>
        /// Also passed as the target folder to every DownloadItem and DownloadContainer created in
        /// Downloading.
        /// </summary>
        internal static string DownloadCacheFolder
        {
            get
            {
                var path = XmlModelStorer.GetStoragePath(AbstractApplication.Information);
                return ZlpPathHelper.Combine(path, DownloadCacheFolderName);
            }
        }

        internal static string ThumbnailPath
        {
            get
            {
                var path = XmlModelStorer.GetStoragePath(AbstractApplication.Information);
                return ZlpPathHelper.Combine(path, ThumbnailFolder);
            }
        }


        private static string DownloadStateFilePath
        {
            get
            {
                var dataPath = XmlModelStorer.GetStoragePath(AbstractApplication.Information);
                return ZlpPathHelper.Combine(dataPath, DownloadStateFileName);
            }
        }
        #endregion

        #region protected methods
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        /// <summary>
        /// Ensures the thumbnail cache folder exists, because LoadImage writes into it without
        /// creating it. It then builds and starts the download manager and always returns true.
        /// </summary>
        public bool FetchModel()
        {
            if (!ZlpIOHelper.DirectoryExists(ThumbnailPath))
            {
                ZlpIOHelper.CreateDirectory(ThumbnailPath);
            }
            FetchDownloadManager();
            return true;
        }

        /// <summary>
        /// Reads the saved download list, skips items that were in the PostProcessing step and
        /// appends the rest to Downloads. A missing file returns at once. Any read or
        /// deserialization error is swallowed, keeping whatever was already added.
        /// </summary>
        private void FetchDownloadModel()
        {
            StreamReader reader = null;
            if (!ZlpIOHelper.FileExists(DownloadListFilePath))
            {
                return;
            }
            try
            {
                var fileStream = new FileStream(ZlpIOHelper.CreateFileHandle(DownloadListFilePath,
                    ZetaLongPaths.Native.CreationDisposition.OpenExisting,
                    ZetaLongPaths.Native.FileAccess.GenericRead,
                    ZetaLongPaths.Native.FileShare.Read), System.IO.FileAccess.Read);
                reader = new StreamReader(fileStream, false);
                var serializer = new XmlSerializer(Downloads.GetType());
                var resultValue = (ObservableCollection<DownloadItemValueObject>)serializer.Deserialize(reader);

                foreach (var value in resultValue)
                {
                    if (value.ProcessStep != DownloadItemValueObject.Step.PostProcessing)
                    {
                        Downloads.Add(value);
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                reader?.Dispose();
            }
        }

        /// <summary>
        /// Whether the state file exists only decides whether the cache folders are cleaned. Every
        /// path ends with a new, empty DownloadManager passed to Initialised. Errors while deleting
        /// are ignored, so startup continues.
        /// </summary>
        private void FetchDownloadManager()
        {
            if (App.IsNewVersion(2018))
            {
                AbDownloader.ProtocolHandler.HttpHandlerSettings.Instance.MaxErrors = -1;
            }
            if (!File.Exists(DownloadStateFilePath))
            {
                _downloadManager = new DownloadManager();
                Initialised();
                return;
            }
            try
            {
                try
                {
                    // Files are deleted when the lowercased folder path does not end with the
                    // folder-name constant.
                    if (!DownloadCacheFolder.ToLowerInvariant().EndsWith(DownloadCacheFolderName))
                    {
                        ZlpIOHelper.GetFiles(DownloadCacheFolder,"*.*").ToList().ForEach(p => p.Delete());
                    }
                    if (!ThumbnailPath.ToLowerInvariant().EndsWith(ThumbnailFolder))
                    {
                        ZlpIOHelper.GetFiles(ThumbnailPath, "*.*").ToList().ForEach(p => p.Delete());
                    }
                }
                // Sometimes directories might be queried or someone tries to set a wrong value
                catch (Exception)
                {
                    // ignored
                }
                _downloadManager = new DownloadManager();
                Initialised();
            }
            catch (Exception)
            {
                _downloadManager = new DownloadManager();
                Initialised();
            }
        }

        /// <summary>
        /// Reattaches queued downloads to entries in Downloads by matching DownloadItemId to each
        /// download's ID, then starts the queue. _downloadManager must be assigned before this is
        /// called.
        /// </summary>
        private void Initialised()
        {
            foreach (var item in _downloadManager.DownloadItems)
            {
                foreach (var obj in Downloads)
                {
                    if (obj.DownloadItemId == item.DownloadData.ID)
                    {
                        obj.DownloadItem = item;
                    }
                }
            }
            _downloadManager.DownloadAsync();
        }

        /// <summary>
        /// Returns true even when saving failed, because StoreDownloadManager swallows its errors.
        /// </summary>
        public bool StoreModel()
        {
            StoreDownloadManager();
            return true;
        }

        /// <summary>
        /// Completed (LocalCopied) downloads are collected first, because the collection cannot
        /// change while it is enumerated. They are removed after Stop, so only unfinished downloads
        /// are written to the state file. Any failure is ignored.
        /// </summary>
        private void StoreDownloadManager()
        {
            if (_downloadManager == null) return;
            try
            {
                var removeList = new List<IDownloadItem>();
                foreach (var item in _downloadManager.DownloadItems)
                {
                    if(item.State.State == AbDownloader.Core.DownloadState.LocalCopied)
                    {
                        removeList.Add(item);
                    }
                }
                _downloadManager.Stop();
                foreach (var item in removeList)
                {
                    _downloadManager.DownloadItems.Remove(item);
                }
                DownloadStateSerializer.Serialize(_downloadManager, DownloadStateFilePath);
            }
            catch (Exception)
            {
                // cannot store -> nevermind
            }
        }

        /// <summary>
        /// Download the image specified in the <see cref="ThumbnailValueObject"/> into the thumbnail cache
        /// and return it. If the download fails, an empty image is returned.
        /// </summary>
        /// <param name="thumbnail">The id of a Video and its remote url</param>
        /// <returns></returns>
        public static async Task<BitmapImage> LoadImage(ThumbnailValueObject thumbnail)
        {
            // Null is returned only when both URLs are blank. LocalUrl is not used otherwise, so a
            // null or blank OriginUrl throws inside the try block and yields an empty image.
            if (string.IsNullOrWhiteSpace( thumbnail.LocalUrl ) && string.IsNullOrWhiteSpace(thumbnail.OriginUrl))
            {
                return null;
            }
            BitmapImage returnImage;
            try
            {
                // The file name keeps the remote extension; for example, Id abc with a URL ending
                // in /hq.jpg gives abc.jpg in the thumbnail cache.
                var fileName = thumbnail.Id + thumbnail.OriginUrl.Substring(thumbnail.OriginUrl.LastIndexOf('.'));
                var uri = new Uri(thumbnail.OriginUrl);
                var localUri = ZlpPathHelper.Combine(XmlModelStorer.GetStoragePath(AbstractApplication.Information), ThumbnailFolder, fileName);
                using (var wc = new WebClient())
                {
                    await wc.DownloadFileTaskAsync(uri, localUri);
                }
                returnImage = new BitmapImage(new Uri(localUri));
            }
            catch (Exception)
            {
                returnImage = new BitmapImage();
            }
            // Freezing lets threads other than the creating one use the image, and it is stored on
            // the thumbnail before it is returned.
            returnImage.Freeze();
            thumbnail.Image = returnImage;
            return returnImage;
        }
    }
}
