/*
 * Drives the visual of one agent entity. Start finds the parent VisualGameEntityBinding, takes its
 * entity's AgentModule, gives that module the child SetAnimator and paints the child sprite in the
 * module's color. Update advances the module by frame time and repaints the sprite whenever the
 * module's color differs from it.
 */
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia;
using GalsaNia.Quatatia.Modules.Agents;
using GalsaNia.Quatatia.Services;
using UnityEngine;

public class AgentInstanceRenderComponent : MonoBehaviour
{
    /// <summary>
    /// Static, so it is shared by every instance; the first instance that finds one in its parents
    /// caches it for all the others.
    /// </summary>
    private static ObjectsRenderComponent _objectsRenderer;
    private VisualGameEntityBinding _entityBinding;
    private AgentModule _agentModule;
    private SpriteRenderer _spriteRenderer;
    
    private Cell _lastCell = Cell.Empty;

    public void Start()
    {
        this._entityBinding = this.GetComponentInParent<VisualGameEntityBinding>();

        this._agentModule = this._entityBinding.Entity.GetModule<AgentModule>();
        this._agentModule.SetAnimator = this.GetComponentInChildren<SetAnimator>();

        this._spriteRenderer = this.GetComponentInChildren<SpriteRenderer>();

        this._entityBinding.UseSpatialForBounds = true;

        this.ChangeColor(this._agentModule.Color);
    }
    
    public void ChangeColor(Color color)
    {
        this._spriteRenderer.color = color;
    }

    public void Update()
    {
        // Until some instance finds an ObjectsRenderComponent in its parents, Update returns
        // before the agent module is advanced.
        if (_objectsRenderer == null)
        {
            _objectsRenderer = this.GetComponentInParent<ObjectsRenderComponent>();
            if (_objectsRenderer == null)
            {
                return;
            }
        }
        
        this._agentModule.Advance(Time.deltaTime);

        if (this._agentModule.Color != this._spriteRenderer.color)
        {
            ChangeColor(this._agentModule.Color);
        }
    }

    /// <summary>
    /// Returns 1 for a positive x and -1 otherwise, zero included.
    /// </summary>
    private int GetBiasForDir(Vector3 dir)
    {
        if (dir.x > 0)
            return 1;
        else
            return -1;
    }
}
