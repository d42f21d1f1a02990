/*
 * Puts up a parent gate: a random question whose two-digit answer is typed on buttons 1 to 9. A
 * match calls the granted delegate; a mismatch, either back button or Escape calls the denied
 * delegate. Each time closes the panel with a vertical slide. Callers set the delegates and then
 * call InitLock. m_Questions and m_Answers are parallel arrays.
 */
using UnityEngine;
using UnityEngine.UI;

public class KidLockPanel : MonoBehaviour 
{
	public static KidLockPanel _Instance;

	public string[] m_Questions;
	public string[] m_Answers;

	int m_QuestionID;
	string m_CurrentAnswer;

	Text m_QuestionText;
	Text m_AnswerText;

	public UnlockDelegate m_DelegateUnlock;
	public UnlockDelegate m_DelegateLocked;

	public bool m_Opened;

	void Awake()
	{
		if (_Instance == null) 
		{
			_Instance = this;
		} 
		else if (_Instance != this)
		{
			// The parent object is the unit that is kept or destroyed, since the parent is what
			// DontDestroyOnLoad is applied to.
			Destroy (transform.parent.gameObject);
		}

		DontDestroyOnLoad (transform.parent.gameObject);
	}

	// Use this for initialization
	void Start () 
	{
		// The buttons are named "1" to "9", and each click appends its name as the typed digit.
		// The per-iteration local makes each closure keep its own button.
		for (int i = 1; i <= 9; i++) 
		{
			Transform button = transform.Find ("Panel/" + i);

			button.GetComponent<UnityEngine.UI.Button> ().onClick.AddListener (() => 
			{
				AddNumber (button.name);
			});
		}

		m_QuestionText = transform.Find ("Panel/QuestionText").GetComponent<Text> ();
		m_AnswerText = transform.Find ("Panel/AnswerText").GetComponent<Text> ();


		transform.Find ("Panel/BackgroundBack").GetComponent<UnityEngine.UI.Button> ().onClick.AddListener (() => 
		{
			EnableDialog(false);
			if(m_DelegateLocked != null)
				m_DelegateLocked();
		});

		transform.Find ("Panel/Back").GetComponent<UnityEngine.UI.Button> ().onClick.AddListener (() => 
		{
			EnableDialog(false);
			if(m_DelegateLocked != null)
				m_DelegateLocked();
		});
	}

	void LateUpdate()
	{
		if (m_Opened && Input.GetKeyDown(KeyCode.Escape))
		{
			EnableDialog (false);
			if (m_DelegateLocked != null)
				m_DelegateLocked ();
		}
	}


	public void InitLock()
	{
		// The integer Random.Range excludes its upper bound, so the index runs from 0 to Length −
		// 1 and must also be valid in m_Answers.
		m_QuestionID = Random.Range (0, m_Questions.Length);
		m_QuestionText.text = m_Questions [m_QuestionID];
		m_CurrentAnswer = string.Empty;
		RedrawInput ();

		EnableDialog (true);
	}

	public void EnableDialog(bool value)
	{
		m_Opened = value;

		TweenAnchorPosition tap = transform.Find ("Panel").GetComponent<TweenAnchorPosition>();

		tap.from = value ? new Vector3 (0, 500, 0) : Vector3.zero;
		tap.to = value ? Vector3.zero : new Vector3 (0, 500, 0);
		// Clears itself after running, so a later slide doesn't rerun a stale close.
		tap.onFinished = () => 
		{
			if(value == false)
				transform.Find("Panel").gameObject.SetActive(false);

			tap.onFinished = null;
		};

		if (value == true) 
		{
			transform.Find ("Panel").gameObject.SetActive (true);
		}

		tap.Reset ();
		tap.enabled = true;
	}

	public void SetAccessGrantedDelegate(UnlockDelegate del)
	{
		m_DelegateUnlock = del;
	}

	public void SetAccessDeniedDelegate(UnlockDelegate del)
	{
		m_DelegateLocked = del;
	}

	/// <summary>
	/// Called with a button's name, so any string passed is appended as typed input and checked
	/// once the answer reaches two characters.
	/// </summary>
	public void AddNumber(string value)
	{
		m_CurrentAnswer += value;

		RedrawInput ();
		CheckAnswer ();
	}

	void RedrawInput()
	{
		m_AnswerText.text = m_CurrentAnswer;
	}

	void CheckAnswer()
	{
		// Answers are checked at two digits, so each answer must be two digits from 1 to 9. A
		// wrong answer denies and closes, with no retry; a digit typed while the panel slides
		// closed is not checked again.
		if (m_CurrentAnswer.Length != 2)
			return;
		
		if (m_CurrentAnswer == m_Answers [m_QuestionID]) 
		{
			if(m_DelegateUnlock != null)
				m_DelegateUnlock ();

			EnableDialog (false);
		} 
		else 
		{
			if(m_DelegateLocked != null)
				m_DelegateLocked ();

			EnableDialog (false);
		}
	}
}
