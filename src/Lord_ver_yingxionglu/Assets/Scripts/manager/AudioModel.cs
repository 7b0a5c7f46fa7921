// Maps a sound name to its clip name (MusicManager.Play); the clips are named as the sounds.
public static class AudioModel
{
    public static string MapAudioClip(string name)
    {
        return name;
    }
}
