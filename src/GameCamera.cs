/*
 * Follows the prince with SmoothDamp easing chosen by prince.state. In state 0 it eases toward the
 * parent object's position plus offset and eases the orthographic size toward orthoSize; position
 * is held while that parent's Planet is in CLOUD. State 1 follows the prince's x and GetJumpDelta
 * for y, and state 4 follows the prince's position. SetShake starts a vertical jitter that is
 * added only in states 1 and 4.
 */
using UnityEngine;

public class GameCamera : MonoBehaviour 
{
    public Prince prince;

    private Vector2 velocity;
    private float orthoSizeVelocity;

    private float smoothTime = 0.15f;

    public float orthoSize = 3.333f;
    public Vector2 offset = Vector2.zero;

    public float zPos = 0;

    bool isShake;
    float shakeTime;
    float shakeTimeDelta;
    Vector3 shakePos;
    int shakeValue;

	// Use this for initialization
	void Start () {
   
	}
	
	// Update is called once per frame
	void Update () {

        if (prince == null) return;

        // Shake advances before positioning, so this frame's offset is the one added below.
        UpdateShake();
        
        // 왕자이 위치 좌표 저장
        if (prince.state == 0)
        {            
            Vector3 pos = prince.transform.parent.position;
            // p is used without a null check, so in state 0 the prince's parent must carry a
            // Planet component.
            Planet p = prince.transform.parent.GetComponent<Planet>();
            if(p.state != Planet.STATE.CLOUD)
            {
                Vector3 targetPos = new Vector3(Mathf.SmoothDamp(transform.position.x, pos.x+offset.x, ref velocity.x, smoothTime),
                    Mathf.SmoothDamp(transform.position.y, pos.y+offset.y, ref velocity.y, smoothTime),zPos);
                transform.position = targetPos;
            }

            // Zoom keeps easing even while the position is held for a CLOUD planet.
            camera.orthographicSize =  Mathf.SmoothDamp(camera.orthographicSize, orthoSize, ref orthoSizeVelocity, smoothTime);

            
        }
        else if (prince.state == 1)
        {
            // The vertical target comes from GetJumpDelta, not from the prince's own y.
            Vector3 targetPos = new Vector3(Mathf.SmoothDamp(transform.position.x, prince.transform.position.x+offset.x, ref velocity.x, smoothTime),
                Mathf.SmoothDamp(transform.position.y, prince.GetJumpDelta(), ref velocity.y, smoothTime),zPos);

            // Shake is added after smoothing; state 0 never adds it, though UpdateShake still
            // counts it down.
            if(isShake)
            {            
                targetPos += shakePos;
            }

            transform.position = targetPos;
        }
        else if(prince.state==4)
        {
            Vector3 targetPos = new Vector3(Mathf.SmoothDamp(transform.position.x, prince.transform.position.x+offset.x, ref velocity.x, smoothTime),
                Mathf.SmoothDamp(transform.position.y, prince.transform.position.y, ref velocity.y, smoothTime),zPos);            

            if(isShake)
            {            
                targetPos += shakePos;
            }

            transform.position = targetPos;
        }
	}

    /// <summary>
    /// Only stores targets: orthoSize is eased toward in state 0, and offset shifts x in every
    /// state and also y in state 0.
    /// </summary>
    public void SetOrthoSize(float _size, Vector2 _offset)
    {
        orthoSize = _size;
		offset = _offset;
    }

    /// <summary>
    /// Radius bands: 1.5 or less gives 5, up to 4.5 gives 8, anything larger gives 10; e.g. radius
    /// 3 returns 8.
    /// </summary>
    float GetOrthoCameraSize(float radius)
    {
        if(radius <= 1.5f)
        {
            return 5.0f;
        }
        else if(radius <= 4.5f)
        {
            return 8.0f;
        }
        
        return 10.0f;
        
    }

    public void SetCameraPosition(Vector3 pos)
    {                     
        // Snaps with no easing, using the same offset and zPos as the follow code.
        transform.position = new Vector3(pos.x + offset.x, pos.y + offset.y, zPos);
        camera.orthographicSize = orthoSize;
    }


    public void SetShake(float t)
    {
        isShake = true;
        shakeTime = t;
        shakePos = Vector3.zero;
        shakeValue = -1;
        // Starting the timer above 0.015 makes the first UpdateShake call apply an offset at once.
        shakeTimeDelta = 5;
    }

    void UpdateShake()
    {
        if(isShake)
        {
            shakeTime -= Time.deltaTime;
            shakeTimeDelta += Time.deltaTime;

            if(shakeTimeDelta >= 0.015f)
            {
                shakeTimeDelta = 0;

                // The offset alternates -0.1, 0.1, -0.1 and so on, swapping once 0.015 seconds of
                // frame time has gathered.
                shakePos = new Vector3(0, shakeValue*0.1f, 0);

                if(shakeValue == 1)
                {
                    shakeValue = -1;
                }
                else
                {
                    shakeValue = 1;
                }
            }

            if(shakeTime <= 0)
            {
                // When time runs out the offset is cleared, so no shift is left behind.
                isShake = false;
                shakePos = Vector3.zero;
            }
        }
    }
}
