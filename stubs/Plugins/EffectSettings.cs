// Stand-in for the particle-effects package's EffectSettings: the effect plays for a moment at its
// target, then switches its own object off so it can be reused.
using UnityEngine;

public class EffectSettings : MonoBehaviour
{
    public GameObject Target;

    const float PlayTime = 0.5f;
    float played;

    void OnEnable()
    {
        played = 0f;
    }

    void Update()
    {
        played += Time.deltaTime;
        if (played >= PlayTime)
            gameObject.SetActive(false);
    }
}
