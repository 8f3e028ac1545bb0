using UnityEngine;

public class exSpriteLocalize : MonoBehaviour
{
    public bool isAnimation;

    void Awake()
    {
        exSprite spr = GetComponent<exSprite>();
        // The sprite's current element name must also exist in the localized atlas.
        string file = spr.atlas.elements[spr.index].name;

        exAtlas atlas = UserProfile.Instance().GetLoaclizeAtlas();
        spr.SetSprite(atlas, atlas.GetIndexByName(file), false);

        if (isAnimation == true)
        {
            exSpriteAnimation _anim = GetComponent<exSpriteAnimation>();

            var anim = _anim.animations[0];
            var name = anim.name;
            // The last two characters of the first clip's name are swapped for the local code, so
            // clip names must end in a two-character code.
            name = name.Substring(0, name.Length - 2) + GlobalData.GetLocalCode();
            _anim.Play(name);
        }

    }
	
	// Update is called once per frame
	void Update ()
    {
	}
}
