/*
 * Scrolls a row or column of items inside a clipped rectangle by mouse or touch drag, with flick
 * inertia and a spring back past the ends. Start creates a child scroll object to hold the items
 * and calls Init, which turns the exClipping size into a screen rectangle for hit tests. AddItem
 * places each item by its list index and grows maxPos. Update runs the spring and inertia first
 * and then reads input; every path moves the list by writing scrollPosition onto scrollObj. A
 * horizontal list uses the negated x as its scroll coordinate, so both directions compare against
 * the same 0 to maxPos range.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;

public class exScrollView : MonoBehaviour
{
	public enum	SCROLLTYPE
	{
		horz = 0,
		vert = 1,
	};
	
	/// <summary>
	/// One drag frame: its delta time and its distance along the scroll axis. On release, the
	/// newest stamps are summed to estimate flick speed.
	/// </summary>
	private class TimeStamp
    {
        public float time;
        public float distance;

        public TimeStamp(float t, float d)
        {
            time = t;
            distance = d;
        }
    }
	
	void Start()
	{
		_exSoftClip			= GetComponent<exClipping>();
		
		itemList			= new List<GameObject>();
		
		scrollObj			= new GameObject("scroll");
		scrollObj.transform.parent	= transform;
		scrollObj.transform.localPosition = Vector3.zero;
		
		minPos				= 0;
		maxPos				= 0;
		
		vMinPos				= Vector3.zero;
		vMaxPos				= Vector3.zero;
		
		// Init reads _exSoftClip, so it must run after the lookup above.
		Init();
		
		inputEnable			= true;
	}
	
	public SCROLLTYPE	scrollType;
	public Vector2		Margin;
	public Camera		cam;
	
	exClipping			_exSoftClip;
	Rect				viewRect;
	
	public float		scrollSensitivity = 20.0f;
	Vector3				scrollPosition = Vector2.zero;
	
	List<GameObject>	itemList;
	GameObject			scrollObj;
	
	bool				inputEnable;
	float				width, height;
	
	bool				startScroll;
	Vector3   			scrollDelta, lastMousePos = Vector3.zero;
	
	/// <summary>
	/// minPos stays 0; AddItem raises maxPos once content is larger than the view, and
	/// RemoveItemAll sets it back to 0.
	/// </summary>
	float				minPos, maxPos;		//최소 최대의 한계점...
	Vector3				vMinPos, vMaxPos;
	
	float				smTime = 0.5f;
	
	float				velocity;
	
	bool				isSpring;			//스프링 효과 진행 중 여부.
	Vector3				dmpSpringVel = Vector3.zero;
	float				smSpringTime = 0.2f;
	
	ArrayList			timeStamp = new ArrayList(60);
	float				dragTime;
	float				dragDistance;
	float				dmpVel;
	
	////////////////////////////////////////////////////////
	public void Init()
	{
		// Without an assigned camera the main camera is used; an assigned camera first has its
		// viewport component refreshed before the corners are projected.
		if (cam == null)
			cam		= Camera.main;
		else
			cam.GetComponent<viewport>().UpdateViewport();
		
		// The clip area hangs down and right from this transform's position. The bottom-left and
		// top-right corners are projected to screen pixels to build viewRect.
		Vector3 bottomLeft	= cam.WorldToScreenPoint(new Vector3(transform.position.x, 
					transform.position.y - _exSoftClip.height, 
					transform.position.z));
		Vector3 topRight	= cam.WorldToScreenPoint(new Vector3(transform.position.x + _exSoftClip.width, 
					transform.position.y, 
					transform.position.z));
		
		viewRect			= new Rect(bottomLeft.x, bottomLeft.y, topRight.x - bottomLeft.x, topRight.y - bottomLeft.y);
		
		width				= _exSoftClip.width;
		height				= _exSoftClip.height;
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (inputEnable == false)
			return;
		
		//다시 원점으로 돌아오는 탄성 효과.
		if (startScroll == false && isSpring == true)
		{
			Vector3 targetPos = Vector3.zero;
			
			float		pos = 0;
			
			//Vertical
			if (scrollType == SCROLLTYPE.vert)
				pos = scrollPosition.y;
			else
				pos = -scrollPosition.x;
			
			// vMinPos stays zero. When pos lies inside the range, targetPos keeps its zero value,
			// so the list returns to the start.
			if (pos < minPos)
				targetPos		= vMinPos;
			else if (pos > maxPos)
				targetPos		= vMaxPos;
			
			scrollPosition		= Vector3.SmoothDamp(scrollPosition, targetPos, ref dmpSpringVel, smSpringTime);
			
			// SmoothDamp only approaches its target, so within 2 units the position snaps there
			// and the spring stops.
			if (Vector3.Distance(scrollPosition, targetPos)< 2.0f)
			{
				scrollPosition	= targetPos;
				isSpring		= false;
			}
			
			scrollObj.transform.localPosition = scrollPosition;
		}
		
		//관성에 의한 스크롤 효과.
		if (startScroll == false && velocity != 0)
		{
			float pos = 0;
			
			//Vertical
			if (scrollType == SCROLLTYPE.vert)
			{
				scrollPosition		+= new Vector3(0, velocity * Time.deltaTime, 0);
				pos					= scrollPosition.y;
			}
			else
			{
				scrollPosition		+= new Vector3(velocity * Time.deltaTime, 0, 0);
				pos					= -scrollPosition.x;
			}
				
			//탄성 효과 한계 지점을 넘었는지 검사..
			if (pos < minPos - 130 || pos > maxPos + 130)
				isSpring			= true;
			
			// By this point the check above has run: inertia may carry the list up to 130 units
			// past a limit before the spring is armed.
			scrollObj.transform.localPosition = scrollPosition;
				
			//velocity를 Damping 처리.
			velocity = Mathf.SmoothDamp(velocity, 0, ref dmpVel, smTime);
				
			// A speed within ±3 units per second counts as stopped; stopping outside the range
			// arms the spring.
			if (velocity <= 3 && velocity >= -3)
			{
				velocity = 0;
				if (pos  < minPos || pos > maxPos)
					isSpring		= true;
			}
			
			// Once the spring is armed, inertia ends and the spring's SmoothDamp velocity restarts
			// from zero.
			if (isSpring == true)
			{
				velocity			= 0;
				dmpSpringVel		= Vector3.zero;
			}
		}
		
		// Windows player and editor and the macOS editor use the mouse; every other platform,
		// including a macOS player, reads touches.
		if (Application.platform == RuntimePlatform.WindowsPlayer ||
            Application.platform == RuntimePlatform.WindowsEditor ||
            Application.platform == RuntimePlatform.OSXEditor)
            UpdateInputMouse();
        else 
            UpdateInputTouch();
		
    }
	
	void UpdateInputMouse()
	{
		Vector3	position = Vector3.zero;
		position = Input.mousePosition;

	   	
        if(Input.GetMouseButtonDown(0))
		{
			// A drag starts only inside viewRect. A press elsewhere leaves startScroll false, so
			// holding and releasing are ignored.
			if(viewRect.Contains(position))
			{
				startScroll = true;
				isSpring	= false;
				lastMousePos = cam.ScreenToWorldPoint(position);
				timeStamp.Clear();
			}
		}
		else if(Input.GetMouseButtonUp(0))
		{
			if(startScroll == true)
			{
				startScroll = false;

				scrollDelta	= cam.ScreenToWorldPoint(position) - lastMousePos;

				// The stamps are reversed so the loop reads the newest frames first and stops once
				// 0.1 s is summed. For example, frames of 0.05 s moving 4 and 6 units give 10 /
				// 0.1 = 100 units per second.
				timeStamp.Reverse();
				dragTime 		= 0.0f;
                dragDistance	= 0.0f;
                foreach (TimeStamp stamp in timeStamp)
                {
                    dragTime += stamp.time;
                    dragDistance += stamp.distance;
                    if (dragTime >= 0.1)
                        break;
                }
				timeStamp.Clear();
				
				float scrollVelocity	= dragDistance / dragTime;
				// With no recorded frames both sums are 0, and 0/0 is NaN, which means no inertia.
				if(float.IsNaN(scrollVelocity))
					velocity			= 0;
				else
					velocity			= scrollVelocity;
					
				// Resetting dmpVel makes the inertia damping start fresh for each flick.
				dmpVel				= 0;
            }
		}
		else if(Input.GetMouseButton(0))
		{
			if(startScroll == true)
			{
				// scrollDelta is the world movement since the last frame. lastMousePos then
				// advances, so each frame adds only its own step.
				scrollDelta = cam.ScreenToWorldPoint(position) - lastMousePos;

				lastMousePos = cam.ScreenToWorldPoint(position);

				float pos = 0;
			
				//Vertical
				if (scrollType == SCROLLTYPE.vert)
				{
					timeStamp.Add(new TimeStamp(Time.deltaTime, scrollDelta.y));
					scrollPosition		+= new Vector3(0, scrollDelta.y, 0);
					pos					= scrollPosition.y;
				}
				else
				{
					timeStamp.Add(new TimeStamp(Time.deltaTime, scrollDelta.x));
					scrollPosition		+= new Vector3(scrollDelta.x, 0, 0);
					pos					= -scrollPosition.x;
				}
				
				// Dragging past the limits is not blocked; it only marks the spring to run after
				// release, while the list stays past them.
				isSpring			= pos < minPos || pos > maxPos;
				
				scrollObj.transform.localPosition = scrollPosition;
			}
		}
	}
	
	void UpdateInputTouch()
	{
		//1손가락 일때.
        if(Input.touchCount > 0)
		{
            // Only the first touch drives scrolling. The flow mirrors UpdateInputMouse, with
            // Began, Moved and Ended or Canceled in place of press, hold and release; a stationary
            // touch does nothing.
            Touch touch = Input.GetTouch(0);

            if(touch.phase == TouchPhase.Began)
			{
				if (viewRect.Contains(touch.position))
				{
					startScroll		= true;
					isSpring		= false;
                    lastMousePos	= cam.ScreenToWorldPoint(touch.position);
                    timeStamp.Clear();
                }
            }
			else if(touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
			{
                if(startScroll == true)
				{
					startScroll		= false;
                    scrollDelta		= cam.ScreenToWorldPoint(touch.position) - lastMousePos;

                    timeStamp.Reverse();
					dragTime 		= 0.0f;
                    dragDistance	= 0.0f;
                    foreach (TimeStamp stamp in timeStamp)
                    {
                        dragTime += stamp.time;
                        dragDistance += stamp.distance;
                        if (dragTime >= 0.1)
                            break;
                    }
					timeStamp.Clear();
					
					float scrollVelocity	= dragDistance / dragTime;
					if(float.IsNaN(scrollVelocity))
						velocity			= 0;
					else
						velocity			= scrollVelocity;

                    dmpVel				= 0;
                }
            }
			else if(touch.phase == TouchPhase.Moved)
			{
                if(startScroll == true)
				{
                    scrollDelta = cam.ScreenToWorldPoint(touch.position) - lastMousePos;

                    lastMousePos = cam.ScreenToWorldPoint(touch.position);

					
					float pos = 0;
				
					//Vertical
					if (scrollType == SCROLLTYPE.vert)
					{
						timeStamp.Add(new TimeStamp(Time.deltaTime, scrollDelta.y));
						scrollPosition		+= new Vector3(0, scrollDelta.y, 0);
						pos					= scrollPosition.y;
					}
					else
					{
						timeStamp.Add(new TimeStamp(Time.deltaTime, scrollDelta.x));
						scrollPosition		+= new Vector3(scrollDelta.x, 0, 0);
						pos					= -scrollPosition.x;
					}
					
					isSpring			= pos < minPos || pos > maxPos;
					
					scrollObj.transform.localPosition = scrollPosition;
                }
            }
        }
		
	}
	
	
	////////////////////////////////////////////////////////////////////////////
	//Public Methodes.
	public void AddItem(GameObject item)
	{
		// The item must carry exSpriteBorder. Its size times the current count sets the position;
		// horizontally, width 100 and Margin.x 10 put index 2 at x = 230.
		item.transform.parent			= scrollObj.transform;
		exSpriteBorder	spr			= item.GetComponent<exSpriteBorder>();
		
		if (scrollType == SCROLLTYPE.vert)
			item.transform.localPosition	= new Vector3(0, -spr.height * itemList.Count, 0);
		else
			item.transform.localPosition	= new Vector3((spr.width + Margin.x) * itemList.Count + Margin.x, -(Margin.y), 0);
		
		itemList.Add(item);
		
		// maxPos is how far the content extends past the view. For example, items 50 high in a
		// view 120 high give 150 - 120 = 30 once the third item is added.
		if (scrollType == SCROLLTYPE.vert)
		{
			if (height < spr.height * itemList.Count)
			{
				maxPos			= spr.height * itemList.Count - height;
				vMaxPos			= new Vector3(0, maxPos, 0);
			}
		}
		else
		{
			if (width < (spr.width + Margin.x) * itemList.Count + Margin.x * 2)
			{
				maxPos			= (spr.width + Margin.x) * itemList.Count - width + Margin.x * 2;
				// vMaxPos is negative in x because the horizontal scroll coordinate is the negated
				// x.
				vMaxPos			= new Vector3(-maxPos, 0, 0);
			}
		}
	}
	
	public void RemoveItemAll()
	{
		foreach (GameObject item in itemList)
		{
			Destroy(item);
		}
		itemList.Clear();
		// Destroying the items and resetting maxPos lets a refill start its spacing again from
		// index 0.
		maxPos		= 0;
		vMaxPos		= Vector3.zero;
	}
	
	public void UpdateClip(GameObject item)
	{
	}
	
	public List<GameObject> GetItemList()
	{
		// This is the list the view keeps, so any change to it also changes AddItem's spacing and
		// what RemoveItemAll destroys.
		return itemList;
	}
	
	///////////////////////////////////
	public void SetInputEnable(bool b)
	{
		// A false value makes Update return at once, so spring, inertia and input all stop.
		inputEnable = b;
	}
}
