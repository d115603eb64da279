using Characters.Generator;
using UnityEngine;

public class TowerSceneScript : MonoBehaviour
{
    // Start is called before the first frame update
    private void Start()
    {
    }

    public void SoundAudio(string Sound)
    {
        // Wrapper that UI events call to play a named sound.
        Audio.AudioMain.PlaySound(Sound); 
    }

    public void UIAudio(string Sound)
    {
        Audio.AudioMain.PlayUISound(Sound);
    }

}
