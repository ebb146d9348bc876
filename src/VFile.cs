/*
 * Holds one video queued for conversion. The constructor splits the input path into folder and
 * base name and loads a VideoFile. The codec and audio properties parse that VideoFile's format
 * strings again on every read. Audio values come from fixed comma-separated positions in
 * RawAudioFormat: the second field gives the sample rate, the third the channels and the fourth
 * the sample bits, and any parse failure yields 0. Three properties turn state set by callers into
 * ffmpeg argument fragments: a -fs size cap, -ss/-t trimming and -an to drop audio. Exceptions in
 * the constructor and in Extention are appended to the shared SaveSetting.ERROR_LOG with a running
 * counter.
 */
using System;

namespace Video_Container_Changer
{
    class VFile
    {
        string inputFile;
        /// <summary>
        /// If the VideoFile constructor throws, this stays null; Vcodec and Acodec then throw,
        /// while the three audio getters catch the error and return 0.
        /// </summary>
        VideoFile info;
        /// <summary>
        /// Has no setter, so it keeps the input base name after construction, while ofilename
        /// starts equal to it and callers may change it.
        /// </summary>
        string ifilename;
        string ofilename;
        string path;
        string opath;
        double size;
        double osize;
        string output;
        /// <summary>
        /// These hold the last parsed values, but each get reparses and overwrites them, so a value
        /// assigned through SampleRate, ChannelCount or A_BIT is lost on the next read.
        /// </summary>
        int a_hz;
        int a_ch;
        int a_bit;
        string status;
        string log;
        string command;
        bool succ;
        bool selected;
        

        /// <summary>
        /// Read by Duration_Settings and Audio_Settings; TimeSpan fields default to zero, which
        /// Duration_Settings treats as no trimming.
        /// </summary>
        private bool session_select;
        private TimeSpan start_Du;
        private TimeSpan end_Du;
        private bool audio_Dis;

        public VideoFile Info
        {
            get { return info; }
        }

        public string InputFile
        {
            get { return inputFile; }
            set { inputFile = value; }
        }
        public string Filename
        {
            // Keeps the extension, unlike IFilename, which holds the base name without it.
            get { return System.IO.Path.GetFileName(this.inputFile); }
        }
        public string IFilename
        {
            get { return ifilename; }
        }
        public string Ofilename
        {
            get { return ofilename; }
            set { ofilename = value; }
        }
        public string Extention
        {
            get
            {
                try
                {
                    // GetExtension gives "" when there is no extension and null only for a null
                    // path, so callers always get a string; an exception from the path call is
                    // logged and also becomes "".
                    if (System.IO.Path.GetExtension(this.inputFile) != null)
                        return System.IO.Path.GetExtension(this.inputFile);
                    else
                        return "";
                }catch(Exception ex)
                {
                    SaveSetting.ERROR_LOG += ExceptionMSG_ex(ex);
                    return "";
                }
            }
        }
        public string Path
        {
            get { return path; }
        }
        public string Opath
        {
            get { return opath; }
            set { opath = value; }
        }
        public double Osize
        {
            get { return osize; }
            set { osize = value; }
        }
        public double Size
        {
            get { return size; }
            set { size = value; }
        }
        public string Output
        {
            get { return output; }
            set { output = value; }
        }
        private string vcodec = "";
        private string acodec = "";
        /// <summary>
        /// Multiplier applied to Size in SizeLimit; the default equals what the setter stores for
        /// 140 (140 × 10485.77).
        /// </summary>
        private double sizelimitPer = 1468007.8;
        private string currTime = "00:00:00";

        public VFile(string input, double ss)
        {
            try
            {
                inputFile = input;
                size = ss;
                // Runs before the path fields are set, so if it throws, path, opath, ifilename and
                // ofilename all stay null and the error is only logged.
                info = new VideoFile(inputFile);
                // The folder keeps its trailing separator ('\' on Windows, '/' under Mono). A name
                // with no separator gives an empty folder, since -1 + 1 is 0. The output folder
                // starts out equal to the input folder.
                opath = path = inputFile.Substring(0, inputFile.LastIndexOf(System.IO.Path.DirectorySeparatorChar) + 1); 
                // The extension is dropped, so C:\v\clip.mkv gives clip; the output name starts
                // the same and can be changed later through Ofilename.
                ofilename = ifilename = System.IO.Path.GetFileNameWithoutExtension(inputFile);
            }
            catch (Exception ex)
            {
                SaveSetting.ERROR_LOG += ExceptionMSG_ex(ex);
            }
        }

        public string Vcodec
        {
            get
            {
                // Recomputed from info on each read, so a value assigned through the setter is
                // replaced the next time the property is read.
                vcodec = info.VideoFormat.ToUpper();
                return vcodec;
            }
            set
            {
                vcodec = value;
            }
        }
        public string Acodec
        {
            get
            {
                // Keeps only the first word, so "aac (LC)" becomes AAC; with no space, or a space
                // at index 0, the whole string is uppercased.
                if (info.AudioFormat.IndexOf(' ') > 0)
                    acodec = info.AudioFormat.Substring(0, info.AudioFormat.IndexOf(' ')).ToUpper();
                else
                    acodec = info.AudioFormat.ToUpper();
                return acodec;
            }
            set
            {
                acodec = value;
            }
        }
        public int SampleRate
        {
            get
            {
                try
                {
                    // For "aac (LC), 44100 Hz, stereo, fltp", the field after the first comma is "
                    // 44100 Hz,", which trims to "44100 HZ,", and the text before its space parses
                    // to 44100.
                    int indx = info.RawAudioFormat.IndexOf(',');
                    if (indx > 0)
                    {
                        int nxtCom = info.RawAudioFormat.IndexOf(',', indx + 1);

                        // The length nxtCom - indx runs through the second comma; with no second
                        // comma nxtCom is -1, the length is negative, Substring throws and the
                        // catch returns 0.
                        String str = info.RawAudioFormat.Substring(indx + 1, nxtCom - indx).ToUpper().Trim();
                        // A field with no space gives IndexOf -1, so Substring throws and the
                        // result is 0.
                        a_hz = Int32.Parse(str.Substring(0, str.IndexOf(' ')));
                    }
                    else
                        a_hz = 0;
                }
                catch (Exception)
                {
                    a_hz = 0;
                }
                return a_hz;
            }
            set { a_hz = value; }
        }
        public int ChannelCount
        {
            get
            {
                try
                {
                    // Finds the second comma; with no comma at all the search starts at 0, still
                    // finds none and gives 0.
                    int indx = info.RawAudioFormat.IndexOf(',', info.RawAudioFormat.IndexOf(',') + 1);
                    if (indx > 0)
                    {
                        int nxtCom = info.RawAudioFormat.IndexOf(',', indx + 1);

                        // Takes the third field, up to the next comma, or to the end of the string
                        // when there is no next comma.
                        String str = info.RawAudioFormat.Substring(indx + 1).ToUpper().Trim();
                        if (nxtCom > 0)
                            str = info.RawAudioFormat.Substring(indx + 1, nxtCom - indx - 1).ToUpper().Trim();

                        // Layouts with a dot add both parts, so 5.1 gives 6, and 7.1(WIDE) is cut
                        // at the bracket to 7.1 and gives 8; a field like "2 channels" is
                        // uppercased and the number before CHANNELS parses to 2.
                        if (str.IndexOf('.') > 0)
                        {
                            if (str.IndexOf('(') > 0)
                                str = str.Substring(0, str.IndexOf('('));
                            a_ch = Int32.Parse(str.Substring(0, str.IndexOf('.')));
                            a_ch += Int32.Parse(str.Substring(str.IndexOf('.') + 1));
                        }
                        else if (str.IndexOf("CHANNELS") > 0)
                            a_ch = Int32.Parse(str.Substring(0, str.IndexOf("CHANNELS")).Trim());
                        else
                        {
                            // Named layouts map to fixed counts; any other text must be a bare
                            // integer, or the result is 0.
                            switch (str)
                            {
                                case "STEREO":
                                    a_ch = 2;
                                    break;
                                case "MONO":
                                    a_ch = 1;
                                    break;
                                default:
                                    try
                                    {
                                        a_ch = Int32.Parse(str);
                                    }
                                    catch (Exception)
                                    {
                                        Console.WriteLine(str);
                                        a_ch = 0;
                                    }
                                    break;
                            }
                        }
                    }
                    else
                        a_ch = 0;
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.StackTrace);
                    a_ch = 0;
                }
                return a_ch;
            }
            set { a_ch = value; }
        }
        public int A_BIT
        {
            get
            {
                try
                {
                    // Steps to the third comma, so str becomes the fourth field, the sample
                    // format.
                    int indx = info.RawAudioFormat.IndexOf(',', info.RawAudioFormat.IndexOf(',') + 1);
                    indx = info.RawAudioFormat.IndexOf(',', indx + 1);
                    if (indx > 0)
                    {
                        int nxtCom = info.RawAudioFormat.IndexOf(',', indx + 1);

                        String str = info.RawAudioFormat.Substring(indx + 1).ToUpper().Trim();
                        if (nxtCom > 0)
                            str = info.RawAudioFormat.Substring(indx + 1, nxtCom - indx - 1).ToUpper().Trim();

                        Console.WriteLine(str);
                        // Any S takes the two characters after it, so S16 and S16P give 16 and
                        // S32P gives 32; fewer than two characters after the S make Substring
                        // throw, and the result is 0.
                        if (str.IndexOf('S') >= 0)
                            a_bit = Int32.Parse(str.Substring(str.IndexOf('S') + 1, 2).Trim());

                        else
                        {
                            // Fields without an S, such as U8, FLTP or DBL, are matched by name;
                            // an unknown name must parse as an integer or gives 0.
                            switch (str.Trim())
                            {
                                case "U8":
                                    a_bit = 8;
                                    break;
                                case "S16":
                                    a_bit = 16;
                                    break;
                                case "S32":
                                    a_bit = 32;
                                    break;
                                case "FLT":
                                    a_bit = 32;
                                    break;
                                case "DBL":
                                    a_bit = 64;
                                    break;
                                case "U8P":
                                    a_bit = 8;
                                    break;
                                case "S16P":
                                    a_bit = 16;
                                    break;
                                case "S32P":
                                    a_bit = 32;
                                    break;
                                case "FLTP":
                                    a_bit = 32;
                                    break;
                                case "DBLP":
                                    a_bit = 64;
                                    break;
                                case "S64":
                                    a_bit = 64;
                                    break;
                                case "S64P":
                                    a_bit = 64;
                                    break;
                                default:
                                    try
                                    {
                                        a_bit = Int32.Parse(str);
                                    }
                                    catch (Exception)
                                    {
                                        Console.WriteLine(str);
                                        a_bit = 0;
                                    }
                                    break;
                            }
                            
                        }
                    }
                    else
                        a_bit = 0;
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.StackTrace);
                    a_bit = 0;
                }
                return a_bit;
            }
            set { a_bit = value; }
        }
        public string Status
        {
            get { return status; }
            set { status = value; }
        }
        public string Log
        {
            get { return log; }
            set { log = value; }
        }
        public string FfmpegSizeArgs
        {
            get 
            {
                // Size 10 with the default multiplier gives " -fs 14680078".
                return " -fs " + this.SizeLimit;
            }
        }

        public double SizelimitPer
        {
            get { return sizelimitPer; }
            // Scales the given percentage by 10485.77 (about 1048576 / 100), so the getter never
            // returns the value that was set. For example, setting 50 stores 524288.5.
            set { sizelimitPer = value * 10485.77; }
        }
        public long SizeLimit
        {
            // The cast truncates, so Size 2.5 with the default multiplier gives 3670019 rather
            // than rounding up.
            get { return (long)(Size * sizelimitPer); }
        }
        public string Command
        {
            get { return command; }
            set { command = value; }
        }
        public bool Succ
        {
            get { return succ; }
            set { succ = value; }
        }
        public string CurrTime
        {
            get { return currTime; }
            set { currTime = value; }
        }
        public bool Selected
        {
            get { return selected; }
            set { selected = value; }
        }

        // Error log
        private string ExceptionMSG_ex(Exception ex)
        {
            // The shared counter is incremented before the text is built, so the number in the
            // entry is the new count.
            SaveSetting.ERROR_N0++;
            try
            {
                // Newlines in the stack trace become spaces, so each entry sits on one line ending
                // in \n; if building the text throws, only the number is kept.
                return (SaveSetting.ERROR_N0 + ") VFile : SOURCE-" + ex.Source + " STACK -" + ex.StackTrace).Replace('\n', ' ') + "\n";
            }
            catch
            {
                return SaveSetting.ERROR_N0 + ") \n";
            }
        }


        public bool Session_select
        {
            get { return session_select; }
            set {  session_select = value; }
        }

        public TimeSpan Start_Du
        {
            get { return start_Du; }
            set { start_Du = value; }
        }

        public TimeSpan End_Du
        {
            get { return end_Du; }
            set { end_Du = value; }
        }

        public bool Audio_Dis
        {
            get { return audio_Dis; }
            set { audio_Dis = value; }
        }

        public string Duration_Settings
        {
            get
            {

                // Nothing is emitted when there is no start and the end is zero, the file's own
                // duration or Transcode.ALLMaxTime. Otherwise a start of 00:00:10 and an end of
                // 00:01:00 give " -ss 00:00:10 -t 00:00:50 ". A nonzero start with the end at the
                // full duration still emits -t.
                if (start_Du.TotalSeconds == 0 && (end_Du.TotalSeconds == 0 || end_Du == Info.Duration || end_Du == Transcode.ALLMaxTime))
                    return "";
                else
                    // An end left at zero keeps the rest of the file, so only the start is given.
                    return " -ss " + start_Du.ToString() + (end_Du.TotalSeconds == 0 ? "" : " -t " + (end_Du - start_Du).ToString()) + " ";
            }
        }

        public string Audio_Settings
        {
            get
            {
                // -an makes ffmpeg leave out audio, and the spaces on both sides keep the fragment
                // apart from the arguments it is joined to.
                if (this.audio_Dis)
                    return " -an ";
                else
                    return "";
            }
        }
    }
}
