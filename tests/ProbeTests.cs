/*
 * Checks what a VFile reads from a generated clip and from a text file. It also checks how
 * AddFiles and ApplyToHighlighted set each row's selection, trim and audio options against the
 * shared longest duration.
 */
using System;
using System.IO;
using Video_Container_Changer;
using Xunit;

public class ProbeTests
{
    [Fact]
    public void VFileShowsWhatFFmpegReads()
    {
        // VFile probes with the path held in SaveSetting, so the path is set here without a
        // window.
        SaveSetting.FFmpegPath = "ffmpeg";
        VFile clip = new VFile(Clips.Make("probe.mp4", 3, 48000), 0.1);
        Assert.Equal("H264", clip.Vcodec);
        Assert.Equal("AAC", clip.Acodec);
        Assert.Equal(48000, clip.SampleRate);
        Assert.Equal(2, clip.ChannelCount);
        Assert.Equal(32, clip.A_BIT);
        Assert.Equal(3, clip.Info.Duration.TotalSeconds, 1);
        // Path is the folder with a trailing separator, which PrepareCommand uses unchanged when
        // saving beside the source.
        Assert.Equal(Clips.Folder + Path.DirectorySeparatorChar, clip.Path);

        string text = Path.Combine(Clips.Folder, "notes.txt");
        File.WriteAllText(text, "no video here");
        VFile notes = new VFile(text, 0);
        Assert.Equal("", notes.Vcodec);
        Assert.Equal("", notes.Acodec);
        Assert.Equal(0, notes.SampleRate);
        Assert.Equal(TimeSpan.Zero, notes.Info.Duration);
    }

    [Fact]
    public void AddAndApplySetTheOptionsOfTheHighlightedRow()
    {
        using (Transcode window = Clips.NewWindow())
        {
            window.AddFiles(new string[] { Clips.Make("short.mp4", 2, 44100), Clips.Make("long.mp4", 4, 44100) });
            VFile shorter = (VFile)window.lvFiles.Items[0].Tag;
            VFile longer = (VFile)window.lvFiles.Items[1].Tag;
            Assert.True(shorter.Selected && longer.Selected);
            Assert.Equal(longer.Info.Duration, Transcode.ALLMaxTime);
            Assert.Equal(Transcode.ALLMaxTime.ToString(), window.txtEnd.Text);

            window.lvFiles.Items[0].Selected = true;
            window.chkNoAudio.Checked = true;
            window.ApplyToHighlighted();
            // A start of zero and an end equal to ALLMaxTime mean no trim.
            Assert.Equal("", shorter.Duration_Settings);
            Assert.True(shorter.Audio_Dis);
            Assert.False(longer.Audio_Dis);

            window.txtStart.Text = "00:00:01";
            window.ApplyToHighlighted();
            // The length is the end minus the start, so with the 4-second clip as the longest, -t
            // is about 00:00:03 even for the 2-second file.
            Assert.Equal(" -ss 00:00:01 -t " + (Transcode.ALLMaxTime - TimeSpan.FromSeconds(1)) + " ", shorter.Duration_Settings);
            // longer was not highlighted, so it keeps its untrimmed settings.
            Assert.Equal("", longer.Duration_Settings);

            window.txtStart.Text = "1:x";
            // TimeSpan.Parse rejects the text before any field of the row is set.
            Assert.Throws<FormatException>(() => window.ApplyToHighlighted());
        }
    }
}
