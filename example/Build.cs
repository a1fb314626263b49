// The host's side of the scene files: one compact helper that makes a named object with its
// components under a parent, and the placeholder assets (silent clips, blank sprites) that stand
// in for the art and sound the project does not have.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Build
{
    /// <summary>
    /// A named object under parent with the given components; UI objects get a RectTransform.
    /// </summary>
    public static GameObject Make(string name, Transform parent, params Type[] components)
    {
        bool ui = parent is RectTransform || Array.Exists(components, t => typeof(Graphic).IsAssignableFrom(t) || t == typeof(Canvas) || t == typeof(RectTransform));
        GameObject g = new GameObject(name, ui ? new[] { typeof(RectTransform) } : new Type[0]);
        if (parent != null) g.transform.SetParent(parent, false);
        foreach (Type t in components)
        {
            if (t != typeof(RectTransform)) g.AddComponent(t);
        }
        return g;
    }

    public static T Make<T>(string name, Transform parent, params Type[] more) where T : Component
    {
        Type[] all = new Type[more.Length + 1];
        all[0] = typeof(T);
        more.CopyTo(all, 1);
        return Make(name, parent, all).GetComponent<T>();
    }

    /// <summary>
    /// A button wired to a handler, as the scene's OnClick list would hold it.
    /// </summary>
    public static Button Button(string name, Transform parent, UnityAction onClick)
    {
        Button b = Make<Button>(name, parent, typeof(Image), typeof(CanvasGroup));
        b.onClick.AddListener(onClick);
        return b;
    }

    /// <summary>
    /// Sets a private [SerializeField] field, as the scene file's inspector values do.
    /// </summary>
    public static void Serialized(object target, string field, object value)
    {
        target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(target, value);
    }

    public static AudioClip Clip(string name, float seconds) => AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);

    public static Sprite Sprite(string name)
    {
        Texture2D t = new Texture2D(4, 4) { name = name };
        return UnityEngine.Sprite.Create(t, new Rect(0, 0, 4, 4), Vector2.zero);
    }

    public static GameObject Particles(string name, float duration, float lifetime, bool loop)
    {
        ParticleSystem p = Make<ParticleSystem>(name, null);
        p.duration = duration;
        p.startLifetime = lifetime;
        p.looping = loop;
        return p.gameObject;
    }

    public static RectTransform Rect(GameObject g, float x, float y, float w = 0, float h = 0)
    {
        RectTransform rt = (RectTransform)g.transform;
        rt.anchoredPosition = new Vector2(x, y);
        rt.sizeDelta = new Vector2(w, h);
        return rt;
    }
}

/// <summary>
/// The scene's event trigger on a scroll view: begin and end of a drag call the handlers it lists.
/// </summary>
public class DragEvents : MonoBehaviour, IBeginDragHandler, IEndDragHandler
{
    public UnityEvent onBeginDrag = new UnityEvent();
    public UnityEvent onEndDrag = new UnityEvent();
    public void OnBeginDrag(PointerEventData eventData) => onBeginDrag.Invoke();
    public void OnEndDrag(PointerEventData eventData) => onEndDrag.Invoke();
}
