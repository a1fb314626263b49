/*
 * Base component that caches its own common components in Awake and offers a helper that makes the
 * first instance of a subclass its singleton, optionally kept across scene loads.
 */
using UnityEngine;

public class PineGameObject : MonoBehaviour
{
    public Transform C_Transform { get; protected set; }
    public RectTransform C_RectTransform { get; protected set; }

    public SpriteRenderer C_SpriteRenderer { get; private set; }
    public Renderer C_Render { get; private set; }
    public Animator C_Animator { get; private set; }
    public Collider2D C_Collider2D { get; private set; }
    public Collider C_Collider { get; private set; }
    public ParticleSystem C_ParticleSystem { get; private set; }

    protected virtual void Awake()
    {
        // Each lookup stays null when that component is absent, so callers must check before use.
        this.C_Transform = this.transform;
        this.C_RectTransform = this.GetComponent<RectTransform>();

        this.C_SpriteRenderer = this.GetComponent<SpriteRenderer>();
        this.C_Render = this.GetComponent<Renderer>();
        this.C_Animator = this.GetComponent<Animator>();
        this.C_Collider2D = this.GetComponent<Collider2D>();
        this.C_Collider = this.GetComponent<Collider>();
        this.C_ParticleSystem = this.GetComponent<ParticleSystem>();
    }

    protected void CreateSingleton<T>(ref T instance, bool isDontDestroyOnUnload = false, bool isDeleteDuplicate = false) where T : class
    {
        // Compared as a Unity object, so one destroyed with its scene counts as none.
        if ((instance as Object) == null)
        {
            // this as T is null when the object is not a T, which leaves the slot empty.
            instance = this as T;

            if (isDontDestroyOnUnload)
            {
                DontDestroyOnLoad(this.gameObject);
            }
        }
        else if (isDeleteDuplicate)
        {
            // A later duplicate removes its whole GameObject, not just this component.
            DestroyPineGameObject();
        }
    }

    public virtual void DestroyPineGameObject(float delay = 0.0f)
    {
        GameObject.Destroy(this.gameObject, delay);
    }
}
