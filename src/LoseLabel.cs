/*
 * Singleton label that deactivates itself when it awakes and becomes visible only when Show is
 * called.
 */
using UnityEngine;

public class LoseLabel : MonoBehaviour
{
    public static LoseLabel Instance { get; set; }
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
