/*
 * On Start, replaces this object's TextMesh text with the UIText string at index.
 */
using UnityEngine;

public class exFontLocalize : MonoBehaviour
{
    public int index;

    // Use this for initialization
    void Start()
    {
        var font = GetComponent<TextMesh>();
        font.text = GlobalData.GetString("UIText", index);
    }
}
