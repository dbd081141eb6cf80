/*
 * Keeps one shared PlayerData instance and saves or loads it as a file named data inside a Data
 * folder whose location depends on the platform. Both calls go through GetDataPath, which creates
 * that folder when it is missing.
 */
using System;
using System.IO;
using UnityEngine;
using HUM_FileIO;


public class DataSaveClass {

    public static PlayerData dataclass = new PlayerData();

    public static void SaveData()
    {
        HUM_FileIO.Func.SaveField(GetDataPath("data"), dataclass);
    }
    public static void LoadData()
    {
        // dataclass is passed by ref, so the load call may replace the shared instance itself.
        HUM_FileIO.Func.LoadFiled(GetDataPath("data"), ref dataclass);
    }

	public static string pathForDocumentsFile( string filename )
	{		
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			// On iOS, drops the last five characters of dataPath and then its last path segment,
			// and puts the file under a Documents folder there.
			string path = Application.dataPath.Substring( 0, Application.dataPath.Length - 5 );
			path = path.Substring( 0, path.LastIndexOf( '/' ) );
			return Path.Combine( Path.Combine( path, "Documents" ), filename );
		}
		         
		else if(Application.platform == RuntimePlatform.Android) {
			string path = Application.persistentDataPath;
			path = path.Substring(0, path.LastIndexOf( '/' ) );
			return Path.Combine (path, filename );
		}
        else
        {
            string filepath = Application.dataPath;
            filepath = filepath.Substring(0, filepath.LastIndexOf('/'));
            return Path.Combine(filepath, filename);
        }
    }

    public static string GetDataPath(string name) {
        string path = pathForDocumentsFile("Data");
        DirectoryInfo dir = new DirectoryInfo(path);
        if (!dir.Exists) dir.Create();

        path = Path.Combine(path, name);
        return path;
    }
}
