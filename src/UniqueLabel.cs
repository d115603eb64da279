/*
 * Shows or hides a label through its Animator's "Show" bool, and Awake publishes the component as
 * the static Instance.
 */
using UnityEngine;

public class UniqueLabel : MonoBehaviour 
{

	public Animator Anim;
	// Use this for initialization
	void Awake () 
	{
		Instance = this;
	}

    public static UniqueLabel Instance
    {
        get;
        set;
    }

    public void Show()
    {
        Anim.SetBool("Show", true);
    }

    public void Hide()
    {
        Anim.SetBool("Show", false);
    }
}
