/*
 * Nudges the parent Slider's value by a fixed step whenever this object's collider is clicked.
 */
using UnityEngine;
using UnityEngine.Networking;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine.UI;
public class SliderCol : MonoBehaviour
{
    Slider slider;
    public float add;
    void Start()
    {
        slider = GetComponentInParent<Slider>();
    }

    void OnMouseDown()
    {
        slider.value += add;
    }
}
