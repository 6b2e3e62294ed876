/*
 * Wraps a sprite as a page item, forwarding location, visibility and z-order straight to it, and
 * leaves scaling and disposal to subclasses. Whether the item is interactive is fixed at
 * construction: a non-interactive item has its sprite disabled once and then ignores every later
 * Enable and Disable call.
 */
using System;
using System.Collections.Generic;
using QuaviTix;
using ValneRex.Components;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Sprites;

namespace Assets.Source.Framework.Components.Implementation
{
  public abstract class BookItem : IDisposable, IScalable, IBookItem
  {
    public ISprite Item { get; private set; }

    public Point Location
    {
      get { return Item.Location; }
      set { Item.Location = value; }
    }

    public bool Visible
    {
      get { return Item.Visible; }
      set { Item.Visible = value; }
    }

    public bool IsInteractive { get; private set; }
    public Point InitialElementLocation { get; private set; }
    public int ZIndex
    {
      get { return Item.ZIndex; }
      set { Item.ZIndex = value; }
    }

    protected BookItem(ISprite item, bool interactive = true)
    {
      Item = item;
      // Captured once at construction, so it is the sprite's position at the moment it was passed
      // in, not after any later move.
      InitialElementLocation = Item.Location;
      IsInteractive = interactive;
      if (!IsInteractive) Item.Disable();
    }

    public abstract void Scale(double scalar);
    public abstract List<WaitEvent> ScaleTo(double scalar, int milliseconds, EaseType easeType);
    public abstract void Dispose();

    public void Enable()
    {
      // Gated on IsInteractive so page-wide enable calls cannot re-enable an item built as
      // non-interactive.
      if(IsInteractive) Item.Enable();
    }

    public void Disable()
    {
      if (IsInteractive) Item.Disable();
    }

    public bool IsScaled { get; set; }
  }
}
