// Stand-in for Plugin.Maui.Audio (not served): a player that reads the sound it is given and
// "plays" it for the sound's length, written from the notification-sound picker.
using System.Diagnostics;

namespace Plugin.Maui.Audio;

public interface IAudioManager
{
    /// <summary>
    /// Reads the whole stream into a new player.
    /// </summary>
    IAudioPlayer CreatePlayer(Stream audioStream);
}

public interface IAudioPlayer
{
    /// <summary>
    /// True from Play until Stop or until the sound's length has passed.
    /// </summary>
    bool IsPlaying { get; }

    void Play();

    void Stop();
}

public class AudioManager : IAudioManager
{
    public static IAudioManager Current { get; } = new AudioManager();

    public IAudioPlayer CreatePlayer(Stream audioStream)
    {
        var data = new MemoryStream();
        audioStream.CopyTo(data);
        return new AudioPlayer(data.ToArray());
    }
}

/// <summary>
/// The stand-in device has no speaker: a sound plays for its length as given by its WAV header
/// (RIFF fmt and data chunks); data it can't read as WAV has no length.
/// </summary>
public class AudioPlayer : IAudioPlayer
{
    private long? _startedAt;

    public AudioPlayer(byte[] data) => Duration = ReadWavDuration(data);

    public TimeSpan Duration { get; }

    public bool IsPlaying => _startedAt is long startedAt && Stopwatch.GetElapsedTime(startedAt) < Duration;

    public void Play() => _startedAt = Stopwatch.GetTimestamp();

    public void Stop() => _startedAt = null;

    private static TimeSpan ReadWavDuration(byte[] data)
    {
        if (data.Length < 12 || BitConverter.ToUInt32(data, 0) != 0x46464952 || BitConverter.ToUInt32(data, 8) != 0x45564157)
        {
            return TimeSpan.Zero;
        }

        uint byteRate = 0;
        // Chunks follow the 12-byte RIFF header: 4-byte id, 4-byte little-endian size, body padded to even.
        for (var offset = 12; offset + 8 <= data.Length; offset += 8 + (int)((BitConverter.ToUInt32(data, offset + 4) + 1) & ~1u))
        {
            var id = System.Text.Encoding.ASCII.GetString(data, offset, 4);
            var size = BitConverter.ToUInt32(data, offset + 4);
            if (id == "fmt " && offset + 16 <= data.Length)
            {
                byteRate = BitConverter.ToUInt32(data, offset + 16);
            }
            else if (id == "data" && byteRate > 0)
            {
                var available = Math.Min(size, (uint)(data.Length - offset - 8));
                return TimeSpan.FromSeconds((double)available / byteRate);
            }
        }

        return TimeSpan.Zero;
    }
}
