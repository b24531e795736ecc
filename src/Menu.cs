using System.Collections;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// What MenuManager opens, closes and sends the back key to.
/// </summary>
public abstract class Menu : MonoBehaviour
{
    /// <summary>
    /// Set by each menu's scene: a closed menu is destroyed rather than hidden.
    /// </summary>
    public bool DestroyWhenClosed;

    public abstract IEnumerator OpenSequence();
    public abstract IEnumerator CloseSequence();
    public abstract void OnBackPressed();
}

/// <summary>
/// At most one live instance per T. Instance is set in Awake and cleared in OnDestroy; a second
/// instance overwrites it.
/// </summary>
public abstract class Menu<T> : Menu where T : Menu<T>
{
    public static T Instance { get; private set; }

    /// <summary>
    /// True if the menu is open, used internally only
    /// </summary>
    protected bool isOpen;
    /// <summary>
    /// Animator that controls opening/closing
    /// </summary>
    protected Animator animator;

    protected virtual void Awake()
    {
        // Subclasses that override Awake must call base, or Instance stays null.
        Instance = (T)this;
        animator = GetComponent<Animator>();
    }
    protected virtual void OnDestroy()
    {
        Instance = null;
    }

    /// <summary>
    /// Called via UnityEvent
    /// </summary>
    public static void Open()
    {
        // Instance is read just after this, so the created object must run Awake during
        // CreateInstance.
        if (Instance == null)
            MenuManager.Instance.CreateInstance<T>();
        else
        {
            // Opening a menu that is already open does nothing.
            if (Instance.isOpen)
                return;

            Instance.gameObject.SetActive(true);
        }

        Instance.isOpen = true;
        MenuManager.Instance.OpenMenu(Instance);
    }

    /// <summary>
    /// Called via UnityEvent
    /// </summary>
    public static void Close()
    {
        // Closing a menu that was never created or is already destroyed only logs an error.
        if (Instance == null)
        {
            Debug.LogErrorFormat("Trying to close menu {0} but Instance is null", typeof(T));
            return;
        }

        if (!Instance.isOpen)
            return;

        Instance.isOpen = false;
        MenuManager.Instance.CloseMenu(Instance);
    }

    public override IEnumerator OpenSequence()
    {
        //Play menu In animation
        if (animator != null)
        {
            animator.SetTrigger("In");
        }

        yield return 0;
    }
    public override IEnumerator CloseSequence()
    {
        //Play menu Out animation
        if (animator != null)
        {
            animator.SetTrigger("Out");
        }
        else
        {
            HideMenu();
        }

        yield return 0;
    }

    public void HideMenu()
    {
        // A destroyed menu clears Instance, so the next Open creates a new one.
        if (DestroyWhenClosed)
            Destroy(gameObject);
        else
            gameObject.SetActive(false);
    }

    public override void OnBackPressed()
    {
        Close();
    }
}
