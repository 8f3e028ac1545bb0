/*
 * Flies up to two effect objects from a point in the game view to a target. Init maps a world
 * point through screen space onto the UI camera, places slot type there and arms it. Update then
 * pulls each armed slot toward the target until its progress reaches 1, when it clears its
 * particles and hides it.
 */
using UnityEngine;

public class effHpUp : MonoBehaviour
{
    public Camera GameCamera;
    public Camera UICamera;

    public GameObject target;
    public GameObject[] eff_hpup;

    int[] state = new int[2];
    float[] move = new float[2];

    // Use this for initialization
    void Start()
    {
        eff_hpup[0].SetActive(false);
        eff_hpup[1].SetActive(false);
        state[0] = 0;
        state[1] = 0;
    }

    // Update is called once per frame
    void Update()
    {
        for (int i = 0; i < 2; i++)
        {
            if (state[i] == 1)
            {
                // Progress grows by a fifth of the frame time, so a slot finishes after about 5
                // seconds. Lerp starts from the current position each frame, so the effect closes
                // in faster as move grows.
                move[i] += Time.deltaTime / 5.0f;

                eff_hpup[i].transform.position = Vector3.Lerp(eff_hpup[i].transform.position, target.transform.position, move[i]);

                if (move[i] >= 1.0f)
                {
                    state[i] = 0;
                    eff_hpup[i].GetComponent<ParticleSystem>().Clear();
                    eff_hpup[i].SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// type indexes two-element arrays, so it must be 0 or 1. Calling again on an armed slot
    /// restarts it from the new point.
    /// </summary>
    public void Init(Vector3 pos, int type)
    {
        Vector3 screenPos = GameCamera.WorldToScreenPoint(pos);
        pos = UICamera.ScreenToWorldPoint(screenPos);

        eff_hpup[type].transform.localPosition = pos;
        eff_hpup[type].SetActive(true);

        state[type] = 1;
        move[type] = 0;
    }
}
