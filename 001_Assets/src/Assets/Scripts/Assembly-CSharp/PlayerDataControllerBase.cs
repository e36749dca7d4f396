/*
 * Stores each controller under a key equal to its runtime type name: Save writes this object
 * through AesEncrypt into CompressedDataCache, and Load decrypts it back only when that key
 * exists, else returns false.
 */
using UnityEngine;

public class PlayerDataControllerBase : IDataController
{
	private string _key;

	public string key
	{
		get{
			return _key;
		}
		private set{
			_key = value;
		}
	}

	public PlayerDataControllerBase() 
	{
		key = GetType().Name;
	}
	
	public virtual void Save()
	{
		CompressedDataCache.SetData(key, AesEncrypt.Encrypt(this));
	}
	
	public virtual bool Load()
	{
		if (CompressedDataCache.HasDomain(key))
		{
			AesEncrypt.Decrypt(CompressedDataCache.GetData(key),this);
		}
		else {
			Debug.Log("There is no data" + key);
			return false;
		}
		return true;
	}
}
