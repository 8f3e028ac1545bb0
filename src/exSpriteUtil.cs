using UnityEngine;

public class exSpriteUtil : MonoBehaviour
{
	// Use this for initialization
	void Start ()
    {
	
	}
	
	// Update is called once per frame
	void Update ()
    {
	
	}

    /// <summary>
    /// percent ranges from 0 to 100. The sprite is scaled on x and the right-edge UVs are cut to
    /// match, so the texture is cropped rather than squashed.
    /// </summary>
    public static void DrawGuage(exSprite spr, float percent)
    {
        exAtlas.Element el = null;

        el = spr.atlas.elements[spr.index];
       
        // 새로운 정점으로 SetVertex2D를 호출하면 전체 정점이 다시 계산된다. 
        // 그래서 간단하게 Rotation으로 처리함.. 확장성은 없음.. 한쪽 축으로만 변경(Percent) 가능함.
        Mesh mesh = spr.gameObject.GetComponent<MeshFilter>().mesh;
        spr.transform.localScale = new Vector3(percent / 100.0f, 1, 1);

        Vector2[] vUv = new Vector2[mesh.uv.Length];
        // Example: coords.x 0.2, width 0.5, percent 40 gives u = 0.4, set on vertices 1 and 3.
        float total = el.coords.x + (el.coords.width * percent / 100.0f);

        vUv[0] = new Vector2(mesh.uv[0].x, mesh.uv[0].y);
        vUv[1] = new Vector2(total, mesh.uv[1].y);
        vUv[2] = new Vector2(mesh.uv[2].x, mesh.uv[2].y);
        vUv[3] = new Vector2(total, mesh.uv[3].y);
        mesh.uv = vUv;
    }
}
