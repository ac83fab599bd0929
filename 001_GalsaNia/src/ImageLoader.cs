using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using GalsaNia.Core.Util;
using UnityEngine;

/// <summary>
/// Loads images (PNG) from the content server. Each address is downloaded once and kept, so a load
/// without callback fills the cache for a later one. The callback runs on the game's thread, in a
/// coroutine; a load that fails hands null (and the next load of that address tries again).
/// </summary>
public class ImageLoader
{
    private static readonly HttpClient Http = new HttpClient();

    private readonly ICoroutineStarter _coroutineStarter;
    private readonly Dictionary<string, Task<byte[]>> _downloads = new Dictionary<string, Task<byte[]>>();

    public ImageLoader(ICoroutineStarter coroutineStarter)
    {
        _coroutineStarter = coroutineStarter;
    }

    public void LoadImage(string url, Action<Texture2D> callback)
    {
        _coroutineStarter.StartCoroutine(Load(url, callback));
    }

    public static Sprite TextureToSprite(Texture2D texture)
    {
        return texture == null ? null : Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
    }

    private IEnumerator Load(string url, Action<Texture2D> callback)
    {
        Task<byte[]> download;
        if (!_downloads.TryGetValue(url, out download))
        {
            download = Task.Run(() => Http.GetByteArrayAsync(url));
            _downloads[url] = download;
        }
        while (!download.IsCompleted)
        {
            yield return null;
        }

        Texture2D image = null;
        if (download.Status == TaskStatus.RanToCompletion)
        {
            image = new Texture2D(2, 2);
            if (!image.LoadImage(download.Result))
            {
                image = null;
            }
        }
        if (image == null)
        {
            _downloads.Remove(url);
        }
        if (callback != null)
        {
            callback(image);
        }
    }
}
