using UnityEngine;

// The player's finger (or mouse) on the board: a tap selects and activates an object, a drag moves an object to another
// cell (merging it when it lands by two of its kind) or pans the camera. Reads the device's pointer through UnityEngine.Input.
public static class InputManager
{
    private const float k_dragThresholdPixels = 10f;

    public static bool allowDrag = true;
    public static bool IsZoomDisabled;
    private static GameObject s_nguiTouchedObject;

    // The UI widget the finger touches, whatever it does with the touch: NGUI's camera knows it from the frame the finger
    // presses (before any script's Update), and it is kept until the finger lets go.
    public static GameObject NGUI_TouchedObject
    {
        get { return Input.GetMouseButtonDown(0) ? UICamera.hoveredObject : s_nguiTouchedObject; }
        private set { s_nguiTouchedObject = value; }
    }

    // The object under the player's finger while it is being dragged.
    public static DrawnObject DraggedObject;

    private static bool s_pressed;
    private static bool s_dragging;
    private static Vector3 s_pressScreen;
    private static Vector3 s_lastWorld;
    private static DrawnObject s_pressedObject;

    public static bool MainActionDown { get { return Input.GetMouseButton(0); } }

    public static bool InputJustPressed(KeyInputID input)
    {
        return input == KeyInputID.MainAction && Input.GetMouseButtonDown(0);
    }

    public static void LateUpdate_PlayingState()
    {
        UpdatePointer(true);
    }

    public static void LateUpdate_WorldMap()
    {
        UpdatePointer(false);
    }

    public static void FinalUpdate()
    {
        if (!Input.GetMouseButton(0))
            NGUI_TouchedObject = null;
    }

    private static Vector3 PointerWorld()
    {
        return CameraManager.Camera.ScreenToWorldPoint(Input.mousePosition);
    }

    private static void UpdatePointer(bool boardObjectsTouchable)
    {
        if (Input.GetMouseButtonDown(0))
        {
            NGUI_TouchedObject = UICamera.hoveredObject;
            s_pressed = NGUI_TouchedObject == null;
            s_dragging = false;
            s_pressScreen = Input.mousePosition;
            s_lastWorld = PointerWorld();
            s_pressedObject = boardObjectsTouchable ? Globals.GetObjectUnderScreenPoint((int)s_pressScreen.x, (int)s_pressScreen.y) : null;
        }

        if (!s_pressed)
            return;

        if (!s_dragging && (Input.mousePosition - s_pressScreen).magnitude > k_dragThresholdPixels)
        {
            s_dragging = true;
            if (s_pressedObject != null && allowDrag && s_pressedObject.IsInADraggableState())
            {
                DraggedObject = s_pressedObject;
                DraggedObject.Select();
                DraggedObject.StartingDrag();
            }
        }

        if (s_dragging)
            UpdateDrag();

        if (!Input.GetMouseButton(0))
            Release();
    }

    private static void UpdateDrag()
    {
        Vector3 world = PointerWorld();
        Vector3 delta = world - s_lastWorld;
        if (DraggedObject != null)
        {
            if (DraggedObject.Root == null)
            {
                DraggedObject = null;
                return;
            }
            DraggedObject.SetRootPosition(DraggedObject.X + delta.x, DraggedObject.Y + delta.y);
            DraggedObject.OnDrag(new Vector2(delta.x, delta.y));
            if (DraggedObject.RequiresCellPlacement && Singleton<Board>.Instance.InBounds_WorldSpace(DraggedObject.Position2D, true))
                DraggedObject.UpdateDragOrClickTargetCell(Singleton<Board>.Instance.GetMetaCell_CenteredOn(DraggedObject.X, DraggedObject.Y, DraggedObject, false));
            s_lastWorld = world;
        }
        else if (allowDrag)
        {
            CameraManager.Instance.Pan(-delta);
            s_lastWorld = PointerWorld();
        }
    }

    private static void Release()
    {
        s_pressed = false;
        if (!s_dragging)
        {
            if (s_pressedObject != null)
                s_pressedObject.Tapped();
            else
                DrawnObject.DeselectAll();
        }
        else if (DraggedObject != null)
        {
            DrawnObject dropped = DraggedObject;
            DraggedObject = null;
            dropped.PlayerDroppedFromDrag();
            if (dropped.RequiresCellPlacement)
            {
                dropped.m_userDirectedOnGridSwoop = true;
                dropped.TrySwitchToSwooping();
            }
            else
                dropped.TryFindAndTriggerAnyMerges();
        }
        else
            CameraManager.Instance.PanReleased();
        s_dragging = false;
        s_pressedObject = null;
    }
}
