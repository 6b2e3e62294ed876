/*
 * Creates ResizableBox components either from a location with optional size and parent, or from a
 * ResizableBoxData record. Each box receives the four dependencies checked in the constructor.
 * Both Create methods are virtual and can be overridden.
 */
using System;
using QuaviTix;
using ValneRex.Components;
using ValneRex.Factory;
using ValneRex.Primitives;
using ValneRex.Sprites;
using Lanvania.Framework.Components.Implementation;


namespace Lanvania.Framework.Components.Factory
{
    public class ResizableBoxFactory : IResizableBoxFactory
    {
        protected readonly GameObjectBase GameObject;
        protected readonly IGraphicFactory GraphicFactory;
        protected readonly IMediaSetFactory MediaSetFactory;
        protected readonly IRectangleFactory RectangleFactory;

        /// <summary>
        /// Every dependency is required: a null one throws ArgumentNullException naming that
        /// parameter, so a constructed factory never holds a null reference.
        /// </summary>
        public ResizableBoxFactory(GameObjectBase gameObject, IGraphicFactory graphicFactory, IMediaSetFactory mediaSetFactory, IRectangleFactory rectangleFactory)
        {
            if (gameObject == null)
            {
                throw new ArgumentNullException("gameObject");
            }

            if (graphicFactory == null)
            {
                throw new ArgumentNullException("graphicFactory");
            }

            if (mediaSetFactory == null)
            {
                throw new ArgumentNullException("mediaSetFactory");
            }

            if (rectangleFactory == null)
            {
                throw new ArgumentNullException("rectangleFactory");
            }

            GraphicFactory = graphicFactory;
            MediaSetFactory = mediaSetFactory;
            RectangleFactory = rectangleFactory;
            GameObject = gameObject;
        }

        /// <summary>
        /// Without explicit sizes the box is 236 wide and 75 high, and a null parent is passed
        /// through unchanged.
        /// </summary>
        public virtual IResizableBox Create(Point location, double width = 236, double height = 75, ISprite parent = null)
        {
            return new ResizableBox(GameObject, MediaSetFactory, GraphicFactory, RectangleFactory, width, height, location, parent);
        }

        public virtual IResizableBox Create(ResizableBoxData data)
        {
            return new ResizableBox(GameObject, MediaSetFactory, GraphicFactory, RectangleFactory, data);
        }
    }
}
