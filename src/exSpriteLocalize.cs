/*
 * On Awake, swaps the sprite to the element of the same name in the localized atlas. When
 * isAnimation is set, it plays the first animation's clip name with its last two characters
 * replaced by the local code.
 */
using UnityEngine;

public class exSpriteLocalize : MonoBehaviour
{
    public bool isAnimation;

    void Awake()
    {
        exSprite spr = GetComponent<exSprite>();
        string elementName = spr.atlas.elements[spr.index].name;

        exAtlas atlas = UserProfile.Instance().GetLocalizeAtlas();
        spr.SetSprite(atlas, atlas.GetIndexByName(elementName), false);

        if (isAnimation == true)
        {
            exSpriteAnimation _anim = GetComponent<exSpriteAnimation>();

            var anim = _anim.animations[0];
            var clipName = anim.name;
            clipName = clipName.Substring(0, clipName.Length - 2) + GlobalData.GetLocalCode();
            _anim.Play(clipName);
        }

    }
	
	// Update is called once per frame
	void Update ()
    {
	}
}
