using UnityEngine;
using System.IO;

public class AudioHelper
{

    /// <summary>
    /// Gets the audio time.
    /// </summary>
    /// <returns>The audio time.</returns>
    /// <param name="path">Path.音频文件（相对于Resources）的路径.</param>
    public static float GetAudioTime(string path)
    {
        float _length = 0;

        AudioClip _ac = Resources.Load<AudioClip>(path);
        // Returns 0 when no clip loads; the clip is unloaded again once its length is read.
        if (_ac != null)
        {
            _length = _ac.length;
            Resources.UnloadAsset(_ac);
        }
        return _length;
    }

}
