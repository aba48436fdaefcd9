using UnityEngine;
using UnityEngine.UI;

public class AnimateOpening : MonoBehaviour
{
    Image plane;
    Image all;
    // Start is called before the first frame update
    void Start()
    {
        // Looks up images named Plane and All; Start throws if either is missing.
        plane = GameObject.Find("Plane").GetComponent<Image>();
        all = GameObject.Find("All").GetComponent<Image>();
    }
}
