using UnityEngine;

namespace DorlaVia.Saving
{
    public static class StandardPaths
    {
        /// <summary>
        /// The folder that holds the save files: the app's persistent data folder.
        /// </summary>
        public static string SaveDataDirectory
        {
            get { return Application.persistentDataPath; }
        }
    }
}
