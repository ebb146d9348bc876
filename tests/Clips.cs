using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Video_Container_Changer;
using Xunit;

// SaveSetting and Transcode.ALLMaxTime are static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Makes the test clips with the real ffmpeg in a folder of this run's own.
/// </summary>
static class Clips
{
    public static readonly string Folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "vcc-" + Guid.NewGuid().ToString("N"))).FullName;
    public static readonly string SettingsFile = Path.Combine(Application.StartupPath, "VCC_Settings13.cfg");

    /// <summary>
    /// A 160x120 H.264 clip with a key frame every second and stereo AAC at the given rate.
    /// </summary>
    public static string Make(string name, int seconds, int rate)
    {
        string path = Path.Combine(Folder, name);
        Process ff = Process.Start(new ProcessStartInfo("ffmpeg", "-v error -f lavfi -i testsrc=duration=" + seconds +
            ":size=160x120:rate=10 -f lavfi -i sine=duration=" + seconds + ":sample_rate=" + rate +
            " -ac 2 -c:v libx264 -g 10 -c:a aac \"" + path + "\"") { UseShellExecute = false });
        ff.WaitForExit();
        Assert.Equal(0, ff.ExitCode);
        return path;
    }

    /// <summary>
    /// A window as on a first run: no settings file, so every setting has its default.
    /// </summary>
    public static Transcode NewWindow()
    {
        File.Delete(SettingsFile);
        Transcode.ALLMaxTime = TimeSpan.Zero;
        Transcode window = new Transcode();
        // The list keeps its highlighted rows only once it is on screen.
        window.Show();
        return window;
    }
}
