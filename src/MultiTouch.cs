/*
 * Each frame, sends screen touches to Touch components found under the finger by raycasting, 3D
 * first and then 2D, and keeps a list of components that currently hold a finger. Update sends
 * drag and release to held components whose CurrentTouch matches the fingerId, then raycasts, and
 * on Began may call MouseDown and store the hit. The query methods read Input and that held list.
 */
using UnityEngine;
using System.Collections.Generic;





public class MultiTouch : MonoBehaviour
{
	/// <summary>
	/// Set in Awake; OnDestroy clears it only if this object is still the one stored.
	/// </summary>
	public static MultiTouch instance;
    /// <summary>
    /// Written by CheckRayCast3D and read by CheckRayCast2D, so the 3D cast must run first.
    /// </summary>
    bool is3DRay;
	
	/// <summary>
	/// Components that got MouseDown and still hold a finger; an entry leaves when its finger ends
	/// or cancels.
	/// </summary>
	List<Touch> touchesMemory = new List<Touch>();
	/// <summary>
	/// Scratch list so removals happen after the loop, since removing from touchesMemory while
	/// enumerating it would throw.
	/// </summary>
	List<Touch> NeedToRemoveTouch = new List<Touch>();
	
	/// <summary>
	/// Rebuilt from Input at the start of every Update.
	/// </summary>
	public List<UnityEngine.Touch >  currentTouches= new List<UnityEngine.Touch>();
	
	
	  void Awake()
     {
         instance = this;
     }
     
     
	void OnDestroy()                                                            
	 {                                                                         
		if (instance == this) 
		{                                       
			instance = null; 
		}                                                                       
	 }                                                                          
     
     ////////////////////////////////////////////////////////////////////////////////////////////////FUNCTIONS
     public bool IsTouchingSomething()
     {
     	if(Input.touchCount >0)
     	{
     		return true;	
     	}else
     	{
     		return false;
     	}
     }
     
       /// <summary>
       /// True only when a finger is down and at least one component is held.
       /// </summary>
       public bool IsTouchingSomethingActive()
     {
     	if(IsTouchingSomething()
     		&& touchesMemory.Count>0)
     	{
     		return true;	
     	}else
     	{
     		return false;
     	}
     }
     
     /// <summary>
     /// Gives the position of the finger held by the first held component, else the first raw
     /// touch, else zero; zero also comes back if that finger is absent.
     /// </summary>
     public Vector3 GetTouchingPosition()
     {
     	Vector3 pos = Vector3.zero;
     	
     	if(IsTouchingSomethingActive())
     	{
     		if(touchesMemory[0]!=null)
     		{
	     	if(touchesMemory[0].CurrentTouch!=-1)
	     	{
		     	for (int i = 0, count = Input.touchCount; i<count; i++)
				{
					if(Input.GetTouch(i).fingerId ==  touchesMemory[0].CurrentTouch)
					{
				      pos = Input.GetTouch(i).position;
				      break;
					}
				}
	
				return pos;
				}
				}
     	}else if(IsTouchingSomething())
     	{
     		  pos = Input.GetTouch(0).position;
     		  
     		return pos;
     	}
     	
     	return pos;
     	
     }
     
     
     
     
	void Start ()
	{
		touchesMemory.Clear();
	}
	
	void Update () 
	{
		currentTouches.Clear();
		  // Loop through touches
	      for (int i = 0, count = Input.touchCount; i < count; i++)
		  {
			UnityEngine.Touch   touch = Input.GetTouch(i);
			
				currentTouches.Add(touch);
				
				
		      // Needs a main camera; this point is the ray origin, cast along the camera's
		      // forward.
		      Vector3 posInWorld = Camera.main.ScreenToWorldPoint(touch.position);
		      
		      
		      // Release is handled before the raycast, so a finger ending this frame frees its
		      // component first.
		      NeedToRemoveTouch.Clear();
		      foreach (Touch touchObj in touchesMemory)
		      {
		      	if(touch.fingerId == touchObj.CurrentTouch)
		      	{
			      	touchObj.MouseDrag(touch);
			      	
			      	
			      	if(touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
			      	{
			      		touchObj.MouseUp(touch);
			      		
			      		NeedToRemoveTouch.Add(touchObj);
			      		
			      	}
			      	
		      	}
		      }
		      
		      foreach (Touch touchObj in NeedToRemoveTouch)
			  {
			  	if(touchesMemory.Contains(touchObj))
			  		touchesMemory.Remove(touchObj);
			  }
		      
		       // A 3D hit wins; the 2D cast runs only when no 3D Touch was found.
		       Touch touchHitObj = CheckRayCast3D(posInWorld);
		       touchHitObj = CheckRayCast2D(posInWorld, touchHitObj);
		     
		      if(touchHitObj!=null)
		      {
		      		// Sent to whatever is under the finger, held or not.
		      		touchHitObj.MouseOver(touch);
		      		
		      		switch(touch.phase)
		      		{
		      				case TouchPhase.Began: 
		      					// A press is taken when nothing is held; or the hit is a toy and
		      					// all held are toys; or it is a toy, at most one held is not a
		      					// toy, and none is tagged UI; or it is not a toy, all held are
		      					// toys, and it is not tagged UI.
		      					if(touchesMemory.Count<1
		      							||(touchHitObj.isToy && IsOtherTouchesIsToys())
		      							||(touchHitObj.isToy && (HowManyTouches() - HowManyTouchesIsToy())<=1 && !AtLeastOneIsUITouch() )
		      							||(!touchHitObj.isToy && IsOtherTouchesIsToys() && !touchHitObj.CompareTag("UI")) )
		      					{
		      						// Stops one component being pressed and stored twice.
		      						if(!touchesMemory.Contains(touchHitObj) )
		      						{
		      							touchHitObj.MouseDown(touch);
		      							
		      							touchesMemory.Add(touchHitObj);
		      							
		      						}
		      					}
		      				
		      				
				      				
		      						break;
		      			 	 
		      		}
		      		
		     
		      	
		      }else
		      {
		      	
		      }
	      	
		  }
	}
	
	
	/// <summary>
	/// Counts held components, not raw fingers.
	/// </summary>
	public int HowManyTouches()
	{
		return touchesMemory.Count;
	}
	
	
	public bool AtLeastOneIsUITouch()
	{
		bool IsUIFound = false; 
		
		
				foreach (Touch touchObj in touchesMemory)
		      	{
		      		if(touchObj.gameObject.CompareTag("UI"))
		      		{
		      			IsUIFound = true;
		      			break;
		      		}
		      	}
		
		return IsUIFound;
	}
	
	public int HowManyTouchesIsToy()
	{
		int count = 0;
		
				foreach (Touch touchObj in touchesMemory)
		      	{
		      		if(touchObj.isToy)
		      		{
		      			count = count + 1;
		      		}
		      	}
		
		
		return count;
	}
	
	/// <summary>
	/// Also true for an empty list, since it starts true.
	/// </summary>
	bool IsOtherTouchesIsToys()
	{
		bool IsOtherIsToys= true ;
		 foreach (Touch touchObj in touchesMemory)
	     {
	     	if(!touchObj.isToy)
	     	{
	     		IsOtherIsToys = false;
	     	}
	     }
	     
	     
		return IsOtherIsToys;
	}
	
	
	 /// <summary>
	 /// Returns the first hit on the "Touch" layer with a Touch component, in RaycastAll's order,
	 /// which is not sorted by distance.
	 /// </summary>
	 Touch CheckRayCast3D(Vector3 posInWorld)
	 {
	     is3DRay = false;
     	 RaycastHit[] hits;
		 hits = Physics.RaycastAll(posInWorld, Camera.main.transform.forward);
        
	 	 Touch touchObj = null;
	     
	     // now cast them
	     foreach(RaycastHit hit in hits) 
	     {
	     	
	     	
	         // using tag will produce Garbage
	         if(hit.collider.gameObject.layer == LayerMask.NameToLayer("Touch"))
	         {
		        if(hit.collider.gameObject.GetComponent<Touch>() )
		     	{
			      	touchObj = hit.collider.gameObject.GetComponent<Touch>();
			      	
			      	is3DRay = true;
			        break;
		     	
		     	}
		     
	         }
	         
	         
	     }
		
		
		return touchObj;
	 }
		
		 /// <summary>
		 /// Same layer and component test on 2D colliders; oldTouch is passed back when the 3D cast
		 /// already hit.
		 /// </summary>
		 Touch CheckRayCast2D(Vector3 posInWorld,Touch oldTouch)
	 {
	 	if(!is3DRay)
	 	{
	     	 RaycastHit2D[] hits;
			 hits = Physics2D.RaycastAll(posInWorld, Camera.main.transform.forward);
	        
		 	 Touch touchObj = null;
		     
		     // now cast them
		     foreach(RaycastHit2D hit in hits) 
		     {
		     	
		     	
		        // using tag will produce Garbage
		        if(hit.collider.gameObject.layer == LayerMask.NameToLayer("Touch"))
		        {
			        if(hit.collider.gameObject.GetComponent<Touch>() )
			     	{
					      	touchObj = hit.collider.gameObject.GetComponent<Touch>();
					      	
					        break;
			     	
			     	}
			     
		        }
		         
		         
		     }
			
			
			return touchObj;
	 	}else
	 	{
	 		return oldTouch;
	 	}
	 }
	 
	 
	
	
}
