/*
 * Covers SaveSetting's round trip through its file, the missing-file path and the window's
 * defaults, and FFmpegInfo against the real ffmpeg and a path that does not exist. The tests share
 * SaveSetting's static state and the settings file. They delete the file so that a later run
 * starts without it.
 */
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using Video_Container_Changer;
using Xunit;

public class SettingsTests
{
    [Fact]
    public void SavedSettingsComeBackFromTheFile()
    {
        FieldInfo[] settings = typeof(SaveSetting).GetFields(BindingFlags.Public | BindingFlags.Static);
        foreach (FieldInfo s in settings)
            if (s.FieldType == typeof(string) && !s.Name.EndsWith("_LOG"))
                s.SetValue(null, s.Name + " value:" + s.Name.Length);
        SaveSetting.SaveSettings();
        // Nulled so the assert shows that GetSettings writes the field back from the file.
        SaveSetting.FFmpegPath = null;
        try
        {
            Assert.True(SaveSetting.GetSettings());
            int count = 0;
            foreach (FieldInfo s in settings)
                if (s.FieldType == typeof(string) && !s.Name.EndsWith("_LOG"))
                {
                    Assert.Equal(s.Name + " value:" + s.Name.Length, s.GetValue(null));
                    count++;
                }
            // The count fixes the number of string settings, besides the logs, at 16.
            Assert.Equal(16, count);
        }
        finally
        {
            File.Delete(Clips.SettingsFile);
        }
    }

    [Fact]
    public void MissingFileIsLoggedAndTheWindowSetsDefaults()
    {
        File.Delete(Clips.SettingsFile);
        Assert.False(SaveSetting.GetSettings());
        Assert.Null(SaveSetting.Container);
        Assert.EndsWith(") Settings : File Read Error\n", SaveSetting.ERROR_LOG);

        // The constructor fills in the defaults because GetSettings returned false.
        using (Transcode window = Clips.NewWindow())
        {
            Assert.Equal("ffmpeg", SaveSetting.FFmpegPath);
            Assert.Equal("mp4", SaveSetting.Container);
            Assert.Equal("_new", SaveSetting.EndString);
            Assert.Equal("True", SaveSetting.SaveAsSource);
            Assert.Equal("copy", SaveSetting.AudioEncOption);
            Assert.Equal("500", SaveSetting.Timer_Interval);
            Assert.True(window.ffmpegInfo.FFmpegValidly());
        }
    }

    [Fact]
    public void FFmpegInfoReadsTheRealFFmpeg()
    {
        FFmpegInfo info = new FFmpegInfo("ffmpeg");
        info.RunProcess("-bsfs");
        info.SubProcess("-encoders");
        // FFchk reports validity as the strings "true" or "false".
        Assert.Equal("true", info.FFchk());
        Assert.StartsWith(" 5.", info.FFmpegGetVersion());
        // Debian's banner has no "built on" line, so there is no date to take.
        Assert.Equal("", info.FFmpegGetDate());
        Assert.Equal(info.FFmpegInfoFilter.Contains("h264_changesps"), info.H264LevelChange());
        Assert.True(info.supp_enc_AAC && info.supp_enc_AC3 && info.supp_enc_EAC3 && info.supp_enc_MP3);

        // Output far longer than a pipe holds, on the stream that is not read first, must not
        // stall ffmpeg: the full help on standard output, a time stamp per frame on standard error.
        Assert.True(Task.Run(() => info.RunProcess("-h full")).Wait(60000));
        Assert.Contains("AVCodecContext AVOptions", info.FFmpegInfoFilter);
        Assert.True(Task.Run(() => info.SubProcess("-debug_ts -f lavfi -i testsrc=duration=10 -f null -")).Wait(60000));
    }

    [Fact]
    public void WrongFFmpegPathIsNotValidAndLogged()
    {
        int errors = SaveSetting.ERROR_N0;
        FFmpegInfo info = new FFmpegInfo(Path.Combine(Clips.Folder, "no-ffmpeg"));
        info.RunProcess("-bsfs");
        info.SubProcess("-encoders");
        Assert.Equal("false", info.FFchk());
        Assert.Equal("", info.FFmpegGetVersion());
        Assert.False(info.supp_enc_AAC);
        // The calls above on a missing executable raise the error count by three.
        Assert.Equal(errors + 3, SaveSetting.ERROR_N0);
        Assert.Contains(") FFmpegInfo : SOURCE", SaveSetting.ERROR_LOG);
    }
}
