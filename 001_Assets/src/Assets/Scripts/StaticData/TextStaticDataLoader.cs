/*
 * Deserializes a TextAsset's text into data of type T; without an asset it logs the loader's type
 * name and leaves data as it was.
 */
using UnityEngine;

public interface IStaticDataLoader
{
    void Load();
}

public class TextStaticDataLoader<T> : IStaticDataLoader
{
    public TextAsset asset;

    protected T data;

    public virtual void Load()
    {
        if (asset == null)
        {
            Debug.Log("No asset has been assigned to: " + GetType().Name);
            return;
        }

        data = Serialization.Deserialize<T>(asset.text);
    }
}
