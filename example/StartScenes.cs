/*
 * Hands Host a builder for each of the first scenes, so that loading "Boot", "Splash" or "Title"
 * creates that scene's objects in code and wires their fields. Every builder that changes scenes
 * gets its own fader from Fader: a transparent full-screen Image with a FadeSceneLoader on the
 * same object. The Title builder creates its UI objects first and the TitleManager last, then sets
 * TitleManager's fields by name through Assign, which also reaches private fields.
 */
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;

// What the first scenes hold, as the engine's scene files would: the boot scene, "Splash" and "Title".
public static class StartScenes
{
    public const string Boot = "Boot";

    public static void Register()
    {
        // The lambda's body is an assignment whose value is discarded, so it works as a plain
        // builder action: one manager object wired to a fresh fader.
        Host.RegisterScene(Boot, () => new GameObject("SceneTransitionManager").AddComponent<SceneTransitionManager>().fadeSceneLoader = Fader());
        Host.RegisterScene("Splash", () => new GameObject("TransitionTitle").AddComponent<TransitionTitle>().fadeSceneLoader = Fader());
        Host.RegisterScene("Title", BuildTitle);
    }

    // A full-screen fade image with its FadeSceneLoader.
    public static FadeSceneLoader Fader()
    {
        var go = new GameObject("Fade");
        Image image = go.AddComponent<Image>();
        // Alpha starts at 0, so the scene stays visible until a fade out raises it to 1.
        image.color = new Color(0, 0, 0, 0);
        FadeSceneLoader fader = go.AddComponent<FadeSceneLoader>();
        fader.fadeImage = image;
        return fader;
    }

    /// <summary>
    /// Only creates a named object carrying an AudioSource; nothing is played and the reference is
    /// dropped.
    /// </summary>
    public static void Sound(string name) => new GameObject(name).AddComponent<AudioSource>();

    // Sets a field the way the scene file assigns it (private [SerializeField] ones too).
    public static void Assign(object target, string field, object value)
        => target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);

    static void BuildTitle()
    {
        Sound("Click");
        new GameObject("JsonDataManager").AddComponent<JsonDataManager>();
        new GameObject("RespawnManager").AddComponent<RespawnManager>();
        var titleUI = new GameObject("TitleUI");
        var optionUI = new GameObject("OptionUI");
        // OptionUI starts inactive, so the toggle parented under it is inactive in the hierarchy
        // until OptionUI is shown.
        optionUI.SetActive(false);
        // Only this button gets the animated "Continue" text child; the four buttons in the loop
        // below are bare.
        var continueButton = MenuButton("Button (1)", titleUI);
        var text = new GameObject("Animal Title");
        text.transform.SetParent(continueButton.transform);
        text.AddComponent<ButtonTextAnimation>();
        text.AddComponent<TMP_Text>().text = "Continue";
        foreach (string name in new[] { "Button (5)", "Button (6)", "Button (7)", "Button (8)" }) MenuButton(name, titleUI);
        var toggle = new GameObject("InvincibleModeToggle").AddComponent<Toggle>();
        toggle.transform.SetParent(optionUI.transform);

        // Created after the UI objects so every object passed to Assign already exists; the field
        // names must match TitleManager's declared fields exactly.
        TitleManager title = new GameObject("TitleManager").AddComponent<TitleManager>();
        title.fadeSceneLoader = Fader();
        Assign(title, "titleUI", titleUI);
        Assign(title, "optionUI", optionUI);
        Assign(title, "invincibleModeToggle", toggle);
    }

    /// <summary>
    /// Returns the button so a caller can attach children to it, as is done for the continue
    /// button.
    /// </summary>
    static GameObject MenuButton(string name, GameObject parent)
    {
        var go = new GameObject(name);
        go.AddComponent<Button>();
        go.transform.SetParent(parent.transform);
        return go;
    }
}
