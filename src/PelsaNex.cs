/*
 * Replaces the title logo on a game's start screen and adds a logo to its character selection
 * screen, both drawn with immediate-mode GUI from PNGs embedded in the plugin DLL. Awake resolves
 * the FejdStartup type by name and loads both textures. Update searches for a live instance of
 * that type every two seconds until one is found. Each frame it reads the main-menu and
 * character-screen objects through reflection, which decides what OnGUI draws. On the first frame
 * the main menu shows, ScanLogos records the existing logo Images, which stay hidden while the
 * main menu is visible. OnDestroy puts them back.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using BepInEx;
using UnityEngine;
using UnityEngine.UI;

[BepInPlugin("renbenor.quavoro.menu", "QuavoRo Menu", "0.4.0")]
public sealed class PelsaNex : BaseUnityPlugin
{
    /// <summary>
    /// Null if no loaded assembly defines FejdStartup; every reflection lookup then returns null
    /// and nothing is drawn.
    /// </summary>
    private System.Type startupType;
    private Object startup;
    /// <summary>
    /// Unscaled time before which Update will not search for the startup instance again.
    /// </summary>
    private float nextSearch;
    private bool mainVisible;
    private bool characterVisible;
    /// <summary>
    /// Cleared when a new startup instance is adopted, so that instance's canvas is scanned once.
    /// </summary>
    private bool scanned;
    private Texture2D quavoRoLogo;
    private Texture2D characterLogo;
    /// <summary>
    /// Maps each hidden logo Image to its enabled state when first recorded, so it can be restored.
    /// </summary>
    private readonly Dictionary<Image, bool> logos = new Dictionary<Image, bool>();

    private void Awake()
    {
        // Stops at the first assembly that defines the type.
        foreach (Assembly assembly in System.AppDomain.CurrentDomain.GetAssemblies())
        {
            startupType = assembly.GetType("FejdStartup", false);
            if (startupType != null) break;
        }

        quavoRoLogo = LoadEmbeddedPng("QuavoRoLogo.png", "QuavoRoLogo");
        characterLogo = LoadEmbeddedPng("QuavoRoCharacterLogo.png", "QuavoRoCharacterLogo");
        Logger.LogInfo("QuavoRo Menu 0.4.0 charge. Logos accueil + selection personnage actifs.");
    }

    private Texture2D LoadEmbeddedPng(string fileName, string textureName)
    {
        try
        {
            Assembly assembly = Assembly.GetExecutingAssembly();
            string resourceName = null;
            foreach (string candidate in assembly.GetManifestResourceNames())
            {
                // The suffix match works whatever namespace prefix the build adds to the resource
                // name; the first match wins.
                if (candidate.EndsWith(fileName, System.StringComparison.OrdinalIgnoreCase))
                {
                    resourceName = candidate;
                    break;
                }
            }
            if (resourceName == null)
            {
                Logger.LogError("Ressource " + fileName + " introuvable dans la DLL.");
                return null;
            }

            using (Stream stream = assembly.GetManifestResourceStream(resourceName))
            {
                if (stream == null)
                {
                    Logger.LogError("Impossible d'ouvrir la ressource " + fileName + ".");
                    return null;
                }
                byte[] bytes = new byte[stream.Length];
                int offset = 0;
                // Read may return fewer bytes than requested, so reading loops until the buffer is
                // full or the stream ends.
                while (offset < bytes.Length)
                {
                    int read = stream.Read(bytes, offset, bytes.Length - offset);
                    if (read <= 0) break;
                    offset += read;
                }
                // The 2x2 size is only a starting size; LoadImage resizes the texture to the PNG's
                // own dimensions.
                Texture2D texture = new Texture2D(2, 2, TextureFormat.RGBA32, false);
                texture.name = textureName;
                texture.wrapMode = TextureWrapMode.Clamp;
                texture.filterMode = FilterMode.Bilinear;
                if (!ImageConversion.LoadImage(texture, bytes, false))
                {
                    Destroy(texture);
                    Logger.LogError("Echec du chargement PNG " + fileName + ".");
                    return null;
                }
                Logger.LogInfo(fileName + " charge : " + texture.width + "x" + texture.height);
                return texture;
            }
        }
        catch (System.Exception ex)
        {
            Logger.LogError("Erreur chargement " + fileName + " : " + ex);
            return null;
        }
    }

    private object Field(string name)
    {
        if (startup == null || startupType == null) return null;
        // Private fields are included so the game's non-public menu references can be read.
        FieldInfo field = startupType.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        return field == null ? null : field.GetValue(startup);
    }

    private bool Visible(string name)
    {
        GameObject obj = Field(name) as GameObject;
        // False when the field is missing, holds no GameObject, or the object or a parent is
        // inactive.
        return obj != null && obj.activeInHierarchy;
    }

    private void Update()
    {
        if (startup == null && startupType != null && Time.unscaledTime >= nextSearch)
        {
            nextSearch = Time.unscaledTime + 2f;
            // FindObjectsOfTypeAll also returns prefabs and assets; a valid scene keeps only an
            // instance in a loaded scene.
            foreach (Object candidate in Resources.FindObjectsOfTypeAll(startupType))
            {
                Component component = candidate as Component;
                if (component != null && component.gameObject.scene.IsValid())
                {
                    startup = candidate;
                    scanned = false;
                    break;
                }
            }
        }

        mainVisible = Visible("m_mainMenu");
        characterVisible = Visible("m_characterSelectScreen");
        if (mainVisible && !scanned) ScanLogos();

        foreach (KeyValuePair<Image, bool> pair in logos)
        {
            // An Image is enabled only when the main menu is hidden and it was enabled when first
            // recorded.
            if (pair.Key != null) pair.Key.enabled = !mainVisible && pair.Value;
        }
    }

    private void ScanLogos()
    {
        // This is set before the null check, so a failed scan is not retried until a new instance
        // is found.
        scanned = true;
        Component root = startup as Component;
        if (root == null) return;
        Canvas canvas = root.GetComponentInChildren<Canvas>(true);
        // Falls back to a parent Canvas, and then to the startup object itself, as the search
        // root.
        if (canvas == null) canvas = root.GetComponentInParent<Canvas>();
        Transform searchRoot = canvas != null ? canvas.transform : root.transform;
        foreach (Image image in searchRoot.GetComponentsInChildren<Image>(true))
        {
            // Both the object name and the sprite name are matched, so a logo is found by either.
            string name = (image.name + " " + (image.sprite == null ? "" : image.sprite.name)).ToLowerInvariant();
            if (!name.Contains("logo") && !name.Contains("valheim")) continue;
            Logger.LogInfo("Image candidate titre: " + name);
            // Images that are, or contain, buttons are skipped so that clickable menu entries are
            // never hidden.
            if (image.GetComponent<Button>() != null || image.GetComponentsInChildren<Button>(true).Length > 0) continue;
            if (!logos.ContainsKey(image)) logos.Add(image, image.enabled);
        }
        Logger.LogInfo("Habillage accueil initialise. Images de logo reperees: " + logos.Count);
    }

    private void OnGUI()
    {
        if (!mainVisible && !characterVisible) return;
        int previousDepth = GUI.depth;
        // A lower depth draws on top of OnGUI calls that use a higher depth; the earlier depth is
        // restored afterwards.
        GUI.depth = -20;
        if (mainVisible)
        {
            DrawAdaptiveMainLogo();
        }
        else if (characterVisible)
        {
            DrawAdaptiveCharacterLogo();
        }
        GUI.depth = previousDepth;
    }

    private void DrawAdaptiveMainLogo()
    {
        if (quavoRoLogo == null) return;

        // Dimensionnement relatif a la taille reelle de la fenetre/ecran.
        float screenW = Screen.width;
        float screenH = Screen.height;
        // At 1920x1080 the width is 652.8, between the 496.8 minimum and the 883.2 maximum. A 2:1
        // logo would then be 326.4 tall, and the 264.6 cap reduces it to 529.2 by 264.6, centred
        // at (960, 534.6).
        float targetW = Mathf.Clamp(screenW * 0.34f, screenH * 0.46f, screenW * 0.46f);
        float aspect = (float)quavoRoLogo.width / quavoRoLogo.height;
        float targetH = targetW / aspect;
        float centerX = screenW * 0.5f;
        float centerY = screenH * 0.495f;
        float maxH = screenH * 0.245f;
        if (targetH > maxH) { targetH = maxH; targetW = targetH * aspect; }
        Rect rect = new Rect(centerX - targetW * 0.5f, centerY - targetH * 0.5f, targetW, targetH);
        Color oldColor = GUI.color;
        GUI.color = Color.white;
        GUI.DrawTexture(rect, quavoRoLogo, ScaleMode.ScaleToFit, true);
        GUI.color = oldColor;
    }

    private void DrawAdaptiveCharacterLogo()
    {
        if (characterLogo == null) return;

        float screenW = Screen.width;
        float screenH = Screen.height;
        float aspect = (float)characterLogo.width / characterLogo.height;
        // At 1920x1080 the width is min(537.6, 518.4) = 518.4. A 2:1 logo is then 259.2 tall,
        // under the 264.6 cap, and is placed 23.04 from the left and 16.2 from the top.
        float targetW = Mathf.Min(screenW * 0.28f, screenH * 0.48f);
        float targetH = targetW / aspect;
        float maxH = screenH * 0.245f;
        if (targetH > maxH) { targetH = maxH; targetW = targetH * aspect; }

        float margin = screenW * 0.012f;
        float topMargin = screenH * 0.015f;
        Rect rect = new Rect(margin, topMargin, targetW, targetH);
        Color oldColor = GUI.color;
        GUI.color = Color.white;
        GUI.DrawTexture(rect, characterLogo, ScaleMode.ScaleToFit, true);
        GUI.color = oldColor;
    }

    private void OnDestroy()
    {
        // Restores each hidden logo to its recorded state before the textures are released.
        foreach (KeyValuePair<Image, bool> pair in logos)
        {
            if (pair.Key != null) pair.Key.enabled = pair.Value;
        }
        if (quavoRoLogo != null) Destroy(quavoRoLogo);
        if (characterLogo != null) Destroy(characterLogo);
    }
}
