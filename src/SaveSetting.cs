/*
 * Stores the program's settings in static string fields and keeps them in one text file next to
 * the executable. SaveSettings builds one "name:value" line per field. WriteSetting scrambles that
 * text with a reversible character substitution and writes it. GetSettings reads the file back
 * through ReadSetting, which undoes the substitution, and then assigns the lines to fields by
 * their position. Read and write failures are not thrown; each is added to ERROR_LOG with a number
 * taken from ERROR_N0.
 */
namespace Video_Container_Changer
{
    class SaveSetting
    {

        /*Exception_Handler*/
        public static string EXCEPTION_LOG;
        public static int EXCEPTION_N0;
        /// <summary>
        /// Collects one numbered entry per failure, and each entry ends in '\n'.
        /// </summary>
        public static string ERROR_LOG;
        /// <summary>
        /// Shared counter that ReadSetting and ExceptionMSG_ex increment before use, so the first
        /// logged entry is numbered "1)".
        /// </summary>
        public static int ERROR_N0;
        /*Exception_Handler*/

        public static string FFmpegPath;      
        public static string OutPath;
        public SaveSetting()
        {

        }
        public static string H264L41;
        public static string ExternalOptions;
        public static string EndString;
        public static string SaveAsSource;
        public static string Container;
        public static string AVCLevel;
        public static string Timer_Interval;
        public static string S_DONE;
        public static string S_OVER_DONE;
        public static string S_FAILED;
        public static string OverWriteFile;
        public static string AudioEncOption;
        public static string TASK_INFO;
        public static string HD_Audio_Limit;

        public static string ReadSetting()
        {
            try
            {
                // Returns the decoded file text, or null after logging when the file is missing or
                // cannot be read.
                return Decoding_Settings(System.IO.File.ReadAllText(System.Windows.Forms.Application.StartupPath + "\\VCC_Settings13.cfg", System.Text.Encoding.UTF8));
            }
            catch (System.Exception)
            {
                ERROR_LOG += (++ERROR_N0) + ") Settings : File Read Error\n";
                return null;
            }
        }
        public static void WriteSetting(string input)
        {
            try
            {
                // The text is encoded before writing so that ReadSetting's Decoding_Settings
                // restores it; both methods must change together.
                input = Encoding_Settings(input);
                System.IO.File.WriteAllText(System.Windows.Forms.Application.StartupPath + "\\VCC_Settings13.cfg", input, System.Text.Encoding.UTF8);
            }
            catch (System.Exception ex)
            {
                ERROR_LOG += ExceptionMSG_ex(ex);
            }
        }
        /*Save the Settings to Disk*/
        public static void SaveSettings()
        {
            // The order of these lines fixes the index each field gets in GetSettings. TASK_INFO
            // is last and has no trailing '\n', so the text splits into exactly 16 parts.
            WriteSetting("FFmpegPath:" + FFmpegPath + "\n" +
                         "OutPath:" + OutPath + "\n" +
                         "H264L41:" + H264L41 + "\n" +
                         "ExternalOptions:" + ExternalOptions + "\n" +
                         "EndString:" + EndString + "\n" +
                         "SaveAsSource:" + SaveAsSource + "\n" +
                         "Container:" + Container + "\n" +
                         "AVCLevel:" + AVCLevel + "\n" +
                         "Timer_Interval:" + Timer_Interval + "\n" +
                         "S_DONE:" + S_DONE + "\n" +
                         "S_OVER_DONE:" + S_OVER_DONE + "\n" +
                         "S_FAILED:" + S_FAILED + "\n" +
                         "OverWriteFile:" + OverWriteFile + "\n" +
                         "AudioEncOption:" + AudioEncOption + "\n" +
                         "HD_Audio_Limit:" + HD_Audio_Limit + "\n" +
                         "TASK_INFO:" + TASK_INFO);
        }

        public static bool GetSettings()
        {
            // All fields are cleared first so that a failed load never leaves values from an
            // earlier load.
            FFmpegPath = null;      
            OutPath = null;
            H264L41 = null;
            ExternalOptions = null;
            EndString = null;
            SaveAsSource = null;
            Container = null;
            AVCLevel = null;
            Timer_Interval = null;
            S_DONE = null;
            S_OVER_DONE = null;
            S_FAILED = null;
            OverWriteFile = null;
            AudioEncOption = null;
            TASK_INFO = null;
            HD_Audio_Limit = null;

            if (ReadSetting() != null)
            {
                try
                {
                    // Splitting on '\n' means a value that contained '\n' or '^' before encoding
                    // becomes an extra line and shifts every later field.
                    string[] mybuffer = ReadSetting().Split('\n');
                    if (mybuffer.Length == 15)
                        return false;
                    // Every line must contain ':'. A line without one returns false and leaves all
                    // fields null.
                    foreach (string s in mybuffer)
                    {
                        if (!s.Contains(":"))
                            return false;
                    }
                    // Only the first ':' is cut off, so "FFmpegPath:C:\ffmpeg" yields the value
                    // "C:\ffmpeg".
                    FFmpegPath = mybuffer[0].Substring(mybuffer[0].IndexOf(':') + 1);
                    OutPath = mybuffer[1].Substring(mybuffer[1].IndexOf(':') + 1);
                    H264L41 = mybuffer[2].Substring(mybuffer[2].IndexOf(':') + 1);
                    ExternalOptions = mybuffer[3].Substring(mybuffer[3].IndexOf(':') + 1);
                    EndString = mybuffer[4].Substring(mybuffer[4].IndexOf(':') + 1);
                    SaveAsSource = mybuffer[5].Substring(mybuffer[5].IndexOf(':') + 1);
                    Container = mybuffer[6].Substring(mybuffer[6].IndexOf(':') + 1);
                    AVCLevel = mybuffer[7].Substring(mybuffer[7].IndexOf(':') + 1);
                    Timer_Interval = mybuffer[8].Substring(mybuffer[8].IndexOf(':') + 1);
                    S_DONE = mybuffer[9].Substring(mybuffer[9].IndexOf(':') + 1);
                    S_OVER_DONE = mybuffer[10].Substring(mybuffer[10].IndexOf(':') + 1);
                    S_FAILED = mybuffer[11].Substring(mybuffer[11].IndexOf(':') + 1);
                    OverWriteFile = mybuffer[12].Substring(mybuffer[12].IndexOf(':') + 1);
                    AudioEncOption = mybuffer[13].Substring(mybuffer[13].IndexOf(':') + 1);
                    HD_Audio_Limit = mybuffer[14].Substring(mybuffer[14].IndexOf(':') + 1);
                    // With fewer than 16 lines this index throws, and the catch below returns
                    // false while keeping the fields already assigned.
                    TASK_INFO = mybuffer[15].Substring(mybuffer[15].IndexOf(':') + 1);

                    return true;
                }
                catch (System.Exception ex)
                {
                    ERROR_LOG += ExceptionMSG_ex(ex);
                    return false;
                }
            }
            else
            {
                return false;
            }


        }//End GetSettings()

        /*Exception Logger*/
        private static string ExceptionMSG_ex(System.Exception ex)
        {
            ERROR_N0 += 1;
            try
            {
                // Newlines in the stack trace become spaces, so each entry stays on one log line.
                return ((ERROR_N0) + ") SOURCE-" + ex.Source + " STACK-" + ex.StackTrace).Replace('\n', ' ') + '\n';
            }
            catch
            {
                // If building the message fails, the entry still keeps its number.
                return (ERROR_N0) + ") " + '\n'; 
            }

        }
        private static string Encoding_Settings(string input)
        {
            // Vowels are moved onto consonants only after those consonants have been replaced by
            // symbols, so no two letters collide. For example, "road" becomes "#oa!" and then
            // "#rd!".
            input = input.Replace('d', '!').Replace('j', '@').Replace('r', '#').Replace('x', '$').Replace('l', '%');
            input = input.Replace('a', 'd').Replace('e', 'j').Replace('o', 'r').Replace('i', 'x').Replace('u', 'l');
            input = input.Replace('\n', '^');
            return input;
        }
        private static string Decoding_Settings(string text)
        {
            // Undoes the encoding in reverse order: '^' first, then vowels, then symbols back to
            // consonants. For example, "#rd!" becomes "#oa!" and then "road".
            text = text.Replace('^', '\n');
            text = text.Replace('d', 'a').Replace('j', 'e').Replace('r', 'o').Replace('x', 'i').Replace('l', 'u');
            text = text.Replace('!', 'd').Replace('@', 'j').Replace('#', 'r').Replace('$', 'x').Replace('%', 'l');
            return text;
        }
    }
}
