using System;
using System.Collections.Generic;
using UnityEngine;

// The game camera: panned by the player's drag (with a glide after release), zoomed within limits, kept inside the board's
// bounds, and sent to follow an object or swoop to a place.
public class CameraManager : MonoBehaviour
{
    private const float k_referenceZoom = 5f;
    private const float k_defaultSwoopSeconds = 0.75f;
    private const float k_followSpeedPerSecond = 4f;

    public static Dictionary<SceneID, float> s_residualDragTimesPerScene = new Dictionary<SceneID, float>
    {
        { SceneID.Scene_Level, 0.4f },
        { SceneID.Scene_WorldMap, 0.4f },
    };

    private static CameraManager s_instance;
    private static Camera s_uiVfxCamera;

    public Bounds bounds;
    public bool isLocked;
    public bool LockedToHorizontal;
    public float residualDragTime;
    public float zoomMin = 1f;
    public float zoomMax = 12f;

    private DrawnObject m_followTarget;
    private bool m_followForever;
    private bool m_swooping;
    private Vector3 m_swoopFrom;
    private Vector3 m_swoopTo;
    private float m_swoopElapsed;
    private float m_swoopSeconds;
    private Action m_swoopDone;
    private Vector3 m_dragVelocity;
    private float m_dragGlideLeft;
    private int m_offsetTop, m_offsetRight, m_offsetBottom, m_offsetLeft;

    public static CameraManager Instance
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = FindObjectOfType<CameraManager>();
                if (s_instance == null)
                    s_instance = Camera.gameObject.AddComponent<CameraManager>();
            }
            return s_instance;
        }
    }

    public static Camera Camera
    {
        get
        {
            Camera camera = Camera.main;
            if (camera == null)
                camera = FindObjectOfType<Camera>();
            if (camera == null)
            {
                GameObject go = new GameObject("Main Camera");
                go.tag = "MainCamera";
                camera = go.AddComponent<Camera>();
                camera.orthographicSize = k_referenceZoom;
                go.transform.position = new Vector3(0f, 0f, -10f);
            }
            return camera;
        }
    }

    public static Camera UIVFX_Camera
    {
        get
        {
            if (s_uiVfxCamera == null)
            {
                GameObject go = GameObject.Find("UIVFX_Camera");
                s_uiVfxCamera = (go != null) ? go.GetComponent<Camera>() : Camera;
            }
            return s_uiVfxCamera;
        }
    }

    public float Zoom
    {
        get { return Camera.orthographicSize; }
        set { Camera.orthographicSize = Mathf.Clamp(value, zoomMin, zoomMax); }
    }

    public float ZoomCounteractionScale { get { return Zoom / k_referenceZoom; } }

    // The middle of the part of the screen the menus leave uncovered, in world space.
    public Vector2 ScreenCenterWorldCoords
    {
        get
        {
            Vector3 screen = new Vector3((m_offsetLeft + Screen.width - m_offsetRight) / 2f, (m_offsetBottom + Screen.height - m_offsetTop) / 2f, 0f);
            Vector3 world = Camera.ScreenToWorldPoint(screen);
            return new Vector2(world.x, world.y);
        }
    }

    private Vector3 CenterOffsetWorld
    {
        get
        {
            Vector3 center = Camera.transform.position;
            Vector2 visibleCenter = ScreenCenterWorldCoords;
            return new Vector3(visibleCenter.x - center.x, visibleCenter.y - center.y, 0f);
        }
    }

    public void SetCameraCenterOffset(int top, int right, int bottom, int left)
    {
        m_offsetTop = top;
        m_offsetRight = right;
        m_offsetBottom = bottom;
        m_offsetLeft = left;
    }

    public void CenterAt(float x, float y)
    {
        Transform t = Camera.transform;
        t.position = new Vector3(x, y, t.position.z);
    }

    public void SetFollowTarget(DrawnObject target)
    {
        SetFollowTarget(target, false);
    }

    public void SetFollowTarget(DrawnObject target, bool moveTowardsForever)
    {
        m_followTarget = target;
        m_followForever = moveTowardsForever;
        m_swooping = false;
    }

    public void SwoopTo(float x, float y)
    {
        SwoopTo(x, y, null, k_defaultSwoopSeconds);
    }

    public void SwoopTo(float x, float y, int top, int right, int bottom, int left)
    {
        SetCameraCenterOffset(top, right, bottom, left);
        SwoopTo(x, y);
    }

    public void SwoopTo(float x, float y, Action onArrived, float seconds)
    {
        Vector3 offset = CenterOffsetWorld;
        m_swoopFrom = Camera.transform.position;
        m_swoopTo = new Vector3(x - offset.x, y - offset.y, m_swoopFrom.z);
        m_swoopElapsed = 0f;
        m_swoopSeconds = Mathf.Max(seconds, 0.0001f);
        m_swoopDone = onArrived;
        m_swooping = true;
        m_followTarget = null;
    }

    // The player's finger moved the view by this much (world units).
    public void Pan(Vector3 worldDelta)
    {
        if (isLocked)
            return;
        if (LockedToHorizontal)
            worldDelta.y = 0f;
        worldDelta.z = 0f;
        Camera.transform.position += worldDelta;
        m_followTarget = null;
        m_swooping = false;
        if (Time.deltaTime > 0f)
            m_dragVelocity = worldDelta / Time.deltaTime;
        m_dragGlideLeft = 0f;
        StayInBounds();
    }

    public void PanReleased()
    {
        m_dragGlideLeft = residualDragTime;
    }

    public void CheckForZoom()
    {
        Zoom = Zoom;
    }

    public void StayInBounds()
    {
        if (DEBUG.CameraBoundsUnlocked || bounds.size.x <= 0f || bounds.size.y <= 0f)
            return;
        Transform t = Camera.transform;
        Vector3 p = t.position;
        p.x = Mathf.Clamp(p.x, bounds.min.x, bounds.max.x);
        p.y = Mathf.Clamp(p.y, bounds.min.y, bounds.max.y);
        t.position = p;
    }

    public void LateUpdate_Custom()
    {
        Transform t = Camera.transform;
        if (m_swooping)
        {
            m_swoopElapsed += Time.deltaTime;
            float f = Mathf.Clamp01(m_swoopElapsed / m_swoopSeconds);
            t.position = Vector3.Lerp(m_swoopFrom, m_swoopTo, f * f * (3f - 2f * f));
            if (f >= 1f)
            {
                m_swooping = false;
                Action done = m_swoopDone;
                m_swoopDone = null;
                if (done != null)
                    done();
            }
        }
        else if (m_followTarget != null)
        {
            Vector3 offset = CenterOffsetWorld;
            Vector3 goal = new Vector3(m_followTarget.X - offset.x, m_followTarget.Y - offset.y, t.position.z);
            t.position = Vector3.Lerp(t.position, goal, Mathf.Clamp01(k_followSpeedPerSecond * Time.deltaTime));
            if (!m_followForever && (goal - t.position).magnitude < 0.01f)
                m_followTarget = null;
        }
        else if (m_dragGlideLeft > 0f && residualDragTime > 0f)
        {
            m_dragGlideLeft -= Time.deltaTime;
            Vector3 step = m_dragVelocity * Time.deltaTime * Mathf.Clamp01(m_dragGlideLeft / residualDragTime);
            if (LockedToHorizontal)
                step.y = 0f;
            step.z = 0f;
            t.position += step;
        }
        StayInBounds();
    }

    public SaveData_Camera GetSaveDataObject()
    {
        SaveData_Camera data = new SaveData_Camera();
        data.m_position = Camera.transform.position;
        data.m_orthographicSize = Zoom;
        return data;
    }

    public void InitFromSaveData(SaveData_Camera data)
    {
        Camera.transform.position = data.m_position;
        Camera.orthographicSize = data.m_orthographicSize;
    }
}
