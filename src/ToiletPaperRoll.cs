/*
 * A paper dispenser that spawns SheetOfPaper instances, keeps them in paperSheetList and decides
 * when the paper step is done. During the paper state with no live sheet, Update starts a new one:
 * with an Animator it sets State 1 and creates the sheet when "PaperFull" plays, without one it
 * creates it at once. Sheets raise paperSheetCounter when used ones are destroyed; once it reaches
 * neededPaperSheetCount and no listed sheet has been taken, CurrentToiletState.paper is set once.
 * An arrow bobs in a HOTween loop and is visible only while a used sheet is dragged.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;

[RequireComponent(typeof(Touch))]
public class ToiletPaperRoll : MonoBehaviour, TouchableInterface {

	public AudioClip toiletPaperInitialSound;

	public int paperSheetCounter;
	public int neededPaperSheetCount=3;
	public GameObject paperSheetPrefab;
	public GameObject paperEntry;
	public GameObject targetToClean;
	public GameObject triggerToLockPaper;
	public GameObject paperDestroyer;
	public GameObject sinkCenterObj;
	public RoomBorders roomBorders;
	public int paperSheetStartSortingOrder=-1;

	public GameObject shelf;
	private Animator animator;
	public List<GameObject> paperSheetList;
	private GameObject paperSheet;
	private bool stateChanged;

	public GameObject arrow;
	public Vector3 arrowDownPosition;
	public Vector3 arrowUpPosition;
	/// <summary>
	/// Base tween time: the arrow rises for twice this, falls for once this, and the loop restarts
	/// after three times this, so a value of 1 gives 3 s.
	/// </summary>
	private float duration=1.0f;
	/// <summary>
	/// Guards ArrowAnimation so a new pair of tweens starts only after changeAfter ends the
	/// previous cycle.
	/// </summary>
	private bool newCycle=true;
	public float timeBeetweenReminders=3.0f;
	private int lastPaperCounter;
	public void MouseOver (Vector3 InputPosition)
	{

		
	}
	
	public void MouseExit (Vector3 InputPosition)
	{
		
		
	}
	// Use this for initialization
	void Start () {
		// These only print diagnostics when the Touch component or the "Touch" layer is missing.
		if (GetComponent<Touch> () == null) {
						print ("TOUCHABLEINTERFACE: " + this.gameObject.name);
				}
				
				if (this.gameObject.layer != LayerMask.NameToLayer ("Touch")) {
						print ("LAYER NOT \"TOUCH\": " + this.gameObject.name);
				}
		if(toiletPaperInitialSound==null)
		{
			Debug.LogWarning("No Sound");
		}
		if (gameObject.GetComponent<Animator> ()) {
			animator=gameObject.GetComponent<Animator>();
				}
		// The list is replaced here, so any sheets assigned in the inspector are dropped.
		paperSheetList=new List<GameObject>();
	}
	
	public void MouseDown(Vector3 inputPosition)
	{
		// A new sheet may be pulled only if there is none or the current one has a Rigidbody2D,
		// which it gains on its first pick-up.
		if(paperSheet==null||(paperSheet!=null&& paperSheet.GetComponent<Rigidbody2D>()))
		{
			if(AudioPlayer.instance != null && toiletPaperInitialSound != null )
			{
				AudioPlayer.instance.PlayOneShot(toiletPaperInitialSound, 0);
				
			}
			if(animator!=null){
				// Only the idle state 0 starts the pull animation, so repeated clicks do not
				// restart it.
				if(animator.GetInteger("State")==0){
						animator.SetInteger("State",1);
					}
			}else{
				CreatePaper();
			}
		}
	}
	
	public void MouseDrag(Vector3 inputPosition)
	{
	}
	
	public void MouseUp(Vector3 inputPosition)
	{
	}

	void Update()
	{
		ShowArrow ();
		 ArrowAnimation ();
		if (animator != null) {
			// A destroyed sheet compares equal to null under Unity's equality, which is what lets
			// the next sheet spawn here.
			if(CurrentToiletState.instance.state==CurrentToiletState.stateEnum.Paper&&paperSheet==null&&animator.GetInteger("State")==0&&paperSheetCounter<neededPaperSheetCount)
			{
				if (AudioPlayer.instance != null && toiletPaperInitialSound != null) {
						AudioPlayer.instance.PlayOneShot (toiletPaperInitialSound, 0);
						}
				animator.SetInteger("State",1);

			}
		}else if(CurrentToiletState.instance.state==CurrentToiletState.stateEnum.Paper&&paperSheet==null&&paperSheetCounter<neededPaperSheetCount){
						if (AudioPlayer.instance != null && toiletPaperInitialSound != null) {
								AudioPlayer.instance.PlayOneShot (toiletPaperInitialSound, 0);
								
						}
						CreatePaper();
		}
		// stateChanged latches, so completion is reported once, and only after every sheet still
		// listed has never been taken.
		if (paperSheetCounter>=neededPaperSheetCount&&!stateChanged&&!IsAny ()) {
			CurrentToiletState.instance.paper=true;
			stateChanged=true;
			if(CharacterAnimationManager.instance!=null && CurrentToiletState.instance!=null)
			{
				CharacterAnimationManager.instance.MakeLeanBackwards(0.2f,true);
			}
		}
		// When the pull animation reaches "PaperFull", it goes back to idle and the sheet is
		// created at that moment.
		if (animator != null&&animator.GetInteger("State")==1) {
			if(animator.GetCurrentAnimatorStateInfo (0).IsName ("PaperFull")){
				animator.SetInteger("State",0);
				CreatePaper();
			}
		}
		if(IsAnyUsedOnTheGround()&&
		   CurrentToiletState.instance.state==CurrentToiletState.stateEnum.Paper&&
		   CharacterAnimationManager.instance.IsPointingToAssLOOP()){
			CharacterAnimationManager.instance.MakePointToAssLOOP(0.2f,true);
		}

	}
	void ShowArrow ()
	{
				if (paperSheetList.Count > 0) {
						bool draggingUsedObject = false;
						foreach (GameObject item in paperSheetList) {
								if (item.GetComponent<SheetOfPaper> ().isDraggingNow && item.GetComponent<SheetOfPaper> ().isUsed) {
										draggingUsedObject = true;
								}
						}
						if (draggingUsedObject) {
								if (!arrow.activeSelf) {
										arrow.SetActive (true);
								}
						} else {
								if (arrow.activeSelf) {
										arrow.SetActive (false);
								}
						}
				} else {
						if (arrow.activeSelf) {
								arrow.SetActive (false);
						}
				}
	}
	/// <summary>
	/// The up and down tweens are queued together, the down one delayed by the up one's length.
	/// </summary>
	void ArrowAnimation ()
	{
		if (newCycle) {
						newCycle = false;
						Holoville.HOTween.HOTween.To (arrow.transform, duration * 2, new Holoville.HOTween.TweenParms ().Prop ("position", arrowUpPosition)
												 .Ease (Holoville.HOTween.EaseType.EaseOutBack));
		
						Holoville.HOTween.HOTween.To (arrow.transform, duration, new Holoville.HOTween.TweenParms ().Delay (duration * 2).Prop ("position", arrowDownPosition)
												 .Ease (Holoville.HOTween.EaseType.EaseInBack));
						StartCoroutine(changeAfter( duration * 3));
				}
	}
	private IEnumerator changeAfter(float time){
		yield return new WaitForSeconds(time);
		newCycle = true;
		yield return null;
	}
	public bool IsAnyUsedOnTheGround(){
		bool found=false;
		foreach(GameObject item in paperSheetList){
			
			if(item.GetComponent<SheetOfPaper>().isUsed)
			{
				found= true;
			}
		}
		return found;
	}
	/// <summary>
	/// Counts listed sheets marked used; zero if none are.
	/// </summary>
	public int howManyUsed(){
		int counter = 0;
		if (IsAnyUsedOnTheGround ()) {
						foreach (GameObject item in paperSheetList) {
								
								if (item.GetComponent<SheetOfPaper> ().isUsed) {
										counter++;
								}
						}
				}
		return counter;
	}
	private bool IsAnyInAir(){
		bool found=false;
		foreach(GameObject item in paperSheetList){
				
				if(item.GetComponent<SheetOfPaper>().isDraggingNow && item.GetComponent<SheetOfPaper>().isUsed)
				{
					found= true;
				}
		}
		return found;
	}
	public bool IsAnyUsed(){
				bool found = false;
				foreach (GameObject item in paperSheetList) {
						
						if (item.GetComponent<SheetOfPaper> ().isUsed) {
								found = true;
						}
				}
				return found;
		}
	/// <summary>
	/// True if any listed sheet has been picked up at least once; HowMany counts those sheets.
	/// </summary>
	public bool IsAny(){
				bool found = false;
				foreach (GameObject item in paperSheetList) {
						
						if (item.GetComponent<SheetOfPaper> ().firstTake ) {
								found = true;
						break;
						}
				}
				return found;
		}
	public int HowMany(){
				int counter = 0;
				foreach (GameObject item in paperSheetList) {
						if (item.GetComponent<SheetOfPaper> ().firstTake) {
								counter++;
						}
				}
				return counter;
		}
	
	
	
	private void CreatePaper()
	{
		// The sheet is parented to the roll and its references are set right after Instantiate,
		// before its Start runs and fills its target list.
		paperSheet=Instantiate (paperSheetPrefab, paperEntry.transform.position, transform.rotation);
		paperSheet.transform.parent=this.gameObject.transform;
		if(paperSheet.GetComponent<SheetOfPaper>())
		{
			SheetOfPaper paper=paperSheet.GetComponent<SheetOfPaper>();
			paper.targetToClean=targetToClean;
			paper.triggerToLock=triggerToLockPaper;
			paper.paperDestroyer=paperDestroyer;
			paper.paperHolder=this.gameObject;
			paper.sinkCenterObj=sinkCenterObj;
			paper.roomBorders=roomBorders;
			paper.startingSortingOrder=paperSheetStartSortingOrder;
			paper.shelf=shelf;
		}
		// Listing the sheet lets the roll query it and lets SortDragableObjects order it;
		// SheetOfPaper.Fall removes it from both.
		paperSheetList.Add(paperSheet);
		SortDragableObjects.instance.AddToReorderList(paperSheet);
	}
}
