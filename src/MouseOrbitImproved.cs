/*
 * Orbits the camera around a pivot point using the mouse and keyboard. Left drag turns it, middle
 * drag shifts the pivot in world X and Y, right drag or the scroll wheel changes distance, and the
 * axis and Q/E keys move the pivot along the target's axes. Update gathers input into x, y,
 * distance and targetPosition and raises changed, and only those frames rebuild the camera pose.
 */
using UnityEngine;

[AddComponentMenu("Camera-Control/Mouse Orbit with zoom")]
public class MouseOrbitImproved : MonoBehaviour
{
	public Transform target;

	private Rigidbody rigidbody;

	public float xSpeed = 120.0f;
	public float ySpeed = 120.0f;

	public float yMinLimit = -20f;
	public float yMaxLimit = 80f;

	public float distanceMin = .1f;
	public float distanceMax = 300f;

	public float xOffsetSpeed = -20.0f;
	public float yOffsetSpeed = 20.0f;
	public float yZoomSpeed = 50.0f;
	public float climbSpeed = 4.0f;
	public float normalMoveSpeed = 10.0f;
	public float slowMoveFactor = 0.25f;
	public float fastMoveFactor = 3f;
	public float mouseScrollSpeed = 100.0f;

	public float angularSensitivty = 1f;

	public Quaternion rotation;
	public Vector3 targetPosition = new Vector3();
	public float distance = 0.0f;
	public float x = 0.0f;
	public float y = 0.0f;

	public float startX = 0.0f;
	public float startY = 0.0f;

	public bool changed = false;

	public GameObject pivotMesh;

	private Vector3 cameraPosition;
	private Vector3 crossTerm;

	void Start()
	{
		var angles = transform.eulerAngles;
		// x takes yaw from the Y Euler angle and y takes pitch from the X angle, and both are
		// rebuilt later as Euler(-y, 0, x).
		x = angles.y;
		y = angles.x;

		rigidbody = GetComponent<Rigidbody>();

		// Freeze rotation so the physics won't change it
		if (rigidbody != null)
		{
			rigidbody.freezeRotation = true;
		}

		// The pivot is copied here once, so target must be assigned before Start; after this only
		// the target's axes steer keyboard movement.
		targetPosition = target.position;

	}


	void Update()
	{
		if (target)
		{
			if (Input.GetMouseButtonDown(0))
			{
				startX = Input.GetAxis("Mouse X");
				startY = Input.GetAxis("Mouse Y");
			}

			//rotation
			if (Input.GetMouseButton(0))
			{
				// Sensitivity falls linearly with distance: with the defaults (0.1 to 300), a
				// distance of 150.05 gives half of angularSensitivty, and distanceMax gives zero.
				float sens = angularSensitivty * (1 - (distance - distanceMin) / (distanceMax - distanceMin));

				x = x - Input.GetAxis("Mouse X") * xSpeed * Time.deltaTime * sens;
				y = y - Input.GetAxis("Mouse Y") * ySpeed * Time.deltaTime * sens;

				startX = Input.GetAxis("Mouse X");
				startY = Input.GetAxis("Mouse Y");

				y = ClampAngle(y, yMinLimit, yMaxLimit);

				changed = true;
			}


			rotation = Quaternion.Euler(-y, 0, x);

			// translation
			if (Input.GetMouseButton(2))
			{
				float dx = (-Input.GetAxis("Mouse X") * xOffsetSpeed * Time.deltaTime);
				float dy = (-Input.GetAxis("Mouse Y") * yOffsetSpeed * Time.deltaTime);

				// The pivot moves along world X and Y, not the target's axes.
				targetPosition.x -= dx;
				targetPosition.y -= dy;

				changed = true;

				if (pivotMesh != null)
					pivotMesh.SetActive(true);
			}
			else
			{
				if (pivotMesh != null)
					pivotMesh.SetActive(false);
			}

			//zoom
			if (Input.GetMouseButton(1))
			{
				float dy = -Input.GetAxis("Mouse Y") * yZoomSpeed * Time.deltaTime;

				distance = Mathf.Clamp(distance - dy, distanceMin, distanceMax);

				changed = true;
			}
			else
			{
				// The scroll wheel only counts when it alters the unclamped value, so an idle
				// wheel leaves changed untouched.
				float zoom = distance + Input.GetAxis("Mouse ScrollWheel") * mouseScrollSpeed * Time.deltaTime;
				if (zoom != distance)
				{
					distance = Mathf.Clamp(zoom, distanceMin, distanceMax);
					changed = true;
				}
			}

			//climb
			if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
			{
				targetPosition -= target.transform.forward * (normalMoveSpeed * fastMoveFactor) * Input.GetAxis("Vertical") * Time.deltaTime;
				targetPosition -= target.transform.right * (normalMoveSpeed * fastMoveFactor) * Input.GetAxis("Horizontal") * Time.deltaTime;
				changed = true;
			}
			else if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
			{
				targetPosition -= target.transform.forward * (normalMoveSpeed * slowMoveFactor) * Input.GetAxis("Vertical") * Time.deltaTime;
				targetPosition -= target.transform.right * (normalMoveSpeed * slowMoveFactor) * Input.GetAxis("Horizontal") * Time.deltaTime;
				changed = true;
			}
			else
			{
				var vertical = Input.GetAxis("Vertical");
				var horizontal = Input.GetAxis("Horizontal");
				if (vertical != 0 || horizontal != 0)
				{
					// With no modifier key, Horizontal moves along the target's up axis, while the
					// Shift and Ctrl branches use its right axis.
					targetPosition -= target.transform.forward * normalMoveSpeed * vertical * Time.deltaTime;
					targetPosition += target.transform.up * normalMoveSpeed * horizontal * Time.deltaTime;
					changed = true;
				}
			}

			if (Input.GetKey(KeyCode.Q))
			{
				targetPosition -= target.transform.right * climbSpeed * Time.deltaTime;
				changed = true;
			}

			if (Input.GetKey(KeyCode.E))
			{
				targetPosition += target.transform.right * climbSpeed * Time.deltaTime;
				changed = true;
			}

			//update
			if (changed)
			{
				// The pivot is pushed back along world Z by distance, so targetPosition (0,0,0)
				// with distance 10 gives (0,0,-10).
				Vector3 tPosition = new Vector3(0, 0, -distance) + targetPosition;

				Matrix4x4 m = new Matrix4x4();
				m.SetTRS(tPosition, Quaternion.Inverse(rotation), new Vector3(1.0f, 1.0f, 1.0f));

				if (pivotMesh != null)
					pivotMesh.transform.position = tPosition;

				transform.rotation = Quaternion.Inverse(rotation);

				// Calcul de la nouvelle position de la camera
				Quaternion val = rotation;
				// These terms rotate -tPosition by the inverse of rotation, matching the camera
				// orientation set above; with an identity rotation the example above puts the
				// camera at (0,0,10).
				Vector3 vector = -tPosition;
				crossTerm.x = val.z * vector.y - val.y * vector.z + val.w * vector.x;
				crossTerm.y = val.x * vector.z - val.z * vector.x + val.w * vector.y;
				crossTerm.z = val.y * vector.x - val.x * vector.y + val.w * vector.z;
				cameraPosition.x = crossTerm.y * val.z - crossTerm.z * val.y;
				cameraPosition.x += cameraPosition.x + vector.x;
				cameraPosition.y = crossTerm.z * val.x - crossTerm.x * val.z;
				cameraPosition.y += cameraPosition.y + vector.y;
				cameraPosition.z = crossTerm.x * val.y - crossTerm.y * val.x;
				cameraPosition.z += cameraPosition.z + vector.z;

				transform.position = cameraPosition; //position
			}
			// The flag is cleared every frame, so the transform is written only on frames that had
			// input.
			changed = false;
		}
	}


	public static float ClampAngle(float angle, float min, float max)
	{
		// The angle wraps by at most one turn before clamping: 370 becomes 10, and -400 becomes
		// -40, then is clamped to -20 with the defaults.
		if (angle < -360)
			angle += 360;
		if (angle > 360)
			angle -= 360;
		return Mathf.Clamp(angle, min, max);
	}
}
