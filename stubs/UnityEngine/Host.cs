// Stand-in for the Unity engine (not Unity's code): the driver that plays the engine's part
// (frames, keys and mouse, contacts, animation events, scene contents, resources, reset).
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace UnityStandIn
{
    public static class Host
    {
        public const float FrameTime = 0.02f;

        public static IReadOnlyList<Exception> Errors => Engine.errors;
        public static bool HasQuit => Application.quit;

        // Clears objects, scenes, time, input and PlayerPrefs in memory; PlayerPrefs are then read back
        // from the file in dataPath (a new folder when none is given).
        public static void Reset(string dataPath = null)
        {
            Engine.Reset();
            Application.persistentDataPath = dataPath ?? Directory.CreateTempSubdirectory("standin").FullName;
            PlayerPrefs.Load();
        }

        public static void Frame(float seconds = FrameTime) => Engine.Frame(seconds);

        public static void Run(float seconds, float frameTime = FrameTime)
        {
            int frames = (int)Math.Round(seconds / frameTime);
            for (int i = 0; i < frames; i++) Engine.Frame(frameTime);
        }

        // Runs frames until the condition holds or the time runs out; tells whether it held.
        public static bool RunUntil(Func<bool> condition, float maxSeconds, float frameTime = FrameTime)
        {
            for (float t = 0; t < maxSeconds && !condition(); t += frameTime) Engine.Frame(frameTime);
            return condition();
        }

        // Keys and mouse take effect on the next frame.
        public static void Press(KeyCode key) { Input.held.Add(key); Input.nextDown.Add(key); }
        public static void Release(KeyCode key) { Input.held.Remove(key); Input.nextUp.Add(key); }
        public static void MouseAt(Vector2 position) => Input.mousePosition = position;
        public static void Click() => Input.nextMouseDown = true;

        // Sends OnTrigger{phase}2D to both objects' components, each with the other's collider.
        public static void Trigger(GameObject a, GameObject b, string phase = "Enter")
        {
            Engine.Send(a, "OnTrigger" + phase + "2D", ColliderOf(b));
            Engine.Send(b, "OnTrigger" + phase + "2D", ColliderOf(a));
        }

        // Sends OnCollision{phase}2D to both objects' components.
        public static void Collide(GameObject a, GameObject b, string phase = "Enter")
        {
            Engine.Send(a, "OnCollision" + phase + "2D", new Collision2D(ColliderOf(b)));
            Engine.Send(b, "OnCollision" + phase + "2D", new Collision2D(ColliderOf(a)));
        }

        // An animation event, as the Animator sends it.
        public static void AnimationEvent(GameObject go, string function) => Engine.Send(go, function);

        static Collider2D ColliderOf(GameObject go) => go.GetComponent<Collider2D>() ?? go.AddComponent<BoxCollider2D>();

        public static void RegisterScene(string name, Action build) => Engine.scenes[name] = build;
        public static void RegisterResource(string path, UnityEngine.Object asset) => Resources.assets[path] = asset;

        // Loads a scene at once (as the player starts with it).
        public static void LoadScene(string name) => Engine.LoadNow(name);

        // An object outside the scene, as a prefab is: never updated or found, only cloned.
        public static GameObject Asset(string name) => new GameObject(name, true);
    }
}
