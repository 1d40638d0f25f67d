/*
 * Tests drive the plugin by sending Update and then OnGUI to the manager object and reading what
 * the stub GUI writes to the console, with scenes built by StartScene.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

// The stand-ins' state is static and the console is one: all tests stay in this class, and each
// destroys every object it built.
public class PelsaNexTests : IDisposable
{
    /// <summary>
    /// With the 1920x1080 screen, x centres the logo: (1920 - 529.2) / 2 = 695.4, and 529.2 x 264.6
    /// keeps the 2:1 shape of the 512x256 image.
    /// </summary>
    private const string MainLogoAt1080 = "GUI.DrawTexture QuavoRoLogo (x:695.40, y:402.30, width:529.20, height:264.60)";
    private readonly StringWriter console = new StringWriter();
    private readonly GameObject manager;

    public PelsaNexTests()
    {
        // The console is redirected before AddComponent so that the load messages printed from
        // Awake can be read.
        Console.SetOut(console);
        manager = new GameObject("BepInEx_Manager");
        manager.AddComponent<PelsaNex>();
    }

    public void Dispose()
    {
        // Objects already destroyed with a parent compare equal to null, so Destroy skips them.
        // Destroying the manager also runs the plugin's OnDestroy.
        foreach (Object built in Resources.FindObjectsOfTypeAll(typeof(Object))) Object.Destroy(built);
    }

    private string Frame()
    {
        // Clearing first leaves only this frame's output in the returned text.
        console.GetStringBuilder().Clear();
        manager.SendMessage("Update");
        manager.SendMessage("OnGUI");
        return console.ToString();
    }

    /// <summary>
    /// Takes the first Image found depth-first under the main menu, inactive ones included.
    /// </summary>
    private static Image Title(FejdStartup startup) => startup.m_mainMenu.transform.GetComponentsInChildren<Image>(true)[0];

    [Fact]
    public void LoadTurnsBothEmbeddedLogosIntoTextures()
    {
        Assert.Contains("QuavoRoLogo.png charge : 512x256", console.ToString());
        Assert.Contains("QuavoRoCharacterLogo.png charge : 300x200", console.ToString());
        Assert.Equal(2, Resources.FindObjectsOfTypeAll(typeof(Texture2D)).Length);
    }

    [Fact]
    public void FindsTheStartMenuAfterTheRetryAndAgainAfterReload()
    {
        Assert.Equal("", Frame());
        FejdStartup first = StartScene.Build();
        Assert.Equal("", Frame());
        // Waits a little over two seconds so that the next frame comes after the plugin's retry.
        Thread.Sleep(2100);
        Assert.Contains(MainLogoAt1080, Frame());

        // Destroying the first menu and building another checks that the plugin finds the new one.
        Object.Destroy(first.gameObject);
        FejdStartup second = StartScene.Build();
        Thread.Sleep(2100);
        Assert.Contains("Habillage accueil initialise", Frame());
        Assert.False(Title(second).enabled);
    }

    [Fact]
    public void MainMenuHidesTheTitleImageAndDrawsTheLogoCentred()
    {
        FejdStartup startup = StartScene.Build();

        Assert.Contains(MainLogoAt1080, Frame());
        Assert.False(Title(startup).enabled);
    }

    [Fact]
    public void CharacterSelectDrawsItsLogoTopLeftAndShowsTheTitleImageAgain()
    {
        FejdStartup startup = StartScene.Build();
        Frame();
        startup.m_mainMenu.SetActive(false);
        startup.m_characterSelectScreen.SetActive(true);

        // 23.04 = 1920 x 0.012 and 16.2 = 1080 x 0.015. The width, 396.9 = 264.6 x 1.5, keeps the
        // 300x200 shape. The exact match also shows the main logo is not drawn.
        Assert.Equal("GUI.DrawTexture QuavoRoCharacterLogo (x:23.04, y:16.20, width:396.90, height:264.60)\n", Frame());
        Assert.True(Title(startup).enabled);
    }

    [Fact]
    public void UnloadGivesImagesTheirStateBackAndFreesTheTextures()
    {
        FejdStartup startup = StartScene.Build();
        Frame();

        Object.Destroy(manager);

        Assert.True(Title(startup).enabled);
        Assert.Empty(Resources.FindObjectsOfTypeAll(typeof(Texture2D)));
    }

    [Fact]
    public void ImagesThatAreOrHoldButtonsStayVisible()
    {
        FejdStartup startup = StartScene.Build();
        // The holder has no Button itself; only its child does.
        Image holder = StartScene.Child("LogoFrame", startup.m_mainMenu).AddComponent<Image>();
        StartScene.Child("Play", holder.gameObject).AddComponent<Button>();
        Frame();

        Assert.True(startup.m_mainMenu.transform.GetComponentsInChildren<Button>(true)[0].GetComponent<Image>().enabled);
        Assert.True(holder.enabled);
    }

    [Fact]
    public void AnImageDisabledBeforeTheScanStaysDisabled()
    {
        FejdStartup startup = StartScene.Build();
        // This image is disabled before the first scan.
        Title(startup).enabled = false;
        Frame();
        startup.m_mainMenu.SetActive(false);
        Frame();

        Assert.False(Title(startup).enabled);
    }

    [Fact]
    public void WhenBothScreensAreVisibleOnlyTheMainLogoIsDrawn()
    {
        FejdStartup startup = StartScene.Build();
        startup.m_characterSelectScreen.SetActive(true);

        string frame = Frame();
        Assert.Contains(MainLogoAt1080, frame);
        Assert.DoesNotContain("QuavoRoCharacterLogo", frame);
    }
}
