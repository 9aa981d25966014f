using System.IO;
using UnityEngine;

namespace Dobble.Logs
{
    // Hands the game's log file (Debugger's log.txt) to support. There is no log service here,
    // so the upload only reports the file it would send.
    public class LogManager
    {
        private static LogManager sInstance;

        public static LogManager Instance
        {
            get
            {
                if (sInstance == null)
                {
                    sInstance = new LogManager();
                }
                return sInstance;
            }
        }

        public void OnUploadLogButton()
        {
            string path = Path.Combine(Application.persistentDataPath, "log.txt");
            Debugger.Log("Upload log: " + (File.Exists(path) ? path : "no log file"));
        }
    }
}
