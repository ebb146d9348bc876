/*
 * Runs an ffmpeg executable with caller-given arguments and reads its text output to report
 * whether it is ffmpeg, its version and build date, which audio encoders it has, and whether the
 * h264_changesps text appears. RunProcess joins standard error and standard output into
 * FFmpegInfoFilter, which the validity, version, date and H264 checks read. SubProcess keeps
 * standard output in SubFFmpegInfoFilter and then sets the supp_enc flags from it. Both text
 * fields start null, so each reader needs its matching run first. A failed run is logged to
 * SaveSetting.ERROR_LOG and leaves its field as an empty string.
 */
using System;
using System.Linq;
using System.Diagnostics;
using System.Threading.Tasks;

namespace Video_Container_Changer
{
    class FFmpegInfo
    {
        public String FFmpegPath;
        public String FFmpegInfoFilter;
        public String SubFFmpegInfoFilter;

        /// <summary>
        /// These flags are only ever set to true by chk_Support_Encoders and never cleared, so a
        /// later SubProcess run can add support but cannot remove it.
        /// </summary>
        public bool supp_enc_MP3;
        public bool supp_enc_AAC;
        public bool supp_enc_AC3;
        public bool supp_enc_AC3_Fixed;
        public bool supp_enc_EAC3;
        public bool supp_enc_HE_AAC;

        public void RunProcess(String Parameters)
        {
            String ffmpegoutput = null;

            // FFmpegPath is the program started and Parameters is passed whole as its argument
            // string.
            ProcessStartInfo ProcessInfo = new ProcessStartInfo(FFmpegPath, Parameters);
            ProcessInfo.UseShellExecute = false;
            ProcessInfo.CreateNoWindow = true;
            ProcessInfo.RedirectStandardOutput = true;
            ProcessInfo.RedirectStandardError = true;
            try
            {
                Process Process = Process.Start(ProcessInfo);

                // ffmpeg prints its banner to standard error, so both streams are joined to catch
                // the version text wherever it appears. Standard output is read alongside, so a long
                // output cannot fill its pipe and stall ffmpeg while standard error is read.
                Task<String> output = Process.StandardOutput.ReadToEndAsync();
                ffmpegoutput = Process.StandardError.ReadToEnd() + output.Result;

                Process.Close();
            }
            catch (Exception ex)
            {
                SaveSetting.ERROR_LOG += ExceptionMSG_ex(ex);
                // An empty string rather than null lets FFmpegValidly answer false and lets
                // Contains-based checks run without a null reference.
                ffmpegoutput = String.Empty;
            }
            FFmpegInfoFilter = ffmpegoutput;
        }
        public void SubProcess(String Parameters)
        {
            String sub_ffmpegoutput = null;

            ProcessStartInfo SubProcessInfo = new ProcessStartInfo(FFmpegPath, Parameters);
            SubProcessInfo.UseShellExecute = false;
            SubProcessInfo.CreateNoWindow = true;
            SubProcessInfo.RedirectStandardOutput = true;
            SubProcessInfo.RedirectStandardError = true;
           
            try
            {
                Process SubProcess = Process.Start(SubProcessInfo);

                // Only standard output is kept; the encoder flags are parsed from it alone. Standard
                // error is still drained, so a long banner cannot fill its pipe and stall ffmpeg.
                SubProcess.BeginErrorReadLine();
                sub_ffmpegoutput = SubProcess.StandardOutput.ReadToEnd();

                SubProcess.Close();
            }
            catch (Exception ex)
            {
                SaveSetting.ERROR_LOG += ExceptionMSG_ex(ex);
                sub_ffmpegoutput = String.Empty;
            }
            SubFFmpegInfoFilter = sub_ffmpegoutput;
            // The flags are derived right after the output is stored, so callers of SubProcess
            // need no separate call to chk_Support_Encoders.
            chk_Support_Encoders();
        }
        public bool H264LevelChange()
        {
            // Contains is called directly on FFmpegInfoFilter, so calling this before RunProcess
            // throws instead of returning false.
            return FFmpegInfoFilter.Contains("h264_changesps");
        }
        public void chk_Support_Encoders()
        {
            // Each name is matched with a leading space so it must start a word. The ac3 test also
            // needs a trailing space, so a line holding " ac3_fixed" sets only the fixed flag and
            // not plain AC3.
            if(SubFFmpegInfoFilter.Contains(" libfdk_aac")){
                this.supp_enc_HE_AAC = true;
            }
            if(SubFFmpegInfoFilter.Contains(" aac")){
                this.supp_enc_AAC = true;
            }
            if(SubFFmpegInfoFilter.Contains(" ac3 ")){
                this.supp_enc_AC3 = true;
            }
            if(SubFFmpegInfoFilter.Contains(" ac3_fixed")){
                this.supp_enc_AC3_Fixed = true;
            }
            if(SubFFmpegInfoFilter.Contains(" eac3")){
                this.supp_enc_EAC3 = true;
            }
            if(SubFFmpegInfoFilter.Contains(" libmp3lame")){
                this.supp_enc_MP3 = true;
            }
        }
        public bool FDK_AAC()
        {
            return SubFFmpegInfoFilter.Contains("libfdk_aac"); 
        }
        public bool FFmpegValidly()
        {
            // A null field means RunProcess never ran and an empty one means it failed, so both
            // count as invalid.
            if (FFmpegInfoFilter == null || FFmpegInfoFilter == "")
            {
                return false;
            }
            // Lowering the text makes the match case-insensitive, so "FFmpeg version" also passes.
            return FFmpegInfoFilter.ToLower().Contains("ffmpeg version");
        }
        public String FFmpegGetDate()
        {
            try
            {
                // 8 is the length of "built on"; the 12 characters after it are taken, and fewer
                // remaining throws and returns "". A banner without "built on" has no date.
                if (FFmpegInfoFilter.IndexOf("built on") < 0)
                    return "";
                String date = FFmpegInfoFilter.Substring(FFmpegInfoFilter.IndexOf("built on") + 8, 12);
                System.Console.WriteLine(date);
                return date;
            }
            catch (Exception ex)
            {
                SaveSetting.ERROR_LOG += ExceptionMSG_ex(ex);
                return "";
            }
        }
        public String FFmpegGetVersion()
        {
            try
            {
                return FFmpegInfoFilter.Substring(FFmpegInfoFilter.IndexOf("ffmpeg version") + 14, FFmpegInfoFilter.IndexOf("Copyright") - FFmpegInfoFilter.IndexOf("ffmpeg version") - 15);
            }
            catch (Exception ex)
            {
                SaveSetting.ERROR_LOG += ExceptionMSG_ex(ex);
                return "";
            }
        }
        public FFmpegInfo(String ff)
        {
            FFmpegPath = ff;
        }
        public String H264Check()
        {
            if (this.H264LevelChange())
            {
                return "H264 Level Change Available";
            }
            else
            {
                return "H264 Level Change Not-Available";
            }
        }
        public String FFchk()
        {
            if (this.FFmpegValidly())
            {
                return "true";
            }
            else
            {
                return "false";
            }
        }
        private String ExceptionMSG_ex(Exception ex)
        {
            // The counter is raised before the text is built, so each log entry carries its new
            // number, and newlines inside it become spaces so one entry takes one line.
            SaveSetting.ERROR_N0++;

            try
            {
                return (SaveSetting.ERROR_N0.ToString() + ") FFmpegInfo : " +
                    "SOURCE -" + ex.Source + " " +
                    "STACK -" + ex.StackTrace).Replace('\n',' ') + "\n";
            }
            catch
            {
                // If building the full message throws, the entry still keeps its number and line
                // ending, without the source and stack details.
                return SaveSetting.ERROR_N0.ToString() + ") FFmpegInfo :" + "\n";
            }
        }
    }
}
