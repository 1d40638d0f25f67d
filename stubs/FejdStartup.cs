// Stand-in for the game's start-menu class, which the plugin looks up by name. It is compiled into
// the example program and the tests, never into the plugin.
using UnityEngine;

public class FejdStartup : MonoBehaviour
{
    public GameObject m_mainMenu;
    public GameObject m_characterSelectScreen;
}
