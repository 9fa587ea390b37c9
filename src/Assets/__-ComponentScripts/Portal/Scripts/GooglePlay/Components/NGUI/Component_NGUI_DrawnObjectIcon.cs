/*
 * Fits an attached DrawnObject inside this UI element's BoxCollider and centres it under a
 * UIAnchor on its parent. It can drop the object to the box's bottom edge, sets its render queue
 * relative to a widget, and rescales its particle systems to match. Attaching only stores the
 * object and clears the flags, and the layout work runs later from Update. Layout runs again
 * whenever m_started is cleared, for example by SetIconScale. Visibility is switched on once per
 * attach, and Punch animates only after layout has finished.
 */
using UnityEngine;

public class Component_NGUI_DrawnObjectIcon : MonoBehaviour
{
    public float m_scale = 1.0f;
    public UIWidget m_drawInFrontOf;

    bool m_alignToBottom = true;

    DrawnObject m_drawnObject;
    UIAnchor m_anchor;
    Bounds m_drawnObjectBounds;
    bool m_initializedVisibility;
    bool m_started;
    RenderQueueModifierID m_renderQueueModifier;
    float m_appliedParticleScale = 1.0f;

    public DrawnObject DrawnObj
    {
        get { return m_drawnObject; }
    }

    public bool HasDrawnObject
    {
        get
        {
            return m_drawnObject != null;
        }
    }

    public string PrefabNameOfDrawnObject
    {
        get
        {
            return m_drawnObject == null ?
                string.Empty : m_drawnObject.Definition.PrefabName;
        }
    }

    public void AttachDrawnObject(DrawnObject drawnObject, bool alignToBottom)
    {
        AttachDrawnObject(drawnObject, alignToBottom, RenderQueueModifierID.FRONT);
    }

    /// <summary>
    /// Any previous object's UI icon is destroyed before it is replaced. All per-attach flags are
    /// reset so that Update runs Init again. m_appliedParticleScale returns to 1 because the new
    /// object's particles have not been scaled yet.
    /// </summary>
    public void AttachDrawnObject(DrawnObject drawnObject, bool alignToBottom, RenderQueueModifierID renderQueueModifier)
    {
        if (m_drawnObject != null)
        {
            m_drawnObject.DestroyDrawnObject_UI_Icon();
        }

        m_drawnObject = drawnObject;
        m_alignToBottom = alignToBottom;
        m_started = false;
        m_initializedVisibility = false;
        m_renderQueueModifier = renderQueueModifier;
        m_appliedParticleScale = 1.0f;
        enabled = true;
    }

    /// <summary>
    /// Order matters: the bounds are measured, scaling changes them, the pivot shift uses the new
    /// bounds centre, and Align uses the new height. With zero-width bounds, Init returns before
    /// m_started is set, so Update retries it every frame.
    /// </summary>
    void Init()
    {
        if (!VerifyState())
        {
            return;
        }

        SetAnchor();
        m_drawnObjectBounds = Globals.GetTotalBounds(m_drawnObject.Root);
        if (m_drawnObjectBounds.size.x == 0)
        {
            return;
        }

        ScaleToFitInTargetBounds();
        ShiftPositionToAccountForOffCenterPivot();
        Align();

        if (m_drawInFrontOf != null)
        {
            var renderController =
                m_drawnObject.Root.GetComponent<Component_RenderQueueModifier>();
            if (renderController == null)
            {
                renderController = m_drawnObject.Root.AddComponent<Component_RenderQueueModifier>();
            }

            renderController.Init(m_drawInFrontOf, m_renderQueueModifier);
        }
        else
        {
            GuiManager.ErrorMessage("Could not find main widget on Component_NGUI_DrawnObjectIcon.");
        }

        // Runs after all scaling, so the particles see the final root localScale.
        ScaleParticles();
        m_started = true;

    }

    void Update()
    {
        if (m_drawnObject != null)
        {
            if (!m_started)
            {
                Init();
            }

            // Visibility is forced on once per attach, even while Init keeps returning early.
            if (!m_initializedVisibility)
            {
                Globals.SetVisibility(m_drawnObject.Root, VisibilityID.Visible);
                m_initializedVisibility = true;
            }
        }
    }

    void OnEnable()
    {
        Punch();
    }

    /// <summary>
    /// Does nothing until Init has completed. Because OnEnable calls it, re-enabling an icon that
    /// is already laid out replays the appear animation.
    /// </summary>
    public void Punch()
    {
        if (m_drawnObject != null && m_started)
        {
            ObjectAnim.PlayNewUIIconObjectAppear(m_drawnObject.Root);
        }
    }

    /// <summary>
    /// Requires the drawn object's root to have a parent. A UIAnchor already on that parent is
    /// reused, and it is centred on this GameObject.
    /// </summary>
    void SetAnchor()
    {
        m_anchor =
            m_drawnObject.Root.transform.parent.gameObject.GetComponent<UIAnchor>();
        if (m_anchor == null)
        {
            m_anchor = m_drawnObject.Root.transform.parent.gameObject.AddComponent<UIAnchor>();
        }

        m_anchor.uiCamera = GuiManager.UICamera;
        m_anchor.container = gameObject;
        m_anchor.side = UIAnchor.Side.Center;
    }

    /// <summary>
    /// Clearing m_started makes the next Update run Init again with the new scale, re-fitting from
    /// the object's current bounds.
    /// </summary>
    public void SetIconScale(float scale)
    {
        m_scale = scale;
        m_started = false;
    }

    void ScaleToFitInTargetBounds()
    {
        var targetBoxCollider = GetComponent<BoxCollider>();
        Vector3 targetSize = targetBoxCollider.size * m_scale;
        // The bounds width is converted to UI-root units and divided by the scaled box width. For
        // example, an object 2 units wide in a box 1 unit wide at m_scale 1 gives 2, so every axis
        // of localScale is halved and the width fits exactly.
        float objectWidthPercentage =
            (m_drawnObjectBounds.size.x / GuiManager.k_NGUI_UIRootScale.x) / targetSize.x;

        if (objectWidthPercentage == 0)
        {
            GuiManager.ErrorMessage("Trying to initialize a DrawnObject Icon using a width of 0! That's bad. Object: " + m_drawnObject.gameObject.name);
            objectWidthPercentage = 1.0f;
        }

        m_drawnObject.Root.transform.localScale = new Vector3(
            m_drawnObject.Root.transform.localScale.x / objectWidthPercentage,
            m_drawnObject.Root.transform.localScale.y / objectWidthPercentage,
            m_drawnObject.Root.transform.localScale.z / objectWidthPercentage);

        m_drawnObjectBounds = Globals.GetTotalBounds(m_drawnObject.Root);
        // Height is measured again from fresh bounds after the width fit. The object shrinks a
        // second time, uniformly, only when it is still taller than the box, so it fits both
        // dimensions and keeps its proportions.
        float objectHeightPercentage =
            (m_drawnObjectBounds.size.y / GuiManager.k_NGUI_UIRootScale.y) / targetSize.y;

        if (objectHeightPercentage > 1)
        {
            m_drawnObject.Root.transform.localScale = new Vector3(
            m_drawnObject.Root.transform.localScale.x / objectHeightPercentage,
            m_drawnObject.Root.transform.localScale.y / objectHeightPercentage,
            m_drawnObject.Root.transform.localScale.z / objectHeightPercentage);

            m_drawnObjectBounds = Globals.GetTotalBounds(m_drawnObject.Root);
        }
    }
    
    /// <summary>
    /// The y part of the offset between the root's position and its bounds centre becomes the local
    /// y, and x and z are set to 0. This puts the visual centre, rather than the pivot, at the
    /// parent's origin.
    /// </summary>
    void ShiftPositionToAccountForOffCenterPivot()
    {
        Vector3 yToMove =
            m_drawnObject.Root.transform.position - m_drawnObjectBounds.center;
        m_drawnObject.Root.transform.localPosition = new Vector3(0, yToMove.y, 0);
    }

    /// <summary>
    /// Moves the object down by half the box height (in root units) minus half the object's height,
    /// so their bottom edges meet. For example, half-heights of 1 and 0.4 give a drop of 0.6. This
    /// uses the box size without m_scale.
    /// </summary>
    void Align()
    {
        if (!m_alignToBottom)
        {
            return;
        }

        Vector3 targetSize = GetComponent<BoxCollider>().size;
        float halfTargetHeight = targetSize.y / 2;
        halfTargetHeight *= GuiManager.k_NGUI_UIRootScale.y;
        float halfObjectHeight = m_drawnObjectBounds.size.y / 2;
        float deltaHeights = halfTargetHeight - halfObjectHeight;

        m_drawnObject.Root.transform.localPosition = new Vector3(
            m_drawnObject.Root.transform.localPosition.x,
            m_drawnObject.Root.transform.localPosition.y - deltaHeights,
            m_drawnObject.Root.transform.localPosition.z);
    }

    /// <summary>
    /// A null object only logs an error. An object that is not in the Icon state is destroyed and
    /// detached, which stops Update from calling Init until a new object is attached.
    /// </summary>
    bool VerifyState()
    {
        if (m_drawnObject == null)
        {
            GuiManager.ErrorMessage(
                "Trying to Attach a DrawnObject to UI, but the drawnObject is null for some reason. " +
                "One cause for this is if this DrawnObjectIcon component runs Start() before something has " +
                "a chance to attach a DrawnObject to it. Are you making sure this is not enabled before attaching the DrawnObject?\n" +
                "Or maybe you parented a Component_NGUI_DrawnObjectIcon in the heirarchy beneath another one, which isn't supported.");
            return false;
        }
        else if (m_drawnObject.State != MatchStateID.Icon)
        {
            GuiManager.ErrorMessage(
                "Trying to Attach a DrawnObject to UI, but it isn't in the Icon state. Use DrawnObject.CreateIcon().");
            m_drawnObject.DestroyDrawnObject();
            m_drawnObject = null;
            return false;
        }

        return true;
    }

    void ScaleParticles()
    {
        var particles = m_drawnObject.Root.GetComponentsInChildren<ParticleSystem>();

        if (particles == null)
        {
            return;
        }

        // Particles are scaled by the change since the last applied scale, so repeated Init runs
        // do not compound. For example, a first run with localScale 0.5 gives a factor of 0.5, and
        // a rerun that leaves 0.25 gives 0.5 again, for a total of 0.25.
        float scaleFactor = m_drawnObject.Root.transform.localScale.x / m_appliedParticleScale;
        m_appliedParticleScale = m_drawnObject.Root.transform.localScale.x;

        foreach (var ps in particles)
        {
            // Systems in Hierarchy scaling mode already follow the transform's scale, so they are
            // skipped.
            if (ps.main.scalingMode == ParticleSystemScalingMode.Hierarchy) continue;

            {
                // The module structs write through to the particle system, but MinMaxCurve is a
                // value copy and must be assigned back.
                var m = ps.main;
                ParticleSystem.MinMaxCurve size = m.startSize;
                size.curveMultiplier *= scaleFactor;
                size.constant *= scaleFactor;
                size.constantMin *= scaleFactor;
                m.startSize = size;
            }

            {
                var m = ps.main;
                ParticleSystem.MinMaxCurve speed = m.startSpeed;
                speed.curveMultiplier *= scaleFactor;
                speed.constant *= scaleFactor;
                speed.constantMin *= scaleFactor;
                m.startSpeed = speed;
            }

            if (ps.shape.enabled)
            {
                var shape = ps.shape;
                shape.length *= scaleFactor;
            }

            if (ps.velocityOverLifetime.enabled)
            {
                var velocity = ps.velocityOverLifetime;
                ParticleSystem.MinMaxCurve x = velocity.x;
                x.curveMultiplier *= scaleFactor;
                x.constant *= scaleFactor;
                x.constantMin *= scaleFactor;
                velocity.x = x;

                ParticleSystem.MinMaxCurve y = velocity.y;
                y.curveMultiplier *= scaleFactor;
                y.constant *= scaleFactor;
                y.constantMin *= scaleFactor;
                velocity.y = y;

                ParticleSystem.MinMaxCurve z = velocity.z;
                z.curveMultiplier *= scaleFactor;
                z.constant *= scaleFactor;
                z.constantMin *= scaleFactor;
                velocity.z = z;
            }
            
            {
                var m = ps.main;
                m.gravityModifierMultiplier *= scaleFactor;
            }

        }
    }
}
