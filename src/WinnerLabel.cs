/*
 * Keeps the most recently awakened label as Instance, hides it on Awake, and shows it again when
 * Show is called.
 */
using UnityEngine;

public class WinnerLabel : MonoBehaviour
{
    public static WinnerLabel Instance { get; set; }
    void Awake()
    {
        Instance = this;
        gameObject.SetActive(false);
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }
}
