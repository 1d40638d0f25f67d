// The host's part: BepInEx loads the plugin onto a manager object, the engine sends it frames,
// and the game builds its start scene at launch and again when a player leaves a world.
using UnityEngine;
using UnityEngine.UI;

if (args.Length == 2) Screen.SetResolution(int.Parse(args[0]), int.Parse(args[1]), true);
GameObject manager = new GameObject("BepInEx_Manager");
manager.AddComponent<PelsaNex>();
FejdStartup startup = null;
Frame("no start scene yet");
startup = StartScene.Build();
Thread.Sleep(2100); // the plugin searches again after 2 seconds
Frame("main menu");
startup.m_mainMenu.SetActive(false);
startup.m_characterSelectScreen.SetActive(true);
Frame("character select");
startup.m_characterSelectScreen.SetActive(false);
Frame("in game");
UnityEngine.Object.Destroy(startup.gameObject);
startup = StartScene.Build();
Thread.Sleep(2100);
Frame("back at the start menu, new scene");
UnityEngine.Object.Destroy(manager);
Console.WriteLine("-- quit");
PrintImages();
Console.WriteLine("Textures left: " + Resources.FindObjectsOfTypeAll(typeof(Texture2D)).Length);

void Frame(string screen)
{
    Console.WriteLine($"-- {screen} ({Screen.width}x{Screen.height})");
    manager.SendMessage("Update");
    manager.SendMessage("OnGUI");
    PrintImages();
}

void PrintImages()
{
    foreach (Image image in startup?.GetComponentsInChildren<Image>(true) ?? []) Console.WriteLine($"   {image.name} enabled: {image.enabled}");
}
