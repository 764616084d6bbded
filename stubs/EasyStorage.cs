// Replacement for EasyStorage, the save device library: a small working version that saves and loads
// real files in a folder per player under the user's local application data folder.
using System;
using System.IO;
using Microsoft.Xna.Framework;

namespace EasyStorage
{
    public enum Language
    {
        English
    }

    public static class EasyStorageSettings
    {
        // The languages of the device selector's text: this replacement shows no selector.
        public static void SetSupportedLanguages(params Language[] languages)
        {
        }
    }

    public enum SaveDeviceEventResponse
    {
        Force
    }

    public class SaveDeviceEventArgs : EventArgs
    {
        public SaveDeviceEventResponse Response { get; set; }
    }

    public abstract class SaveDevice : IGameComponent
    {
        private readonly string MyFolderName;

        private string MyRootFolder;

        public bool IsReady { get; private set; }

        public event EventHandler<SaveDeviceEventArgs> DeviceSelectorCanceled;
        public event EventHandler<SaveDeviceEventArgs> DeviceDisconnected;

        protected SaveDevice(string folderName)
        {
            MyFolderName = folderName;
        }

        public void Initialize()
        {
        }

        /// <summary>
        /// Chooses the device: the folder under the local application data folder.
        /// </summary>
        public void PromptForDevice()
        {
            MyRootFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify), "EasyStorage", MyFolderName);
            IsReady = true;
        }

        public void Save(string containerName, string fileName, Action<Stream> saveAction)
        {
            string folder = Path.Combine(MyRootFolder, containerName);
            Directory.CreateDirectory(folder);
            using (FileStream stream = new FileStream(Path.Combine(folder, fileName), FileMode.Create))
            {
                saveAction(stream);
            }
        }

        public void Load(string containerName, string fileName, Action<Stream> loadAction)
        {
            using (FileStream stream = new FileStream(Path.Combine(MyRootFolder, containerName, fileName), FileMode.Open))
            {
                loadAction(stream);
            }
        }
    }

    public class PlayerSaveDevice : SaveDevice
    {
        public PlayerSaveDevice(PlayerIndex player)
            : base("Player" + player)
        {
        }
    }

    public class SharedSaveDevice : SaveDevice
    {
        public SharedSaveDevice()
            : base("Shared")
        {
        }
    }
}
