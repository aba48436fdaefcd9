using UnityEngine;

public class ChangeOrientation : MonoBehaviour
{
    public bool portrait;
    // Start is called before the first frame update
    void Start()
    {
        // Locks rotation when this object starts. Landscape is the same as LandscapeLeft.
        if (portrait)
            Screen.orientation = ScreenOrientation.Portrait;
        else
            Screen.orientation = ScreenOrientation.Landscape;
    }
}
