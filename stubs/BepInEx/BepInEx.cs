// Plain stand-in for the BepInEx 5 loader, which cannot be had here: only the members that the
// plugin calls. Log lines go to the console in the loader's form.
using UnityEngine;

namespace BepInEx
{
    public sealed class BepInPlugin : System.Attribute
    {
        public BepInPlugin(string GUID, string Name, string Version)
        {
            this.Name = Name;
        }

        public string Name { get; }
    }

    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        protected BaseUnityPlugin()
        {
            BepInPlugin plugin = (BepInPlugin)System.Attribute.GetCustomAttribute(GetType(), typeof(BepInPlugin));
            Logger = new Logging.ManualLogSource(plugin.Name);
        }

        protected Logging.ManualLogSource Logger { get; }
    }
}

namespace BepInEx.Logging
{
    public sealed class ManualLogSource
    {
        private readonly string sourceName;

        public ManualLogSource(string sourceName)
        {
            this.sourceName = sourceName;
        }

        public void LogInfo(object data)
        {
            Log("Info", data);
        }

        public void LogError(object data)
        {
            Log("Error", data);
        }

        private void Log(string level, object data)
        {
            System.Console.WriteLine("[{0,-7}:{1}] {2}", level, sourceName, data);
        }
    }
}
