/*
 * Monument that needs an amount of work depending on its level and upgrades itself to the next
 * monument in its discovery chain once that work is done. Setup runs lazily on the first Update:
 * it reads the owner's definition, initializes the WorkableOn component and finds the next chain
 * entry. Tapping asks for confirmation and then sends all available monsters to work on the owner.
 */
using UnityEngine;
using BrataRen.MergeDragons.UI;

public class DragoniaMonument : MonoBehaviour
{
    private static string K_CHAIN_NAME = "Dragonia Monuments";
    /// <summary>
    /// Work needed per level, indexed from 0. Positions past the last entry fall back to 50000.
    /// </summary>
    public static float[] WorkRequiredPerLevel = new float[]
    {
        0f,
        10f,
        100f,
        200f,
        400f,
        1000f,
        2000f,
        3500f,
        5000f,
        7500f,
        10000f,
        15000f,
        25000f,
        50000f
    };
    public DrawnObject m_owner;
    public WorkableOn m_workComponent;
    private float m_workNeeded;
    private bool m_initialized;
    private int m_chainPosition;
    private MatchObjectDefinition m_nextMonumentDef;

    private bool HasNextMonument
    {
        get
        {
            return this.m_nextMonumentDef != null;
        }
    }
    /// <summary>
    /// The bounds check compares against ChainPosition, while the in-range lookup indexes by
    /// ItemLevel.
    /// </summary>
    private void Init()
    {
        this.m_initialized = true;
        this.m_owner = base.GetComponent<DrawnObject>();
        this.m_workComponent = base.GetComponent<WorkableOn>();
        this.m_chainPosition = this.m_owner.Definition.ChainPosition;

        if (WorkRequiredPerLevel.Length <= this.m_owner.Definition.ChainPosition)
        {
            this.m_workNeeded = WorkRequiredPerLevel[WorkRequiredPerLevel.Length - 1];
            GuiManager.ErrorMessage("Hit the end of the Work Required per Level array in DragonMonument component for Monument with chain position: " + this.m_owner.Definition.ChainPosition);
        }
        else
        {
            this.m_workNeeded = WorkRequiredPerLevel[this.m_owner.Definition.ItemLevel];
        }

        this.m_workComponent.Init(this.m_workNeeded);

        DiscoveryChain chain = DiscoveryChain.DiscoveryChains[K_CHAIN_NAME];

        // A next monument exists only if the chain has an entry after this one; for example, chain
        // size 5 at position 4 has none.
        if (chain.ChainSize > this.m_chainPosition + 1)
        {
            this.m_nextMonumentDef = chain.Chain[this.m_chainPosition + 1];
        }
    }
    private void Update()
    {
        if (!this.m_initialized)
        {
            this.Init();
        }
        // Replacement happens only when work is done and a next monument exists. A finished final
        // monument stays in place.
        if (this.m_workComponent.Done && this.HasNextMonument)
        {
            this.m_owner.DestroyAndReplaceWith(this.m_nextMonumentDef);
        }
    }
    public void Tapped()
    {
        PopupManager.Show(ModalGeneric2ButtonDefinition.Presets.Simple2Button(
            "Send All Dragons?", 
            "Send all of your active dragons to work on the monument? It will spend the rest of their actions, and then they will all go to sleep. Better monuments increase Dragon Power.",
            "Send Dragons",
            true, 
            new System.Action(this.Event_SendConfirmed)), 
            PopupAdditionMode.STACK);
    }
    public void Event_SendConfirmed()
    {
        Monster.SendAllAvailableToWorkOn(this.m_owner);
    }
}
