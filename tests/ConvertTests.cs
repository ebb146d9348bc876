/*
 * Runs the real ffmpeg through a Transcode window on short clips made by Clips. The tests check a
 * container copy's name, status, progress and streams, a trim with audio dropped, the size-limit
 * and failure statuses, and the exact command line from PrepareCommand. ConvertFile is called
 * directly on the test thread, so each file finishes before its asserts and the batch thread and
 * timer play no part. Options are set either in SaveSetting, which PrepareCommand reads, or
 * through the window's boxes and ApplyToHighlighted.
 */
using System;
using System.IO;
using Video_Container_Changer;
using Xunit;

public class ConvertTests
{
    [Fact]
    public void ConvertCopiesTheStreamsIntoTheNewContainer()
    {
        using (Transcode window = Clips.NewWindow())
        {
            // Set after the window is made, since PrepareCommand reads SaveSetting at conversion
            // time and never the combo box.
            SaveSetting.Container = "mkv";
            window.AddFiles(new string[] { Clips.Make("copy.mp4", 3, 44100) });
            VFile f = (VFile)window.lvFiles.Items[0].Tag;
            window.ConvertFile(f);
            Assert.Equal("Done", f.Status);
            Assert.Equal(Path.Combine(Clips.Folder, "copy_new.mkv"), f.Output);
            // Progress is parsed from ffmpeg's time= lines, so it has moved past zero.
            Assert.NotEqual("00:00:00", f.CurrTime);
            Assert.True(f.Osize > 0);
            VFile output = new VFile(f.Output, 0);
            // Matching codecs on both sides show that the streams were copied, not re-encoded.
            Assert.Equal(f.Vcodec, output.Vcodec);
            Assert.Equal(f.Acodec, output.Acodec);
        }
    }

    [Fact]
    public void ConvertTrimsAndDropsTheAudio()
    {
        using (Transcode window = Clips.NewWindow())
        {
            window.AddFiles(new string[] { Clips.Make("trim.mp4", 4, 44100) });
            VFile f = (VFile)window.lvFiles.Items[0].Tag;
            // ApplyToHighlighted acts on highlighted rows, so the row is highlighted as well as
            // checked.
            window.lvFiles.Items[0].Selected = true;
            window.txtStart.Text = "00:00:01";
            window.txtEnd.Text = "00:00:03";
            window.chkNoAudio.Checked = true;
            window.ApplyToHighlighted();
            window.ConvertFile(f);
            Assert.Equal("Done", f.Status);
            VideoFile output = new VideoFile(f.Output);
            // Copied video starts on a key frame, so the length is near, not at, the two seconds.
            Assert.InRange(output.Duration.TotalSeconds, 1.5, 2.5);
            Assert.Equal("h264", output.VideoFormat);
            Assert.Equal("", output.AudioFormat);

            // An end left at zero keeps the rest of the file after the start.
            SaveSetting.OverWriteFile = "True";
            // Overwrite is switched on because the second run writes the same output name, which
            // -n would refuse.
            window.txtStart.Text = "00:00:02";
            window.txtEnd.Text = "00:00:00";
            window.ApplyToHighlighted();
            window.ConvertFile(f);
            Assert.Equal("Done", f.Status);
            Assert.InRange(new VideoFile(f.Output).Duration.TotalSeconds, 1.5, 2.5);
        }
    }

    [Fact]
    public void ConvertReportsTheSizeLimitAndFailures()
    {
        using (Transcode window = Clips.NewWindow())
        {
            string text = Path.Combine(Clips.Folder, "broken.mp4");
            File.WriteAllText(text, "not a video");
            window.AddFiles(new string[] { Clips.Make("big.mp4", 4, 44100), text });
            VFile big = (VFile)window.lvFiles.Items[0].Tag;
            VFile broken = (VFile)window.lvFiles.Items[1].Tag;
            window.lvFiles.Items[0].Selected = true;
            // The limit is 10 percent of the input. Only big is highlighted, so broken keeps its
            // own value.
            window.txtSizeLimit.Text = "10";
            window.ApplyToHighlighted();
            window.ConvertFile(big);
            window.ConvertFile(broken);
            // Reaching the -fs limit is not an error: the run succeeds, and only the status sets
            // it apart from a normal finish.
            Assert.True(big.Succ);
            Assert.Equal("Size limit reached", big.Status);
            Assert.True(new FileInfo(big.Output).Length < new FileInfo(big.InputFile).Length / 2);
            Assert.False(broken.Succ);
            Assert.Equal("Failed", broken.Status);
            // The message comes from ffmpeg's standard error, which is collected in Log.
            Assert.Contains("Invalid data", broken.Log);
        }
    }

    [Fact]
    public void CommandFollowsTheSettings()
    {
        using (Transcode window = Clips.NewWindow())
        {
            window.AddFiles(new string[] { Clips.Make("cmd.mp4", 1, 44100), Clips.Make("hd.mp4", 1, 96000) });
            VFile cd = (VFile)window.lvFiles.Items[0].Tag;
            VFile hd = (VFile)window.lvFiles.Items[1].Tag;
            SaveSetting.SaveAsSource = "False";
            SaveSetting.OutPath = "/out";
            SaveSetting.OverWriteFile = "True";
            window.PrepareCommand(cd);
            // A start of zero and an end equal to ALLMaxTime give no trim arguments, and the empty
            // extra options leave a double space before -y.
            Assert.Equal("-i \"" + cd.InputFile + "\" -c:v copy -c:a copy -fs " + cd.SizeLimit + "  -y \"/out/cmd_new.mp4\"", cd.Command);

            // The level filter needs both the setting and an ffmpeg that has h264_changesps.
            SaveSetting.H264L41 = "True";
            // Editing the filter text turns H264LevelChange off and on without running ffmpeg
            // again.
            window.ffmpegInfo.FFmpegInfoFilter = window.ffmpegInfo.FFmpegInfoFilter.Replace("h264_changesps", "");
            window.PrepareCommand(cd);
            Assert.DoesNotContain("-bsf:v", cd.Command);
            window.ffmpegInfo.FFmpegInfoFilter += "\nh264_changesps\n";
            window.PrepareCommand(cd);
            Assert.Contains(" -c:v copy -bsf:v h264_changesps=level=4.1 -c:a copy", cd.Command);

            // -ar only when re-encoding a rate above the HD audio limit.
            window.PrepareCommand(hd);
            Assert.DoesNotContain("-ar", hd.Command);
            SaveSetting.AudioEncOption = "aac";
            window.PrepareCommand(hd);
            // cd is 44100 Hz, below the default limit of 48000, so it gets no -ar even with aac.
            window.PrepareCommand(cd);
            Assert.Contains(" -c:a aac -ar 48000 -fs", hd.Command);
            Assert.Contains(" -c:a aac -fs", cd.Command);
        }
    }
}
