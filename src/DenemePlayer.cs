/*
 * Moves a physics body toward a set direction each physics step while its mass loses a fixed share
 * every second. Size and drag are refreshed only when mass has changed: every physics step while
 * the object is on screen, otherwise once a second from the repeating timer started in OnEnable
 * and cancelled in OnDisable. OnDisable returns the fields to default values so the object can be
 * enabled again, and goToDirection both steers and turns the aiming object.
 */
using UnityEngine;

public class DenemePlayer : MonoBehaviour{

	public GameObject playerPrefab;

	private Rigidbody rb;
	
	private static float decayCoefficient = 200f;

	private static float reMergeTime = 20f;

	private static float splitThreshold = 20f;

	private static float ejectThreshold = 15f;
	
	private static float startMass = 10f;

	private static float moveForce = 15f;

	private static float dragMultiplier = 6f;

	private static float massEjectForce = 15000;

	private static float splitAttackForce = 6500f;

	private static float virusSplitForce = 500f;

	private static float joinForce = 25f;

	private static float dragPowerMultiplier = .35f;

	public string agarID = string.Empty;
	public float totalMass = 1;
	public float mass = 1;

	private float massPrevious = 1;

	[HideInInspector]
	public bool eatable = true;

	[HideInInspector]
	public Vector3 direction;

	public GameObject massText;
	public GameObject ejectedMass;
	public GameObject attackPath;

	public Transform spawnPoint;

	private bool onScreen = true;

	public Transform pathCheckLocation1;
	public Transform pathCheckLocation2;
	public Transform pathCheckLocation3;
	public Transform pathPivotPoint;

	private bool isPlayer;

	private int aiEjectLooperCount;

	public string playerName = string.Empty;

	void Start(){
		
	}

	void OnEnable(){
		rb = GetComponent<Rigidbody>();
		gameObject.name = agarID;
		name = agarID;
		// Integer overload of Random.Range, so the starting mass is a whole number from 5 to 49.
		mass = Random.Range(5,50);
		InvokeRepeating ("updateSizeRepeater", 0, 1);
	}

	void OnGUI(){
		if(GUILayout.Button("deneme")){
			goToDirection(Vector3.forward);	
		}

		if(GUILayout.Button("deneme")){
			rb.AddForce(Vector3.forward * -10,ForceMode.Impulse);
		}
	}

	void OnDisable(){
		CancelInvoke ();
		direction = Vector3.zero;
		mass = 1;
		totalMass =1;
		agarID ="00000";
		name ="00000";
		isPlayer = false;
		if(massText){
			massText.SetActive(false);
		}
		

		updateSizeRepeater();
	}

	public string getID(){
		return agarID;
	}

	public string playerStart(){
		isPlayer = true;
		mass = startMass;
		if(massText){
			massText.SetActive(true);
		}
		return agarID;
	}

	void FixedUpdate(){
		if(onScreen){
			updateSize();
		}

		Debug.Log((direction.normalized * moveForce) + " ---- " + rb.velocity);
		rb.AddForce(direction.normalized * moveForce);
		totalMass = mass;
	}

	void updateSizeRepeater(){
		// Removes 1/200 of the current mass per call, e.g. 40 becomes 39.8 after one second.
		mass = mass - (mass/decayCoefficient);
		if(!onScreen){
			updateSize();
		}
	}

	void updateSize(){
		// massPrevious gates the work so drag and body mass are not rewritten on steps where mass
		// is unchanged.
		if(massPrevious != mass){
			float actualSize = Mathf.Sqrt(mass / 3.14f);
			transform.localScale = new Vector3(0.6f,0.6f,0.6f);
			updateDrag();
			massPrevious = mass;
		}
	}

	void updateDrag(){
		// With the 0.6 scale set above, drag is 6 * 0.6^0.35, about 5.02, and the body mass
		// becomes about 1.0.
		rb.drag = (dragMultiplier * Mathf.Pow(transform.localScale.x,dragPowerMultiplier));
		rb.mass = rb.drag/5;
	}

	void OnBecameVisible(){
		onScreen = true;
	}

	void OnBecameInvisible(){
		onScreen = false;
	}

	public void addMass(float value){
		mass = mass +value;
	}

	public void goToDirection(Vector3 directionValue){
		direction = directionValue;
		updateAttackPath(direction);
	}

	public void updateAttackPath(Vector3 directionValue){
		// A zero direction is skipped, so the path keeps its last heading when movement stops.
		if(directionValue != Vector3.zero){
			Quaternion fromTo = Quaternion.identity;
     		// Maps the local x axis onto the direction so the attack path points along it.
     		fromTo.SetFromToRotation(new Vector3(1,0,0),directionValue); //take the x direction as aiming
     		attackPath.transform.localRotation = fromTo; //set the rotation
		}
	}
}
