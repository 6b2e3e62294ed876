/*
 * Base for behaviors attached to a game object: the constructor enables the component and
 * registers it with its object, and OnUpdate runs the overridable Update only while enabled and
 * attached. The remaining hooks are empty virtual callbacks for subclasses.
 */
using System;

namespace ValneRex.Primitives
{
  public abstract class ComponentBase : IDisposable
  {
    private readonly GameObjectBase _gameObject;
    public bool Enabled { get; set; }

    public ComponentBase(GameObjectBase gameObject)
    {
      Enabled = true;
      _gameObject = gameObject;
      gameObject.RegisterComponent(this);
    }

    public GameObjectBase GameObject { get { return _gameObject; } }

    public void OnUpdate()
    {
      // Setting Enabled to false skips Update without unregistering.
      if (Enabled && _gameObject != null)
      {
        Update();
      }
    }

    protected virtual void Update()
    {
    }

    public virtual void OnMoveCompleted()
    {
    }

    public virtual void OnFadeCompleted()
    {
    }

    public virtual void OnFadeUpdated(float currentOpacity)
    {
    }

    public virtual void OnResizeCompleted()
    {
    }

    public virtual void OnGUI()
    {
    }

    public virtual void OnApplicationPause(bool pause)
    {
    }

    public virtual void OnApplicationQuit()
    {
    }

    public virtual void Dispose()
    {
    }
  }
}
