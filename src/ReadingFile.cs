using System.IO;
using UnityEngine;

/// <summary>
/// The account saved in persistentDataPath/login.txt by WriteFile.CreateFile
/// ("reference.dbo.;user;password;iplocal;idunit;userType"), read into the statics the API calls use.
/// canGo stays false until a file has been read.
/// </summary>
public static class ReadingFile
{
    public static bool canGo;
    public const string route = "https://api.robot.example";
    public static string iploc;
    public static string idmatricula;
    public static string idUnit;

    public static void ReadFile()
    {
        string file = Path.Combine(Application.persistentDataPath, "login.txt");
        canGo = false;
        if (!File.Exists(file))
        {
            return;
        }
        string[] data = File.ReadAllText(file).Split(';');
        idmatricula = data[1];
        iploc = data[3];
        idUnit = data[4];
        canGo = true;
    }
}
