using System;
using System.Collections.Generic;
using UnityEngine;

// Assets from Resources. The game's downloadable files come from a CDN; there is none here,
// so every file request finishes at once with nothing downloaded.
public class ResourceManager : MonoSingleton<ResourceManager>
{
    private class FinishedResult : IGetResourceFileResult
    {
        public bool finished
        {
            get { return true; }
        }
    }

    public void Initialize(Dictionary<string, string> cdnConfig)
    {
    }

    public void Reset()
    {
    }

    public T GetAsset<T>(string name, bool persistent = false, bool warningIfError = false) where T : UnityEngine.Object
    {
        T asset = Resources.Load<T>(name);
        if (asset == null && warningIfError)
        {
            Debug.LogWarning("Can't find asset: " + name);
        }
        return asset;
    }

    // The text of a downloaded file, or null when it was not downloaded.
    public T GetAssetDirectly<T>(string name, bool persistent = false) where T : class
    {
        return null;
    }

    // A bundle's file, named after it: its request finishes at once and its assets load from Resources.
    public string GetResourceFileName(string assetBundleName)
    {
        return assetBundleName;
    }

    public bool IsTagedFileLoaded(List<string> tags)
    {
        return true;
    }

    public IGetResourceFileResult BeginGetResourceFilesWithTags(List<string> tags, Action<IGetResourceFileResult> onFinish = null)
    {
        return BeginGetResourceFiles(tags, null, onFinish);
    }

    public IGetResourceFileResult BeginGetResourceFiles(List<string> fileNames, Action<float> onProgress, Action<IGetResourceFileResult> onFinish)
    {
        IGetResourceFileResult result = new FinishedResult();
        if (onFinish != null)
        {
            onFinish(result);
        }
        return result;
    }

    public void EndGetResourceFiles(IGetResourceFileResult result)
    {
    }

    public void ResumeUpdateTasks()
    {
    }

    public void UnloadAssetBundle(string assetBundleName)
    {
    }
}
