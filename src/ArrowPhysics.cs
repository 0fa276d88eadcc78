using UnityEngine;
using DALTETEC.Math;

public class ArrowPhysics : MonoBehaviour {

	public class FutureHit {
		public RaycastHit hit;
		public float time;

		public FutureHit(RaycastHit _hit, float _time) {
			hit = _hit;
			time = _time;
		}
	}

	protected bool onAir;
	protected bool shotStep;
	protected Transform rootTr;
	protected FutureHit lastPredictedHit;
	
	//userInput variables, those variables are set in the prefab editor
	public float gravity = 1.4f;
	protected float gravityFactor = 1.0f;
	public float drag = 0.01f;
	public float shootPower = 35.0f;
	public float predictionTime = 0.3f;
	public int predictionSteps = 5;

	// force apply on shoot
	protected Vector3 shootForce;
	protected Vector3 prevPos = Vector3.zero;
	protected int totFrameToAppyForce = 15;
	protected int currentFrameForce = -1;

	// Game Manager
	protected BM3_GameManager gameManager;

	// vars saved after an hit, so that they can be restored in case of a plank
	protected Vector3 hitVelocity;
	protected Vector3 hitAngularVelocity;

	// rebound vars
	protected bool rebounded;

	public bool Rebounded {
		get{ return rebounded;}
	}

	// Predict the position after dt time, from position0, velocity0
	protected void PredictPosition(Vector3 x0, Vector3 v0, int frame0, float dt, out Vector3 x1, out Vector3 v1, out int frame1) {
		x1 = x0;
		v1 = v0;
		frame1 = frame0;
		float currentTime = 0;
		for(int i = 0; currentTime < dt && i < 10; i++) {
			x1 += v1 * Time.fixedDeltaTime;
			if(frame1 >= 0 && frame1 <= totFrameToAppyForce) {
				v1 += shootForce * Time.fixedDeltaTime;
				v1 += Vector3.down * gravity * 0.28f * Time.fixedDeltaTime;
			}
			else {
				v1 += Vector3.down * gravity * gravityFactor * Time.fixedDeltaTime;
			}
			// Drag is skipped on frame 0, matching the shotStep frame in FixedUpdate that also
			// skips drag.
			if(frame1 != 0)
				v1 *= Mathf.Pow(1.0f - drag, Time.fixedDeltaTime);
			currentTime += Time.fixedDeltaTime;
			if(frame1 >-1)
				frame1++;
		}
	}

	// Perform a raycast from x0 to x1, using layermask
	protected bool DoRaycast(Vector3 x0, Vector3 x1, out RaycastHit validHit, out float ratio) {
		DALTETECVector3 dir = (DALTETECVector3)(x1 - x0);
		float norm = dir.Normalize();
		if(norm < DALTETECMath.Epsilon)
		{
			validHit = new RaycastHit();
			ratio = 0.0f;
			return false;
		}
		RaycastHit[] rchits = Physics.RaycastAll(new Ray(x0, (Vector3)dir), norm);
		RaycastHit nearestHit = new RaycastHit();
		nearestHit.distance = float.MaxValue;
		bool found = false;
		foreach(RaycastHit hit in rchits)
		{
			// Hits exactly at the segment end are excluded; ratio is the fraction along the
			// segment, e.g. hit at 0.5 of a 2-unit move gives 0.25.
			if(hit.distance < norm && hit.distance < nearestHit.distance)
			{
				nearestHit = hit;
				found = true;
			}
		}
		if(found)
		{
			validHit = nearestHit;
			ratio = validHit.distance / norm;
			return true;
		}
		validHit = new RaycastHit();
		ratio = 0.0f;
		return false;
    }
	
	// Called when we want to initiate a new shot
	private void PrepareNewShot() {
		onAir = false;
	    rigidbody.velocity = new Vector3(0,0,0);
		rigidbody.angularVelocity = new Vector3(0,0,0);
		rigidbody.useGravity = false;	
		gravityFactor = 1.0f;	 
	}
	
	// Called when we shoot
	private void OnShoot() {
		if(onAir)
			return;
		gameObject.transform.parent = rootTr;
		prevPos = rigidbody.position;
	    onAir = true;
	    Vector3 force = transform.forward;
		force *= shootPower;
	    // The shot is split: 10% as an instant impulse, the remaining 90% spread as force over
	    // totFrameToAppyForce+1 frames. With shootPower 35 that is a 3.5 impulse.
	    rigidbody.AddForce(force * 0.1f, ForceMode.Impulse);
	    shotStep = true;
		// Dividing by the force-phase duration (16 frames) makes the summed force equal 90% of the
		// shot, e.g. 31.5 / (0.02 * 16) = 98.4 per frame at a 0.02 s step.
		shootForce = force * 0.9f / (Time.fixedDeltaTime * (totFrameToAppyForce + 1));
		currentFrameForce = 0;
		lastPredictedHit = null;
		rebounded = false;
	}
	
	// Called when we continue after an hit
	private void ContinueAfterHit() {
		onAir = true;
		rigidbody.velocity = hitVelocity;
		rigidbody.angularVelocity = hitAngularVelocity;
		lastPredictedHit = null;
	}

	// Called when we need a rebounce on the arrow
	private void OnRebounce() {
		onAir = true;
		// onAir is set first so a second rebound still flies, but the bounce itself is applied
		// only once per shot.
		if(rebounded)
			return;
		rebounded = true;
		float sign = 1.0f;
		if(UnityEngine.Random.Range(0, 10000) % 2 == 0)
		{
			sign = -1.0f;
		}
		float dampFactor = -0.05f;
		if(Application.loadedLevelName == "level_12")
		{
			dampFactor = -0.15f;
		}
		// Sideways push perpendicular to the flight direction with random side and size 2%-8% of
		// hit velocity; dampFactor reverses and shrinks the forward speed.
		Vector3 tangentVelocity = Vector3.Cross(Vector3.up, hitVelocity) * (0.02f + UnityEngine.Random.Range(0f, 0.06f)) * sign;
		rigidbody.velocity = hitVelocity * dampFactor + tangentVelocity;
		rigidbody.angularVelocity = hitAngularVelocity * -0.05f;
		rigidbody.AddExplosionForce(150.0f, transform.position, 1.0f);
		// Pulls the arrow 0.3 back along its path so the next raycast does not immediately hit the
		// same surface.
		transform.position += -hitVelocity.normalized * 0.3f;
		// Heavier gravity (2.5x-5x) makes the rebounded arrow drop quickly.
		gravityFactor = 2.5f + UnityEngine.Random.Range(0f, 2.5f);
	}

	// Called when the arrow hits a target
	private void OnHit(RaycastHit hit) {
		gameManager.SendMessage("OnHit", hit);
	}

	// Called when the arrow will hit a target
	private void WillHit(FutureHit futureHit) {
		gameManager.SendMessage("OnWillHit", futureHit);
	}

	// Called when the arrow hit a target and is lost
	private void StopPhysicsArrow() {
		onAir = false;
	    rigidbody.velocity = new Vector3(0, 0, 0);
		rigidbody.angularVelocity = new Vector3(0, 0, 0);
		transform.parent = null;
	}
	
	private void Awake() {
		rootTr = GameObject.Find("Root").transform;
	}
	
	private void Start () {

	}

	private void OnLevelStarted() {
		gameManager = GameObject.FindGameObjectWithTag("GameManagers").GetComponent<BM3_GameManager>();
	}
	
	private void FixedUpdate() {
		// No physics move
		if(!onAir) {
			rigidbody.velocity = new Vector3(0, 0, 0);
			rigidbody.angularVelocity = new Vector3(0, 0, 0);
			return;
		}
		// apply additional forces in the current forward direction
		if(currentFrameForce >= 0) {
			rigidbody.AddForce(shootForce, ForceMode.Force);
			currentFrameForce++;
			if(currentFrameForce > totFrameToAppyForce)
				currentFrameForce = -1;
		}
		// check if we hit something
		RaycastHit hit;
		float ratio;
		// Sweeps the distance moved since last step so fast arrows cannot pass through thin
		// colliders.
		if(DoRaycast(prevPos, rigidbody.position, out hit, out ratio)) {
			// the arrow hit
			onAir = false;
			lastPredictedHit = null;
			// Saved so ContinueAfterHit or OnRebounce can resume from the velocity at impact.
			hitVelocity = rigidbody.velocity;
			hitAngularVelocity = rigidbody.angularVelocity;
			gameObject.SendMessage("OnHit", hit);
		}
		prevPos = rigidbody.position;
		// this can happen if the bow destroys an enemy
		if(!onAir)
			return;
		// check if an incoming hit is predicted
		// Future hit prediction variables
		float currentTime = 0.0f;
		// Max(1, ...) avoids division by zero when predictionSteps is 0; e.g. 0.3 s over 5 steps
		// is 0.06 s each.
		float predStep = predictionTime / Mathf.Max(1, predictionSteps);
		Vector3 x0 = rigidbody.position;
		Vector3 v0 = rigidbody.velocity;

		// predicting stuffs
		Vector3 x1, v1;
		int frame0 = currentFrameForce;
		int frame1 = currentFrameForce;
		for(int i = 0; i < predictionSteps; i++) {
			PredictPosition(x0, v0, frame0, predStep, out x1, out v1, out frame1);
			float ratio2;
			// Raycast from the current point to the next predicted point
			if(DoRaycast(x0, x1, out hit, out ratio2)) {
				// The second term is the future time
				// ratio2 is the interpolation factor used to determine the precise time of the hit
				// 0.1f is a small extra delay, put to be sure that the hit time is after the inpact
				float futureTime = TimeManager.Instance.MasterSource.TotalTime + currentTime + predStep * ratio2 + 0.1f;
				// Check if we truly have a new future sub-hit
				if(lastPredictedHit == null || lastPredictedHit.time > futureTime) {
					lastPredictedHit = new FutureHit(hit, futureTime);
					gameObject.SendMessage("WillHit", lastPredictedHit);
				}
			}
			x0 = x1;
			v0 = v1;
			frame0 = frame1;
			currentTime += predStep;
		}
		//If the user is here pulling the string, we modifies the gravity
		if(currentFrameForce >= 0) {
			rigidbody.AddForce(Vector3.down * gravity * 0.28f, ForceMode.Force);
		}
		else {
			rigidbody.AddForce(Vector3.down * gravity * gravityFactor, ForceMode.Force);
		}
		// The first frame after shooting skips drag; PredictPosition keeps the same rule via frame
		// 0.
		if(!shotStep) {
			// low air friction
			rigidbody.velocity = rigidbody.velocity * Mathf.Pow(1.0f - drag, Time.fixedDeltaTime);
		}
		else {
			shotStep = false;
		}
	}
	
	private void Update() {

	}
	
}
