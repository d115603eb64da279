/*
 * Singleton that shows or hides a label by setting the "Show" bool on its Animator. The last
 * instance to awake becomes Instance.
 */
using UnityEngine;

public class RareLabel : MonoBehaviour
{
    public static RareLabel Instance { get; set; }
    public Animator Anim;

    void Awake()
    {
        Instance = this;
    }

    public void Show()
    {
        Anim.SetBool("Show",true);
    }

    public void Hide()
    {
        Anim.SetBool("Show",false);
    }
}
