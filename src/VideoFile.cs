using System;

namespace Video_Container_Changer
{
    /// <summary>
    /// What ffmpeg reads in one file: it prints the streams of an input given alone with -i, so
    /// that text is searched for the duration and the first video and audio stream.
    /// </summary>
    class VideoFile
    {
        private string videoFormat = "";
        private string audioFormat = "";
        private string rawAudioFormat = "";
        private TimeSpan duration;

        public VideoFile(string path)
        {
            // FFmpegInfo already runs ffmpeg and keeps both streams; the stream list is on
            // standard error.
            FFmpegInfo probe = new FFmpegInfo(SaveSetting.FFmpegPath);
            probe.RunProcess("-i \"" + path + "\"");
            string text = probe.FFmpegInfoFilter;

            // "Duration: 00:00:03.00, start: ..."; "N/A" or no match leaves zero.
            TimeSpan.TryParse(Field(text, "Duration: ", ","), System.Globalization.CultureInfo.InvariantCulture, out duration);
            // "Video: h264 (High) (avc1 / ...), yuv420p, ..." gives the codec name alone.
            videoFormat = Field(text, "Video: ", "\n").Split(' ', ',')[0].Trim();
            // "Audio: aac (LC) (mp4a / 0x6134706D), 44100 Hz, stereo, fltp, 128 kb/s" is kept
            // whole for VFile, which reads the rate, channels and bits from its comma fields.
            rawAudioFormat = Field(text, "Audio: ", "\n").Trim();
            audioFormat = rawAudioFormat.Split(',')[0];
        }

        /// <summary>
        /// The text after the first start marker up to the end marker, or "" when the start
        /// marker is absent.
        /// </summary>
        private static string Field(string text, string start, string end)
        {
            int indx = text.IndexOf(start);
            if (indx < 0)
                return "";
            indx += start.Length;
            int stop = text.IndexOf(end, indx);
            return stop < 0 ? text.Substring(indx) : text.Substring(indx, stop - indx);
        }

        public string VideoFormat
        {
            get { return videoFormat; }
        }
        public string AudioFormat
        {
            get { return audioFormat; }
        }
        public string RawAudioFormat
        {
            get { return rawAudioFormat; }
        }
        public TimeSpan Duration
        {
            get { return duration; }
        }
    }
}
