using UnityEngine;
using UnityEngine.UI;

// The game's start scene: FejdStartup, a Canvas, and the two screens. The main menu holds a
// title logo, a logo that is a button, and a backdrop.
public static class StartScene
{
    public static FejdStartup Build()
    {
        FejdStartup startup = new GameObject("FejdStartup").AddComponent<FejdStartup>();
        GameObject canvas = Child("Canvas", startup.gameObject);
        canvas.AddComponent<Canvas>();
        startup.m_mainMenu = Child("MainMenu", canvas);
        startup.m_characterSelectScreen = Child("CharacterSelect", canvas);
        startup.m_characterSelectScreen.SetActive(false);
        Child("Title", startup.m_mainMenu).AddComponent<Image>().sprite = new Sprite { name = "title_logo" };
        Child("LogoButton", startup.m_mainMenu).AddComponent<Image>().gameObject.AddComponent<Button>();
        Child("Backdrop", startup.m_mainMenu).AddComponent<Image>();
        return startup;
    }

    public static GameObject Child(string name, GameObject parent)
    {
        GameObject child = new GameObject(name);
        child.transform.SetParent(parent.transform);
        return child;
    }
}
