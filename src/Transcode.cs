/*
 * Builds the converter window in code, loads the saved settings into its controls and asks the
 * chosen ffmpeg for its version, bitstream filters and audio encoders. Each added file becomes a
 * list row whose Tag holds a VFile, and Apply writes the trim, audio and size options onto the
 * highlighted rows. Convert copies the controls into SaveSetting, and a background thread then
 * runs ffmpeg once for each checked file. Each command line is built from SaveSetting and the
 * VFile, progress is read from standard error, and the file's status is set at the end. A UI timer
 * copies progress, status and output size into the rows until the thread posts back to stop it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace Video_Container_Changer
{
    /// <summary>
    /// The main window: the settings, the file list with its per-file options, and the
    /// conversion, which copies the streams into the chosen container with ffmpeg.
    /// </summary>
    class Transcode : Form
    {
        /// <summary>
        /// The longest duration in the list; an end time equal to it means "no trim" for every
        /// file (VFile.Duration_Settings).
        /// </summary>
        public static TimeSpan ALLMaxTime;

        /// <summary>
        /// Made anew by each CheckFFmpeg. PrepareCommand asks it whether the level filter exists,
        /// so ffmpeg must have been checked before any conversion.
        /// </summary>
        internal FFmpegInfo ffmpegInfo;

        private TextBox txtFFmpegPath = new TextBox();
        private Button btnCheck = new Button();
        private Label lblFFmpeg = new Label();
        private TextBox txtOutPath = new TextBox();
        private CheckBox chkSaveAsSource = new CheckBox();
        private ComboBox cmbContainer = new ComboBox();
        private TextBox txtEndString = new TextBox();
        private CheckBox chkOverWrite = new CheckBox();
        private ComboBox cmbAudioEnc = new ComboBox();
        private TextBox txtHDAudioLimit = new TextBox();
        private CheckBox chkH264L41 = new CheckBox();
        private TextBox txtAVCLevel = new TextBox();
        private TextBox txtExternalOptions = new TextBox();
        private CheckBox chkTaskInfo = new CheckBox();
        private Button btnAdd = new Button();
        private Button btnConvert = new Button();
        private Button btnErrorLog = new Button();
        internal TextBox txtStart = new TextBox();
        internal TextBox txtEnd = new TextBox();
        internal CheckBox chkNoAudio = new CheckBox();
        internal TextBox txtSizeLimit = new TextBox();
        private Button btnApply = new Button();
        internal ListView lvFiles = new ListView();
        private TextBox txtTaskInfo = new TextBox();
        /// <summary>
        /// Runs only during a conversion, at SaveSetting.Timer_Interval milliseconds, and redraws
        /// the rows from the VFiles that the worker updates.
        /// </summary>
        private System.Windows.Forms.Timer refresh = new System.Windows.Forms.Timer();

        /// <summary>
        /// Controls sit at fixed pixel positions. The settings are loaded before CheckFFmpeg
        /// because the check reads the ffmpeg path from txtFFmpegPath.
        /// </summary>
        public Transcode()
        {
            Text = "Video Container Changer";
            ClientSize = new Size(980, 640);

            Place(new Label(), "FFmpeg path", 12, 15, 110);
            Place(txtFFmpegPath, "", 125, 12, 300);
            Place(btnCheck, "Check", 430, 10, 70);
            // The label gets room for three lines: the validity and version line, the H.264 check
            // result and the encoder list.
            Place(lblFFmpeg, "", 510, 10, 460).Height = 52;
            Place(new Label(), "Output folder", 12, 71, 110);
            Place(txtOutPath, "", 125, 68, 300);
            Place(chkSaveAsSource, "Save beside source", 430, 68, 150);
            Place(new Label(), "Container", 590, 71, 70);
            Place(cmbContainer, "", 665, 68, 80);
            Place(new Label(), "Name suffix", 760, 71, 80);
            Place(txtEndString, "", 845, 68, 80);
            Place(chkOverWrite, "Overwrite", 12, 96, 110);
            Place(new Label(), "Audio encoder", 125, 99, 95);
            Place(cmbAudioEnc, "", 225, 96, 200);
            Place(new Label(), "HD audio limit (Hz)", 430, 99, 130);
            Place(txtHDAudioLimit, "", 565, 96, 70);
            Place(chkH264L41, "H.264 level", 650, 96, 100);
            Place(txtAVCLevel, "", 755, 96, 50);
            Place(chkTaskInfo, "Task info", 820, 96, 100);
            Place(new Label(), "Extra ffmpeg options", 12, 127, 130);
            Place(txtExternalOptions, "", 145, 124, 480);

            Place(btnAdd, "Add...", 12, 156, 80);
            Place(btnConvert, "Convert", 100, 156, 80);
            Place(btnErrorLog, "Error log", 188, 156, 80);
            Place(new Label(), "Start", 290, 161, 40);
            Place(txtStart, "00:00:00", 330, 158, 80);
            Place(new Label(), "End", 420, 161, 35);
            Place(txtEnd, "", 455, 158, 110);
            Place(chkNoAudio, "No audio", 575, 158, 85);
            Place(new Label(), "Size limit %", 665, 161, 80);
            Place(txtSizeLimit, "140", 745, 158, 50);
            Place(btnApply, "Apply", 805, 156, 70);

            Place(lvFiles, "", 12, 190, 956).Height = 260;
            lvFiles.View = View.Details;
            lvFiles.CheckBoxes = true;
            lvFiles.FullRowSelect = true;
            // Column order matters: RefreshRows writes to sub-items 8, 9 and 10, which are
            // Progress, Status and Output (MiB).
            foreach (string column in new string[] { "File", "Video", "Audio", "Rate", "Channels", "Bits", "Duration", "Size (MiB)", "Progress", "Status", "Output (MiB)" })
                lvFiles.Columns.Add(column, column == "File" ? 180 : 78);
            Place(txtTaskInfo, "", 12, 460, 956).Height = 170;
            txtTaskInfo.Multiline = true;
            txtTaskInfo.ReadOnly = true;
            txtTaskInfo.ScrollBars = ScrollBars.Both;

            cmbContainer.Items.AddRange(new object[] { "mp4", "mkv", "mov", "avi", "ts" });
            // The box starts at the longest duration so far, and AddFiles compares it with that
            // value to tell whether the user has typed an end.
            txtEnd.Text = ALLMaxTime.ToString();

            btnCheck.Click += new EventHandler(btnCheck_Click);
            btnAdd.Click += new EventHandler(btnAdd_Click);
            btnApply.Click += new EventHandler(btnApply_Click);
            btnConvert.Click += new EventHandler(btnConvert_Click);
            btnErrorLog.Click += new EventHandler(btnErrorLog_Click);
            lvFiles.ItemChecked += new ItemCheckedEventHandler(lvFiles_ItemChecked);
            lvFiles.SelectedIndexChanged += new EventHandler(lvFiles_SelectedIndexChanged);
            // The task-info checkbox reuses the selection handler, which shows or hides the box
            // and fills it from the highlighted row.
            chkTaskInfo.CheckedChanged += new EventHandler(lvFiles_SelectedIndexChanged);
            refresh.Tick += new EventHandler(refresh_Tick);

            LoadSettings();
            CheckFFmpeg();
        }

        /// <summary>
        /// Sets a control's text, position and width and adds it to the form. The control is
        /// returned so a caller can set Height in the same statement.
        /// </summary>
        private Control Place(Control c, string text, int x, int y, int width)
        {
            c.Text = text;
            c.Location = new Point(x, y);
            c.Width = width;
            Controls.Add(c);
            return c;
        }

        /*Settings*/
        private void LoadSettings()
        {
            // False means a first run or an unreadable file, and GetSettings has left every
            // setting null.
            if (!SaveSetting.GetSettings())
            {
                // Settings are kept as strings, and the checkboxes below compare them with "True",
                // the text that bool.ToString writes back in StoreSettings.
                SaveSetting.FFmpegPath = "ffmpeg";
                SaveSetting.OutPath = "";
                SaveSetting.SaveAsSource = "True";
                SaveSetting.Container = "mp4";
                SaveSetting.EndString = "_new";
                SaveSetting.ExternalOptions = "";
                SaveSetting.OverWriteFile = "False";
                SaveSetting.AudioEncOption = "copy";
                SaveSetting.HD_Audio_Limit = "48000";
                SaveSetting.H264L41 = "False";
                SaveSetting.AVCLevel = "4.1";
                SaveSetting.Timer_Interval = "500";
                SaveSetting.S_DONE = "Done";
                SaveSetting.S_OVER_DONE = "Size limit reached";
                SaveSetting.S_FAILED = "Failed";
                SaveSetting.TASK_INFO = "True";
            }
            txtFFmpegPath.Text = SaveSetting.FFmpegPath;
            txtOutPath.Text = SaveSetting.OutPath;
            chkSaveAsSource.Checked = SaveSetting.SaveAsSource == "True";
            cmbContainer.Text = SaveSetting.Container;
            txtEndString.Text = SaveSetting.EndString;
            chkOverWrite.Checked = SaveSetting.OverWriteFile == "True";
            cmbAudioEnc.Text = SaveSetting.AudioEncOption;
            txtHDAudioLimit.Text = SaveSetting.HD_Audio_Limit;
            chkH264L41.Checked = SaveSetting.H264L41 == "True";
            txtAVCLevel.Text = SaveSetting.AVCLevel;
            txtExternalOptions.Text = SaveSetting.ExternalOptions;
            chkTaskInfo.Checked = SaveSetting.TASK_INFO == "True";
            txtTaskInfo.Visible = chkTaskInfo.Checked;
        }
        /// <summary>
        /// Copies every control back into SaveSetting. It runs before each conversion because
        /// PrepareCommand and ConvertFile read SaveSetting and never the controls.
        /// </summary>
        private void StoreSettings()
        {
            // Timer_Interval and the status texts have no control and keep their values.
            SaveSetting.FFmpegPath = txtFFmpegPath.Text;
            SaveSetting.OutPath = txtOutPath.Text;
            SaveSetting.SaveAsSource = chkSaveAsSource.Checked.ToString();
            SaveSetting.Container = cmbContainer.Text;
            SaveSetting.EndString = txtEndString.Text;
            SaveSetting.OverWriteFile = chkOverWrite.Checked.ToString();
            SaveSetting.AudioEncOption = cmbAudioEnc.Text;
            SaveSetting.HD_Audio_Limit = txtHDAudioLimit.Text;
            SaveSetting.H264L41 = chkH264L41.Checked.ToString();
            SaveSetting.AVCLevel = txtAVCLevel.Text;
            SaveSetting.ExternalOptions = txtExternalOptions.Text;
            SaveSetting.TASK_INFO = chkTaskInfo.Checked.ToString();
        }
        /// <summary>
        /// Settings are written on every close, including the ffmpeg path last typed or checked.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            StoreSettings();
            SaveSetting.SaveSettings();
            base.OnFormClosing(e);
        }

        /*FFmpeg check*/
        private void btnCheck_Click(object sender, EventArgs e)
        {
            CheckFFmpeg();
        }
        private void CheckFFmpeg()
        {
            // The probe of added files runs the same path.
            SaveSetting.FFmpegPath = txtFFmpegPath.Text;
            // Replacing the object drops the earlier probe results, so the encoder flags and the
            // filter list always describe the path now in the box.
            ffmpegInfo = new FFmpegInfo(SaveSetting.FFmpegPath);
            // -bsfs prints the banner and the bitstream filters that H264LevelChange looks in.
            ffmpegInfo.RunProcess("-bsfs");
            // Reads the encoder list; the supp_enc flags tested below are read after this call.
            ffmpegInfo.SubProcess("-encoders");

            // Clearing the list may clear an editable box's text, so the choice is put back.
            string choice = cmbAudioEnc.Text;
            // Only encoders that this ffmpeg reports are offered, and copy is always first. The
            // libfdk_aac entry carries its profile option because the whole text goes straight
            // after -c:a.
            cmbAudioEnc.Items.Clear();
            cmbAudioEnc.Items.Add("copy");
            if (ffmpegInfo.supp_enc_AAC)
                cmbAudioEnc.Items.Add("aac");
            if (ffmpegInfo.supp_enc_MP3)
                cmbAudioEnc.Items.Add("libmp3lame");
            if (ffmpegInfo.supp_enc_AC3)
                cmbAudioEnc.Items.Add("ac3");
            if (ffmpegInfo.supp_enc_AC3_Fixed)
                cmbAudioEnc.Items.Add("ac3_fixed");
            if (ffmpegInfo.supp_enc_EAC3)
                cmbAudioEnc.Items.Add("eac3");
            if (ffmpegInfo.supp_enc_HE_AAC)
                cmbAudioEnc.Items.Add("libfdk_aac -profile:a aac_he");
            cmbAudioEnc.Text = choice;

            string encoders = "";
            foreach (object item in cmbAudioEnc.Items)
                encoders += " " + item;
            lblFFmpeg.Text = "FFmpeg valid: " + ffmpegInfo.FFchk() + "   version:" + ffmpegInfo.FFmpegGetVersion() +
                "   date: " + ffmpegInfo.FFmpegGetDate() + "\n" + ffmpegInfo.H264Check() + "\nAudio encoders:" + encoders;
            // Level editing is enabled only when this ffmpeg has the h264_changesps filter;
            // PrepareCommand checks the same thing again before adding it.
            chkH264L41.Enabled = txtAVCLevel.Enabled = ffmpegInfo.H264LevelChange();
        }

        /*Files*/
        private void btnAdd_Click(object sender, EventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Multiselect = true;
            if (dialog.ShowDialog(this) == DialogResult.OK)
                AddFiles(dialog.FileNames);
        }
        internal void AddFiles(string[] paths)
        {
            // This is tested before the loop, which may raise ALLMaxTime. For example, if the box
            // shows 00:00:02 and a 4-second file is added, the box becomes 00:00:04; if the user
            // had typed 00:00:01, it would stay.
            bool endUnchanged = txtEnd.Text == ALLMaxTime.ToString();
            foreach (string p in paths)
            {
                // SizeLimit takes the size in MiB.
                VFile f = new VFile(p, new FileInfo(p).Length / 1048576.0);
                // Set directly so the VFile agrees with the box checked below; later checkbox
                // changes reach it through lvFiles_ItemChecked.
                f.Selected = true;
                ListViewItem item = new ListViewItem(new string[] { f.Filename, f.Vcodec, f.Acodec,
                    f.SampleRate.ToString(), f.ChannelCount.ToString(), f.A_BIT.ToString(),
                    f.Info.Duration.ToString(), f.Size.ToString("0.00"), f.CurrTime, "", "" });
                item.Checked = true;
                // Every handler reads the VFile back from the row's Tag.
                item.Tag = f;
                lvFiles.Items.Add(item);
                // ALLMaxTime only grows here, and because it is static it is shared by every
                // Transcode in the process.
                if (f.Info.Duration > ALLMaxTime)
                    ALLMaxTime = f.Info.Duration;
            }
            // The end box follows the longest file until the user types another end.
            if (endUnchanged)
                txtEnd.Text = ALLMaxTime.ToString();
        }
        private void lvFiles_ItemChecked(object sender, ItemCheckedEventArgs e)
        {
            // Rows without a VFile are skipped.
            if (e.Item.Tag != null)
                ((VFile)e.Item.Tag).Selected = e.Item.Checked;
        }
        private void btnApply_Click(object sender, EventArgs e)
        {
            ApplyToHighlighted();
        }
        /// <summary>
        /// Only highlighted rows change, not checked ones. Every highlighted row gets the same four
        /// values from the boxes beside the Apply button.
        /// </summary>
        internal void ApplyToHighlighted()
        {
            // A mistyped time or percentage throws here, and Program's handler logs it.
            foreach (ListViewItem item in lvFiles.SelectedItems)
            {
                VFile f = (VFile)item.Tag;
                f.Start_Du = TimeSpan.Parse(txtStart.Text);
                f.End_Du = TimeSpan.Parse(txtEnd.Text);
                f.Audio_Dis = chkNoAudio.Checked;
                // The percentage is stored as typed, so 140 stays 140.
                f.SizelimitPer = Double.Parse(txtSizeLimit.Text);
            }
        }

        /*Conversion*/
        private void btnConvert_Click(object sender, EventArgs e)
        {
            // The controls are copied into SaveSetting first, since the worker reads only
            // SaveSetting.
            StoreSettings();
            // The batch is fixed here on the UI thread, so checking or unchecking rows during the
            // run does not change it.
            List<VFile> chosen = new List<VFile>();
            foreach (ListViewItem item in lvFiles.Items)
                if (((VFile)item.Tag).Selected)
                    chosen.Add((VFile)item.Tag);
            // The button stays disabled until ConvertDone, so a second batch cannot start on top
            // of the first.
            btnConvert.Enabled = false;
            // The default of 500 gives two row refreshes a second. A non-numeric setting throws
            // here, before the worker starts.
            refresh.Interval = Int32.Parse(SaveSetting.Timer_Interval);
            refresh.Start();
            // The files run one after another on a thread of their own, so the window stays
            // responsive while the timer shows their progress.
            Thread worker = new Thread(delegate () { ConvertAll(chosen); });
            // As a background thread it does not keep the process alive if the window closes
            // during a batch.
            worker.IsBackground = true;
            worker.Start();
        }
        private void ConvertAll(List<VFile> chosen)
        {
            foreach (VFile f in chosen)
                ConvertFile(f);
            // The controls belong to the UI thread, so the finishing step is posted to it rather
            // than run on the worker.
            BeginInvoke(new MethodInvoker(ConvertDone));
        }
        private void ConvertDone()
        {
            refresh.Stop();
            // This last refresh shows the final status of files that finished after the last tick.
            RefreshRows();
            btnConvert.Enabled = true;
        }
        /// <summary>
        /// Sets the VFile's output folder, name, full path and ffmpeg argument string from
        /// SaveSetting. It can be called again on the same VFile, and each call replaces the
        /// earlier values.
        /// </summary>
        internal void PrepareCommand(VFile f)
        {
            // Example: with SaveAsSource off and OutPath "/out", the separator is added once, and
            // input cmd.mp4 with suffix _new and container mp4 becomes /out/cmd_new.mp4.
            if (SaveSetting.SaveAsSource == "True")
                f.Opath = f.Path;
            else if (SaveSetting.OutPath.EndsWith(Path.DirectorySeparatorChar.ToString()))
                f.Opath = SaveSetting.OutPath;
            else
                f.Opath = SaveSetting.OutPath + Path.DirectorySeparatorChar;
            f.Ofilename = f.IFilename + SaveSetting.EndString;
            f.Output = f.Opath + f.Ofilename + "." + SaveSetting.Container;

            string audio;
            // When audio is dropped, the VFile supplies the audio arguments and the encoder and
            // rate settings are ignored.
            if (f.Audio_Dis)
                audio = f.Audio_Settings;
            else
            {
                // Example with limit 48000 and encoder aac: a 96000 Hz file gets " -c:a aac -ar
                // 48000", and a 44100 Hz file gets only " -c:a aac".
                audio = " -c:a " + SaveSetting.AudioEncOption;
                // A re-encode brings a rate above the limit down to it; a copy keeps the rate.
                if (SaveSetting.AudioEncOption != "copy" && f.SampleRate > Int32.Parse(SaveSetting.HD_Audio_Limit))
                    audio += " -ar " + SaveSetting.HD_Audio_Limit;
            }
            string level = "";
            // Both the setting and the filter's presence are required, so a saved "True" has no
            // effect with an ffmpeg that lacks h264_changesps.
            if (SaveSetting.H264L41 == "True" && ffmpegInfo.H264LevelChange())
                level = " -bsf:v h264_changesps=level=" + SaveSetting.AVCLevel;
            // Argument order: input, trim, video copy, level filter, audio, size, extra options,
            // then -y to overwrite or -n to refuse an existing output. With -n, ffmpeg ends with
            // an error if the output exists. Extra options sit between two spaces even when empty,
            // which leaves a double space before -y.
            f.Command = "-i \"" + f.InputFile + "\"" + f.Duration_Settings + " -c:v copy" + level + audio +
                f.FfmpegSizeArgs + " " + SaveSetting.ExternalOptions +
                (SaveSetting.OverWriteFile == "True" ? " -y" : " -n") + " \"" + f.Output + "\"";
        }
        /// <summary>
        /// Runs one file to the end on the calling thread and records the log, progress, success,
        /// output size and status on the VFile. Every exception is caught inside, so none reaches
        /// the caller.
        /// </summary>
        internal void ConvertFile(VFile f)
        {
            try
            {
                PrepareCommand(f);
                // Cleared so the task-info box shows only this run's output when a file is
                // converted again.
                f.Log = "";
                ProcessStartInfo info = new ProcessStartInfo(SaveSetting.FFmpegPath, f.Command);
                info.UseShellExecute = false;
                info.CreateNoWindow = true;
                // Only standard error is redirected, because ffmpeg writes its log and progress
                // there. It is read to the end before WaitForExit, so the child cannot block on a
                // full pipe.
                info.RedirectStandardError = true;
                Process ff = Process.Start(info);
                // ffmpeg ends its progress lines with '\r', which ReadLine also splits on, so
                // each "time=hh:mm:ss.ff" is seen as it comes.
                string line;
                while ((line = ff.StandardError.ReadLine()) != null)
                {
                    int indx = line.IndexOf("time=");
                    // indx + 7 is the first colon of hh:mm:ss, which skips forms such as time=N/A.
                    // Example: "time=00:01:05.32 bitrate" gives CurrTime "00:01:05".
                    if (indx >= 0 && line.IndexOf(':', indx) == indx + 7)
                        f.CurrTime = line.Substring(indx + 5, 8);
                    f.Log += line + Environment.NewLine;
                }
                ff.WaitForExit();
                // Exit code 0 means success; a bad input or a refused overwrite gives another
                // code.
                f.Succ = ff.ExitCode == 0;
                ff.Close();

                // A missing output counts as 0 bytes, and Osize is in MiB, so 3145728 bytes gives
                // 3.00. The status below checks failure first, then whether the byte length
                // reached f.SizeLimit.
                long length = File.Exists(f.Output) ? new FileInfo(f.Output).Length : 0;
                f.Osize = length / 1048576.0;
                // -fs stops ffmpeg without an error once the output reaches the limit.
                if (!f.Succ)
                    f.Status = SaveSetting.S_FAILED;
                else if (length >= f.SizeLimit)
                    f.Status = SaveSetting.S_OVER_DONE;
                else
                    f.Status = SaveSetting.S_DONE;
            }
            catch (Exception ex)
            {
                // Any exception, such as an ffmpeg path that cannot be started, is logged and
                // marks only this file as failed, so ConvertAll goes on to the next one.
                SaveSetting.ERROR_LOG += ExceptionMSG_ex(ex);
                f.Succ = false;
                f.Status = SaveSetting.S_FAILED;
            }
        }
        private void refresh_Tick(object sender, EventArgs e)
        {
            RefreshRows();
        }
        private void RefreshRows()
        {
            foreach (ListViewItem item in lvFiles.Items)
            {
                VFile f = (VFile)item.Tag;
                // The indices follow the column order set in the constructor: Progress, Status,
                // Output (MiB).
                item.SubItems[8].Text = f.CurrTime;
                item.SubItems[9].Text = f.Status;
                item.SubItems[10].Text = f.Osize.ToString("0.00");
            }
            // Also refreshes the task-info box so a highlighted file's log grows during the run;
            // the handler ignores its arguments.
            lvFiles_SelectedIndexChanged(null, null);
        }

        /*Task info and error log*/
        private void lvFiles_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The box is only hidden, and its text is kept, so showing it again shows the last
            // file that was filled in.
            txtTaskInfo.Visible = chkTaskInfo.Checked;
            if (chkTaskInfo.Checked && lvFiles.SelectedItems.Count > 0)
            {
                // When several rows are highlighted, the first one is shown.
                VFile f = (VFile)lvFiles.SelectedItems[0].Tag;
                txtTaskInfo.Text = f.Command + Environment.NewLine + f.Log;
            }
        }
        private void btnErrorLog_Click(object sender, EventArgs e)
        {
            // The log grows with every error, so it goes in a box that scrolls.
            Form logWindow = new Form();
            logWindow.Text = "Error log";
            logWindow.ClientSize = new Size(700, 400);
            TextBox box = new TextBox();
            box.Multiline = true;
            box.ReadOnly = true;
            box.ScrollBars = ScrollBars.Both;
            box.Dock = DockStyle.Fill;
            // The logs use \n, but a multiline TextBox needs Environment.NewLine to break lines,
            // so every \n is replaced.
            box.Text = ("Errors:\n" + SaveSetting.ERROR_LOG + "\nExceptions:\n" + SaveSetting.EXCEPTION_LOG).Replace("\n", Environment.NewLine);
            logWindow.Controls.Add(box);
            logWindow.Show(this);
        }

        /// <summary>
        /// Builds one numbered error-log entry from an exception's source and stack trace.
        /// </summary>
        private string ExceptionMSG_ex(Exception ex)
        {
            // The counter rises first, so the fallback entry keeps the numbering.
            SaveSetting.ERROR_N0++;
            try
            {
                // Newlines are flattened so each entry stays on one log line.
                return (SaveSetting.ERROR_N0 + ") Transcode : SOURCE-" + ex.Source + " STACK-" + ex.StackTrace).Replace('\n', ' ') + "\n";
            }
            catch
            {
                // If building the detailed text throws, the entry still keeps its number, without
                // the details.
                return SaveSetting.ERROR_N0 + ") Transcode :\n";
            }
        }
    }
}
