/*
 * Lazily created singleton that holds state shared between screens and builds the paths photos are
 * saved to. Saved photos rotate through ten numbered slots. The index of the last slot used is
 * kept in PlayerPrefs. getPhotoSavePath advances that index, and listAllPhoto reads it to return
 * existing files newest first.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class GameData
{
    private static GameData inst;

    public ItemType itemType;

    public static byte[] shareImgBytes;

    public Texture2D capturedTexture;

    private static string kPhotoSavedIndexKey = "PhotoSavedIndexKey";
    private static string kPhotoSaveNamePre = "Photo";
    private static string kPhotoSaveNameExt = ".png";
    private static int kMaxPhoto = 10;
    
    private GameData()
    {}

    public static GameData instance
    {
        get
        {
            if (inst == null)
            {
                inst = new GameData();
            }
            return inst;
        }
    }

    private int getPhotoSavedIndex()
    {
        // -1 means no slot has been used yet, so the first save path gets slot 0.
        int photoIndex = PlayerPrefs.GetInt(kPhotoSavedIndexKey, -1);
        Debug.Log("getPhotoSavedIndex.photoIndex: " + photoIndex);
        return photoIndex;
    }

    public string getPhotoSaveDir()
    {
        string path = null;
        if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor) 
        {
            // In the editor, dataPath ends in Assets, so removing six characters points at the
            // project folder.
            path = Application.dataPath.Substring(0, Application.dataPath.Length - 6) + "/";
        }
        else
        {
            path = Application.persistentDataPath + "/";
        }
        return path;
    }

    public string getPhotoSavePath()
    {
        int idx = getPhotoSavedIndex();
        // Each call takes the next slot and stores it at once, whether or not a file is written.
        // After slot 9 it wraps to 0, replacing the oldest photo.
        int nextIndex = (idx + 1) % kMaxPhoto;
        string photoName = kPhotoSaveNamePre + nextIndex + kPhotoSaveNameExt;
        Debug.Log("getNextPhotoSaveName.photoName: " + photoName);
        PlayerPrefs.SetInt(kPhotoSavedIndexKey, nextIndex);
        return getPhotoSaveDir() + photoName;
    }

    public string getPhotoSaveToSharePath()
    {
        return getPhotoSaveDir() + "toShare.png";
    }

    // list all taked photo from latest to earliest
    public List<string> listAllPhoto()
    {
        List<string> photoPaths = new List<string>();
        int idx = getPhotoSavedIndex();
        // Walks from the latest slot down to 0, then from 9 down to just above it. With index 3
        // the order is 3,2,1,0,9,…,4, and missing files are skipped.
        for (int i = idx; i >= 0; i--)
        {
            string path = getPhotoSaveDir() + kPhotoSaveNamePre + i + kPhotoSaveNameExt;
            if (System.IO.File.Exists(path))
            {
                photoPaths.Add(path);
            }
        }
        for (int i = kMaxPhoto - 1; i > idx; i--)
        {
            string path = getPhotoSaveDir() + kPhotoSaveNamePre + i + kPhotoSaveNameExt;
            if (System.IO.File.Exists(path))
            {
                photoPaths.Add(path);
            }
        }
        return photoPaths;
    }
}
