/*
 * Saves a picture to the album through a static front. It forwards the file name to the platform
 * implementation, which is fixed to the Android one.
 */
using UnityEngine;

interface IUSavePicToAlbum
{
	void SavePictureToAlbum(string filename);
}

public class USavePicToAlbum : MonoBehaviour
{
	private static IUSavePicToAlbum picToAlbum = new USavePicToAlbumAndroid();
	public static void SavePictureToAlbum(string filename)
	{
		// Exceptions are only logged and not rethrown, so the caller gets no signal that the save
		// failed.
		try
		{
			picToAlbum.SavePictureToAlbum (filename);
		}
		catch(System.Exception)
		{
			Debug.LogError ("SavePictureToAlbum:  faild to save file: " + filename);
		}
	}
}

class USavePicToAlbumAndroid : IUSavePicToAlbum
{
	static readonly string PickerClass = "cn.home.USavePicToAlbum";
	
	public void SavePictureToAlbum(string filename) 
	{
	}
}

class USavePicToAlbumUnsupported : IUSavePicToAlbum
{	
	public void SavePictureToAlbum(string filename) 
	{
		Debug.Log ("USavePicToAlbum is not supported on this platform.");
	}
}
