using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Accelerometer : Singleton<Accelerometer>
{
    public float X { get { return Input.acceleration.x; } }
    public float Y { get { return Input.acceleration.y; } }
    public float Z { get { return Input.acceleration.z; } }

    [HideInInspector]
    public Vector3 RestDelta = Vector3.zero;
    private Vector3 RestPoint;

    private Vector3 Current;

    /*Camera related variables */

    private Timer m_cameraStoppedTimer = new Timer(0.5f); // if the camera stops moving, we wait this long until considering the accelerometer stopped

    [HideInInspector]
    public Vector3 CameraRestDelta = Vector3.zero; // Just like Rest delta, but set to zero when the camera stops moving

    private Vector3 m_cameraPosition_current; // the current position of the camera
    private Vector3 m_cameraPosition_previous; // the position of the camera in previous frame

    private float m_framesSinceCameraMovement; // how many frames has it been since the camera moved?
    private const int K_MIN_FRAMES_WITHOUT_CAMERA_MOVEMENT_TO_DECLARE_STOPPED = 3; // if the camera hasn't moved in atleast this many frames, we'll consider it stopped.
    private bool m_cameraRestPointUpdatedYetOnStop = false; // has the rest been updated yet based on when the camera stopped?

    private Vector3 CameraRestPoint; // When the camera stops moving, this is set to the accelerometer current

    // To help make the camera demo 'swoop' around, we average the last few frames of CameraRestDelta together
    private const int K_CAMERA_REST_DELTA_SMOOTH_COUNT = 10; // how many frames of camera rest delta do we average together
    private Queue<Vector3> m_cameraRestDeltaHistory = new Queue<Vector3>(); // a queue of the last frames camera rest deltas
    public Vector3 CameraRestDeltaSmoothed = Vector3.zero; // the final averaged, smooth camera rest delta

    public bool CameraConsideredStill
    {
        get
        {
            return m_cameraStoppedTimer.Done && m_framesSinceCameraMovement >= K_MIN_FRAMES_WITHOUT_CAMERA_MOVEMENT_TO_DECLARE_STOPPED;
        }
    }


    void Awake()
    {

        Current = Input.acceleration;
        RestPoint = Input.acceleration;

        CameraRestPoint = Input.acceleration;

        m_cameraPosition_current = new Vector3(0, 0, -10);
        m_cameraPosition_previous = m_cameraPosition_current;
    }

    void Update()
    {

	if(Camera.main == null)
        {
            return;
        }

        Current = Input.acceleration;

        RestDelta = new Vector3(Current.x - RestPoint.x, Current.y -RestPoint.y, Current.z - RestPoint.z);

        Update_CameraBasedVariables();
        Update_CameraRestDeltaSmoothing();
    }

    private void Update_CameraBasedVariables()
    {
        // Update camera based stuff

        m_cameraPosition_previous = m_cameraPosition_current;
        m_cameraPosition_current = Camera.main.transform.position;

        // Is the camera moving horizontall or vertically?
        if (m_cameraPosition_current.x - m_cameraPosition_previous.x != 0f || m_cameraPosition_current.y - m_cameraPosition_previous.y != 0f)
        {
            // The camera is moving! Reset all the related variables.
            m_framesSinceCameraMovement = 0;
            m_cameraStoppedTimer.Reset();
            m_cameraRestPointUpdatedYetOnStop = false;
        }

        else
        {
            // The camera is NOT moving, so update timers and see if we've stopped
            m_framesSinceCameraMovement++;
            m_cameraStoppedTimer.Update(Time.deltaTime);
        }

        // If the camera isn't moving then update the camera rest point
        if (m_cameraRestPointUpdatedYetOnStop == false
            && m_cameraStoppedTimer.Done
            && m_framesSinceCameraMovement >= K_MIN_FRAMES_WITHOUT_CAMERA_MOVEMENT_TO_DECLARE_STOPPED
        )
        {
            CameraRestPoint = Input.acceleration;
            m_cameraRestPointUpdatedYetOnStop = true;

            // New rest point, so wipe the history queue
            m_cameraRestDeltaHistory.Clear();
        }

        // Update CameraRestDelta
        CameraRestDelta = new Vector3(Current.x - CameraRestPoint.x, Current.y - CameraRestPoint.y, Current.z - CameraRestPoint.z);
    }

    private void Update_CameraRestDeltaSmoothing()
    {
        // To help make the camera demo 'Swoop' around, we average the last few frames of CameraRestDelta together

        // Add the camera rest delta to the history
        m_cameraRestDeltaHistory.Enqueue(CameraRestDelta);

        // If we have reached the max amount of frames, get rid of the oldest.
        if (m_cameraRestDeltaHistory.Count > K_CAMERA_REST_DELTA_SMOOTH_COUNT)
        {
            m_cameraRestDeltaHistory.Dequeue();
        }

        // Set the current smoothed camera rest delta
        CameraRestDeltaSmoothed = Vector3.zero;

        foreach (Vector3 deltaInHistory in m_cameraRestDeltaHistory)
        {
            CameraRestDeltaSmoothed = new Vector3(
                CameraRestDeltaSmoothed.x + deltaInHistory.x,
                CameraRestDeltaSmoothed.y + deltaInHistory.y,
                CameraRestDeltaSmoothed.z + deltaInHistory.z
            );
        }

        CameraRestDeltaSmoothed = new Vector3(
            CameraRestDeltaSmoothed.x / m_cameraRestDeltaHistory.Count,
            CameraRestDeltaSmoothed.y / m_cameraRestDeltaHistory.Count,
            CameraRestDeltaSmoothed.z / m_cameraRestDeltaHistory.Count
        );
    }
}
