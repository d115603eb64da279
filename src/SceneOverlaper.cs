/*
 * Slides a panel sideways to cover or uncover the screen. All control goes through static state,
 * so any code can call Overlap without holding a reference. Overlap(true) moves the panel to local
 * x 0 and raises FullOverlap when it arrives. Overlap(false) picks a random side and slides the
 * panel out to x −1625 or 1625. Update moves the panel at OverlapSpeed units per second and sets
 * State back to Stop at either end.
 */
using UnityEngine;

public class SceneOverlaper : MonoBehaviour
{

    /// <summary>
    /// Static, so every instance reads the same State.
    /// </summary>
    public static OverlapState State = OverlapState.Stop;

    public enum OverlapState
    {
        Hide,
        Show,
        Stop
    }

    public enum DirectionState
    {
        Left,
        Right,
    }

    public static DirectionState ShowDirection;

    private Transform ThisTransform;

    /// <summary>
    /// True only from the moment the panel reaches x 0 until the next hide begins.
    /// </summary>
    public static bool FullOverlap = false;

    public float OverlapSpeed = 1500f;

    private Vector3 TempVector = Vector3.zero;

    private void Awake()
    {
        // The static state is reset whenever an instance awakes, so it starts stopped and uncovered.
        State = OverlapState.Stop;
        FullOverlap = false;
    }

    private void Start()
    {
        ThisTransform = transform;
    }

    private void Update()
    {
        if (State == OverlapState.Show)
        {
            TempVector = ThisTransform.localPosition;
            // MoveTowards lands exactly on its target once within one step, so the equality test
            // is reliable. Starting from x 1625 at the default 1500 units per second, the slide
            // takes about 1.08 s.
            TempVector.x = Mathf.MoveTowards(TempVector.x, 0f, Time.deltaTime * OverlapSpeed);
            ThisTransform.localPosition = TempVector;
            if (TempVector.x == 0f)
            {
                FullOverlap = true;
                State = OverlapState.Stop;
            }
        }
        if (State == OverlapState.Hide)
        {
            // Cleared on the first frame of hiding, so readers see the screen as uncovered as soon
            // as the slide-out starts.
            FullOverlap = false;
            TempVector = ThisTransform.localPosition;
            if (ShowDirection == DirectionState.Left)
            {
                // Left exits toward negative x and Right toward positive x, each 1625 units from
                // centre.
                TempVector.x = Mathf.MoveTowards(TempVector.x, -1625f, Time.deltaTime * OverlapSpeed);
                if (TempVector.x == -1625f)
                {
                    State = OverlapState.Stop;
                }
            }
            else
            {
                TempVector.x = Mathf.MoveTowards(TempVector.x, 1625f, Time.deltaTime * OverlapSpeed);
                if (TempVector.x == 1625f)
                {
                    State = OverlapState.Stop;
                }
            }
            ThisTransform.localPosition = TempVector;
        }
    }

    /// <summary>
    /// Calling Overlap() with no argument covers the screen, and Overlap(false) uncovers it.
    /// </summary>
    public static void Overlap(bool state = true)
    {
        if (state)
        {
            State = OverlapState.Show;
        }
        if (!state)
        {
            // The int overload of Random.Range excludes its upper bound, so the value is 0 or 1
            // and each side is chosen about half the time.
            int Random = UnityEngine.Random.Range(0, 2);
            if (Random == 0)
            {
                ShowDirection = DirectionState.Left;
            }
            if (Random == 1)
            {
                ShowDirection = DirectionState.Right;
            }
            State = OverlapState.Hide;
        }
    }
}
