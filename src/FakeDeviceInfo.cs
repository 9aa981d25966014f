/*
 * Keeps a substitute device id in a static string and persists it as a plain text file under
 * Application.persistentDataPath. Load replaces the in-memory id with the file's whole contents,
 * and Save writes the current id back. Both methods log any exception's message and swallow it.
 */
using System;
using System.IO;
using UnityEngine;

public static class FakeDeviceInfo
{
    private const string FAKE_DEVICE_INFO_FILE_NAME = "fakedeviceinfo";
    public static readonly bool enable = false;

    private static string _deviceId = string.Empty;
    public static string deviceId
    {
        get { return _deviceId; }
        set { _deviceId = value; }
    }

    public static void Load()
    {
        var filePath = Path.Combine(Application.persistentDataPath, FAKE_DEVICE_INFO_FILE_NAME);
        try
        {
            using(var fileStream = File.Open(filePath, FileMode.Open, FileAccess.Read))
            using(var reader = new StreamReader(fileStream))
            {
                // ReadToEnd keeps the file exactly as written, so any trailing newline becomes
                // part of the id.
                _deviceId = reader.ReadToEnd();
            }
        }
        catch(Exception e)
        {
            // If the read fails, for example because no file exists yet, _deviceId keeps its
            // earlier value, which starts as an empty string.
            Debugger.Log(e.Message);
        }
    }

    public static void Save()
    {
        var filePath = Path.Combine(Application.persistentDataPath, FAKE_DEVICE_INFO_FILE_NAME);
        try
        {
            // FileMode.Create truncates an existing file, so a shorter id leaves no leftover
            // characters from a longer one.
            using (var fileStream = File.Open(filePath, FileMode.Create, FileAccess.Write))
            using (var writer = new StreamWriter(fileStream))
            {
                writer.Write(_deviceId);
            }
        }
        catch (Exception e)
        {
            Debugger.Log(e.Message);
        }
    }
}
