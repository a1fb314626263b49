// Host-side controls that Unity has no API for: register scene builders and Resources assets,
// make prefabs, load the first scene, run frames, inject taps, keys, clicks and drags, find
// objects by path, and reset everything between tests. Every outside effect is printed through
// Print, one line each, and kept in Output so a run (or a test) can read it.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;

namespace StandIn
{
    public static class Host
    {
        public static readonly List<string> Output = new List<string>();
        public static readonly List<Exception> Errors = new List<Exception>();
        public static bool Echo = true;

        public static void Print(string line)
        {
            Output.Add(line);
            if (Echo) Console.WriteLine(line);
        }

        /// <summary>
        /// An exception thrown by a script is printed and the frame goes on, as in Unity.
        /// </summary>
        public static void ReportError(Exception e)
        {
            Errors.Add(e);
            Print("[error] " + e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
        }

        /// <summary>
        /// Destroys every object, forgets scenes and assets, resets time, input and random numbers,
        /// the signed-in player, tweens, and the static references the game keeps to its objects
        /// and singletons, so that the next start is like a fresh launch of the app.
        /// </summary>
        public static void Reset()
        {
            Engine.Clear();
            Time.Reset();
            Input.pendingTap = false;
            Input.pendingKeys.Clear();
            Input.EndFrame();
            Physics2D.Reset();
            UnityEngine.Random.rng = new System.Random(1);
            Application.targetFrameRate = -1;
            GooglePlayGames.PlayGamesPlatform.ResetForHost();
            Output.Clear();
            Errors.Clear();
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (a == typeof(Host).Assembly || a.IsDynamic || a.FullName.StartsWith("System") || a.FullName.StartsWith("Microsoft") || a.FullName.StartsWith("xunit")) continue;
                foreach (Type t in SafeTypes(a))
                {
                    if (t.ContainsGenericParameters) continue;
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        bool singleton = f.FieldType == t || typeof(UnityEngine.Object).IsAssignableFrom(f.FieldType);
                        if (!f.IsInitOnly && !f.IsLiteral && singleton) f.SetValue(null, null);
                    }
                }
            }
        }

        static Type[] SafeTypes(Assembly a)
        {
            try
            {
                return a.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return Array.FindAll(e.Types, t => t != null);
            }
        }

        public static void RegisterScene(string name, Action builder) => Engine.sceneBuilders[name] = builder;

        /// <summary>
        /// Keeps an asset under a Resources path for Resources.Load; a GameObject becomes a prefab
        /// kept across scenes.
        /// </summary>
        public static void RegisterResource(string path, UnityEngine.Object asset)
        {
            if (asset is GameObject g) Prefab(g, true);
            Engine.resources[path] = asset;
        }

        /// <summary>
        /// Moves an object under an inactive holder so that it never runs and serves as a prefab:
        /// the scene's own holder, or the one kept across scenes.
        /// </summary>
        public static GameObject Prefab(GameObject g, bool keepAcrossScenes = false)
        {
            GameObject holder = keepAcrossScenes ? Engine.PersistentHolder() : SceneHolder();
            g.transform.SetParent(holder.transform, false);
            return g;
        }

        static GameObject SceneHolder()
        {
            foreach (GameObject g in Engine.objects)
            {
                if (!g.destroyed && g.prefabHolder && !g.persistent) return g;
            }
            GameObject holder = new GameObject("[Prefabs]");
            holder.activeSelfField = false;
            holder.prefabHolder = true;
            return holder;
        }

        /// <summary>
        /// Loads a scene at once, as the player does with the first scene.
        /// </summary>
        public static void LoadScene(string name) => Engine.LoadSceneNow(name);

        public static string ActiveScene => Engine.activeScene;

        public static void Frames(int count)
        {
            for (int i = 0; i < count; i++) Engine.Frame();
        }

        /// <summary>
        /// A touch on the screen: Input.GetMouseButtonDown(0) is true in the next frame.
        /// </summary>
        public static void Tap() => Input.pendingTap = true;

        public static void Key(string name) => Input.pendingKeys.Add(name);

        public static IEnumerable<GameObject> Objects()
        {
            foreach (GameObject g in Engine.objects.ToArray())
            {
                if (!g.destroyed) yield return g;
            }
        }

        /// <summary>
        /// The active object at a path: a name, or names from an ancestor down ("Map2/Play").
        /// </summary>
        public static GameObject Find(string path)
        {
            string[] parts = path.Split('/');
            foreach (GameObject g in Objects())
            {
                if (!g.activeInHierarchy || g.name != parts[parts.Length - 1]) continue;
                Transform t = g.transform.parent;
                int i = parts.Length - 2;
                for (; i >= 0 && t != null; t = t.parent)
                {
                    if (t.name == parts[i]) i--;
                }
                if (i < 0) return g;
            }
            return null;
        }

        /// <summary>
        /// Clicks an object: its Button when it has an interactable one, else its pointer-down and
        /// pointer-click handlers.
        /// </summary>
        public static bool Click(GameObject g)
        {
            if (g == null) return false;
            PointerEventData data = new PointerEventData(null);
            UnityEngine.UI.Button button = g.GetComponent<UnityEngine.UI.Button>();
            if (button != null && button.interactable)
            {
                button.OnPointerClick(data);
                return true;
            }
            foreach (IPointerDownHandler h in g.GetComponents<IPointerDownHandler>()) h.OnPointerDown(data);
            foreach (IPointerClickHandler h in g.GetComponents<IPointerClickHandler>())
            {
                if (!(h is UnityEngine.UI.Button)) h.OnPointerClick(data);
            }
            return true;
        }

        /// <summary>
        /// Drags an object by dx pixels as a finger would: begin-drag, moves over steps frames, a
        /// short hold, then end-drag.
        /// </summary>
        public static void Drag(GameObject g, float dx, int steps = 20)
        {
            PointerEventData data = new PointerEventData(null);
            foreach (IBeginDragHandler h in g.GetComponents<IBeginDragHandler>()) h.OnBeginDrag(data);
            for (int i = 0; i < steps; i++)
            {
                data.delta = new Vector2(dx / steps, 0);
                foreach (IDragHandler h in g.GetComponents<IDragHandler>()) h.OnDrag(data);
                Frames(1);
            }
            Frames(10);
            data.delta = Vector2.zero;
            foreach (IEndDragHandler h in g.GetComponents<IEndDragHandler>()) h.OnEndDrag(data);
        }
    }
}
